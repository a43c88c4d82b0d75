// The first scenes of the build, made in code from the game's own scripts: the intro (build index 0), the tutorial
// choice scene, the two tutorials it offers and the main menu (build index 1). Each holds only the objects its
// scripts look up on the way in; there is no art, and a placeholder clip stands where a field needs one.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using STEP = TutorialWorkShopScript.TutorialWSStep;

public static class Scenes
{
    public const string TutorialSelectScene = "Tutorial_Select_Scene";

    public static void RegisterAll()
    {
        Host.RegisterScene(0, "Intro", BuildIntro);
        Host.RegisterScene(1, "Main_Menu", BuildMainMenu);
        // Loaded by name only; its build index is not read by any script.
        Host.RegisterScene(25, TutorialSelectScene, BuildTutorialSelect);
        Host.RegisterScene(26, "Solo_Tuto", BuildSoloTutorial);
        Host.RegisterScene(27, "Coop_Tuto", BuildCoopTutorial);
    }

    #region Intro
    // The intro plays its 14 s animation and sound, then loads the tutorial choice (no tutorial launched yet) or
    // the main menu. Its ParametersManagerScript does the first-launch set-up through the managers it calls.
    static void BuildIntro()
    {
        Managers(GameplayManagerScript.Current_Game_Type.INTRO);
        Make<SavedDataLoadAndInitilizationScript>("SavedDataLoadAndInitilization");

        IntroManagerScript intro = Make<IntroManagerScript>("IntroManager");
        intro._introAnimator = intro.gameObject.AddComponent<Animator>();
        intro.gameObject.AddComponent<AudioSource>().clip = AudioClip.Create("Intro", 14 * 44100, 1, 44100, false);
    }
    #endregion

    #region Tutorial choice
    // Three buttons, left to right: the solo tutorial, the coop tutorial, and straight to the main menu.
    static void BuildTutorialSelect()
    {
        EventSystem events = Make<EventSystem>("EventSystem");
        AutoLaunchInputCheck input = Make<AutoLaunchInputCheck>("AutoLaunchInputCheck");
        input._NexusSign = Make<Animator>("NexusSign");
        input._NexusSign.gameObject.SetActive(false);
        input._blackPanelAnimator = Make<Animator>("BlackPanel");

        Button solo = NavigableButton("SoloTutorialButton", "SOLO TUTORIAL");
        Button coop = NavigableButton("CoopTutorialButton", "COOP TUTORIAL");
        Button menu = NavigableButton("MainMenuButton", "MAIN MENU");
        LinkLeftRight(solo, coop);
        LinkLeftRight(coop, menu);
        solo.onClick.AddPersistentListener(delegate { input.ExecuteLoadSceneLevelAsync("Solo_Tuto"); });
        coop.onClick.AddPersistentListener(delegate { input.ExecuteLoadSceneLevelAsync("Coop_Tuto"); });
        menu.onClick.AddPersistentListener(input.ExecuteLoadMainMenuSceneLevelAsync);

        // The first selected object, as the input module selects it when the scene starts.
        events.SetSelectedGameObject(solo.gameObject);
    }
    #endregion

    #region Tutorials
    // The basics tutorials, each a course of trigger volumes up the band (the ships start at height 0, the band
    // scrolls up): the opening, then the move and dash step. Their end shows the workshop that the tutorial manager
    // places at the top of the band: in solo, the three shields, each after the volume that gives the ship its
    // colour, then the colour step; in coop, the fusion step, a wall that player two alone cannot pass, then the
    // life step. Then the tutorial hands over to a survival run, whose workshops each hold an obstacle.
    static void BuildSoloTutorial()
    {
        TutorialScene s = new TutorialScene().MakeTutorial(GameplayManagerScript.Current_Game_Type.SOLO);
        s.Volume(STEP.Step0_Opening_Solo, 2f);
        s.Volume(STEP.Step1_Move_Dash_Solo, 20f);
        Transform ws = s.ShieldsWS.transform;
        s.Volume(STEP.Step3_ForceShieldColour1, 2f, ws);
        Shield(PlayerShipControlScript.Player_Color.COLOUR1, 4f, ws);
        s.Volume(STEP.Step4_ForceShieldColour2, 8f, ws);
        Shield(PlayerShipControlScript.Player_Color.COLOUR2, 10f, ws);
        s.Volume(STEP.Step5_ForceShieldColourFusion, 14f, ws);
        Shield(PlayerShipControlScript.Player_Color.COLOUR_FUSION, 16f, ws);
        s.Volume(STEP.Step6_ChangeColour, 20f, ws);
        Obstacles(s);
    }

    static void BuildCoopTutorial()
    {
        TutorialScene s = new TutorialScene().MakeTutorial(GameplayManagerScript.Current_Game_Type.COOP);
        s.Volume(STEP.Step0_Opening_Coop, 2f);
        s.Volume(STEP.Step1_Move_Dash_Coop, 20f);
        Transform ws = s.ShieldsWS.transform;
        s.Volume(STEP.Step2_Fusion, 2f, ws);
        Obstacle(ws, 20f, 30f);
        s.Volume(STEP.Step3_Life, 26f, ws);
        Obstacles(s);
    }

