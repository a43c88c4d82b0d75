// The first scenes of the build, made in code from the game's own scripts: the intro (build index 0), the tutorial
// choice scene and the main menu (build index 1). Each holds only the objects its scripts look up on the way in;
// there is no art, and a placeholder clip stands where a field needs one.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    public const string TutorialSelectScene = "Tutorial_Select_Scene";

    public static void RegisterAll()
    {
        Host.RegisterScene(0, "Intro", BuildIntro);
        Host.RegisterScene(1, "Main_Menu", BuildMainMenu);
        // Loaded by name only; its build index is not read by any script.
        Host.RegisterScene(25, TutorialSelectScene, BuildTutorialSelect);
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
