using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using Xunit;

// Runs: the start, the band and its speed, the workshops, pause, the run's end and retry.
public class RunTests : GameTest
{
    private static readonly GameplayManagerScript.Current_Game_Type SOLO = GameplayManagerScript.Current_Game_Type.SOLO;
    private static readonly GameplayManagerScript.Current_Game_Mode SURVIVAL = GameplayManagerScript.Current_Game_Mode.SURVIVAL;

    [Fact]
    public void ARunStarts()
    {
        RunScene s = RunScene.Build(SOLO, SURVIVAL, 3);
        Host.Frames(3);
        Assert.False(s.Gameplay.CanPause);
        bool loaded = false;
        float top = 0f;
        s.WSM.OnLoadingFinished += delegate { loaded = true; top = s.LimitUp.position.y; };
        Host.Frames(12);

        Assert.Empty(Host.Exceptions);
        Assert.True(loaded);
        Assert.Contains("FadeOut", s.BlackPanel.Triggers);
        Assert.Contains("FadeIn", s.HUD.Triggers);
        Assert.True(s.Gameplay.CanPause);
        Assert.Equal(top + 10f, s.Workshops.Find(w => w.gameObject.activeSelf).transform.position.y, 3);
        float t = s.Gameplay.CurrentTime;
        Host.Seconds(1f);
        Assert.InRange(s.Gameplay.CurrentTime - t, 0.95f, 1.05f);
    }

