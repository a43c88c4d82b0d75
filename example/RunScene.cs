/*
 * Builds one run scene in code and keeps references to the objects the game's scripts and the
 * tutorial scenes look up. Build makes an empty instance and passes its Make to Host.Build. Make
 * adds the objects in an order where each component gets its references when it is added: first
 * the band and camera, then the ships, the gameplay manager with its tuning values, parameters,
 * sound, the interface with its menus, notifications, particles, the orb pool and the workshops.
 * The GameManagerScript comes last because it is given all the others. Private serialized fields
 * are filled by name through Add's name/value pairs, and TutorialScene calls Make itself before
 * adding its own objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The objects of a game scene (a run) that its scripts look up: the managers GameManagerScript
// joins, the scrolling band, the ships, the HUD and menus, and workshops (each with its loading
// trigger 5 units up and its end 20 up; in collect, a small and a big orb of colour 1 and a small
// fusion orb). The tutorial scenes and the tests build on it.
public class RunScene
{
    public GameManagerScript GM;
    public GameplayManagerScript Gameplay;
    public WorkShopManagerScript WSM;
    public OrbPoolManagerScript Orbs;
    public LifeItemScript LifeItem;
    /// <summary>
    /// Filled by Make in index order, so Workshops[0] is the object named "WS0"; it is passed as
    /// the workshop manager's script list.
    /// </summary>
    public List<WorkShopScript> Workshops = new List<WorkShopScript>();
    /// <summary>
    /// Make sets Solo only for the SOLO type, and One, Two and Fusion only for any other type. The
    /// ships that are not made stay null and are handed to the gameplay manager as null.
    /// </summary>
    public PlayerShipControlScript Solo, One, Two, Fusion;
    /// <summary>
    /// LimitUp and LimitDown are children of the scroller at heights 10 and -10, so the band is 20
    /// units high around the scroller. The four particle transforms are the folders that the
    /// particle manager is given for dashes, destructions, fusions and colour changes.
    /// </summary>
    public Transform LimitUp, LimitDown, DashParticles, DestructionParticles, FusionParticles, ColourParticles;
    public Animator BlackPanel, HUD, Pause, RunEnd, CameraAnimator, NotificationPanel;
    /// <summary>
    /// Left and Right are given to the interface manager as its left and right HUD data texts;
    /// Place and Score are its run-end place and final score texts.
    /// </summary>
    public Text Left, Right, Place, Score, PointsHint;
    /// <summary>
    /// Holds three marks, each with a "Check" image child that is passed as its check mark.
    /// </summary>
    public List<LifeCountToggleUIScript> LifeMarks = new List<LifeCountToggleUIScript>();

    /// <summary>
    /// The instance is created before the lambda so that Make can fill its fields; the same
    /// instance is returned to the caller.
    /// </summary>
    public static RunScene Build(GameplayManagerScript.Current_Game_Type type, GameplayManagerScript.Current_Game_Mode mode, int workshops)
    {
        RunScene s = new RunScene();
        Host.Build(() => s.Make(type, mode, workshops));
        return s;
    }

    /// <summary>
    /// The fields are alternating name/value pairs, for example ("_gap", 2f). The loop stops while
    /// i + 1 is below the length, so an odd trailing entry is ignored, and a name slot that is not
    /// a string makes the cast throw.
    /// </summary>
    protected static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        T c = go.AddComponent<T>();
        for (int i = 0; i + 1 < fields.Length; i += 2) Host.SetField(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    /// <summary>
    /// The position is set after parenting and is a world position. Make builds the scroller at the
    /// origin, so a child's y is also its height above the scroller.
    /// </summary>
    protected static GameObject Go(string name, Transform parent = null, float y = 0f)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.position = new Vector3(0f, y, 0f);
        return go;
    }

    /// <summary>
    /// Stores the new component in the given field and returns it, so a single argument expression
    /// both wires an interface field and keeps the reference on this scene.
    /// </summary>
    private static T Ui<T>(string name, ref T field) where T : Component { return field = Ui<T>(name); }
    private static T Ui<T>(string name) where T : Component { return Go(name).AddComponent<T>(); }

    // A particle prefab (the stand-in has no assets: an object of the scene, left alone); the
    // dash streak has its four particle systems.
    private static GameObject Particle(string name, bool streak = false)
    {
        // Each prefab gets a MeshRenderer and a PlaygroundParticlesC. Only the streak gets four
        // "System" children, each with its own MeshRenderer and ParticleSystem, collected into the
        // list handed to ParticleDashStreakScript.
        GameObject go = Go(name);
        go.AddComponent<MeshRenderer>();
        ParticlePlayground.PlaygroundParticlesC pp = go.AddComponent<ParticlePlayground.PlaygroundParticlesC>();
        List<ParticleSystem> systems = new List<ParticleSystem>();
        for (int i = 0; streak && i < 4; i++) systems.Add(Go("System", go.transform).AddComponent<MeshRenderer>().gameObject.AddComponent<ParticleSystem>());
        if (streak) Add<ParticleDashStreakScript>(go, "_particleSystemList", systems, "_PPScript", pp);
        else Add<ParticleScript>(go, "_PPScript", pp);
        return go;
    }

    /// <summary>
    /// Run-end buttons are tagged "NavigableUIElement" and each carries its own Animator.
    /// </summary>
    private static Button MenuButton(string name)
    {
        Button button = Ui<Button>(name);
        button.tag = "NavigableUIElement";
        button.gameObject.AddComponent<Animator>();
        return button;
    }

    /// <summary>
    /// The object's name and tag are both the given tag string. The ship's renderer list starts
    /// empty, and the x position becomes its spawn offset: -4, 4 and 0 for coop ship one, ship two
    /// and the fused ship.
    /// </summary>
    private static PlayerShipControlScript Ship(string tag, PlayerShipControlScript.Player_ID id, float x)
    {
        GameObject go = Go(tag);
        go.tag = tag;
        go.transform.position = new Vector3(x, 0f, 0f);
        go.AddComponent<MeshRenderer>();
        go.AddComponent<BoxCollider>();
        return Add<PlayerShipControlScript>(go, "_playerID", id, "_shipRenderers", new List<Renderer>());
    }

    /// <summary>
    /// Returns this so callers can chain. TutorialScene calls it and then reads the public fields
    /// it set, such as WSM, GM and LimitUp.
    /// </summary>
    public RunScene Make(GameplayManagerScript.Current_Game_Type type, GameplayManagerScript.Current_Game_Mode mode, int workshopCount)
    {
        // The run-end menu's buttons and the selected-object reads need an EventSystem in the
        // scene.
        Go("EventSystem").AddComponent<EventSystem>();
        // The band: the scroller carries the camera and both limits.
        Transform scroller = Go("Scroller").transform;
        LimitUp = Go("LimitUp", scroller, 10f).transform;
        LimitDown = Go("LimitDown", scroller, -10f).transform;
        GameObject cam = Go("Main Camera", scroller);
        // The camera carries its post effects as bare components. Its Animator is both stored in
        // CameraAnimator and passed to the camera manager by the same assignment expression.
        cam.AddComponent<SSAOPro>(); cam.AddComponent<AntialiasingAsPostEffect>(); cam.AddComponent<AmplifyMotionEffect>();
        CameraManagerScript camera = Add<CameraManagerScript>(Go("CameraManager"), "_scrollingHandlerTransform", scroller,
            "_mainCameraTransform", cam.transform, "_mainCameraAnimator", CameraAnimator = cam.AddComponent<Animator>());

        // Only SOLO makes a single ship. Any other type, including COOP, makes the two coop ships,
        // the fused ship and the life item.
        if (type == GameplayManagerScript.Current_Game_Type.SOLO)
            Solo = Ship("Player_Solo", PlayerShipControlScript.Player_ID.PLAYER_SOLO, 0f);
        else
        {
            One = Ship("Player_Coop_One", PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE, -4f);
            Two = Ship("Player_Coop_Two", PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO, 4f);
            Fusion = Ship("Player_Coop_Fusion", PlayerShipControlScript.Player_ID.PLAYER_COOP_FUSION, 0f);
            GameObject life = Go("LifeItem");
            life.AddComponent<MeshRenderer>();
            life.AddComponent<SphereCollider>();
            LifeItem = Add<LifeItemScript>(life, "_PPScript", Go("LifeParticle", life.transform).AddComponent<ParticlePlayground.PlaygroundParticlesC>());
        }
        // Tuning for this scene: a scroll speed of 6 that rises by 2 every 10 s of run time, at
        // most 3 times (6, 8, 10, 12), a 1 s respawn delay and a 0.5 s pause before the run-end
        // menu.
        Gameplay = Add<GameplayManagerScript>(Go("GameplayManager"), "_currentGameType", type, "_currentGameMode", mode,
            "_limitUp", LimitUp, "_limitDown", LimitDown, "_playerSolo", Solo, "_playerCoopOne", One, "_playerCoopTwo", Two,
            "_playerCoopFusion", Fusion, "_linkedLifeItem", LifeItem, "_cameraScrollingMovementSpeed", 6f, "_speedUpDelay", 10f,
            "_speedUpValue", 2f, "_maxSpeedUpAmount", 3, "_respawnDelay", 1f, "_runEndMenuDelay", 0.5f,
            "_mobileWallMoveSpeed", 2f, "_mobileWallMoveSpeedMultiplyer", 0.5f, "_spinningBlockSpinTime", 2f, "_spinningBlockSpinTimeMultiplyer", 0.1f,
            "_helixSpinTime", 4f, "_helixSpinTimeMultiplyer", 0.2f, "_fusionBlockMoveSpeed", 2f, "_fusionBlockFusionSpeed", 10f);

        // Seven colours make up the colour list.
        List<Color> colours = new List<Color> { Color.blue, Color.cyan, Color.green, Color.grey, Color.magenta, Color.red, Color.yellow };
        List<Gradient> gradients = new List<Gradient>(), fusions = new List<Gradient>();
        // Twenty-one fusion gradients are created. The base list holds the first seven of those
        // same Gradient objects, because GetRange copies only the references.
        for (int i = 0; i < 21; i++) fusions.Add(new Gradient());
        gradients.AddRange(fusions.GetRange(0, 7));
        ParametersManagerScript parameters = Add<ParametersManagerScript>(Go("ParametersManager"), "_colourList", colours,
            "_baseGradientList", gradients, "_FusionGradientList", fusions);
        SoundManagerScript sound = Add<SoundManagerScript>(Go("SoundManager"), "_BGMSource", Ui<AudioSource>("BGM"));

        // The HUD and the menus of a run. The run-end menu: Retry, and below it the title screen button,
        // which goes back to the main menu.
        Button retry = MenuButton("Retry"), title = MenuButton("TitleScreenButton");
        // Navigation is a struct, so it is read into a local, changed and written back. Changing
        // retry.navigation in place would not reach the button. This makes Down from Retry select
        // the title button.
        Navigation down = retry.navigation;
        down.mode = Navigation.Mode.Explicit;
        down.selectOnDown = title;
        retry.navigation = down;
        Navigation up = title.navigation;
        up.mode = Navigation.Mode.Explicit;
        up.selectOnUp = retry;
        title.navigation = up;
        // The delegate reads GM when the button is clicked, not when the listener is added, so it
        // works even though GM is only assigned at the end of Make. Clicking loads build scene 1.
        title.onClick.AddPersistentListener(delegate { GM.ExecuteLoadSceneLevelAsync(1); });
        for (int i = 0; i < 3; i++)
        {
            GameObject mark = Go("LifeMark");
            LifeMarks.Add(Add<LifeCountToggleUIScript>(mark, "_checkMark", Go("Check", mark.transform).AddComponent<Image>()));
        }
        // Most interface parts are bare objects holding a single component. The Ui(name, ref
        // field) calls also keep the animators and texts on this scene for later lookups. Three
        // point-increment animators share a single points text.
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
            "_runEndMenuFirstSelectedButton", retry, "_titleScreenButton", title);
        // The pause and run-end animator objects also get a CanvasGroup, added after the interface
        // manager was given those animators.
        Pause.gameObject.AddComponent<CanvasGroup>();
        RunEnd.gameObject.AddComponent<CanvasGroup>();
        NotificationManagerScript notification = Add<NotificationManagerScript>(Go("NotificationManager"), "_sceneUnlockedNotificationText", Ui<Text>("Scene"),
            "_shipUnlockedNotificationText", Ui<Text>("Ship"), "_notificationPanelAnimator", Ui("Notification", ref NotificationPanel),
            "_shipUnlockImage", Ui<Image>("ShipImage"), "_shipUnlockSpriteList", new List<Sprite>());

        // One "Particles" folder is shared by the fusion-call, break-fusion, octahedron-taken and
        // dash-streak particles.
        Transform others = Go("Particles").transform;
        ParticleManagerScript particles = Add<ParticleManagerScript>(Go("ParticleManager"),
            "_dashParticlePrefab", Particle("Dash"), "_fusionCallParticlePrefab", Particle("Call"), "_shipDestructionParticlePrefab", Particle("Destruction"),
            "_breakFusionParticlePrefab", Particle("Break"), "_colourChangeParticlePrefab", Particle("Colour"), "_fusionParticlePrefab", Particle("Fusion"),
            "_octahedronTakenParticlePrefab", Particle("Taken"), "_dashStreakParticlePrefab", Particle("Streak", true),
            "_dashParticleFolder", DashParticles = Go("Dashes").transform, "_shipDestructionParticleFolder", DestructionParticles = Go("Destructions").transform,
            "_fusionParticleFolder", FusionParticles = Go("Fusions").transform, "_colourChangeParticleFolder", ColourParticles = Go("Colours").transform,
            "_fusionCallParticleFolder", others, "_breakFusionParticleFolder", others, "_octahedronTakenParticleFolder", others, "_dashStreakParticleFolder", others);

        // The pool starts with an empty orb list. Its orb template is registered separately below
        // under a resource path.
        Orbs = Add<OrbPoolManagerScript>(Go("OrbPool"), "_orbItemList", new List<OctahedronItemScript>());
        // The orb template sits at height -1000, far below the band. Its three child MeshRenderers
        // are its visual list.
        GameObject orb = Go("OrbItem", null, -1000f);
        List<Renderer> visuals = new List<Renderer>();
        for (int i = 0; i < 3; i++) visuals.Add(Go("Visual", orb.transform).AddComponent<MeshRenderer>());
        Add<OctahedronItemScript>(orb, "_visualGOList", visuals);
        Host.RegisterResource("OTHER/OrbItem", orb);

        // Every workshop is placed at -1000, so they all start stacked at the same spot. Its
        // children sit at fixed heights above it: the trigger 5 up, the life position 12 up, the
        // orbs 10 up and the end 20 up.
        for (int i = 0; i < workshopCount; i++)
        {
            GameObject ws = Go("WS" + i, null, -1000f);
            List<OctahedronPositionScript> orbs = new List<OctahedronPositionScript>();
            // Orb positions are made only in COLLECT mode; other modes get an empty orb list.
            for (int o = 0; mode == GameplayManagerScript.Current_Game_Mode.COLLECT && o < 3; o++)
            {
                GameObject at = Go("Orb", ws.transform, -990f);
                // Tracing o: 0 gives type 0 and colour 1, 1 gives type 1 and colour 1, and 2 gives
                // type 0 and the fusion colour.
                orbs.Add(Add<OctahedronPositionScript>(at, "_orbPositionTransform", at.transform, "_type", o == 1 ? 1 : 0,
                    "_colour", o == 2 ? PlayerShipControlScript.Player_Color.COLOUR_FUSION : PlayerShipControlScript.Player_Color.COLOUR1));
            }
            Workshops.Add(Add<WorkShopScript>(ws, "_loadingWSTrigger", Go("Trigger", ws.transform, -995f).AddComponent<WorkShopLoadTriggerScript>(),
                "_nextWorkShopPosition", Go("End", ws.transform, -980f).transform, "_WSLifePositionsAsGO", new List<GameObject>(),
                "_WSLifesPositionsAsTransform", new List<Transform> { Go("Life", ws.transform, -988f).transform },
                "_WSOrbPositions", orbs, "_stageList", new List<WorkShopStage>()));
        }
        // The workshop manager gets the same Workshops list built above and an empty invokable
        // list.
        WSM = Add<WorkShopManagerScript>(Go("WorkShopManager"), "_workShopScriptList", Workshops,
            "_invokableWSScriptList", new List<WorkShopScript>(), "_canDisplayWS", true, "_gap", 2f);

        // Added last because it takes every manager made above. FindObjectOfType finds the one
        // InterfaceManagerScript added earlier in this Make. The high score and progression
        // managers are bare objects.
        GM = Add<GameManagerScript>(Go("GameManager"), "_soundManager", sound, "_interfaceManager", Object.FindObjectOfType<InterfaceManagerScript>(),
            "_gameplayManager", Gameplay, "_cameraManager", camera, "_particleManager", particles, "_workShopManager", WSM,
            "_parametersManager", parameters, "_highScoresManager", Ui<HighScoresManagerScript>("HighScores"), "_orbPoolManager", Orbs,
            "_progressionManager", Ui<ProgressionManagerScript>("Progression"), "_notificationManager", notification);
        return this;
    }
}
