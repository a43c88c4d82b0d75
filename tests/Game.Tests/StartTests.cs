/*
 * Runs the game's registered scenes through their first seconds. TheGameStarts loads level 0,
 * checks the defaults a first launch writes, and times the switch to the tutorial choice. It then
 * restarts with unlocked ships and a launched tutorial and expects level 1 instead.
 * TheMainMenuComesUp loads level 1 directly, checks that every manager points back to one
 * GameManagerScript, and drives the start screen with Return and then with a pad's Start. Each
 * test ends by checking that no exception was raised.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XInputDotNetPure;
using Xunit;

// The start: the intro with the first-launch set-up, then the tutorial choice or the main menu, whose start screen
// waits for the player. The scenes are the example program's (example/Scenes.cs).
public class StartTests : GameTest
{
    /// <summary>
    /// GameObject.Find returns null when no active object has the name, so GetComponent would then
    /// throw.
    /// </summary>
    private static Text Shown(string name)
    {
        return GameObject.Find(name).GetComponent<Text>();
    }

    [Fact]
    public void TheGameStarts()
    {
        Scenes.RegisterAll();
        Application.LoadLevel(0);
        Host.Frames(2);

        // The intro runs.
        Assert.Equal(0, Application.loadedLevel);
        // The intro's animator received the Start trigger, and its audio is playing.
        Animator intro = GameObject.Find("IntroManager").GetComponent<Animator>();
        Assert.Equal("Start", intro.LastTrigger);
        Assert.True(intro.GetComponent<AudioSource>().isPlaying);

        // A first launch: every default is saved.
        GameManagerScript gameManager = GameManagerScript.Instance;
        // During the first launch the flag reads "Yes"; the later launch below expects "Nope".
        Assert.Equal("Yes", SecurePlayerPrefs.GetString("IsFirstLaunch", "password"));
        // Every scene is locked except those whose names end in _EASY, and all four ships are
        // locked.
        foreach (GameplayManagerScript.Scene_Name scene in Enum.GetValues(typeof(GameplayManagerScript.Scene_Name)))
            Assert.Equal(!scene.ToString().EndsWith("_EASY"), gameManager.ProgressionManager.CheckIfSceneIsLocked(scene));
        Assert.Equal(new bool[] { true, true, true, true }, gameManager.ProgressionManager.ShipLocksInfoList);
        // Player one's keyboard set uses the arrow keys; every other set starts with Z S Q D; all
        // six share G J K.
        Assert.Equal(new string[] { "Up", "Down", "Left", "Right", "G", "J", "K" }, PlayerPrefsX.GetStringArray("KeyBindingKeyboardPlayer1"));
        foreach (string key in new string[] { "KeyBindingKeyboardPlayerSolo", "KeyBindingKeyboardPlayer2", "KeyBindingGamePadPlayerSolo", "KeyBindingGamePadPlayer1", "KeyBindingGamePadPlayer2" })
            Assert.Equal(new string[] { "Z", "S", "Q", "D", "G", "J", "K" }, PlayerPrefsX.GetStringArray(key));
        Assert.Equal(10, PlayerPrefs.GetInt("VolumeMusic"));
        Assert.Equal(10, PlayerPrefs.GetInt("VolumeFX"));
        foreach (string key in new string[] { "SoloColour1", "CoopColour1" })
            Assert.Equal(6, PlayerPrefs.GetInt(key));
        // The -1 fallback makes a missing key fail instead of reading as 0.
        foreach (string key in new string[] { "SoloColour2", "CoopColour2" })
            Assert.Equal(0, PlayerPrefs.GetInt(key, -1));
        // Each game mode has saved mods, with the time bomb off.
        foreach (GameplayManagerScript.Game_Modes_List mode in Enum.GetValues(typeof(GameplayManagerScript.Game_Modes_List)))
        {
            Assert.True(PlayerPrefs.HasKey(mode.ToString()));
            Assert.False(gameManager.ParametersManager.LoadMods(mode).TimeBomb);
        }
        Assert.Equal("Player", PlayerPrefs.GetString("PlayerName"));

        // The tutorial choice comes after the intro's 14 s, not before.
        Host.Seconds(13.9f);
        // At 13.9 s it is still level 0; 0.2 s later, past 14 s, the tutorial select scene is
        // loaded.
        Assert.Equal(0, Application.loadedLevel);
        Host.Seconds(0.2f);
        Assert.Equal(Scenes.TutorialSelectScene, Application.loadedLevelName);

        // A later launch, once a tutorial was launched: the saved progress stays and the main menu comes next.
        gameManager.ProgressionManager.UnlockAllShips();
        // Ships are unlocked and the tutorial marked as launched before the restart, so the second
        // launch must keep both.
        SecurePlayerPrefs.SetString("HaveLaunchedSoloBasicsTutorial", "Yes", "password");
        Restart();
        Scenes.RegisterAll();
        Application.LoadLevel(0);
        Host.Frames(2);
        Assert.Equal("Nope", SecurePlayerPrefs.GetString("IsFirstLaunch", "password"));
        // Ships stay unlocked, and after 14.1 s level 1, the main menu, comes up instead of the
        // tutorial choice.
        Assert.Equal(new bool[] { false, false, false, false }, GameManagerScript.Instance.ProgressionManager.ShipLocksInfoList);
        Host.Seconds(14.1f);
        Assert.Equal(1, Application.loadedLevel);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheMainMenuComesUp()
    {
        Scenes.RegisterAll();
        Application.LoadLevel(1);
        Host.Frame();

        // Every subsystem is joined to the scene's game manager, and the options show the defaults just checked.
        GameManagerScript gameManager = GameManagerScript.Instance;
        // Loaded directly, level 1 is a MENU scene; the Steamworks manager's link back is read
        // through its private field.
        Assert.Equal(GameplayManagerScript.Current_Game_Type.MENU, gameManager.GameplayManager.CurrentGameType);
        Assert.Same(gameManager, gameManager.SoundManager.GameManager);
        Assert.Same(gameManager, gameManager.InterfaceManager.GameManager);
        Assert.Same(gameManager, gameManager.GameplayManager.GameManager);
        Assert.Same(gameManager, gameManager.ParametersManager.GameManager);
        Assert.Same(gameManager, gameManager.KeyBindingManager.GameManager);
        Assert.Same(gameManager, gameManager.HighScoresManager.GameManager);
        Assert.Same(gameManager, gameManager.ProgressionManager.GameManager);
        Assert.Same(gameManager, gameManager.NotificationManager.GameManager);
        Assert.Same(gameManager, Host.GetField(gameManager.SteamworksManager, "_gameManager"));
        Assert.Equal("10", Shown("CurrentMusicVolumeText").text);
        Assert.Equal("10", Shown("CurrentFXVolumeText").text);

        // The start screen waits; Return clicks the title button once, which greets the player.
        Button title = GameObject.Find("TitleScreenButton").GetComponent<Button>();
        // A listener counts clicks on the title button, so the test sees a click however it is
        // made.
        int clicks = 0;
        title.onClick.AddListener(delegate { clicks++; });
        // For 2 s without input nothing is clicked and no welcome is shown.
        Host.Seconds(2f);
        Assert.Equal(0, clicks);
        Assert.Equal("", Shown("WelcomeUserText").text);
        // Return clicks once, and the welcome names the saved "Player" with two spaces before the
        // bold name; a second Return adds no click.
        Host.Tap(KeyCode.Return);
        Host.Seconds(0.2f);
        Assert.Equal(1, clicks);
        Assert.Equal("Welcome back  <b>Player</b>", Shown("WelcomeUserText").text);
        Host.Tap(KeyCode.Return);
        Host.Seconds(0.2f);
        Assert.Equal(1, clicks);

        // A pad's Start does the same.
        Restart();
        // Pad one is connected before the scene loads, so the start screen reports it as
        // connected.
        GamePad.Connect(PlayerIndex.One);
        Scenes.RegisterAll();
        Application.LoadLevel(1);
        Host.Frames(2);
        Assert.Equal("GAMEPAD ONE CONNECTED", Shown("GamePadConnectionHintText").text);
        // Start is held for one frame and then released; the welcome follows as it did with
        // Return.
        GamePad.Press(PlayerIndex.One, "START");
        Host.Frame();
        GamePad.Release(PlayerIndex.One, "START");
        Host.Seconds(0.2f);
        Assert.Equal("Welcome back  <b>Player</b>", Shown("WelcomeUserText").text);
        Assert.Empty(Host.Exceptions);
    }
}
