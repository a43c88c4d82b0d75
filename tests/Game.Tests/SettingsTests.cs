/*
 * Builds a menu or run scene from bare GameObjects, drives the option handlers of
 * ParametersManagerScript and InterfaceManagerScript, and checks screen texts, toggles, raw
 * PlayerPrefs values and engine state such as Screen, QualitySettings and audio volumes. Most
 * tests change settings, call RestartIn, and expect the new scene to show and apply what was
 * saved. T, Tg, Shown and Customized read the options screens, so they work only after a MENU
 * build. Prefs reads saved integers directly, independent of any scene.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using XInputDotNetPure;
using Xunit;
using GameType = GameplayManagerScript.Current_Game_Type;
using GameMode = GameplayManagerScript.Current_Game_Mode;
using ModesList = GameplayManagerScript.Game_Modes_List;
using PM = ParametersManagerScript;

// The options screens and the saved settings (ParametersManagerScript, InterfaceManagerScript's option handlers),
// each looked at again after the game restarts on the same PlayerPrefs file.
public class SettingsTests : GameTest
{
    // The texts and toggles of the options screens, by field name without "_current"/"_" and "Text"/"Toggle".
    private static readonly string[] UIFields = ("GraphicsQuality DisplayMode Resolution MusicVolume FXVolume SensitivityPlayerSolo " +
        "SensitivityPlayerOne SensitivityPlayerTwo SelectedColor1 SelectedColor2 SelectedShip setToDefaultScreen playerNameGameOptionsPanel " +
        "playerNameInputField shipSelectionLock playerSoloVibration playerOneVibration playerTwoVibration antiAliasing SSAO motionBlur").Split(' ');

    /// <summary>
    /// _pm, _sm and _fx are replaced by every build; _im and _progression only by menu builds,
    /// _camera only by run builds.
    /// </summary>
    private PM _pm;
    private InterfaceManagerScript _im;
    private SoundManagerScript _sm;
    private ProgressionManagerScript _progression;
    private AudioSource _fx;
    /// <summary>
    /// Kept so the player-name test can check that refusing an empty name played this exact clip on
    /// the FX source.
    /// </summary>
    private AudioClip _cancelClip;
    /// <summary>
    /// Holds the three camera effects whose enabled state the advanced video test reads after a run
    /// build.
    /// </summary>
    private Transform _camera;
    /// <summary>
    /// Cleared at the start of each build and filled only by BuildOptionsScreens, so after a run
    /// build every T or Tg lookup throws KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<string, Component> _ui = new Dictionary<string, Component>();

    private Text T(string key) { return (Text)_ui[key]; }
    private Toggle Tg(string key) { return (Toggle)_ui[key]; }
    /// <summary>
    /// Joins the texts with single spaces, so one string compare checks several screens:
    /// Shown("MusicVolume", "FXVolume") reads "10 10" on defaults.
    /// </summary>
    private string Shown(params string[] keys)
    {
        string[] texts = new string[keys.Length];
        for (int i = 0; i < keys.Length; i++) texts[i] = T(keys[i]).text;
        return string.Join(" ", texts);
    }
    /// <summary>
    /// Colour one, colour two and ship, in that order; the defaults read "YELLOW BLUE REINOH".
    /// </summary>
    private string Customized() { return Shown("SelectedColor1", "SelectedColor2", "SelectedShip"); }
    /// <summary>
    /// A missing key reads as -1, so a test can tell a key never written from one saved as 0.
    /// </summary>
    private static int[] Prefs(params string[] keys)
    {
        int[] values = new int[keys.Length];
        for (int i = 0; i < keys.Length; i++) values[i] = PlayerPrefs.GetInt(keys[i], -1);
        return values;
    }

    /// <summary>
    /// Restart comes first, so the new scene loads whatever the previous one saved.
    /// </summary>
    private void RestartIn(GameType type, GameMode mode = GameMode.SURVIVAL)
    {
        Restart();
        BuildScene(type, mode);
    }

    // A scene as the game's hold it, joined by GameManagerScript: the menu with its options screens, or a run with
    // the camera and its effects.
    private void BuildScene(GameType type, GameMode mode = GameMode.SURVIVAL)
    {
        // Cleared first so no text or toggle from an earlier scene is read by mistake.
        _ui.Clear();
        Host.Build(() =>
        {
            GameObject root = new GameObject("GameManager");
            // The type set here also picks the branch below: MENU gets the options screens, any
            // other type gets a camera.
            GameplayManagerScript gameplay = Make<GameplayManagerScript>("Gameplay", "_currentGameType", type, "_currentGameMode", mode);
            _fx = new GameObject("Sound").AddComponent<AudioSource>();
            // 4410 samples in one channel at 44100 Hz, a 0.1 s clip.
            _cancelClip = AudioClip.Create("cancel", 4410, 1, 44100, false);
            _sm = Add<SoundManagerScript>(_fx.gameObject, "_BGMSource", new GameObject("BGM").AddComponent<AudioSource>(),
                "_FXSources", new List<AudioSource> { _fx }, "_cancelClip", _cancelClip);
            // Seven base colours, each with its own red value i/7 and its own base gradient, plus
            // 21 fusion gradients, one for each unordered pair of the seven (7 × 6 / 2), matching
            // the pair names the coop fusion check expects.
            List<Color> colours = new List<Color>();
            List<Gradient> gradients = new List<Gradient>(), fusions = new List<Gradient>();
            for (int i = 0; i < 21; i++)
            {
                if (i < 7) { colours.Add(new Color(i / 7f, 0f, 1f)); gradients.Add(new Gradient()); }
                fusions.Add(new Gradient());
            }
            _pm = Make<PM>("Parameters", "_colourList", colours, "_baseGradientList", gradients, "_FusionGradientList", fusions);

            // Alternating field names and values for GameManagerScript; each branch appends its
            // own managers.
            List<object> fields = new List<object> { "_soundManager", _sm, "_gameplayManager", gameplay, "_parametersManager", _pm };
            if (type == GameType.MENU)
            {
                _progression = Make<ProgressionManagerScript>("Progression");
                fields.AddRange(new object[] { "_interfaceManager", BuildOptionsScreens(), "_progressionManager", _progression,
                    "_keyBindingManager", Make<KeyBindingManagerScript>("KeyBinding"), "_highScoresManager", Make<HighScoresManagerScript>("HighScores") });
            }
            else
            {
                // Run scenes get a main camera holding the antialiasing, SSAO and motion-blur
                // effects, passed to CameraManagerScript as its main camera transform.
                _camera = new GameObject("MainCamera").transform;
                foreach (Type effect in new[] { typeof(AntialiasingAsPostEffect), typeof(SSAOPro), typeof(AmplifyMotionEffect) })
                    _camera.gameObject.AddComponent(effect);
                fields.AddRange(new object[] { "_cameraManager", Make<CameraManagerScript>("Camera", "_mainCameraTransform", _camera) });
            }
            // The Steamworks manager is made only when a signed-in user is set, as the player-name
            // test does before its last restart.
            if (SteamHost.User != null) fields.AddRange(new object[] { "_steamworksManager", Make<SteamworksManagerScript>("Steamworks") });
            // Added last, once every manager it is given already exists.
            Add<GameManagerScript>(root, fields.ToArray());
        });
        // One frame runs before returning, so each test starts from a scene that has been through
        // its first update.
        Host.Frame();
    }

    private InterfaceManagerScript BuildOptionsScreens()
    {
        List<object> fields = new List<object>();
        // Indices 0–10 map to "_current" + name + "Text", 11–14 to "_" + name + "Text", and 15–20
        // to "_" + name + "Toggle": GraphicsQuality gives _currentGraphicsQualityText,
        // setToDefaultScreen gives _setToDefaultScreenText, and motionBlur gives
        // _motionBlurToggle. Reordering UIFields moves names across these bounds.
        for (int i = 0; i < UIFields.Length; i++)
        {
            string key = UIFields[i];
            _ui[key] = i < 15 ? (Component)new GameObject(key).AddComponent<Text>() : new GameObject(key).AddComponent<Toggle>();
            fields.Add((i < 11 ? "_current" : "_") + key + (i < 15 ? "Text" : "Toggle")); fields.Add(_ui[key]);
        }
        // Each of the three ship lists gets five GameObjects.
        foreach (string f in new string[] { "_fakeShipSoloGO", "_fakeShipMultiOneGO", "_fakeShipMultiTwoGO" })
        {
            List<GameObject> ships = new List<GameObject>();
            for (int i = 0; i < 5; i++) ships.Add(new GameObject(f + i));
            fields.Add(f); fields.Add(ships);
        }
        fields.AddRange(new object[] { "_fakeShipSoloAnimator", new GameObject("FakeShip").AddComponent<Animator>(),
            "_shipSelectionFieldAnimator", new GameObject("ShipField").AddComponent<Animator>(),
            "_MenuRootCanvas", new GameObject("MenuRoot").AddComponent<CanvasGroup>() });
        // Assigned to _im as well as returned, so the tests can call the option handlers directly.
        return _im = Make<InterfaceManagerScript>("Interface", fields.ToArray());
    }

    private static void Repeat(int times, Action action)
    {
        for (int i = 0; i < times; i++) action();
    }

    [Fact]
    public void ResolutionStepsThroughTheListAndIsApplied()
    {
        RestartIn(GameType.MENU);
        // One step up is expected to reach 1920x1080.
        _pm.GetUpperResolution();
        Assert.Equal("1920x1080", T("Resolution").text);
        // Five steps down end on 1024x768 in both the screen text and the stored string, and one
        // step up from there gives 1280x720.
        Repeat(5, _pm.GetLowerResolution);
        Assert.Equal("1024x768 1024x768", Shown("Resolution") + " " + _pm.CurrentResolutionString);
        _pm.GetUpperResolution();
        Assert.Equal("1280x720 1280x720", Shown("Resolution") + " " + _pm.CurrentResolutionString);

        // Windowed: set at once. Full screen: the screen leaves and re-enters full screen on the next frame.
        _pm.ChangeCurrentDisplayMode();
        _pm.ApplyCurrentResolutionAndWindowMode();
        Assert.Equal(1280, Screen.currentResolution.width);
        Assert.False(Screen.fullScreen);
        _pm.ChangeCurrentDisplayMode();
        _pm.ApplyCurrentResolutionAndWindowMode();
        Host.Frames(2);
        Assert.True(Screen.fullScreen);

        // After a restart the menu shows 1280x720 again, so the chosen resolution was saved.
        RestartIn(GameType.MENU);
        Assert.Equal("1280x720", T("Resolution").text);
    }

    [Fact]
    public void DisplayModeSwitchesAndAppliesTheModeGiven()
    {
        RestartIn(GameType.MENU);
        Assert.Equal("FULLSCREEN", T("DisplayMode").text);
        // Display mode starts FULLSCREEN, and one change flips the shown text to WINDOWED.
        _pm.ChangeCurrentDisplayMode();
        Assert.Equal("WINDOWED", T("DisplayMode").text);
        // ApplyDisplayMode applies the mode it is given without changing the current one: after
        // applying FULLSCREEN the current mode is still WINDOWED, and applying that current mode
        // turns full screen off again.
        _pm.ApplyDisplayMode(PM.DisplayMode.FULLSCREEN);
        Assert.True(Screen.fullScreen);
        _pm.ApplyDisplayMode(_pm.CurrentDisplayMode);
        Assert.False(Screen.fullScreen);
        Assert.Equal(PM.DisplayMode.WINDOWED, _pm.CurrentDisplayMode);

        RestartIn(GameType.MENU);
        Assert.Equal("WINDOWED", T("DisplayMode").text);
    }

    [Fact]
    public void GraphicsQualityStepsFromLowToVeryHighAndIsApplied()
    {
        RestartIn(GameType.MENU);
        // One step up from the starting quality shows VERY HIGH; the fourth step down shows LOW
        // again, so LOW is the floor.
        _pm.IncreaseCurrentGraphicsQuality();
        Assert.Equal("VERY HIGH", T("GraphicsQuality").text);
        List<string> seen = new List<string>();
        for (int i = 0; i < 4; i++) { _pm.DecreaseCurrentGraphicsQuality(); seen.Add(T("GraphicsQuality").text); }
        Assert.Equal(new[] { "HIGH", "MEDIUM", "LOW", "LOW" }, seen);
        // One step up from LOW is MEDIUM, which the engine receives as quality level 1 and which
        // is still shown after the restart.
        _pm.IncreaseCurrentGraphicsQuality();
        _pm.ApplyCurrentGraphicsQuality();
        Assert.Equal(1, QualitySettings.GetQualityLevel());

        RestartIn(GameType.MENU);
        Assert.Equal("MEDIUM", T("GraphicsQuality").text);
    }

    [Fact]
    public void AdvancedVideoTogglesAreSavedAndSwitchTheirCameraEffectOff()
    {
        RestartIn(GameType.MENU);
        // All three toggles start on.
        _im.LoadAdvanceVideoSettings();
        Assert.True(Tg("antiAliasing").isOn && Tg("SSAO").isOn && Tg("motionBlur").isOn);
        _im.ToggleSSAOSetting();
        _im.ToggleMotionBlurSetting();
        Assert.True(Tg("antiAliasing").isOn && !Tg("SSAO").isOn && !Tg("motionBlur").isOn);

        // The run applies the saved toggles to the camera's effects: antialiasing stays on, while
        // SSAO and motion blur are off.
        RestartIn(GameType.SOLO);
        Assert.True(_camera.GetComponent<AntialiasingAsPostEffect>().enabled);
        Assert.False(_camera.GetComponent<SSAOPro>().enabled);
        Assert.False(_camera.GetComponent<AmplifyMotionEffect>().enabled);
    }

    [Fact]
    public void SensitivityPerPlayerStaysWithinZeroToEightIsShownAndSaved()
    {
        RestartIn(GameType.MENU);
        // Starting from the default of 2 checked in the reset test: 2 + 7 = 9 is held at 8, and 2
        // − 3 = −1 is held at 0.
        Repeat(7, _pm.IncreaseSensitivityPSolo);
        Repeat(3, _pm.DecreaseSensitivityPOne);
        Assert.Equal("8 0", Shown("SensitivityPlayerSolo", "SensitivityPlayerOne"));
        // One up from 0 and one down from 2 both give 1.
        _pm.IncreaseSensitivityPOne();
        _pm.DecreaseSensitivityPTwo();
        Assert.Equal("8 1 1", Shown("SensitivityPlayerSolo", "SensitivityPlayerOne", "SensitivityPlayerTwo"));

        // A run loads them when it starts.
        RestartIn(GameType.COOP);
        // The coop run loads all three values, not only the two coop players'.
        Assert.Equal(new[] { 8, 1, 1 }, new[] { _pm.SensitivityPlayerSolo, _pm.SensitivityPlayerOne, _pm.SensitivityPlayerTwo });
    }

    [Fact]
    public void VibrationTogglesAreSavedAndHandedToThePads()
    {
        RestartIn(GameType.MENU);
        // Solo vibration starts on.
        _im.InitializeControlsOptions();
        Assert.True(Tg("playerSoloVibration").isOn);
        _im.TogglePlayerSoloVibration();
        _im.TogglePlayerTwoVibration();
        Assert.True(!Tg("playerSoloVibration").isOn && Tg("playerOneVibration").isOn && !Tg("playerTwoVibration").isOn);

        foreach (GameType run in new[] { GameType.COOP, GameType.SOLO })
        {
            // Restart is called alone so the pads are connected and the controller manager set up
            // before BuildScene; RestartIn would build immediately.
            Restart();
            GamePad.Connect(PlayerIndex.One);
            GamePad.Connect(PlayerIndex.Two);
            Xbox360ControllerManagerScript xcm = Xbox360ControllerManagerScript.Instance;
            xcm.InitializeConnectionGamePadOne(false, false);
            xcm.InitializeConnectionGamePadTwo(false, false);
            BuildScene(run);
            // In coop, pad one follows player one's setting, left on; in solo, it follows the solo
            // setting, switched off. Pad two is off in both runs.
            Assert.Equal(run == GameType.COOP, xcm.GamePadOne.EnableVibration);
            Assert.False(xcm.GamePadTwo.EnableVibration);
        }
    }

    [Fact]
    public void TheMenuShowsTheSavedControlsAndStepsFromThem()
    {
        // Saved before the restart, so the menu starts from these values; IPTwoEnableVibration is
        // left unset and shows as on.
        PlayerPrefs.SetInt("IPSoloSensitivity", 3);
        PlayerPrefs.SetInt("IPOneSensitivity", 0);
        PlayerPrefs.SetInt("IPTwoSensitivity", 8);
        PlayerPrefs.SetInt("IPOneEnableVibration", 0);
        RestartIn(GameType.MENU);
        Assert.Equal("3 0 8", Shown("SensitivityPlayerSolo", "SensitivityPlayerOne", "SensitivityPlayerTwo"));
        Assert.True(Tg("playerSoloVibration").isOn && !Tg("playerOneVibration").isOn && Tg("playerTwoVibration").isOn);
        // Each change is saved at once and read back without a restart: solo sensitivity 3 → 4,
        // player one's vibration 0 → 1, player two's on → 0.
        _pm.IncreaseSensitivityPSolo();
        _im.TogglePlayerOneVibration();
        _im.TogglePlayerTwoVibration();
        Assert.Equal(new[] { 4, 1, 0 }, Prefs("IPSoloSensitivity", "IPOneEnableVibration", "IPTwoEnableVibration"));
    }

    [Fact]
    public void APadPluggedInDuringARunGetsItsPlayersSavedVibration()
    {
        // Player one's vibration is saved off, and both pads connect only after the run has
        // started.
        PlayerPrefs.SetInt("IPOneEnableVibration", 0);
        RestartIn(GameType.COOP);
        GamePad.Connect(PlayerIndex.One);
        GamePad.Connect(PlayerIndex.Two);
        // One frame lets the run see the new pads before they are asked to vibrate.
        Host.Frame();
        // Both pads receive the same request; pad one reports zeros because player one's vibration
        // is off, and pad two reports the 0.4 and 0.6 it was given.
        Xbox360ControllerManagerScript.Instance.GamePadOne.Vibrate(0.5f, 0.4f, 0.6f);
        Xbox360ControllerManagerScript.Instance.GamePadTwo.Vibrate(0.5f, 0.4f, 0.6f);
        Host.Frame();
        Assert.Equal(new float[] { 0f, 0f }, GamePad.GetVibration(PlayerIndex.One));
        Assert.Equal(new float[] { 0.4f, 0.6f }, GamePad.GetVibration(PlayerIndex.Two));
    }

    [Fact]
    public void VolumesStayWithinZeroToTenAreShownSavedAndApplied()
    {
        RestartIn(GameType.MENU);
        // Volumes start at 10, and an increase stays at 10.
        _pm.IncreaseMusicVolume();
        Assert.Equal("10 10", Shown("MusicVolume", "FXVolume"));
        // Music 10 − 11 is held at 0; FX goes 10 − 3 + 1 = 8. The sources get the step divided by
        // ten: 0 and 0.8.
        Repeat(11, _pm.DecreaseMusicVolume);
        Repeat(3, _pm.DecreaseFXVolume);
        _pm.IncreaseFXVolume();
        Assert.Equal(0f, _sm.BGMSource.volume, 3);
        Assert.Equal(0.8f, _fx.volume, 3);

        // After a restart the saved steps are shown and applied to both sources again.
        RestartIn(GameType.MENU);
        Assert.Equal("0 8", Shown("MusicVolume", "FXVolume"));
        Assert.Equal(0f, _sm.BGMSource.volume, 3);
        Assert.Equal(0.8f, _fx.volume, 3);
    }

    [Fact]
    public void PlayerNameIsSavedAndAnEmptyOneIsRefused()
    {
        RestartIn(GameType.MENU);
        Assert.Equal("Player", _pm.CurrentPlayerName);
        T("playerNameInputField").text = "Ace";
        _im.SavePlayerName();
        // An empty name is refused: both texts keep "Ace", and the cancel clip plays on the FX
        // source.
        T("playerNameInputField").text = "";
        _im.SavePlayerName();
        Assert.Equal("Ace Ace", Shown("playerNameGameOptionsPanel", "playerNameInputField"));
        Assert.Same(_cancelClip, _fx.clip);
        Assert.True(_fx.isPlaying);

        RestartIn(GameType.MENU);
        Assert.Equal("Ace", _pm.CurrentPlayerName);

        // Signed in: the service's name is the player's.
        SteamHost.User = "Nova";
        // With a signed-in user, LoadPlayerName shows the service's name instead of the saved
        // "Ace".
        RestartIn(GameType.MENU);
        _im.LoadPlayerName();
        Assert.Equal("Nova", T("playerNameGameOptionsPanel").text);
    }

    [Fact]
    public void ColoursAndShipAreKeptPerSoloAndCoop()
    {
        RestartIn(GameType.MENU);
        _progression.UnlockAllShips();
        _im.LoadPlayerColorsAndShip();
        Assert.Equal("YELLOW BLUE REINOH", Customized());
        // Selection 0 is solo: colour one and the ship step up there.
        _im.ChangeColorUp(0);
        _im.ChangeShipUp();
        // Showing selection 1 and reloading still gives the defaults, so the solo changes did not
        // reach coop.
        Host.SetField(_im, "_currentDisplayedPlayerColourSelection", 1);
        _im.LoadPlayerColorsAndShip();
        Assert.Equal("YELLOW BLUE REINOH", Customized());
        // Coop colour two and the coop ship step down.
        _im.ChangeColorDown(1);
        _im.ChangeShipDown();

        RestartIn(GameType.MENU);
        _im.LoadPlayerColorsAndShip();
        // After a restart each selection keeps only its own changes: solo shows CYAN BLUE PHANTOM,
        // coop shows YELLOW RED ARK.
        Assert.Equal("CYAN BLUE PHANTOM", Customized());
        Host.SetField(_im, "_currentDisplayedPlayerColourSelection", 1);
        _im.LoadPlayerColorsAndShip();
        Assert.Equal("YELLOW RED ARK", Customized());

        // Two equal colours fall back to yellow and blue, saved.
        PlayerPrefs.SetInt("SoloColour1", 3);
        // Colours 3 and 3 are refused on load and replaced by 6 and 0 (yellow and blue), and the
        // replacements are saved.
        PlayerPrefs.SetInt("SoloColour2", 3);
        _pm.LoadPlayerSoloColours();
        Assert.Equal(new[] { 6, 0 }, new[] { _pm.CurrentColour1Int, _pm.CurrentColour2Int });
        Assert.Equal(new[] { 6, 0 }, Prefs("SoloColour1", "SoloColour2"));

        // The fusion gradient is the one of the pair, in either order.
        List<string> wrong = new List<string>();
        // All 49 ordered pairs are saved and loaded, and unequal pairs are checked. The loaded
        // fusion's name must be the two base names with the lower index first: for a = 5 and b = 2
        // it must be colour 2's name, an underscore, then colour 5's name. Misses are collected as
        // "a,b=name" so one assertion lists them all.
        for (int a = 0; a < 7; a++)
            for (int b = 0; b < 7; b++)
            {
                _pm.SavePlayerCoopColours(a, b);
                _pm.LoadPlayerCoopColours();
                string got = ((PM.FusionPlayerColor)_pm.CurrentGradientFusionInt).ToString();
                if (a != b && got != (PM.BasePlayerColor)Math.Min(a, b) + "_" + (PM.BasePlayerColor)Math.Max(a, b)) wrong.Add(a + "," + b + "=" + got);
            }
        Assert.Empty(wrong);
    }

    [Fact]
    public void ModsAreKeptPerGameModeAndLoadedByTheRun()
    {
        RestartIn(GameType.MENU);
        // Mods are saved for COOP_COLLECT only.
        Mods mods = new Mods();
        mods.TimeBomb = true;
        mods.CloserCamera = true;
        _pm.SaveMods(ModesList.COOP_COLLECT, mods);

        // A coop collect run loads those mods along with their mode; another mode's mods stay as
        // ten zero values.
        RestartIn(GameType.COOP, GameMode.COLLECT);
        Assert.Equal(ModesList.COOP_COLLECT, _pm.CurrentModsGameMode);
        Assert.True(_pm.CurrentMods.TimeBomb && _pm.CurrentMods.CloserCamera && !_pm.CurrentMods.NoRespawn);
        Assert.Equal(new int[10], _pm.LoadMods(ModesList.COOP_SURVIVAL).ToInts());
    }

    [Fact]
    public void AudioShipAndControlsAreResetToDefaults()
    {
        RestartIn(GameType.MENU);
        // Every setting the five default screens cover is moved off its default: music 10 → 6, FX
        // 10 → 9, colour two and ship up, solo sensitivity up, player two's down, and player one's
        // vibration off.
        _progression.UnlockAllShips();
        _im.LoadPlayerColorsAndShip();
        Repeat(4, _pm.DecreaseMusicVolume);
        _pm.DecreaseFXVolume();
        _im.ChangeColorUp(1);
        _im.ChangeShipUp();
        _pm.IncreaseSensitivityPSolo();
        _pm.DecreaseSensitivityPTwo();
        _im.InitializeControlsOptions();
        _im.TogglePlayerOneVibration();

        Action[] launches = { _im.LaunchDefaultScreenAudio, _im.LaunchDefaultScreenCustomizeShip, _im.LaunchDefaultScreenPlayerSoloControls,
            _im.LaunchDefaultScreenPlayerOneControls, _im.LaunchDefaultScreenPlayerTwoControls };
        // Each screen's question must end in "TO DEFAULT ?" before it is confirmed.
        foreach (Action launch in launches)
        {
            launch();
            Assert.EndsWith("TO DEFAULT ?", T("setToDefaultScreen").text);
            _im.ExecuteSetToDefaultFunction();
        }
        Host.Frames(45);
        // Everything is back to its default: volumes 10, yellow, blue and REINOH, sensitivities 2,
        // BGM at full volume, and player one's vibration on.
        Assert.Equal("10 10 YELLOW BLUE REINOH 2 2 2", Shown("MusicVolume", "FXVolume") + " " + Customized() + " " +
            Shown("SensitivityPlayerSolo", "SensitivityPlayerOne", "SensitivityPlayerTwo"));
        Assert.Equal(1f, _sm.BGMSource.volume, 3);
        Assert.True(Tg("playerOneVibration").isOn);

        RestartIn(GameType.MENU);
        Assert.Equal("10 10", Shown("MusicVolume", "FXVolume"));
        // The defaults are saved as well, with each vibration stored as 1.
        Assert.Equal(new[] { 2, 2, 2, 1, 1, 1 }, Prefs("IPSoloSensitivity", "IPOneSensitivity", "IPTwoSensitivity",
            "IPSoloEnableVibration", "IPOneEnableVibration", "IPTwoEnableVibration"));
    }

    [Fact]
    public void BindingsAndHighscoresAreResetToDefaults()
    {
        RestartIn(GameType.MENU);
        string[] sets = "KeyboardPlayerSolo GamePadPlayerSolo KeyboardPlayer1 GamePadPlayer1 KeyboardPlayer2 GamePadPlayer2".Split(' ');
        // All six binding sets get the same custom keys, and a hard coop survival score of 55 is
        // saved.
        foreach (string set in sets) PlayerPrefsX.SetStringArray("KeyBinding" + set, new[] { "W", "S", "A", "D", "H", "J", "L" });
        GameplayManagerScript.Current_Game_Difficulty hard = GameplayManagerScript.Current_Game_Difficulty.HARD;
        GameManagerScript.Instance.HighScoresManager.SaveScoresInTheList(55f, 0f, GameType.COOP, GameMode.SURVIVAL, hard);
        Assert.Equal(55f, GameManagerScript.Instance.HighScoresManager.GetHighestScore(GameType.COOP, GameMode.SURVIVAL, hard));

        // Each player's keyboard and pad sets, and no other.
        Action[] launches = { _im.LaunchDefaultScreenPlayerSoloBinding, _im.LaunchDefaultScreenPlayerOneBinding, _im.LaunchDefaultScreenPlayerTwoBinding };
        // The sets run keyboard then pad for each player, so j / 2 is set j's player (0 solo, 1
        // one, 2 two). After resetting player i, only later players' sets keep WSADHJL: for i = 1,
        // sets 4 and 5 still hold it, while sets 0 to 3 do not.
        for (int i = 0; i < 3; i++)
        {
            launches[i]();
            _im.ExecuteSetToDefaultFunction();
            for (int j = 0; j < 6; j++)
                Assert.True((string.Concat(PlayerPrefsX.GetStringArray("KeyBinding" + sets[j])) == "WSADHJL") == (j / 2 > i), i + " " + sets[j]);
        }

        // The highscores reset is confirmed, and after a restart the hard coop survival best is 0.
        _im.LaunchDefaultScreenHighscores();
        _im.ExecuteSetToDefaultFunction();
        RestartIn(GameType.MENU);
        Assert.Equal(0f, GameManagerScript.Instance.HighScoresManager.GetHighestScore(GameType.COOP, GameMode.SURVIVAL, hard));
    }

    [Fact]
    public void MissingSettingsGetTheirDefaultsAndSavedOnesAreKept()
    {
        // Some settings are saved with non-default values before the first start.
        PlayerPrefs.SetInt("VolumeMusic", 3);
        PlayerPrefs.SetString("PlayerName", "Zed");
        PlayerPrefs.SetInt("IPSoloSensitivity", 5);
        PlayerPrefs.SetInt("IPTwoEnableVibration", 0);
        PlayerPrefs.SetInt("VideoSetting-SSAO", 0);
        PlayerPrefs.SetInt("SoloColour1", 1);
        PlayerPrefs.SetInt("SoloColour2", 2);
        RestartIn(GameType.MENU);
        // Deleting these two keys between the starts checks that keys missing from an existing
        // save are written again.
        PlayerPrefs.DeleteKey("CoopColour2");
        PlayerPrefs.DeleteKey("VolumeFX");
        RestartIn(GameType.MENU);

        // Kept: music 3, solo sensitivity 5, player two's vibration 0, SSAO 0, and solo colours 1
        // and 2. Filled: FX 10, the other sensitivities 2, the other vibrations and video toggles
        // 1, coop colours 6 and 0, and each death count 0.
        Assert.Equal(new[] { 3, 10, 5, 2, 2, 1, 1, 0, 1, 0, 1, 1, 2, 6, 0, 0, 0, 0 }, Prefs("VolumeMusic", "VolumeFX",
            "IPSoloSensitivity", "IPOneSensitivity", "IPTwoSensitivity", "IPSoloEnableVibration", "IPOneEnableVibration",
            "IPTwoEnableVibration", "VideoSetting-AA", "VideoSetting-SSAO", "VideoSetting-MotionBlur", "SoloColour1", "SoloColour2",
            "CoopColour1", "CoopColour2", "PlayerSoloDeathCount", "PlayerOneDeathCount", "PlayerTwoDeathCount"));
        Assert.Equal("Zed", PlayerPrefs.GetString("PlayerName"));
        // Song info and one key per game mode must also exist; their values are not checked.
        Assert.True(PlayerPrefs.HasKey("SongEnableInfo"));
        foreach (ModesList mode in Enum.GetValues(typeof(ModesList)))
            Assert.True(PlayerPrefs.HasKey(mode.ToString()), mode.ToString());
    }
}
