/*
 * Drives the menus end to end through InterfaceManagerScript and its helper scripts, in scenes
 * built by Scene or loaded through the registered scenes. Scene makes a game manager with
 * gameplay, parameters, sound, progression, high-score and camera managers, then an interface
 * whose fields come from fixed defaults plus whatever each test's extra callback supplies. Input
 * reaches the code through Host key taps, axes and frames, and through fake pads via Pad. Results
 * are read back from selected object names, animator triggers, texts, saved PlayerPrefs values and
 * the list of button clicks kept in _pressed. Timings are checked with frame and second steps
 * placed on either side of each expected delay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XInputDotNetPure;
using Xunit;
using GameType = GameplayManagerScript.Current_Game_Type;
using Mode = GameplayManagerScript.Current_Game_Mode;

// The menus (InterfaceManagerScript and the menu helpers): start screen, navigation, panels, tutorial choice,
// ship customization, pause, run end, names, loading and quitting, credits and the HUD hints.
public class MenuTests : GameTest
{
    /// <summary>
    /// A one-second clip (44100 samples at 44100 Hz, one channel) that Scene hands to the sound
    /// manager as its navigation clip, so NavigationSounds can tell its sources apart.
    /// </summary>
    private readonly AudioClip _nav = AudioClip.Create("Navigation", 44100, 1, 44100, false);
    /// <summary>
    /// Names of clicked buttons in click order, filled by the listeners Btn adds.
    /// </summary>
    private readonly List<string> _pressed = new List<string>();
    private GameManagerScript _gm;
    private InterfaceManagerScript _ui;

    #region Helpers
    private static Animator Anim(string name, bool group = false)
    {
        Animator a = Make<Animator>(name);
        // The group flag adds a CanvasGroup to the same object, as the panel, pause and run-end
        // animators need.
        if (group) a.gameObject.AddComponent<CanvasGroup>();
        return a;
    }

    private static Text Txt(string name) { return Make<Text>(name); }

    /// <summary>
    /// Returns the name of the current selection; with nothing selected, reading .name throws a
    /// NullReferenceException.
    /// </summary>
    private static string Sel() { return EventSystem.current.currentSelectedGameObject.name; }

    private static string[] Texts(params Text[] texts) { return Array.ConvertAll(texts, t => t.text); }

    /// <summary>
    /// LastTrigger is null for an animator that was never triggered, which some assertions expect.
    /// </summary>
    private static string[] Last(params Animator[] animators) { return Array.ConvertAll(animators, a => a.LastTrigger); }

    // A navigable button whose clicks are written down by name.
    private Button Btn(string name)
    {
        Button b = Make<Button>(name);
        // The toggle and input field below get the same tag.
        b.tag = "NavigableUIElement";
        b.onClick.AddListener(delegate { _pressed.Add(name); });
        return b;
    }

    // a above b.
    private static void Link(Selectable a, Selectable b)
    {
        // Navigation is a struct, so each side is copied, changed and assigned back; the link is
        // explicit both ways, down from a and up from b.
        Navigation n = a.navigation; n.mode = Navigation.Mode.Explicit; n.selectOnDown = b; a.navigation = n;
        n = b.navigation; n.mode = Navigation.Mode.Explicit; n.selectOnUp = a; b.navigation = n;
    }

    private int NavigationSounds()
    {
        int n = 0;
        // Counts the sound manager's audio sources that are playing the navigation clip at that
        // moment.
        foreach (AudioSource s in _gm.SoundManager.GetComponents<AudioSource>()) if (s.clip == _nav && s.isPlaying) n++;
        return n;
    }

    private static void Pad(PlayerIndex pad, string button, int frames = 1)
    {
        // Holds the button for the given number of frames, then releases it and steps one more
        // frame so the release is read.
        GamePad.Press(pad, button);
        Host.Frames(frames);
        GamePad.Release(pad, button);
        Host.Frame();
    }

    // A scene of the given type joined by its GameManagerScript; `extra` makes the interface's own fields.
    private void Scene(GameType type, Func<object[]> extra = null, params object[] gameplay)
    {
        // The extra callback runs inside the same Host.Build, so the objects it makes exist
        // alongside the default interface fields.
        Host.Build(() =>
        {
            Make<EventSystem>("EventSystem");
            GameObject cam = new GameObject("Main Camera", typeof(SSAOPro), typeof(AntialiasingAsPostEffect), typeof(AmplifyMotionEffect));
            List<object> g = new List<object> { "_currentGameType", type, "_propellerPlayerOneMaterial", new Material() };
            g.AddRange(gameplay);
            // Index 0 blue, 1 cyan, 2 green, 3 orange, 4 magenta, 5 red, 6 yellow; the
            // customization test names colours by these indexes.
            List<Color> colours = new List<Color> { Color.blue, Color.cyan, Color.green, new Color(1f, 0.5f, 0f), Color.magenta, Color.red, Color.yellow };
            _gm = Make<GameManagerScript>("GameManager", "_gameplayManager", Make<GameplayManagerScript>("Gameplay", g.ToArray()),
                "_parametersManager", Make<ParametersManagerScript>("Parameters", "_colourList", colours),
                "_soundManager", Make<SoundManagerScript>("Sound", "_BGMSource", Make<AudioSource>("BGM"), "_navigationClip", _nav),
                "_progressionManager", Make<ProgressionManagerScript>("Progression"), "_highScoresManager", Make<HighScoresManagerScript>("HighScores"),
                "_cameraManager", Make<CameraManagerScript>("Camera", "_mainCameraTransform", cam.transform, "_mainCameraAnimator", cam.AddComponent<Animator>()));
            Animator padHint = Anim("PadHint");
            padHint.transform.SetParent(new GameObject("PadHintParent").transform);
            List<object> f = new List<object> { "_HUDAnimator", Anim("HUD"), "_HUDCanvas", Make<Canvas>("HUDCanvas"), "_MenuRootCanvas", Make<CanvasGroup>("MenuRoot"),
                "_menuCanvasGroups", new List<CanvasGroup>(), "_backgroundPanelAnimator", Anim("Background"), "_pauseMenuAnimator", Anim("PauseMenu", true),
                "_generatedSongUIFields", new List<SongUIFieldScript>(), "_gamePadConnectionHintAnimator", padHint, "_gamePadConnectionHintText", Txt("PadText") };
            // The five option-screen texts are each made under their own field name.
            foreach (string t in new string[] { "_currentResolutionText", "_currentDisplayModeText", "_currentGraphicsQualityText", "_currentMusicVolumeText", "_currentFXVolumeText" })
                f.AddRange(new object[] { t, Txt(t) });
            if (extra != null) f.AddRange(extra());
            _ui = Make<InterfaceManagerScript>("Interface", f.ToArray());
            // The interface is made after the game manager, so it is linked to it afterwards with
            // Host.SetField.
            Host.SetField(_gm, "_interfaceManager", _ui);
        });
    }

    // A menu with the column A, B, C, D, a back and two option buttons, its navigation running from A.
    private Button[] NavScene()
    {
        Button[] b = new Button[7];
        Scene(GameType.MENU, () =>
        {
            string[] names = { "A", "B", "C", "D", "Back", "Option1", "Option2" };
            for (int i = 0; i < b.Length; i++) b[i] = Btn(names[i]);
            // Links A–B, B–C and C–D; Back and the two options stay out of the column and are
            // handed to the interface as its back and option buttons.
            for (int i = 0; i < 3; i++) Link(b[i], b[i + 1]);
            return new object[] { "_currentBackButton", b[4], "_currentOption1Button", b[5], "_currentOption2Button", b[6] };
        });
        _ui.SelectUIElement(b[0].gameObject);
        // A is selected before input checking starts, and one frame runs so the check is active
        // when the test begins.
        _ui.StartCheckingNavigationInputs();
        Host.Frame();
        return b;
    }

    // The example's main menu, with pad two (and pad one) plugged in.
    private static Text StartScreen(bool padOne)
    {
        // Pads are connected before the menu scene loads, so they are already present when it
        // starts.
        if (padOne) GamePad.Connect(PlayerIndex.One);
        GamePad.Connect(PlayerIndex.Two);
        Scenes.RegisterAll();
        Application.LoadLevel(1);
        Host.Frames(2);
        return GameObject.Find("WelcomeUserText").GetComponent<Text>();
    }
    #endregion

    [Fact]
    public void TheStartScreenGreetsThePlayer()
    {
        // A first launch with a long name, only pad two plugged in: its Start clicks the title button.
        SecurePlayerPrefs.SetString("IsFirstLaunch", "Yes", "password");
        PlayerPrefs.SetString("PlayerName", "ABCDEFGHIJKLMNOPQRSTUVWXYZ");
        PlayerPrefs.Save();
        Text welcome = StartScreen(false);
        Pad(PlayerIndex.Two, "START");
        Host.Seconds(0.2f);
        // The 26-letter name is cut to its first 20 letters, and the greeting has two spaces
        // before the name.
        Assert.Equal("Welcome  <b>ABCDEFGHIJKLMNOPQRST</b>", welcome.text);

        // Later, with pad one there too: pad two's Start is not read, pad one's is.
        SecurePlayerPrefs.SetString("IsFirstLaunch", "Nope", "password");
        PlayerPrefs.Save();
        Restart();
        welcome = StartScreen(true);
        Pad(PlayerIndex.Two, "START");
        Host.Seconds(0.2f);
        // With pad one present, pad two's Start is ignored, so no greeting has been written yet.
        Assert.Equal("", welcome.text);
        Pad(PlayerIndex.One, "START");
        Host.Seconds(0.2f);
        Assert.Equal("Welcome back  <b>ABCDEFGHIJKLMNOPQRST</b>", welcome.text);
    }

    [Fact]
    public void AMenuObjectsInputTargetsAreCopiedWithIt()
    {
        // A copy's entries point at its own objects, as Unity's serializer copies them.
        GameObject menu = new GameObject("Menu");
        GameObject target = new GameObject("Target");
        target.transform.SetParent(menu.transform);
        InteractableUIObject entry = new InteractableUIObject();
        entry.LinkedGO = target;
        menu.AddComponent<UIInteractableObjectScript>().LinkedIUIOList = new List<InteractableUIObject> { entry };

        GameObject copy = (GameObject)UnityEngine.Object.Instantiate(menu);
        InteractableUIObject copied = copy.GetComponent<UIInteractableObjectScript>().LinkedIUIOList[0];
        // The copied entry points at the copy's own child, not at the original Target.
        Assert.Same(copy.transform.GetChild(0).gameObject, copied.LinkedGO);
    }

    [Fact]
    public void KeysMoveTheSelectionAndPress()
    {
        NavScene()[1].interactable = false;

        // A held arrow skips the disabled B, with the navigation sound, then repeats every 0.2 s.
        Host.Press(KeyCode.DownArrow);
        // One frame of Down moves past the disabled B straight to C.
        Host.Frame();
        Assert.Equal("C", Sel());
        // After 11 frames the selection is still on C; by the 15th frame the repeat has moved it
        // to D.
        Host.Frames(10);
        Assert.Equal("C", Sel());
        Host.Frames(4);
        Assert.Equal("D", Sel());
        Host.Release();
        // Two moves played two navigation sounds.
        Assert.Equal(2, NavigationSounds());

        // Return presses the selection, Escape the back button, X and C the options; Return also flips a
        // toggle and opens an input field.
        Toggle toggle = Make<Toggle>("Toggle");
        InputField field = Make<InputField>("Field");
        toggle.tag = field.tag = "NavigableUIElement";
        // The taps press D, Back, Option1 and Option2 in turn, then Return flips the toggle, then
        // Return focuses the field; each tap waits 0.25 s, longer than the 0.2 s repeat delay.
        foreach (KeyCode key in new KeyCode[] { KeyCode.Return, KeyCode.Escape, KeyCode.X, KeyCode.C, KeyCode.Return, KeyCode.Return })
        {
            Host.Seconds(0.25f);
            // Once four clicks are recorded the toggle is selected, and once it is on the field is
            // selected instead.
            if (_pressed.Count == 4) _ui.SelectUIElement((toggle.isOn ? (Selectable)field : toggle).gameObject);
            Host.Tap(key);
        }
        Assert.Equal(new string[] { "D", "Back", "Option1", "Option2" }, _pressed);
        Assert.True(toggle.isOn && field.isFocused);

        // The wheel scrolls the playlist while one of its rows is selected, a row a frame.
        GameObject row = new GameObject("SongRow");
        row.tag = "NavigableUIPlaylistScrollElement";
        SongListUIPanelScript list = Make<SongListUIPanelScript>("SongList", "_currentTopFieldID", 2);
        Host.SetField(_ui, "_songListPanel", list);
        // Ten empty entries stand in for the generated song rows.
        _ui.GeneratedSongUIFields = new List<SongUIFieldScript>(new SongUIFieldScript[10]);
        Host.Seconds(0.25f);
        _ui.SelectUIElement(row);
        // A positive scroll of 0.1 for one frame moves the top row from 2 to 1; a negative one
        // held for two frames moves it from 1 to 3.
        Host.SetAxis("Mouse ScrollWheel", 0.1f);
        Host.Frame();
        Assert.Equal(1, Host.GetField(list, "_currentTopFieldID"));
        Host.SetAxis("Mouse ScrollWheel", -0.1f);
        Host.Frames(2);
        Assert.Equal(3, Host.GetField(list, "_currentTopFieldID"));
    }

    [Fact]
    public void PadsMoveTheSelectionAndPress()
    {
        GamePad.Connect(PlayerIndex.One);
        GamePad.Connect(PlayerIndex.Two);
        NavScene();

        // Pad one's stick, pad two's D-pad, pad one's D-pad (read once held).
        GamePad.SetStick(PlayerIndex.One, "Left", 0f, -1f);
        Host.Frame();
        GamePad.SetStick(PlayerIndex.One, "Left", 0f, 0f);
        Assert.Equal("B", Sel());
        Host.Seconds(0.25f);
        Pad(PlayerIndex.Two, "DPAD_DOWN");
        Assert.Equal("C", Sel());
        Host.Seconds(0.25f);
        Pad(PlayerIndex.One, "DPAD_UP", 2);
        Assert.Equal("B", Sel());
        // Three moves, three navigation sounds.
        Assert.Equal(3, NavigationSounds());

        // A presses the selection, B the back button, X and Y the options, on either pad.
        string[] buttons = { "A", "B", "X", "Y" };
        // Pads alternate: A and X come from pad one, B and Y from pad two; the selection is still
        // B, so A clicks B.
        for (int i = 0; i < 4; i++)
        {
            Host.Seconds(0.25f);
            Pad(i % 2 == 0 ? PlayerIndex.One : PlayerIndex.Two, buttons[i]);
        }
        Host.Seconds(0.25f);
        Assert.Equal(new string[] { "B", "Back", "Option1", "Option2" }, _pressed);
    }

    [Fact]
    public void PanelsFollowEachOther()
    {
        Button first = null, back = null, nextBack = null;
        Animator panel = null, next = null;
        Scene(GameType.MENU, () =>
        {
            panel = Anim("Panel", true);
            next = Anim("NextPanel", true);
            next.gameObject.SetActive(false);
            first = Btn("First"); back = Btn("Back"); nextBack = Btn("NextBack");
            return new object[0];
        });
        CanvasGroup nextGroup = next.GetComponent<CanvasGroup>();
        nextGroup.interactable = false;
        // The loader sits on the first button and knows both panels, their back buttons and the
        // object each panel selects.
        AutoLoadNextPanelScript loader = Add<AutoLoadNextPanelScript>(first.gameObject, "_nextPanelBackButton", nextBack, "_currentPanelBackButton", back,
            "_nextPanelSelectedObject", Btn("Next").gameObject, "_currentPanelSelectedObject", first.gameObject, "_nextPanelCanvasGroup", nextGroup,
            "_nextPanelAnimator", next, "_currentPanelAnimator", panel);
        // The next panel's back button returns through the interface's
        // ShowTargetAnimatorAndSelectButtons.
        nextBack.onClick.AddListener(_ui.ShowTargetAnimatorAndSelectButtons);

        loader.LoadNextPanel();
        // LoadNextPanel hides the current panel, shows and activates the next, selects Next and
        // makes NextBack the current back button.
        Assert.Equal(new string[] { "Hide", "Show" }, Last(panel, next));
        Assert.True(next.gameObject.activeSelf);
        Assert.Equal("Next", Sel());
        Assert.Same(nextBack, _ui.CurrentBackButton);

        // The menus wait until the next panel is interactable.
        Host.Frames(3);
        // While the next panel's group is not interactable, the menu root stays locked and the
        // interface is not waiting for input.
        Assert.False(_ui.MenuRootCanvas.interactable || _ui.IsWaitingForUIInput);
        nextGroup.interactable = true;
        Host.Frame();
        Assert.True(_ui.MenuRootCanvas.interactable && _ui.IsWaitingForUIInput);

        // Its back button shows the first panel again, selects its element and gives back its back button.
        nextBack.OnPointerClick(new PointerEventData(EventSystem.current));
        Host.Frame();
        Assert.Equal("Show", panel.LastTrigger);
        Assert.Equal("First", Sel());
        Assert.Same(back, _ui.CurrentBackButton);
    }

    [Fact]
    public void TheTutorialChoiceLoadsItsScenes()
    {
        Scenes.RegisterAll();
        // Scene 26 is registered so the solo tutorial choice has a scene to load.
        Host.RegisterScene(26, "Solo_Tuto", delegate { new GameObject("SoloTutorial"); });
        Application.LoadLevel(Scenes.TutorialSelectScene);
        Host.Frames(2);
        AutoLaunchInputCheck choice = UnityEngine.Object.FindObjectOfType<AutoLaunchInputCheck>();
        Animator sign = choice._NexusSign, black = choice._blackPanelAnimator;

        // Return on the first button: the sign shows, hides 5 s later, the black panel fades, then the scene comes.
        Host.Tap(KeyCode.Return);
        Host.Seconds(0.2f);
        // The sign is shown 0.2 s after the tap; it is hidden by 5.4 s, the black panel fades in
        // by 7.4 s, and the tutorial scene arrives between 7.4 and 9 s.
        Assert.True(sign.gameObject.activeSelf);
        Assert.Equal("Show", sign.LastTrigger);
        Host.Seconds(5.2f);
        Assert.Equal(new string[] { "Hide", null }, Last(sign, black));
        Host.Seconds(2f);
        Assert.Equal("FadeIn", black.LastTrigger);
        Assert.Null(GameObject.Find("SoloTutorial"));
        Host.Seconds(1.6f);
        Assert.NotNull(GameObject.Find("SoloTutorial"));

        // Right twice reaches the main menu button, which loads the menu even from a paused game.
        Application.LoadLevel(Scenes.TutorialSelectScene);
        Host.Frames(2);
        // Time is stopped before the main menu button is pressed; the load still happens, and
        // timeScale is back to 1 afterwards.
        Time.timeScale = 0f;
        foreach (KeyCode key in new KeyCode[] { KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.Return })
        {
            Host.Tap(key);
            Host.Seconds(0.25f);
        }
        Host.Seconds(9f);
        Assert.Equal(1, Application.loadedLevel);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TheShipIsCustomized()
    {
        string[] keys = { "SoloColour1", "SoloColour2", "CoopColour1", "CoopColour2" };
        // Solo colours are saved as 5 and 6, coop colours as 2 and 3.
        for (int i = 0; i < 4; i++) PlayerPrefs.SetInt(keys[i], new int[] { 5, 6, 2, 3 }[i]);
        List<GameObject> solo = new List<GameObject>(), one = new List<GameObject>(), two = new List<GameObject>();
        Text c1 = null, c2 = null, ship = null, locked = null, hint1 = null, hint2 = null;
        Animator field = null;
        Scene(GameType.MENU, () =>
        {
            for (int i = 0; i < 5; i++) { solo.Add(new GameObject("Solo" + i)); one.Add(new GameObject("One" + i)); two.Add(new GameObject("Two" + i)); }
            return new object[] { "_fakeShipSoloGO", solo, "_fakeShipMultiOneGO", one, "_fakeShipMultiTwoGO", two, "_fakeShipSoloAnimator", Anim("FakeShip"),
                "_shipSelectionFieldAnimator", field = Anim("ShipField"), "_currentSelectedColor1Text", c1 = Txt("C1"), "_currentSelectedColor2Text", c2 = Txt("C2"),
                "_currentSelectedShipText", ship = Txt("Ship"), "_shipSelectionLockText", locked = Txt("Lock"),
                "_currentDisplayedPlayerHintText1", hint1 = Txt("Hint1"), "_currentDisplayedPlayerHintText2", hint2 = Txt("Hint2") };
        });
        ParametersManagerScript parameters = _gm.ParametersManager;
        Material propeller = _gm.GameplayManager.PropellerPlayerOneMaterial;
        _gm.ProgressionManager.InitializeShipLocksInfo();
        _gm.ProgressionManager.ShipLocksInfoList[1] = false;
        // The lock flags are set up, entry 1 is set to false and saved, which leaves PHANTOM
        // showing its unlock hint.
        _gm.ProgressionManager.SaveShipLocksInfo();

        _ui.LoadPlayerColorsAndShip();
        // Saved solo indexes 5 and 6 give RED and YELLOW.
        Assert.Equal(new string[] { "RED", "YELLOW", "REINOH" }, Texts(c1, c2, ship));
        Assert.True(solo[0].activeSelf && !solo[1].activeSelf && !one[0].activeSelf);
        Assert.Equal(Color.red, propeller.color);

        // Colours skip the other player's and wrap; each change re-tints and is saved.
        _ui.ChangeColorUp(0);
        _ui.ChangeColorDown(1);
        Assert.Equal(new string[] { "BLUE", "RED" }, Texts(c1, c2));
        Assert.Equal(Color.blue, propeller.color);
        Assert.Equal(new int[] { 0, 5 }, new int[] { PlayerPrefs.GetInt("SoloColour1"), PlayerPrefs.GetInt("SoloColour2") });

        // A locked ship shows its unlock hint and is not saved; an unlocked one is.
        _ui.ChangeShipUp();
        Assert.Equal(new string[] { "PHANTOM", "150 Sec in Solo Survival Easy to unlock" }, Texts(ship, locked));
        Assert.True(field.GetBool("IsLocked"));
        // 41 frames later the displayed solo ship has switched from the first model to the second.
        Host.Frames(41);
        Assert.True(solo[1].activeSelf && !solo[0].activeSelf);
        _ui.ChangeShipUp();
        Assert.False(locked.gameObject.activeSelf);
        for (int i = 0; i < 3; i++) _ui.ChangeShipDown();
        Assert.Equal(new string[] { "ARK", "120 Sec in Coop Survival Hard to unlock" }, Texts(ship, locked));
        parameters.LoadSoloShipParams();
        // The saved solo ship still reads back as REINOH.
        Assert.Equal(PlayerShipControlScript.Ship_Type.REINOH, parameters.CurrentShip);

        // Coop shows its own colours and the pair of ships.
        _ui.SwitchDisplayedPlayer();
        Assert.Equal(new string[] { "CUSTOMIZE YOUR SHIP - COOP", "SOLO" }, Texts(hint1, hint2));
        Host.Frames(41);
        // Coop shows its saved indexes 2 and 3, GREEN and ORANGE.
        Assert.Equal(new string[] { "GREEN", "ORANGE", "REINOH" }, Texts(c1, c2, ship));
        Assert.True(one[0].activeSelf && two[0].activeSelf && !solo[0].activeSelf && _ui.MenuRootCanvas.interactable);
    }

    [Fact]
    public void PauseShowsAndHidesItsMenu()
    {
        GamePad.Connect(PlayerIndex.Two);
        CanvasGroup menu = null;
        Scene(GameType.SOLO, () => new object[] { "_pauseMenuFirstSelectedButton", Btn("Resume"),
            "_menuCanvasGroups", new List<CanvasGroup> { (menu = Make<CanvasGroup>("Menu")) } }, "_canPause", true);
        Animator pause = (Animator)Host.GetField(_ui, "_pauseMenuAnimator"), hud = _ui.HUDAnimator, cam = _gm.CameraManager.MainCameraAnimator;
        Canvas hudCanvas = (Canvas)Host.GetField(_ui, "_HUDCanvas");

        Host.Tap(KeyCode.Escape);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(new string[] { "FadeOut", "Show", "ToPause" }, Last(hud, pause, cam));
        // Pausing puts the HUD canvas behind the menus at sorting order -2 and makes Resume the
        // back button.
        Assert.True(pause.gameObject.activeSelf && hudCanvas.sortingOrder == -2);
        Assert.Equal("Resume", _ui.CurrentBackButton.name);
        // Resume becomes the selection only after 40 frames.
        Host.Frames(40);
        Assert.Equal("Resume", Sel());

        // Pad two's Start resumes; outside coop pad two is then released, and the menus go.
        Pad(PlayerIndex.Two, "START");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(new string[] { "FadeIn", "Hide", "ToNormal" }, Last(hud, pause, cam));
        Assert.Equal(0, hudCanvas.sortingOrder);
        // In a solo run, resuming with pad two's Start releases pad two from the controller
        // manager.
        Assert.Null(Xbox360ControllerManagerScript.Instance.GamePadTwo);
        Host.Frames(10);
        // Ten frames after resuming, the menu groups listed in _menuCanvasGroups are inactive.
        Assert.False(menu.gameObject.activeSelf);
    }

    [Fact]
    public void TheRunEndShowsThePlaceAndTheScore()
    {
        PlayerPrefs.SetString("PlayerName", "Neo");
        PlayerPrefs.SetInt("PlayerSoloDeathCount", 4);
        Text place = null, name = null, deaths = null, score = null;
        Animator runEnd = null;
        Scene(GameType.SOLO, () =>
        {
            Button retry = Btn("Retry");
            Link(retry, Btn("Quit"));
            return new object[] { "_runEndPlaceText", place = Txt("Place"), "_runEndPlayerNameText", name = Txt("Name"), "_runEndPlayerNameInputFieldText", Txt("Field"),
                "_runEndPlayerDeathCountText", deaths = Txt("Deaths"), "_runEndFinalScoreText", score = Txt("Score"), "_runEndMenuAnimator", runEnd = Anim("RunEnd", true),
                "_runEndMenuFirstSelectedButton", retry, "_pauseMenuFirstSelectedButton", Btn("Resume"), "_titleScreenButton", Btn("Title"), "_collectHUDAnimator", Anim("Collect") };
        });
        GameplayManagerScript run = _gm.GameplayManager;
        run.CurrentTime = 100f;
        // The run time is 100 and the mods bonus 30, so the score counts from 100.00 to 130.00.
        run.TotalModsBonusScore = 30f;

        // Place 0 is shown as the 1st place with the new-record prefix.
        _ui.ExecuteShowRunEndMenu(0);
        Host.Frame();
        Assert.Equal(new string[] { "<b>NEW RECORD !</b> YOU'VE REACHED THE <b> 1st</b> Place", "PLAYER NAME : Neo", "Player Death Count : 4" }, Texts(place, name, deaths));
        Assert.Equal("Retry", Sel());
        Host.Seconds(0.25f);
        Assert.Equal("100.00 Sec", score.text);
        Assert.Equal("Show", runEnd.LastTrigger);
        // The mods bonus is counted up onto the time, then navigation resumes from the first button.
        Host.Seconds(0.5f);
        Host.Frames(16);
        Assert.Equal("130.00 Sec", score.text);
        Host.Tap(KeyCode.DownArrow);
        Assert.Equal("Quit", Sel());

        // Collect counts the points up by each bonus; places up to the 10th are shown, none after.
        run.CurrentGameMode = Mode.COLLECT;
        run.CurrentScore = 500;
        run.TotalBonusAdded = 3;
        run.ModsBonusScore = 50f;
        string[] shown = { "<b>2nd </b>", "<b>3rd </b>", "<b> 4th</b>", "<b> 10th</b>" };
        for (int i = 0; i < 4; i++)
        {
            // Place index n is shown as place n + 1, and only index 0 carries the record prefix.
            _ui.ExecuteShowRunEndMenu(new int[] { 1, 2, 3, 9 }[i]);
            Assert.Equal("YOU'VE REACHED THE " + shown[i] + " Place", place.text);
        }
        // Index 10 hides the place line but keeps the name; index -1 hides the name as well.
        _ui.ExecuteShowRunEndMenu(10);
        Assert.False(place.gameObject.activeSelf);
        Assert.True(name.gameObject.activeSelf);
        _ui.ExecuteShowRunEndMenu(-1);
        Assert.False(name.gameObject.activeSelf);
        Host.Seconds(0.75f);
        Assert.Equal("500 Pts", score.text);
        Host.Seconds(0.5f);
        Host.Frames(4);
        // 500 points plus 3 bonuses of 50 each make 650.
        Assert.Equal("650 Pts", score.text);
    }

    [Fact]
    public void LoadingFadingAndQuitting()
    {
        // The game's build: the main menu at 1, each run at its Scene_Name + 2.
        Host.RegisterScene(1, "Main_Menu", delegate { new GameObject("Menu"); });
        Host.RegisterScene(2, "Solo_Survival_Easy", delegate { new GameObject("SoloSurvivalEasy"); });
        Host.RegisterScene(14, "Coop_Survival_Easy", delegate { new GameObject("CoopSurvivalEasy"); });
        Animator sign = null, black = null, intro = null, introCam = null;
        Text introText = null;
        Scene(GameType.MENU, () =>
        {
            sign = Anim("Sign"); black = Anim("Black"); intro = Anim("Intro"); introCam = Anim("IntroCamera");
            sign.gameObject.SetActive(false);
            black.gameObject.SetActive(false);
            introCam.enabled = false;
            return new object[] { "_nexusSignAnimator", sign, "_transitionBlackPanelAnimator", black, "_introHUDAnimator", intro,
                "_introCameraAnimator", introCam, "_introHUDText", introText = Txt("IntroText") };
        });

        _ui.ShowIntro("SOLO SURVIVAL - EASY");
        // ShowIntro writes the title and triggers both the HUD animator and the intro camera
        // animator.
        Assert.Equal(new string[] { "SOLO SURVIVAL - EASY", "Show", "Launch" }, new string[] { introText.text, intro.LastTrigger, introCam.LastTrigger });
        _ui.DisableIntro();
        Assert.False(intro.gameObject.activeSelf || introCam.enabled);
        _ui.FadeOutBlackScreen();
        Assert.True(black.gameObject.activeSelf);

        // Quitting fades to black after 1 s, then quits 1 s later.
        _gm.ExecuteQuitTheGame();
        Host.Seconds(0.9f);
        // After quitting, the black panel still shows FadeOut at 0.9 s and FadeIn at 1.1 s; the
        // quit request comes between 1.1 and 2.1 s.
        Assert.Equal("FadeOut", black.LastTrigger);
        Host.Seconds(0.2f);
        Assert.Equal("FadeIn", black.LastTrigger);
        Assert.False(Host.QuitRequested);
        Host.Seconds(1f);
        Assert.True(Host.QuitRequested);

        // A load shows the sign and locks the menus (a button under them does not fire); a second load is refused; the scene comes 6 s later.
        Button options = Btn("Options");
        // The button is parented under the menu root, so locking the root must stop its click.
        options.transform.SetParent(_ui.MenuRootCanvas.transform);
        _gm.LoadLevel(GameType.SOLO, Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.EASY);
        // LoadLevel picks solo survival easy, and DisplayLoadScreenAndLoadLevel starts the load
        // with the sign shown.
        _gm.DisplayLoadScreenAndLoadLevel(1);
        Assert.True(sign.gameObject.activeSelf);
        Assert.Equal("Show", sign.LastTrigger);
        Assert.False(_ui.MenuRootCanvas.interactable);
        options.OnPointerClick(new PointerEventData(EventSystem.current));
        Assert.Empty(_pressed);
        Assert.True(_gm.IsReloading);
        _ui.HideLoadScreen();
        Assert.Equal("Reduce", sign.LastTrigger);
        Host.Seconds(5.5f);
        // The scene is absent at 5.5 s and present at 6.5 s, replacing the menu scene.
        Assert.Null(GameObject.Find("SoloSurvivalEasy"));
        Host.Seconds(1f);
        Assert.NotNull(GameObject.Find("SoloSurvivalEasy"));
        Assert.Null(GameObject.Find("Menu"));

        // The other entry loads coop survival easy at its own index.
        Scene(GameType.MENU);
        // The enum entry loads the scene registered at index 14.
        _gm.LoadLevel(GameManagerScript.Scene.COOP_SURVIVAL_EASY);
        Host.Frame();
        Assert.Equal("Coop_Survival_Easy", Application.loadedLevelName);
    }

    [Fact]
    public void CreditsAreSkippedOnceAllowed()
    {
        Make<EventSystem>("EventSystem");
        CreditsButtonUIScript credits = Make<CreditsButtonUIScript>("Credits", "_skipButton", Btn("Skip"), "_canSkip", true);
        credits.StartCheck();
        // The _canSkip set when the script was made has no effect: nothing is clicked in two
        // frames.
        Host.Frames(2);
        Assert.Empty(_pressed);
        credits._canSkip = true;
        Host.Frame();
        // Setting the flag after StartCheck clicks the skip button once.
        Assert.Single(_pressed);
        credits.StartCheck();
        // StopCheck right after StartCheck stops the check, so setting the flag again clicks
        // nothing more.
        credits.StopCheck();
        credits._canSkip = true;
        Host.Frames(2);
        Assert.Single(_pressed);
    }

    [Fact]
    public void HudHintsShowAndGo()
    {
        Animator record = null, bonus = null, song = null, multiplyer = null;
        Text artist = null, title = null, points = null, right = null, multText = null;
        List<Animator> pointAnims = new List<Animator>();
        List<LifeCountToggleUIScript> marks = new List<LifeCountToggleUIScript>();
        Scene(GameType.MENU, () =>
        {
            song = Anim("Song"); bonus = Anim("Bonus"); record = Anim("Record");
            song.transform.SetParent(new GameObject("SongParent").transform);
            for (int i = 0; i < 3; i++)
            {
                pointAnims.Add(Anim("Points" + i));
                marks.Add(Make<LifeCountToggleUIScript>("Mark" + i, "_checkMark", Make<Image>("Check" + i)));
            }
            return new object[] { "_newRecordHintAnimator", record, "_bonusHintAnimator", bonus, "_modBonusText", bonus.gameObject.AddComponent<Text>(),
                "_playingSongHintAnimator", song, "_playingArtistNameText", artist = Txt("Artist"), "_playingSongNameText", title = Txt("Title"),
                "_pointsIncrementText", new List<Text> { (points = Txt("Points")), Txt("Points1"), Txt("Points2") }, "_pointsIncrementAnimator", pointAnims, "_currentRightHUDDataText", right = Txt("Right"),
                "_pointsMultiplyerText", multText = Txt("Mult"), "_pointsMultiplyerAnimator", multiplyer = Anim("Multiplyer"), "_lifeCountToggle", marks };
        });
        Text padText = (Text)Host.GetField(_ui, "_gamePadConnectionHintText");
        GameObject padHint = _ui.GamePadConnectionHintAnimator.transform.parent.gameObject;

        // Pad connection and loss, hidden again 70 frames later.
        GamePad.Connect(PlayerIndex.Two);
        Host.Frame();
        Assert.Equal("GAMEPAD TWO CONNECTED", padText.text);
        GamePad.Disconnect(PlayerIndex.Two);
        Host.Frames(3);
        Assert.Equal("GAMEPAD TWO DISCONNECTED", padText.text);
        Assert.True(padHint.activeSelf);
        // 3 + 71 = 74 frames after the loss, past the 70-frame delay, the hint's parent is
        // inactive.
        Host.Frames(71);
        Assert.False(padHint.activeSelf);

        // New record (hidden 86 frames later), mod bonus, playing song.
        _ui.ShowNewRecordHint();
        _ui.ShowModBonusHint("NO RESPAWN +10");
        _ui.ShowPlayingSong(new Song { SongName = "Orbit", SongArtistName = "Nexus" });
        Assert.Equal(new string[] { "Show", "Show", "Show" }, Last(record, bonus, song));
        Assert.Equal(new string[] { "NO RESPAWN +10", "Nexus", "Orbit" }, Texts(bonus.GetComponent<Text>(), artist, title));
        // 87 frames is one past the record hint's 86.
        Host.Frames(87);
        Assert.False(record.gameObject.activeSelf);

        // Points: the hint of the ship that took them and the score; the multiplyer level.
        _gm.GameplayManager.CurrentScore = 25;
        _ui.ShowPointsIncrementHint(5, Vector3.zero, PlayerShipControlScript.Player_ID.PLAYER_SOLO);
        _ui.ShowPointsIncrementHint(5, Vector3.zero, PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO);
        Assert.Equal(new string[] { "+5", "25" }, Texts(points, right));
        // The two hints went to the first two point animators; the third was never triggered.
        Assert.Equal(new string[] { "Show", "Show", null }, Last(pointAnims.ToArray()));
        _ui.UpdatePointsMultiplyerHint(3);
        // Level 3 shows "x3" and triggers ShowLevel3.
        Assert.Equal(new string[] { "x3", "ShowLevel3" }, new string[] { multText.text, multiplyer.LastTrigger });
        _ui.HidePointsMultiplyerHint();
        Assert.Equal("ResetLevel", multiplyer.LastTrigger);

        // A lost life blinks its mark, then hides it.
        _gm.GameplayManager.CurrentLifeCount = 2;
        // With two lives left, the mark at index 2 blinks in the first colour given, red.
        _ui.CheckLifeCountToggles(Color.red, Color.blue);
        Image check = (Image)Host.GetField(marks[2], "_checkMark");
        Assert.Equal(Color.red, check.color);
        Host.Seconds(0.7f);
        Assert.False(check.enabled || marks[2].IsActive);
        Assert.True(marks[1].IsActive && marks[0].IsActive);
    }
}