    [Fact]
    public void TheBandScrollsAndSpeedsUpInSteps()
    {
        RunScene s = RunScene.Build(SOLO, SURVIVAL, 3);
        Host.Frames(15);
        float top = s.LimitUp.position.y, shipY = s.Solo.GetPosition.y;
        Host.Seconds(1f);
        Assert.Equal(6f, s.LimitUp.position.y - top, 1);
        Assert.Equal(6f, s.Solo.GetPosition.y - shipY, 1);

        // Every 10 s of run the speed rises by 2 (shown on the HUD); PreventSpeedUp holds it.
        Host.Seconds(9.5f);
        Assert.Equal(8f, s.Gameplay.CameraScrollingMovementSpeed);
        Assert.Equal(1, s.Gameplay.SpeedUpAmount);
        Assert.Equal("8", s.Left.text);
        s.Gameplay.PreventSpeedUp = true;
        Host.Seconds(10f);
        Assert.Equal(8f, s.Gameplay.CameraScrollingMovementSpeed);
        Assert.Equal(s.Gameplay.CurrentTime.ToString("F2"), s.Right.text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void WorkshopsChainWithTheirGapsAndWeights()
    {
        Random.InitState(1);
        RunScene s = RunScene.Build(SOLO, SURVIVAL, 5);
        for (int i = 0; i < 5; i++) Host.SetField(s.Workshops[i], "_gapAfter", 3f + i);
        // Workshop 3 joins after 20 s; workshop 4 joins at once and leaves before the first pick.
        s.Workshops[3].StageList.Add(new WorkShopStage { Type = WorkShopStage.StageType.INVOKE, Time = 20f });
        s.Workshops[4].StageList.Add(new WorkShopStage { Type = WorkShopStage.StageType.INVOKE, Time = 0f });
        s.Workshops[4].StageList.Add(new WorkShopStage { Type = WorkShopStage.StageType.REMOVE, Time = 0.05f });

        // Each placement: the workshop and where it went.
        List<WorkShopScript> placed = new List<WorkShopScript>();
        List<float> ys = new List<float>();
        float[] seen = new float[5];
        for (int f = 0; f < 60 * 40; f++)
        {
            Host.Frame();
            for (int i = 0; i < 5; i++)
            {
                float y = s.Workshops[i].transform.position.y;
                if (s.Workshops[i].gameObject.activeSelf && y > -500f && seen[i] != y) { placed.Add(s.Workshops[i]); ys.Add(y); }
                seen[i] = y;
            }
            if (f == 60 * 19) Assert.DoesNotContain(s.Workshops[3], s.WSM.InvokableWSScriptList);
        }
        Assert.Empty(Host.Exceptions);
        Assert.Contains(s.Workshops[3], s.WSM.InvokableWSScriptList);
        Assert.DoesNotContain(s.Workshops[4], s.WSM.InvokableWSScriptList);
        Assert.DoesNotContain(s.Workshops[4], placed);
        Assert.True(placed.Count >= 6);
        int[] picks = new int[5];
        for (int i = 1; i < placed.Count; i++)
        {
            // Another workshop than the two before, right after the last one's end and its gap.
            Assert.NotEqual(placed[i - 1], placed[i]);
            if (i > 1) Assert.NotEqual(placed[i - 2], placed[i]);
            Assert.Equal(ys[i - 1] + 20f + placed[i - 1].GapAfter, ys[i], 3);
            picks[s.Workshops.IndexOf(placed[i])]++;
        }
        // Each pick lowers the weight by 10; the weights are saved when the scene goes.
        for (int i = 0; i < 3; i++) Assert.Equal(100 - 10 * picks[i], s.Workshops[i].Weight);
        Host.RegisterScene(2, "Other", () => { });
        Application.LoadLevel(2);
        Host.Frame();
        RunScene next = RunScene.Build(SOLO, SURVIVAL, 5);
        Host.Frames(15);
        for (int i = 0; i < 3; i++) Assert.Equal(100 - 10 * picks[i], next.Workshops[i].Weight);
    }

    [Fact]
    public void PauseStopsTheRunAndResumes()
    {
        RunScene s = RunScene.Build(SOLO, SURVIVAL, 3);
        Host.Frames(15);
        Host.Tap(KeyCode.Escape);
        Assert.True(s.Gameplay.IsPaused);
        Assert.Contains("Show", s.Pause.Triggers);
        float time = s.Gameplay.CurrentTime, top = s.LimitUp.position.y;
        Host.Seconds(1f);
        Host.Tap(KeyCode.Escape);
        Assert.True(s.Gameplay.IsPaused);
        Assert.Equal(time, s.Gameplay.CurrentTime);
        Assert.Equal(top, s.LimitUp.position.y);

        s.Gameplay.Pause();
        Assert.False(s.Gameplay.IsPaused);
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("Hide", s.Pause.Triggers);
        Host.Seconds(1f);
        Assert.True(s.Gameplay.CurrentTime > time + 0.9f);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheRunEndsWhenNoShipIsLeft()
    {
        RunScene s = RunScene.Build(SOLO, SURVIVAL, 3);
        Host.Frames(15);
        int overs = 0;
        s.Gameplay.OnGameOver += delegate { overs++; };
        s.Gameplay.CurrentTime = 150f;
        RunScene.Hit(s.Solo);

        Assert.True(s.Gameplay.GameIsOver);
        Assert.Equal(1, overs);
        Assert.Equal(0f, s.Gameplay.CameraScrollingMovementSpeed);
        Assert.Equal(1, PlayerPrefs.GetInt("PlayerSoloDeathCount"));
        Assert.Contains("ShakeHigh", s.CameraAnimator.Triggers);
        Assert.Equal(1, RunScene.Playing(s.DestructionParticles));
        Assert.False(s.Solo.gameObject.activeSelf);
        float top = s.LimitUp.position.y, time = s.Gameplay.CurrentTime;
        Host.Seconds(2f);
        Assert.Equal(top, s.LimitUp.position.y);
        Assert.Equal(time, s.Gameplay.CurrentTime);

        // The time is the first score of its board; 150 s unlocks the normal difficulty and a ship.
        Assert.Equal(0, s.Gameplay.HighscoreIndex);
        s.GM.HighScoresManager.LoadHighScoresList(SOLO, SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.EASY);
        Assert.Equal(time, s.GM.HighScoresManager.CurrentLoadedHighScoreList[0].Score);
        Assert.False(s.GM.ProgressionManager.CheckIfSceneIsUnlocked(GameplayManagerScript.Scene_Name.SOLO_SURVIVAL_NORMAL));
        Assert.False(s.GM.ProgressionManager.ShipLocksInfoList[(int)ProgressionManagerScript.ShipLocks.PHANTOM]);
        Assert.Contains("ShowSceneUnlockNotification", s.NotificationPanel.Triggers);
        Assert.Contains("Show", s.RunEnd.Triggers);
        Assert.StartsWith("<b>NEW RECORD !</b>", s.Place.text);
        Assert.Equal(time.ToString("F2") + " Sec", s.Score.text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void RetryReloadsTheRunOnceAllowed()
    {
        PlayerPrefs.SetInt("HaveLaunchedModsTutorial", 1);
        RunScene s = null;
        Host.RegisterScene(4, "Solo_Survival_Easy", () => s = new RunScene().Make(SOLO, SURVIVAL, 3));
        Application.LoadLevel(4);
        Host.Frames(15);
        RunScene first = s;
        first.GM.ExecuteReloadLevel();
        Host.Frames(3);
        Assert.Same(first, s);

        RunScene.Hit(s.Solo);
        Host.Seconds(1f);
        first.GM.ExecuteReloadLevel();
        Host.Frames(3);
        Assert.NotSame(first, s);
        Assert.False(s.Gameplay.GameIsOver);

        // The async retry loads the scene named after the run.
        RunScene second = s;
        RunScene.Hit(s.Solo);
        Host.Seconds(1f);
        second.GM.ExecuteReloadLevelAsync();
        Host.Frames(10);
        Assert.NotSame(second, s);
        Assert.Equal("Solo_Survival_Easy", Application.loadedLevelName);
        Assert.Empty(Host.Exceptions);
    }

}

// The objects of a game scene (a run) that its scripts look up: the managers GameManagerScript
// joins, the scrolling band, the ships, the HUD and menus, and workshops (each with its loading
// trigger 5 units up and its end 20 up; in collect, a small and a big orb of colour 1 and a small
// fusion orb).
class RunScene
{
    public GameManagerScript GM;
    public GameplayManagerScript Gameplay;
    public WorkShopManagerScript WSM;
    public OrbPoolManagerScript Orbs;
    public LifeItemScript LifeItem;
    public List<WorkShopScript> Workshops = new List<WorkShopScript>();
    public PlayerShipControlScript Solo, One, Two, Fusion;
    public Transform LimitUp, LimitDown, DashParticles, DestructionParticles, FusionParticles, ColourParticles;
    public Animator BlackPanel, HUD, Pause, RunEnd, CameraAnimator, NotificationPanel;
    public Text Left, Right, Place, Score, PointsHint;
    public List<LifeCountToggleUIScript> LifeMarks = new List<LifeCountToggleUIScript>();

    public static RunScene Build(GameplayManagerScript.Current_Game_Type type, GameplayManagerScript.Current_Game_Mode mode, int workshops)
    {
        RunScene s = new RunScene();
        Host.Build(() => s.Make(type, mode, workshops));
        return s;
    }

    // How many pooled particles of a folder are playing.
    public static int Playing(Transform folder)
    {
        int n = 0;
        for (int i = 0; i < folder.childCount; i++) if (folder.GetChild(i).gameObject.activeSelf) n++;
        return n;
    }

    // An obstacle tagged "Obstacle" touches the ship.
    public static void Hit(PlayerShipControlScript ship)
    {
        GameObject wall = new GameObject("Wall");
        wall.tag = "Obstacle";
        ship.SendMessage("OnTriggerEnter", wall.AddComponent<BoxCollider>());
    }

    private static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        T c = go.AddComponent<T>();
        for (int i = 0; i + 1 < fields.Length; i += 2) Host.SetField(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    private static GameObject Go(string name, Transform parent = null, float y = 0f)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.position = new Vector3(0f, y, 0f);
        return go;
    }

    private static T Ui<T>(string name, ref T field) where T : Component { return field = Ui<T>(name); }
    private static T Ui<T>(string name) where T : Component { return Go(name).AddComponent<T>(); }

    // A particle prefab (the stand-in has no assets: an object of the scene, left alone); the
    // dash streak has its four particle systems.
    private static GameObject Particle(string name, bool streak = false)
    {
        GameObject go = Go(name);
        go.AddComponent<MeshRenderer>();
        ParticlePlayground.PlaygroundParticlesC pp = go.AddComponent<ParticlePlayground.PlaygroundParticlesC>();
        List<ParticleSystem> systems = new List<ParticleSystem>();
        for (int i = 0; streak && i < 4; i++) systems.Add(Ui<MeshRenderer>("System").gameObject.AddComponent<ParticleSystem>());
        if (streak) Add<ParticleDashStreakScript>(go, "_particleSystemList", systems, "_PPScript", pp);
        else Add<ParticleScript>(go, "_PPScript", pp);
        return go;
    }

    private static PlayerShipControlScript Ship(string tag, PlayerShipControlScript.Player_ID id, float x)
    {
        GameObject go = Go(tag);
        go.tag = tag;
        go.transform.position = new Vector3(x, 0f, 0f);
        go.AddComponent<MeshRenderer>();
        go.AddComponent<BoxCollider>();
        return Add<PlayerShipControlScript>(go, "_playerID", id, "_shipRenderers", new List<Renderer>());
    }

    public RunScene Make(GameplayManagerScript.Current_Game_Type type, GameplayManagerScript.Current_Game_Mode mode, int workshopCount)
    {
        Go("EventSystem").AddComponent<EventSystem>();
        // The band: the scroller carries the camera and both limits.
        Transform scroller = Go("Scroller").transform;
        LimitUp = Go("LimitUp", scroller, 10f).transform;
        LimitDown = Go("LimitDown", scroller, -10f).transform;
        GameObject cam = Go("Main Camera", scroller);
        cam.AddComponent<SSAOPro>(); cam.AddComponent<AntialiasingAsPostEffect>(); cam.AddComponent<AmplifyMotionEffect>();
        CameraManagerScript camera = Add<CameraManagerScript>(Go("CameraManager"), "_scrollingHandlerTransform", scroller,
            "_mainCameraTransform", cam.transform, "_mainCameraAnimator", CameraAnimator = cam.AddComponent<Animator>());

        if (type == GameplayManagerScript.Current_Game_Type.SOLO)
            Solo = Ship("Player_Solo", PlayerShipControlScript.Player_ID.PLAYER_SOLO, 0f);
        else
        {
            One = Ship("Player_Coop_One", PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE, -4f);
            Two = Ship("Player_Coop_Two", PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO, 4f);
            Fusion = Ship("Player_Coop_Fusion", PlayerShipControlScript.Player_ID.PLAYER_COOP_FUSION, 0f);
            GameObject life = Go("LifeItem");
            life.AddComponent<MeshRenderer>();
            LifeItem = Add<LifeItemScript>(life, "_PPScript", Go("LifeParticle", life.transform).AddComponent<ParticlePlayground.PlaygroundParticlesC>());
        }
        Gameplay = Add<GameplayManagerScript>(Go("GameplayManager"), "_currentGameType", type, "_currentGameMode", mode,
            "_limitUp", LimitUp, "_limitDown", LimitDown, "_playerSolo", Solo, "_playerCoopOne", One, "_playerCoopTwo", Two,
            "_playerCoopFusion", Fusion, "_linkedLifeItem", LifeItem, "_cameraScrollingMovementSpeed", 6f, "_speedUpDelay", 10f,
            "_speedUpValue", 2f, "_maxSpeedUpAmount", 3, "_respawnDelay", 1f, "_runEndMenuDelay", 0.5f,
            "_mobileWallMoveSpeed", 2f, "_mobileWallMoveSpeedMultiplyer", 0.5f, "_spinningBlockSpinTime", 2f, "_spinningBlockSpinTimeMultiplyer", 0.1f,
            "_helixSpinTime", 4f, "_helixSpinTimeMultiplyer", 0.2f, "_fusionBlockMoveSpeed", 2f, "_fusionBlockFusionSpeed", 10f);

        List<Color> colours = new List<Color> { Color.blue, Color.cyan, Color.green, Color.grey, Color.magenta, Color.red, Color.yellow };
        List<Gradient> gradients = new List<Gradient>(), fusions = new List<Gradient>();
        for (int i = 0; i < 21; i++) fusions.Add(new Gradient());
        gradients.AddRange(fusions.GetRange(0, 7));
        ParametersManagerScript parameters = Add<ParametersManagerScript>(Go("ParametersManager"), "_colourList", colours,
            "_baseGradientList", gradients, "_FusionGradientList", fusions);
        SoundManagerScript sound = Add<SoundManagerScript>(Go("SoundManager"), "_BGMSource", Ui<AudioSource>("BGM"));

        // The HUD and the menus of a run.
        for (int i = 0; i < 3; i++)
        {
            GameObject mark = Go("LifeMark");
            LifeMarks.Add(Add<LifeCountToggleUIScript>(mark, "_checkMark", Go("Check", mark.transform).AddComponent<Image>()));
        }
        Add<InterfaceManagerScript>(Go("InterfaceManager"), "_transitionBlackPanelAnimator", Ui("BlackPanel", ref BlackPanel),
            "_HUDAnimator", Ui("HUD", ref HUD), "_pauseMenuAnimator", Ui("PauseMenu", ref Pause), "_runEndMenuAnimator", Ui("RunEnd", ref RunEnd),
            "_backgroundPanelAnimator", Ui<Animator>("Background"), "_collectHUDAnimator", Ui<Animator>("CollectHUD"),
            "_lifeCountHUDAnimator", Ui<Animator>("LifeHUD"), "_currentLeftHUDDataText", Ui("Left", ref Left),
            "_currentRightHUDDataText", Ui("Right", ref Right), "_runEndPlaceText", Ui("Place", ref Place), "_runEndFinalScoreText", Ui("Score", ref Score),
            "_runEndPlayerNameText", Ui<Text>("Name"), "_runEndPlayerNameInputFieldText", Ui<Text>("NameField"), "_runEndPlayerDeathCountText", Ui<Text>("Deaths"),
            "_pointsIncrementText", new List<Text> { Ui("Points", ref PointsHint) },
            "_pointsIncrementAnimator", new List<Animator> { Ui<Animator>("P0"), Ui<Animator>("P1"), Ui<Animator>("P2") },
            "_lifeCountToggle", LifeMarks, "_HUDCanvas", Ui<Canvas>("HUDCanvas"), "_MenuRootCanvas", Ui<CanvasGroup>("MenuRoot"),
            "_menuCanvasGroups", new List<CanvasGroup>(), "_pauseMenuFirstSelectedButton", Ui<Button>("Resume"),
            "_runEndMenuFirstSelectedButton", Ui<Button>("Retry"));
        Pause.gameObject.AddComponent<CanvasGroup>();
        RunEnd.gameObject.AddComponent<CanvasGroup>();
        NotificationManagerScript notification = Add<NotificationManagerScript>(Go("NotificationManager"), "_sceneUnlockedNotificationText", Ui<Text>("Scene"),
            "_shipUnlockedNotificationText", Ui<Text>("Ship"), "_notificationPanelAnimator", Ui("Notification", ref NotificationPanel),
            "_shipUnlockImage", Ui<Image>("ShipImage"), "_shipUnlockSpriteList", new List<Sprite>());

        Transform others = Go("Particles").transform;
        ParticleManagerScript particles = Add<ParticleManagerScript>(Go("ParticleManager"),
            "_dashParticlePrefab", Particle("Dash"), "_fusionCallParticlePrefab", Particle("Call"), "_shipDestructionParticlePrefab", Particle("Destruction"),
            "_breakFusionParticlePrefab", Particle("Break"), "_colourChangeParticlePrefab", Particle("Colour"), "_fusionParticlePrefab", Particle("Fusion"),
            "_octahedronTakenParticlePrefab", Particle("Taken"), "_dashStreakParticlePrefab", Particle("Streak", true),
            "_dashParticleFolder", DashParticles = Go("Dashes").transform, "_shipDestructionParticleFolder", DestructionParticles = Go("Destructions").transform,
            "_fusionParticleFolder", FusionParticles = Go("Fusions").transform, "_colourChangeParticleFolder", ColourParticles = Go("Colours").transform,
            "_fusionCallParticleFolder", others, "_breakFusionParticleFolder", others, "_octahedronTakenParticleFolder", others, "_dashStreakParticleFolder", others);

        Orbs = Add<OrbPoolManagerScript>(Go("OrbPool"), "_orbItemList", new List<OctahedronItemScript>());
        GameObject orb = Go("OrbItem", null, -1000f);
        List<Renderer> visuals = new List<Renderer>();
        for (int i = 0; i < 3; i++) visuals.Add(Go("Visual", orb.transform).AddComponent<MeshRenderer>());
        Add<OctahedronItemScript>(orb, "_visualGOList", visuals);
        Host.RegisterResource("OTHER/OrbItem", orb);

        for (int i = 0; i < workshopCount; i++)
        {
            GameObject ws = Go("WS" + i, null, -1000f);
            List<OctahedronPositionScript> orbs = new List<OctahedronPositionScript>();
            for (int o = 0; mode == GameplayManagerScript.Current_Game_Mode.COLLECT && o < 3; o++)
            {
                GameObject at = Go("Orb", ws.transform, -990f);
                orbs.Add(Add<OctahedronPositionScript>(at, "_orbPositionTransform", at.transform, "_type", o == 1 ? 1 : 0,
                    "_colour", o == 2 ? PlayerShipControlScript.Player_Color.COLOUR_FUSION : PlayerShipControlScript.Player_Color.COLOUR1));
            }
            Workshops.Add(Add<WorkShopScript>(ws, "_loadingWSTrigger", Go("Trigger", ws.transform, -995f).AddComponent<WorkShopLoadTriggerScript>(),
                "_nextWorkShopPosition", Go("End", ws.transform, -980f).transform, "_WSLifePositionsAsGO", new List<GameObject>(),
                "_WSLifesPositionsAsTransform", new List<Transform> { Go("Life", ws.transform, -988f).transform },
                "_WSOrbPositions", orbs, "_stageList", new List<WorkShopStage>()));
        }
        WSM = Add<WorkShopManagerScript>(Go("WorkShopManager"), "_workShopScriptList", Workshops,
            "_invokableWSScriptList", new List<WorkShopScript>(), "_canDisplayWS", true, "_gap", 2f);

        GM = Add<GameManagerScript>(Go("GameManager"), "_soundManager", sound, "_interfaceManager", Object.FindObjectOfType<InterfaceManagerScript>(),
            "_gameplayManager", Gameplay, "_cameraManager", camera, "_particleManager", particles, "_workShopManager", WSM,
            "_parametersManager", parameters, "_highScoresManager", Ui<HighScoresManagerScript>("HighScores"), "_orbPoolManager", Orbs,
            "_progressionManager", Ui<ProgressionManagerScript>("Progression"), "_notificationManager", notification);
        return this;
    }
}
