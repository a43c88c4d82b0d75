using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using STEP = TutorialWorkShopScript.TutorialWSStep;

// The solo and coop basics tutorials: the tutorial manager, its trigger volumes and the ships'
// tutorial control steps, up to the hand-over to a survival run.
public class TutorialTests : GameTest
{
    private static readonly GameplayManagerScript.Current_Game_Type SOLO = GameplayManagerScript.Current_Game_Type.SOLO;
    private static readonly GameplayManagerScript.Current_Game_Type COOP = GameplayManagerScript.Current_Game_Type.COOP;

    private TutorialManagerScript _tutorial;
    private Animator _panels;
    private GameObject _shields;
    private RuntimeAnimatorController _tutorialCamera;
    private List<TutorialWorkShopScript> _volumes;

    // The example's tutorial scene, with one trigger volume per step asked, out of the ships' way:
    // the tests enter them by hand.
    private RunScene Tutorial(GameplayManagerScript.Current_Game_Type type, params STEP[] steps)
    {
        TutorialScene s = new TutorialScene();
        Host.Build(() =>
        {
            s.MakeTutorial(type);
            foreach (STEP step in steps) s.Volume(step, -1000f);
        });
        _tutorial = s.Tutorial;
        _panels = s.Panels;
        _shields = s.ShieldsWS;
        _tutorialCamera = s.TutorialCamera;
        _volumes = s.Volumes;
        Host.Frames(2);
        return s;
    }

    // The ship enters the trigger volume of a step.
    private static void Enter(TutorialWorkShopScript volume, PlayerShipControlScript ship)
    {
        volume.OnTriggerEnter(ship.GetComponent<Collider>());
    }

    // A key pressed once, then the dash's cooldown let by.
    private static void Tap(KeyCode key)
    {
        Host.Tap(key);
        Host.Seconds(0.5f);
    }

    // Runs frames until the panel trigger shows, at most the given seconds; false if it never does.
    private bool WaitFor(string trigger, float seconds)
    {
        for (int i = 0; i < seconds * 60f; i++)
        {
            if (_panels.Triggers.Contains(trigger)) return true;
            Host.Frame();
        }
        return _panels.Triggers.Contains(trigger);
    }

    // The solo move and dash step, played through to the force-shield workshop.
    private void MoveAndDash(RunScene s)
    {
        Enter(_volumes[0], s.Solo);
        Host.Press(KeyCode.Z);
        Host.Frames(5);
        Host.Release();
        Assert.True(WaitFor("ShowDashTutorial", 2.2f));
        for (int i = 0; i < 3; i++) Tap(KeyCode.G);
        Host.Seconds(3.5f);
        Assert.True(_shields.activeSelf);
    }

    // The solo colour step, played through to the end panel.
    private void ChangeColour(RunScene s)
    {
        Enter(_volumes[1], s.Solo);
        Assert.True(WaitFor("ShowChangeColorTutorial1", 2.2f));
        for (int i = 0; i < 3; i++) Tap(KeyCode.J);
        Tap(KeyCode.K);
        Tap(KeyCode.K);
        Assert.True(WaitFor("ShowEnd", 1.2f));
    }