    // A force shield across the band at the given height in the workshop.
    static void Shield(PlayerShipControlScript.Player_Color colour, float y, Transform ws)
    {
        GameObject shield = Box(ws, "ForceShield", y, new Vector3(30f, 0.2f, 1f)).gameObject;
        ForceShieldScript script = shield.AddComponent<ForceShieldScript>();
        script.ForceShieldColour = colour;
        script.EmitterLeft = Child<MeshRenderer>(shield, "EmitterLeft").gameObject;
        script.EmitterRight = Child<MeshRenderer>(shield, "EmitterRight").gameObject;
        script.PPScript = Child<ParticlePlayground.PlaygroundParticlesC>(shield, "Particle");
    }

    // A block tagged "Obstacle" of the given width at the centre of the band, at the given height in the workshop.
    static void Obstacle(Transform ws, float y, float width)
    {
        Box(ws, "Obstacle", y, new Vector3(width, 1f, 1f)).tag = "Obstacle";
    }

    // A box collider of the given size at the centre of the band, at the given height in the workshop.
    static BoxCollider Box(Transform ws, string name, float y, Vector3 size)
    {
        BoxCollider box = Child<BoxCollider>(ws.gameObject, name);
        box.transform.localPosition = new Vector3(0f, y, 0f);
        box.size = size;
        return box;
    }

    // Each workshop of the survival run: a block in the middle, halfway up.
    static void Obstacles(TutorialScene s)
    {
        foreach (WorkShopScript ws in s.Workshops) Obstacle(ws.transform, 10f, 6f);
    }
    #endregion

    #region Main menu
    // The title screen of the menu: it waits for Return or a pad's Start and clicks the title button, which greets
    // the player. ParametersManagerScript fills in the option texts as the menu comes up.
    static void BuildMainMenu()
    {
        Make<EventSystem>("EventSystem");
        GameManagerScript gameManager = Managers(GameplayManagerScript.Current_Game_Type.MENU);
        InterfaceManagerScript ui = Make<InterfaceManagerScript>("InterfaceManager");
        Host.SetField(gameManager, "_interfaceManager", ui);
        Host.SetField(gameManager, "_highScoresManager", Make<HighScoresManagerScript>("HighScoresManager"));
        Host.SetField(gameManager, "_notificationManager", Make<NotificationManagerScript>("NotificationManager"));
        Host.SetField(gameManager, "_steamworksManager", Make<SteamworksManagerScript>("SteamworksManager"));

        foreach (string field in new string[] { "_currentResolutionText", "_currentDisplayModeText", "_currentGraphicsQualityText", "_currentMusicVolumeText", "_currentFXVolumeText" })
            Host.SetField(ui, field, Make<Text>(char.ToUpper(field[1]) + field.Substring(2)));

        Button title = Make<Button>("TitleScreenButton");
        title.gameObject.AddComponent<Animator>();
        title.onClick.AddPersistentListener(ui.ShowWelcomeUserMessage);
        Host.SetField(ui, "_titleScreenButton", title);
        Text welcome = Make<Text>("WelcomeUserText");
        Host.SetField(ui, "_welcomeUserText", welcome);
        Host.SetField(ui, "_welcomeUserAnimator", welcome.gameObject.AddComponent<Animator>());

        // The pad connection hint, shown when a pad is plugged in.
        GameObject hint = new GameObject("GamePadConnectionHint");
        Host.SetField(ui, "_gamePadConnectionHintAnimator", Child<Animator>(hint, "HintAnimator"));
        Host.SetField(ui, "_gamePadConnectionHintText", Child<Text>(hint, "GamePadConnectionHintText"));
        hint.SetActive(false);

        // The highscores screen, closed; signed in, the upload of the local bests names its list.
        HighscoresListUIScript highscores = Make<HighscoresListUIScript>("HighscoresList");
        highscores.gameObject.SetActive(false);
        Host.SetField(ui, "_highscoreList", highscores);
    }
    #endregion

    #region Helpers
    // A GameManagerScript of the given game type with the managers both scenes use.
    static GameManagerScript Managers(GameplayManagerScript.Current_Game_Type type)
    {
        GameManagerScript gameManager = Make<GameManagerScript>("GameManager");
        GameplayManagerScript gameplay = Make<GameplayManagerScript>("GameplayManager");
        gameplay.CurrentGameType = type;
        Host.SetField(gameManager, "_gameplayManager", gameplay);
        Host.SetField(gameManager, "_parametersManager", Make<ParametersManagerScript>("ParametersManager"));
        Host.SetField(gameManager, "_progressionManager", Make<ProgressionManagerScript>("ProgressionManager"));
        Host.SetField(gameManager, "_keyBindingManager", Make<KeyBindingManagerScript>("KeyBindingManager"));
        SoundManagerScript sound = Make<SoundManagerScript>("SoundManager");
        sound.BGMSource = sound.gameObject.AddComponent<AudioSource>();
        Host.SetField(gameManager, "_soundManager", sound);
        return gameManager;
    }

    static T Make<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        T component = Make<T>(name);
        component.transform.SetParent(parent.transform, false);
        return component;
    }

    static Button NavigableButton(string name, string label)
    {
        Button button = Make<Button>(name);
        button.tag = "NavigableUIElement";
        button.gameObject.AddComponent<Animator>();
        Child<Text>(button.gameObject, name + "Label").text = label;
        return button;
    }

    static void LinkLeftRight(Selectable left, Selectable right)
    {
        Navigation n = left.navigation;
        n.mode = Navigation.Mode.Explicit;
        n.selectOnRight = right;
        left.navigation = n;
        n = right.navigation;
        n.mode = Navigation.Mode.Explicit;
        n.selectOnLeft = left;
        right.navigation = n;
    }
    #endregion
}