    [Fact]
    public void TheTutorialIsRememberedAndTheSoloShipCannotDie()
    {
        PlayerPrefsX.SetStringArray("KeyBindingKeyboardPlayerSolo", new string[] { "W", "S", "A", "D", "Space", "C", "V" });
        RunScene s = Tutorial(SOLO);
        Assert.Equal("Yes", SecurePlayerPrefs.GetString("HaveLaunchedSoloBasicsTutorial", "password"));
        Assert.False(SecurePlayerPrefs.HasKey("HaveLaunchedCoopBasicsTutorial"));
        // The tutorial teaches the default keys.
        Assert.Equal("Z", PlayerPrefsX.GetStringArray("KeyBindingKeyboardPlayerSolo")[0]);
        Hit(s.Solo);
        Assert.False(s.Solo.IsDead);
        Assert.True(s.Solo.gameObject.activeSelf);

        // Coop: remembered too; a coop ship falls, but the tutorial is no run that ends.
        Restart();
        s = Tutorial(COOP);
        Assert.True(SecurePlayerPrefs.HasKey("HaveLaunchedSoloBasicsTutorial"));
        Assert.Equal("Yes", SecurePlayerPrefs.GetString("HaveLaunchedCoopBasicsTutorial", "password"));
        Hit(s.One);
        Assert.True(s.One.IsDead);
        Host.Seconds(3f);
        Assert.False(s.Gameplay.GameIsOver);
        Assert.True(s.One.IsDead);
        Assert.Equal(0, PlayerPrefs.GetInt("PlayerOneDeathCount"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void MovingAndThreeDashesBringTheShipToTheCentreAndShowTheShields()
    {
        RunScene s = Tutorial(SOLO, STEP.Step1_Move_Dash_Solo);
        int dashes = 0;
        s.Solo.OnPlayerDash += delegate { dashes++; };
        Enter(_volumes[0], s.Solo);
        Host.Frame();
        Assert.Contains("ShowMoveTutorial", _panels.Triggers);
        // Step 1 moves only: no dash yet.
        Tap(KeyCode.G);
        Assert.Equal(0, dashes);
        float y = s.Solo.GetPosition.y - s.LimitUp.position.y;
        Host.Press(KeyCode.Z);
        Host.Frames(5);
        Host.Release();
        Assert.True(s.Solo.GetPosition.y - s.LimitUp.position.y > y);
        Assert.True(WaitFor("ShowDashTutorial", 2.2f));

        Tap(KeyCode.G);
        Tap(KeyCode.G);
        Assert.Equal(2, dashes);
        Assert.DoesNotContain("HideDashTutorial", _panels.Triggers);
        Tap(KeyCode.G);
        Assert.Contains("HideDashTutorial", _panels.Triggers);

        // Two seconds on, the controls go and the ship is brought to the centre; the shields
        // show 1.2 s after.
        Host.Seconds(1.6f);
        Assert.False(_shields.activeSelf);
        for (int i = 0; i < 200 && !_shields.activeSelf; i++) Host.Frame();
        Assert.True(_shields.activeSelf);
        Assert.Equal(s.LimitUp.position.y, _shields.transform.position.y, 3);
        Assert.Equal(_tutorial.CenterPosition.position.x, s.Solo.GetPosition.x, 2);
        Assert.Equal(_tutorial.CenterPosition.position.y, s.Solo.GetPosition.y, 2);
        Host.Press(KeyCode.Q, KeyCode.G);
        Host.Frames(5);
        Host.Release();
        Assert.Equal(3, dashes);
        Assert.Equal(_tutorial.CenterPosition.position.x, s.Solo.GetPosition.x, 2);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TriggerVolumesRunTheOpeningsAndForceTheColours()
    {
        RunScene s = Tutorial(SOLO, STEP.Step0_Opening_Solo, STEP.Step4_ForceShieldColour2, STEP.Step5_ForceShieldColourFusion, STEP.Step3_ForceShieldColour1);
        int dashes = 0;
        s.Solo.OnPlayerDash += delegate { dashes++; };
        float y = s.Solo.GetPosition.y - s.LimitUp.position.y;

        // The opening: the tutorial's camera animation, and the ship pushed up with one dash.
        Enter(_volumes[0], s.Solo);
        Assert.Same(_tutorialCamera, s.CameraAnimator.runtimeAnimatorController);
        Host.Frame();
        Assert.Equal(1f, s.Solo.LeftStickY);
        Assert.True(s.Solo.IsDashing);
        Host.Seconds(0.5f);
        Assert.Equal(1, dashes);
        Assert.Equal(0f, s.Solo.LeftStickY);
        Assert.Equal(PlayerShipControlScript.Dash_Direction.NONE, s.Solo.DashDirection);
        Assert.True(s.Solo.GetPosition.y - s.LimitUp.position.y > y + 6f);
        float at = s.Solo.GetPosition.y - s.LimitUp.position.y;
        Host.Seconds(0.5f);
        Assert.Equal(at, s.Solo.GetPosition.y - s.LimitUp.position.y, 3);

        // The shield volumes force their colour on the ship, and tint it.
        Renderer ship = s.Solo.GetComponent<Renderer>();
        Enter(_volumes[1], s.Solo);
        Assert.Equal(PlayerShipControlScript.Player_Color.COLOUR2, s.Solo.CurrentPlayerColor);
        Assert.Equal(s.GM.ParametersManager.CurrentColour2, ship.material.GetColor("_GlowColor"));
        Enter(_volumes[2], s.Solo);
        Assert.Equal(PlayerShipControlScript.Player_Color.COLOUR_FUSION, s.Solo.CurrentPlayerColor);
        Enter(_volumes[3], s.Solo);
        Assert.Equal(PlayerShipControlScript.Player_Color.COLOUR1, s.Solo.CurrentPlayerColor);
        Assert.Equal(s.GM.ParametersManager.CurrentColour1, ship.material.GetColor("_GlowColor"));

        // Coop: each ship has its opening; only player one's changes the camera animation. The
        // move and dash volume answers player one only, once.
        Restart();
        s = Tutorial(COOP, STEP.Step0_Opening_Coop, STEP.Step1_Move_Dash_Coop);
        float two = s.Two.GetPosition.y;
        Enter(_volumes[0], s.Two);
        Host.Seconds(0.5f);
        Assert.Null(s.CameraAnimator.runtimeAnimatorController);
        Assert.True(s.Two.GetPosition.y > two + 6f);
        Assert.Equal(0f, s.Two.LeftStickY);
        Enter(_volumes[0], s.One);
        Assert.Same(_tutorialCamera, s.CameraAnimator.runtimeAnimatorController);
        Enter(_volumes[1], s.Two);
        Host.Frame();
        Assert.DoesNotContain("ShowMoveTutorial", _panels.Triggers);
        Enter(_volumes[1], s.One);
        Host.Frame();
        Assert.Contains("ShowMoveTutorial", _panels.Triggers);
        Assert.False(_volumes[1].gameObject.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheColourStepWaitsForThreeSwitchesThenTheFusionColour()
    {
        RunScene s = Tutorial(SOLO, STEP.Step1_Move_Dash_Solo, STEP.Step6_ChangeColour);
        MoveAndDash(s);
        Enter(_volumes[1], s.Solo);
        Host.Frame();
        Assert.Equal(0f, s.Gameplay.CameraScrollingMovementSpeed);
        Assert.True(WaitFor("ShowChangeColorTutorial1", 2.2f));

        // Dashes are no colour switches, and the fusion colour is not given yet.
        for (int i = 0; i < 3; i++) Tap(KeyCode.G);
        Tap(KeyCode.K);
        Assert.NotEqual(PlayerShipControlScript.Player_Color.COLOUR_FUSION, s.Solo.CurrentPlayerColor);
        // A switch counts once however long its key is held: two so far.
        Tap(KeyCode.J);
        Host.Press(KeyCode.J);
        Host.Seconds(1f);
        Host.Release();
        Host.Frame();
        Assert.DoesNotContain("ShowChangeColorTutorial2", _panels.Triggers);
        Tap(KeyCode.J);
        Assert.Contains("ShowChangeColorTutorial2", _panels.Triggers);

        Tap(KeyCode.K);
        Assert.Equal(PlayerShipControlScript.Player_Color.COLOUR_FUSION, s.Solo.CurrentPlayerColor);
        Assert.Contains("ShowChangeColorTutorial3", _panels.Triggers);
        Assert.Equal(0f, s.Gameplay.CameraScrollingMovementSpeed);
        Tap(KeyCode.K);
        Assert.Equal(12f, s.Gameplay.CameraScrollingMovementSpeed);
        Assert.Equal("12", s.Left.text);
        Assert.DoesNotContain("ShowEnd", _panels.Triggers);
        Assert.True(WaitFor("ShowEnd", 1.2f));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheEndHandsTheSceneOverToASurvivalRun()
    {
        RunScene s = Tutorial(SOLO, STEP.Step1_Move_Dash_Solo, STEP.Step6_ChangeColour);
        s.GM.ParametersManager.SaveMods(GameplayManagerScript.Game_Modes_List.SOLO_SURVIVAL, new Mods { NoRespawn = true });
        PlayerPrefs.SetInt("CanLaunchIntroInScenes", 1);
        MoveAndDash(s);
        ChangeColour(s);

        // The end panel waits for Return: a dash does not close it.
        Tap(KeyCode.G);
        Host.Seconds(1f);
        Assert.DoesNotContain("HideEnd", _panels.Triggers);
        Host.Tap(KeyCode.Return);
        Assert.Contains("HideEnd", _panels.Triggers);
        Host.Seconds(4.8f);
        Assert.Equal(GameplayManagerScript.Current_Game_Mode.TUTORIAL, s.Gameplay.CurrentGameMode);
        Assert.False(s.WSM.gameObject.activeSelf);
        Host.Seconds(0.3f);

        Assert.Equal(GameplayManagerScript.Current_Game_Mode.SURVIVAL, s.Gameplay.CurrentGameMode);
        Assert.True(s.GM.ParametersManager.CurrentMods.NoRespawn);
        Assert.Same(_tutorialCamera, s.CameraAnimator.runtimeAnimatorController);
        Assert.Equal(0, PlayerPrefs.GetInt("CanLaunchIntroInScenes"));
        Assert.Equal(8f, s.Gameplay.CameraScrollingMovementSpeed);
        Assert.Equal("8", s.Left.text);
        Assert.True(s.WSM.gameObject.activeSelf);

        // The workshops come, the clock runs and the speed rises; the ship has all its controls
        // back and can die, which ends the run.
        Host.Frames(15);
        Assert.True(s.Gameplay.CanPause);
        Assert.Contains(s.Workshops, w => w.gameObject.activeSelf);
        float time = s.Gameplay.CurrentTime;
        Host.Seconds(10f);
        Assert.InRange(s.Gameplay.CurrentTime - time, 9.9f, 10.1f);
        Assert.Equal(s.Gameplay.CurrentTime.ToString("F2"), s.Right.text);
        Assert.Equal(10f, s.Gameplay.CameraScrollingMovementSpeed);
        Assert.Equal(PlayerShipControlScript.Player_Color.COLOUR2, s.Solo.CurrentPlayerColor);
        Tap(KeyCode.J);
        Assert.Equal(PlayerShipControlScript.Player_Color.COLOUR1, s.Solo.CurrentPlayerColor);
        Tap(KeyCode.K);
        Assert.Equal(PlayerShipControlScript.Player_Color.COLOUR_FUSION, s.Solo.CurrentPlayerColor);
        Hit(s.Solo);
        Assert.True(s.Gameplay.GameIsOver);
        Assert.Equal(1, s.Gameplay.TotalBonusAdded);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheCoopStepsRunInTurn()
    {
        RunScene s = Tutorial(COOP, STEP.Step1_Move_Dash_Coop, STEP.Step2_Fusion, STEP.Step3_Life);

        // Move and dash: the moves of both ships add up (player two alone here); G dashes both
        // ships, and six dashes end the step.
        Enter(_volumes[0], s.One);
        Host.Press(KeyCode.Z);
        Host.Frames(10);
        Host.Release();
        Assert.True(WaitFor("ShowDashTutorial", 2.2f));
        Tap(KeyCode.G);
        Tap(KeyCode.G);
        Assert.DoesNotContain("HideDashTutorial", _panels.Triggers);
        Tap(KeyCode.G);
        Assert.Contains("HideDashTutorial", _panels.Triggers);
        Host.Seconds(3.3f);
        Assert.Equal(s.LimitUp.position.y - 14f, s.One.GetPosition.y, 2);
        Assert.Equal(s.One.GetPosition.x + 4f, s.Two.GetPosition.x, 2);

        // Fusion: the band stops; the ships must come close and call, then wait fused through
        // the panels, then split.
        Enter(_volumes[1], s.Two);
        Host.Frame();
        Assert.Equal(0f, s.Gameplay.CameraScrollingMovementSpeed);
        Assert.True(WaitFor("ShowFusionTutorial1", 2.2f));
        Host.Press(KeyCode.J);
        Host.Frame();
        Assert.False(s.Gameplay.IsFusionned);
        Host.Press(KeyCode.RightArrow, KeyCode.Q);
        Host.Seconds(0.1f);
        Host.Tap(KeyCode.J);
        Assert.True(s.Gameplay.IsFusionned);
        Assert.True(WaitFor("ShowFusionTutorial2", 0.1f));
        Tap(KeyCode.J);
        Assert.True(s.Gameplay.IsFusionned);
        Assert.True(WaitFor("ShowFusionTutorial5", 18.1f));
        Tap(KeyCode.J);
        Assert.False(s.Gameplay.IsFusionned);
        Host.Seconds(2f);
        Assert.Equal(12f, s.Gameplay.CameraScrollingMovementSpeed);
        Assert.Equal("12", s.Left.text);
        Assert.Contains("HideFusionTutorial5", _panels.Triggers);

        // Life: only player two can fall now; player one takes the life item to bring it back.
        Hit(s.One);
        Hit(s.Two);
        Assert.False(s.One.IsDead);
        Assert.True(s.Two.IsDead);
        Enter(_volumes[2], s.One);
        Assert.True(WaitFor("ShowLifeTutorial", 2.2f));
        Assert.True(s.LifeItem.IsActive);
        Assert.Equal(s.One.GetPosition.y + 5f, s.LifeItem.transform.position.y, 2);
        Host.Seconds(4f);
        Assert.DoesNotContain("ShowEnd", _panels.Triggers);
        s.LifeItem.SendMessage("OnTriggerEnter", s.One.GetComponent<Collider>());
        Assert.False(s.Two.IsDead);
        Assert.True(WaitFor("ShowEnd", 3.1f));

        // The end: a dash does not close it, Return does; then a coop survival run.
        Tap(KeyCode.G);
        Assert.DoesNotContain("HideEnd", _panels.Triggers);
        Host.Tap(KeyCode.Return);
        Host.Seconds(5.1f);
        Assert.Equal(GameplayManagerScript.Current_Game_Mode.SURVIVAL, s.Gameplay.CurrentGameMode);
        Assert.Equal(GameplayManagerScript.Game_Modes_List.COOP_SURVIVAL, s.GM.ParametersManager.CurrentModsGameMode);
        Host.Frames(15);
        float x = s.One.GetPosition.x;
        Host.Press(KeyCode.LeftArrow);
        Host.Seconds(0.1f);
        Host.Release();
        Assert.True(s.One.GetPosition.x < x - 0.5f);
        Hit(s.One);
        Assert.True(s.One.IsDead);
        Assert.False(s.Gameplay.GameIsOver);
        Hit(s.Two);
        Assert.True(s.Gameplay.GameIsOver);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheSoloTutorialPlaysFromTheChoiceToTheRunsEndAndBackToTheMenu()
    {
        // The example's scenes, the ship meeting the volumes, shields and obstacles as the band scrolls.
        Scenes.RegisterAll();
        Application.LoadLevel(Scenes.TutorialSelectScene);
        Host.Frames(2);
        Host.Tap(KeyCode.Return);
        Host.Seconds(10f);
        Assert.Equal("Solo_Tuto", Application.loadedLevelName);
        _panels = Object.FindObjectOfType<TutorialManagerScript>()._tutorialUIAnimator;
        GameplayManagerScript gameplay = GameManagerScript.Instance.GameplayManager;

        Assert.True(WaitFor("ShowMoveTutorial", 3f));
        Host.Press(KeyCode.Z);
        Host.Frames(5);
        Host.Release();
        Assert.True(WaitFor("ShowDashTutorial", 3f));
        for (int i = 0; i < 3; i++) Tap(KeyCode.G);
        // The shields' workshop: the last volume before the colour step gives the fusion colour.
        Assert.True(WaitFor("ShowChangeColorTutorial1", 12f));
        Assert.Equal(PlayerShipControlScript.Player_Color.COLOUR_FUSION, gameplay.PlayerSolo.CurrentPlayerColor);
        foreach (KeyCode key in new KeyCode[] { KeyCode.J, KeyCode.J, KeyCode.J, KeyCode.K, KeyCode.K }) Tap(key);
        Assert.True(WaitFor("ShowEnd", 2f));
        Host.Tap(KeyCode.Return);

        // The survival run: the ship left in the middle runs into the first workshop's block.
        Host.Seconds(6f);
        Assert.Equal(GameplayManagerScript.Current_Game_Mode.SURVIVAL, gameplay.CurrentGameMode);
        Assert.False(gameplay.GameIsOver);
        for (int i = 0; i < 600 && !gameplay.GameIsOver; i++) Host.Frame();
        Assert.True(gameplay.PlayerSolo.IsDead);
        Host.Seconds(4f);
        Assert.Equal(gameplay.CurrentTime.ToString("F2") + " Sec", GameObject.Find("Score").GetComponent<Text>().text);

        // The mods notice, then the title screen button under Retry.
        Host.Tap(KeyCode.Return);
        Host.Seconds(0.5f);
        Tap(KeyCode.DownArrow);
        Host.Tap(KeyCode.Return);
        Host.Seconds(6.5f);
        Assert.Equal("Main_Menu", Application.loadedLevelName);
        Assert.Empty(Host.Exceptions);
    }
}
