/*
 * Holds the scene's manager components, links each one present back to itself in Awake, and starts
 * scene changes: runs by enum or by game type, mode and difficulty, tutorials, reloads of the
 * current run, and quitting. Most loads go through a coroutine that keeps activation off until
 * loading reaches 0.9, leaves the load screen up for five seconds, fades to black and then
 * switches. The _isLoadingScene lock is set when a load starts and is cleared by the next scene's
 * Awake or through IsReloading; while it is set, the guarded load and reload entry points ignore
 * new calls. Reloads also need CanReload turned on by other code. A reload can keep either the
 * whole sound manager or only its music source alive through DontDestroyOnLoad, and the next scene
 * takes it back through LoadSavedSoundManager or Awake.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class GameManagerScript : Singleton<GameManagerScript>

{
    /// <summary>
    /// Static reference shared by every scene. Unity's overloaded == makes a destroyed instance
    /// compare equal to null, so after a scene change the Instance getter searches again.
    /// </summary>
    private static GameManagerScript _instance;

    /// <summary>
    /// The scenes LoadLevel(Scene) loads, each at its build index in the game.
    /// </summary>
    public enum Scene
    {
        /// <summary>
        /// LoadLevel(Scene) maps each name to a fixed build index in its switch, so reordering
        /// these entries does not change which scene loads.
        /// </summary>
        MAIN_MENU,
        SOLO_SURVIVAL_EASY,
        SOLO_SURVIVAL_NORMAL,
        SOLO_SURVIVAL_HARD,
        SOLO_SURVIVAL_NEXUS,
        COOP_SURVIVAL_EASY,
        COOP_SURVIVAL_NORMAL,
        COOP_SURVIVAL_HARD,
        COOP_SURVIVAL_NEXUS,
    }

    /// <summary>
    /// Each manager reference is set in the Inspector and may be left empty, because Awake skips
    /// null managers.
    /// </summary>
    [SerializeField]
    private SoundManagerScript _soundManager;
    [SerializeField]
    private InterfaceManagerScript _interfaceManager;
    [SerializeField]
    private GameplayManagerScript _gameplayManager;
    [SerializeField]
    private CameraManagerScript _cameraManager;
    [SerializeField]
    private ParticleManagerScript _particleManager;
    [SerializeField]
    private WorkShopManagerScript _workShopManager;
    [SerializeField]
    private ParametersManagerScript _parametersManager;
    [SerializeField]
    private KeyBindingManagerScript _keyBindingManager;
    [SerializeField]
    private HighScoresManagerScript _highScoresManager;
    [SerializeField]
    private NexusEventsManagerScript _nexusEventManager;
    [SerializeField]
    private OrbPoolManagerScript _orbPoolManager;
    [SerializeField]
    private ProgressionManagerScript _progressionManager;
    [SerializeField]
    private TutorialManagerScript _tutorialManager;
    [SerializeField]
    private NotificationManagerScript _notificationManager;
    [SerializeField]
    private SteamworksManagerScript _steamworksManager;
    /// <summary>
    /// When true, Awake caps Application.targetFrameRate at 60. When false, the frame rate setting
    /// is left as it is.
    /// </summary>
    [SerializeField]
    private bool _limitTo60FPS;

    private Xbox360ControllerManagerScript _XCMScript;
    /// <summary>
    /// The loading lock. It is set by InitializeNewSceneLoading and cleared at the end of Awake or
    /// through IsReloading.
    /// </summary>
    private bool _isLoadingScene = false;
    /// <summary>
    /// Starts false, so both reload entry points ignore calls until some code sets CanReload to
    /// true.
    /// </summary>
    private bool _canReload = false;

    /// <summary>
    /// Returns the cached instance if there is one. Otherwise it finds one in the loaded scenes,
    /// which lets callers reach it before Awake has run.
    /// </summary>
    public static GameManagerScript Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<GameManagerScript>();

            return _instance;
        }
    }
    /// <summary>
    /// The setters here only swap the stored reference. A manager assigned through one of them does
    /// not get the GameManager back-link that Awake gives.
    /// </summary>
    public SoundManagerScript SoundManager
    {
        get
        {
            return _soundManager;
        }

        set
        {
            _soundManager = value;
        }
    }

    public InterfaceManagerScript InterfaceManager
    {
        get
        {
            return _interfaceManager;
        }

        set
        {
            _interfaceManager = value;
        }
    }

    public GameplayManagerScript GameplayManager
    {
        get
        {
            return _gameplayManager;
        }

        set
        {
            _gameplayManager = value;
        }
    }

    public CameraManagerScript CameraManager
    {
        get
        {
            return _cameraManager;
        }

        set
        {
            _cameraManager = value;
        }
    }

    public ParticleManagerScript ParticleManager
    {
        get
        {
            return _particleManager;
        }

        set
        {
            _particleManager = value;
        }
    }

    public WorkShopManagerScript WorkShopManager
    {
        get
        {
            return _workShopManager;
        }

        set
        {
            _workShopManager = value;
        }
    }

    public ParametersManagerScript ParametersManager
    {
        get
        {
            return _parametersManager;
        }

        set
        {
            _parametersManager = value;
        }
    }

    public KeyBindingManagerScript KeyBindingManager
    {
        get
        {
            return _keyBindingManager;
        }

        set
        {
            _keyBindingManager = value;
        }
    }

    public HighScoresManagerScript HighScoresManager
    {
        get
        {
            return _highScoresManager;
        }

        set
        {
            _highScoresManager = value;
        }
    }

    public OrbPoolManagerScript OrbPoolManager
    {
        get
        {
            return _orbPoolManager;
        }

        set
        {
            _orbPoolManager = value;
        }
    }

    public ProgressionManagerScript ProgressionManager
    {
        get
        {
            return _progressionManager;
        }

        set
        {
            _progressionManager = value;
        }
    }

    public NexusEventsManagerScript NexusEventManager
    {
        get
        {
            return _nexusEventManager;
        }

        set
        {
            _nexusEventManager = value;
        }
    }

    public TutorialManagerScript TutorialManager
    {
        get
        {
            return _tutorialManager;
        }

        set
        {
            _tutorialManager = value;
        }
    }

    public NotificationManagerScript NotificationManager
    {
        get
        {
            return _notificationManager;
        }

        set
        {
            _notificationManager = value;
        }
    }

    public SteamworksManagerScript SteamworksManager
    {
        get
        {
            return _steamworksManager;
        }

        set
        {
            _steamworksManager = value;
        }
    }
    /// <summary>
    /// Optional. InitializeNewSceneLoading skips it when it is empty, but ApplySkyManager calls it
    /// with no check.
    /// </summary>
    [SerializeField]
    private mset.SkyManager _linkedSkyManager;
    public mset.SkyManager LinkedSkyManager
    {
        get
        {
            return _linkedSkyManager;
        }

        set
        {
            _linkedSkyManager = value;
        }
    }

    /// <summary>
    /// Exposes the loading lock, so other code can also clear it or set it.
    /// </summary>
    public bool IsReloading
    {
        get
        {
            return _isLoadingScene;
        }

        set
        {
            _isLoadingScene = value;
        }
    }

    /// <summary>
    /// The gate both reload entry points check, together with the loading lock.
    /// </summary>
    public bool CanReload
    {
        get
        {
            return _canReload;
        }

        set
        {
            _canReload = value;
        }
    }

    /// <summary>
    /// Runs in each scene. It registers the instance, takes over a music source kept from the
    /// previous scene, hands itself to each manager, checks parameters in the menu, and clears the
    /// loading lock.
    /// </summary>
    private void Awake()
    {
        // The first instance becomes the shared one. A later copy in the same scene destroys its
        // own game object.
        if (_instance == null)
        {
            _instance = this;
        }
        else if (this != _instance)
        {
            Destroy(gameObject);
        }

        _XCMScript = Xbox360ControllerManagerScript.Instance;

        if(SoundManager != null)
        {
            SoundManager.GameManager = this;
            // Keeps the scene's own music source, so it can be restored if the kept object has no
            // AudioSource.
            AudioSource temp = SoundManager.BGMSource;

            // Finds the music source that ReloadLevelAsync tagged and kept through the reload. The
            // tag exists only on that object, so a normal load finds nothing here.
            GameObject tempGO = GameObject.FindGameObjectWithTag("BGMAudioSourcesHolder");

            if(tempGO != null)
            {
                SoundManager.BGMSource = tempGO.GetComponent<AudioSource>();

                // Renames the scene's own source object once a kept holder has been found, so it
                // can be told apart from the one now in use.
                temp.gameObject.name = "Useless";

                // If the tagged object has no AudioSource, the scene's own source is restored as
                // BGMSource.
                if (SoundManager.BGMSource == null)
                    SoundManager.BGMSource = temp;
            }                      
        }
        // Gives each manager present a back-reference to this instance. Managers left empty in the
        // Inspector are skipped.
        if (GameplayManager != null)
        {
            GameplayManager.GameManager = this;
        }
        if (CameraManager != null)
        {
            CameraManager.GameManager = this;
        }
        if (ParticleManager != null)
        {
            ParticleManager.GameManager = this;
        }
        if (WorkShopManager != null)
        {
            WorkShopManager.GameManager = this;
        }
        if (ParametersManager != null)
        {
            ParametersManager.GameManager = this;
        }
        if (HighScoresManager != null)
        {
            HighScoresManager.GameManager = this;
        }
        if (KeyBindingManager != null)
        {
            KeyBindingManager.GameManager = this;
        }
        if (InterfaceManager != null)
        {
            InterfaceManager.GameManager = this;
        }
        if(OrbPoolManager != null)
        {
            OrbPoolManager.GameManager = this;
        }
        if (NexusEventManager != null)
        {
            NexusEventManager.GameManager = this;
        }
        if (ProgressionManager != null)
        {
            ProgressionManager.GameManager = this;
        }
        if (TutorialManager != null)
        {
            TutorialManager.GameManager = this;
        }
        if(NotificationManager != null)
        {
            NotificationManager.GameManager = this;
        }

        // The parameter check runs only when the gameplay manager reports the MENU game type, and
        // only if both managers are set.
        if(GameplayManager != null && ParametersManager != null)
        {
            if (GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.MENU)
            {
                ParametersManager.CheckExistenceOfAllParams();
            }
        }

        if (_limitTo60FPS)
        {
            Application.targetFrameRate = 60;
        }

        // Clears the lock that the previous scene's loading steps set. This reopens the guarded
        // entry points in the new scene.
        _isLoadingScene = false;
    }

    /// <summary>
    /// Reapplies the skies every 10 seconds for as long as the coroutine runs. WaitForSeconds uses
    /// scaled time, so it stalls while Time.timeScale is 0.
    /// </summary>
    IEnumerator ApplySkyManager()
    {
        while (true)
        {
            yield return new WaitForSeconds(10f);

            LinkedSkyManager.EditorApplySkies(true);
        }
    }

    public void LoadLevel(Scene TargetScene)
    {
        // The build indexes are those of the game: the main menu at 1, and each run at its
        // GameplayManagerScript.Scene_Name + 2, as SceneAccessButtonUIScript loads them. Only the
        // first two cases go through the loading coroutine; the rest load synchronously.
        switch (TargetScene)
        {
            // Starts the loading coroutine directly, without the loading-lock check, the
            // load-screen call or the time-scale reset that DisplayLoadScreenAndLoadLevel(int)
            // adds. For example, MAIN_MENU loads build index 1.
            case Scene.MAIN_MENU:

                StartCoroutine(DisplayLoadScreen(1));
                break;

            case Scene.SOLO_SURVIVAL_EASY:

                StartCoroutine(DisplayLoadScreen(2));
                break;

            case Scene.SOLO_SURVIVAL_NORMAL:

                // Synchronous loads skip InitializeNewSceneLoading, so the loading lock is not set
                // and menu interaction stays enabled.
                Application.LoadLevel(3);
                break;
            case Scene.SOLO_SURVIVAL_HARD:

                Application.LoadLevel(4);
                break;
            case Scene.SOLO_SURVIVAL_NEXUS:

                Application.LoadLevel(5);
                break;
            case Scene.COOP_SURVIVAL_EASY:

                Application.LoadLevel(14);
                break;
            case Scene.COOP_SURVIVAL_NORMAL:

                Application.LoadLevel(15);
                break;
            case Scene.COOP_SURVIVAL_HARD:

                Application.LoadLevel(16);
                break;
            case Scene.COOP_SURVIVAL_NEXUS:

                Application.LoadLevel(17);
                break;
        }
    }

    public void LoadLevel(GameplayManagerScript.Current_Game_Type Type, GameplayManagerScript.Current_Game_Mode Mode, GameplayManagerScript.Current_Game_Difficulty Difficulty)
    {
        // The build index is 2 + 12 for COOP + 0, 4 or 8 for SURVIVAL, COLLECT or LIFE_COUNT + 0
        // to 3 for EASY to NEXUS, after the intro (0) and the main menu (1). For example, COOP,
        // COLLECT, HARD gives 2 + 12 + 4 + 2 = 20. Build settings must keep scenes 2 to 25 in this
        // order. Combinations not listed here load nothing.
        if (Type == GameplayManagerScript.Current_Game_Type.SOLO)
        {           
            // Every matching case goes through DisplayLoadScreenAndLoadLevel(int), so a call made
            // while the lock is set loads nothing.
            if (Mode == GameplayManagerScript.Current_Game_Mode.SURVIVAL)
            {
                if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
                {
                    DisplayLoadScreenAndLoadLevel(2);
                }
                else if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
                {
                    DisplayLoadScreenAndLoadLevel(3);
                }
                else if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
                {
                    DisplayLoadScreenAndLoadLevel(4);
                }
                else if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NEXUS)
                {
                    DisplayLoadScreenAndLoadLevel(5);
                }
            }
            if (Mode == GameplayManagerScript.Current_Game_Mode.COLLECT)
            {
                if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
                {
                    DisplayLoadScreenAndLoadLevel(6);
                }
                else if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
                {
                    DisplayLoadScreenAndLoadLevel(7);
                }
                else if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
                {
                    DisplayLoadScreenAndLoadLevel(8);
                }
                else if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NEXUS)
                {
                    DisplayLoadScreenAndLoadLevel(9);
                }
            }
            if (Mode == GameplayManagerScript.Current_Game_Mode.LIFE_COUNT)
            {
                if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
                {
                    DisplayLoadScreenAndLoadLevel(10);
                }
                else if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
                {
                    DisplayLoadScreenAndLoadLevel(11);
                }
                else if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
                {
                    DisplayLoadScreenAndLoadLevel(12);
                }
                else if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NEXUS)
                {
                    DisplayLoadScreenAndLoadLevel(13);
                }
            }
        }
        // The type blocks are separate if statements, but one call holds a single type, so at most
        // one branch starts a load.
        if (Type == GameplayManagerScript.Current_Game_Type.COOP)
        {
            if (Mode == GameplayManagerScript.Current_Game_Mode.SURVIVAL)
            {
                if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
                {
                    DisplayLoadScreenAndLoadLevel(14);
                }
                else if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
                {
                    DisplayLoadScreenAndLoadLevel(15);
                }
                else if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
                {
                    DisplayLoadScreenAndLoadLevel(16);
                }
                else if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NEXUS)
                {
                    DisplayLoadScreenAndLoadLevel(17);
                }
            }
            if (Mode == GameplayManagerScript.Current_Game_Mode.COLLECT)
            {
                if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
                {
                    DisplayLoadScreenAndLoadLevel(18);
                }
                else if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
                {
                    DisplayLoadScreenAndLoadLevel(19);
                }
                else if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
                {
                    DisplayLoadScreenAndLoadLevel(20);
                }
                else if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NEXUS)
                {
                    DisplayLoadScreenAndLoadLevel(21);
                }
            }
            if (Mode == GameplayManagerScript.Current_Game_Mode.LIFE_COUNT)
            {
                if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
                {
                    DisplayLoadScreenAndLoadLevel(22);
                }
                else if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
                {
                    DisplayLoadScreenAndLoadLevel(23);
                }
                else if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
                {
                    DisplayLoadScreenAndLoadLevel(24);
                }
                else if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NEXUS)
                {
                    DisplayLoadScreenAndLoadLevel(25);
                }
            }
        }
    }

    /// <summary>
    /// Starts the same index-based coroutine, but skips the lock check and does not ask the
    /// interface to show the load screen.
    /// </summary>
    public void LoadNextLevelAsync(int SceneIndex)
    {
        StartCoroutine(DisplayLoadScreen(SceneIndex));
    }


    /// <summary>
    /// The guarded entry for index-based loads. It resets time, ends the current run, shows the
    /// load screen, and then lets the coroutine do the loading.
    /// </summary>
    public void DisplayLoadScreenAndLoadLevel(int TargetScene)
    {
        // A second call made while a load is underway is ignored, so two async loads are not
        // started together.
        if (!_isLoadingScene)
        {
            //On permet à la scène de lloader d'afficher la petite intro si c'est la première fois du lancement
            PlayerPrefs.SetInt("CanLaunchIntroInScenes", 1);


            // The coroutine waits with WaitForSeconds, which uses scaled time. If the game were
            // still paused at a time scale of 0, the five-second wait would never end.
            Time.timeScale = 1;
            // Sets the gameplay manager's game-over flag before the scene is left.
            _gameplayManager.GameIsOver = true;
            _interfaceManager.DisplayLoadScreen();
            StartCoroutine(DisplayLoadScreen(TargetScene));
        }        
    }

    /// <summary>
    /// Sets the loading lock, then loads the scene in the background. The switch happens only after
    /// the extra waits, so the load screen and the fade get time on screen.
    /// </summary>
    IEnumerator DisplayLoadScreen(int SceneIndex)
    {
        InitializeNewSceneLoading();

        AsyncOperation async = Application.LoadLevelAsync(SceneIndex);
        // With activation off, Unity holds the load at a progress of 0.9 until the flag is turned
        // back on.
        async.allowSceneActivation = false;
        Debug.Log("Level is Loading !");

        // Polls once per frame until the scene data is ready, that is, until progress reaches 0.9.
        while (async.progress < 0.9f)
        {
            yield return 0;
        }

        // Keeps the load screen up for five more seconds after the data is ready. For example, if
        // loading reaches 0.9 two seconds in, the switch happens about eight seconds in.
        yield return new WaitForSeconds(5f);

        // The fade gets one second to finish before the new scene replaces this one.
        InterfaceManager.FadeInBlackScreen();

        yield return new WaitForSeconds(1f);

        // Lets the held load finish, which unloads this scene together with this instance.
        async.allowSceneActivation = true;
    }

    /// <summary>
    /// Unlike the int overload, this one neither checks nor sets the loading lock and does not
    /// touch PlayerPrefs. Its coroutine also skips InitializeNewSceneLoading.
    /// </summary>
    public void DisplayLoadScreenAndLoadLevel(string TargetScene)
    {
        Time.timeScale = 1;
        _gameplayManager.GameIsOver = true;
        _interfaceManager.DisplayLoadScreen();
        StartCoroutine(DisplayLoadScreen(TargetScene));
    }
    /// <summary>
    /// Uses the same timing as the index version: it waits for 0.9 progress, then five seconds,
    /// then a fade and one more second. It looks the scene up by name, so the name must match a
    /// scene in the build settings.
    /// </summary>
    IEnumerator DisplayLoadScreen(string SceneName)
    {
        AsyncOperation async = Application.LoadLevelAsync(SceneName);
        async.allowSceneActivation = false;
        Debug.Log("Level is Loading !");

        while (async.progress < 0.9f)
        {
            yield return 0;
        }

        yield return new WaitForSeconds(5f);

        InterfaceManager.FadeInBlackScreen();

        yield return new WaitForSeconds(1f);

        async.allowSceneActivation = true;
    }

    /// <summary>
    /// Loads the tutorial scene by name through the unguarded string path.
    /// </summary>
    public void LoadTutorialSolo()
    {
        DisplayLoadScreenAndLoadLevel("Solo_Tuto");
    }

    public void LoadTutorialCoop()
    {
        DisplayLoadScreenAndLoadLevel("Coop_Tuto");
    }

    /// <summary>
    /// Starts the delayed quit. The one-second waits before and after the fade let the screen go
    /// black before the application closes.
    /// </summary>
    public void ExecuteQuitTheGame()
    {
        StartCoroutine(QuitTheGame());
    }

    IEnumerator QuitTheGame()
    {
        // Waits through SpecialFunctionsScript's helper rather than WaitForSeconds, and this
        // coroutine does not reset Time.timeScale.
        yield return StartCoroutine(SpecialFunctionsScript.WaitForRealSecondsCoroutine(1f));

        InterfaceManager.FadeInBlackScreen();

        yield return StartCoroutine(SpecialFunctionsScript.WaitForRealSecondsCoroutine(1f));

        // Application.Quit has no effect in the Unity editor, so the quit only happens in a built
        // player.
        Application.Quit();
    }

    /// <summary>
    /// Permet de reload la scène actuelle sans délais et sans options
    /// </summary>
    public void ExecuteReloadLevel(bool KeepSoundManager = false)
    {
        // Both CanReload and a free loading lock are needed. A call that fails either check does
        // nothing and reports nothing.
        if (_canReload && !_isLoadingScene)
        {
            StartCoroutine(ReloadLevel(KeepSoundManager));   
        }
    }

    /// <summary>
    /// An iterator, so calling it directly does nothing until it is run with StartCoroutine.
    /// Running it that way skips the CanReload and lock checks in ExecuteReloadLevel.
    /// </summary>
    public IEnumerator ReloadLevel(bool KeepSoundManager = false)
    {
        // Sets the loading lock and disables menu interaction, so more reload calls are ignored
        // until the new scene's Awake runs.
        InitializeNewSceneLoading();

        // Sets the camera scrolling speed to zero before the scene is torn down.
        _gameplayManager.CameraScrollingMovementSpeed = 0;

        // DontDestroyOnLoad keeps the sound manager through the reload. It works only on a root
        // object, so the sound manager is unparented first. LoadSavedSoundManager later picks it
        // up in the new scene.
        if (KeepSoundManager)
        {
            SoundManager.transform.SetParent(null);
            DontDestroyOnLoad(SoundManager.gameObject);
        }

        // Waits one frame after the sound manager has been detached, then loads the scene.
        yield return 0;

        // Application.loadedLevel is the build index of the current scene, so this reloads the
        // same scene synchronously.
        Application.LoadLevel(Application.loadedLevel);
    }

    /// <summary>
    /// Permet de reload la scène actuelle avec une transition et une résolution de l'action en async (plus lent).
    /// </summary>
    public void ExecuteReloadLevelAsync(bool KeepSoundManager = false)
    {
        // Same gate as ExecuteReloadLevel: reloads need CanReload and a free loading lock.
        if (_canReload && !_isLoadingScene)
        {
            StartCoroutine(ReloadLevelAsync(KeepSoundManager));
        }
    }

    /// <summary>
    /// Reloads the current run by name. This takes longer than ReloadLevel, because it fades to
    /// black and loads in the background.
    /// </summary>
    public IEnumerator ReloadLevelAsync(bool KeepSoundManager = false)
    {
        InitializeNewSceneLoading();

        // Resets time to normal speed, as the load paths do before leaving the scene.
        Time.timeScale = 1f;

        _gameplayManager.CameraScrollingMovementSpeed = 0;
        _interfaceManager.FadeInBlackScreen();

        // The scene name is built from the gameplay manager's current type, mode and difficulty,
        // not from the scene that is loaded now.
        AsyncOperation async = Application.LoadLevelAsync(ReturnCurrentSceneName());
        async.allowSceneActivation = false;

        // Tags the music source so the next scene's Awake finds it by tag and adopts it as
        // BGMSource, keeping the music playing across the reload. It is unparented before
        // DontDestroyOnLoad, which works only on a root object.
        if (KeepSoundManager)
        {
            Transform TempTransform = SoundManager.BGMSource.GetComponent<Transform>();
            // The tag must be defined in the project's tag list, and must match the one Awake
            // looks for.
            TempTransform.tag = "BGMAudioSourcesHolder";
            TempTransform.SetParent(null);
            DontDestroyOnLoad(TempTransform.gameObject);
        }                   

        _interfaceManager.FadeInBlackScreen();

        // Unlike DisplayLoadScreen, this activates the scene as soon as loading reaches 0.9, with
        // no extra wait.
        while (async.progress < 0.9f)
        {
            yield return 0;
        }

        async.allowSceneActivation = true;
    }

    /// <summary>
    /// Permet de reload une scène d'index donnée avec une transition et une résolution de l'action en async (plus lent).
    /// </summary>
    public void ExecuteLoadSceneLevelAsync(int SceneIndex)
    {
        // Starts a load by build index that neither checks nor sets the loading lock and does not
        // fade the screen.
        StartCoroutine(LoadSceneLevelAsync(SceneIndex));
    }

    /// <summary>
    /// Holds activation until progress reaches 0.9, then waits a further six seconds of scaled time
    /// in two waits before switching. It does not call InitializeNewSceneLoading.
    /// </summary>
    IEnumerator LoadSceneLevelAsync(int SceneIndex)
    {
        AsyncOperation async = Application.LoadLevelAsync(SceneIndex);
        async.allowSceneActivation = false;
        Debug.Log("Level is Loading !");

        while (async.progress < 0.9f)
        {
            yield return 0;
        }

        // The five-second and one-second waits follow each other with no step in between, so
        // together they delay the switch by six seconds.
        yield return new WaitForSeconds(5f);

        yield return new WaitForSeconds(1f);

        async.allowSceneActivation = true;
    }

    /// <summary>
    /// The shared first step of the index-based load, the reloads and the sync reload. It locks out
    /// further guarded loads and freezes menu input before the scene changes.
    /// </summary>
    private void InitializeNewSceneLoading()
    {
        // This lock blocks further int loads and both reload entry points. This script clears
        // it only in Awake, so it stays set until the next scene's manager starts.
        _isLoadingScene = true;
        // Turns off menu input so the player cannot start another action while the scene is
        // changing.
        InterfaceManager.DisableMenuInteraction();

        // The implicit bool conversion of a Unity object is false for both a null and a destroyed
        // sky manager, so the call is skipped in either case.
        if(LinkedSkyManager)
        {
            LinkedSkyManager.EditorApplySkies(true);
        }
    }

    /// <summary>
    /// Maps the gameplay manager's current type, mode and difficulty to a scene name. For example,
    /// COOP, LIFE_COUNT and NORMAL give "Coop_LifeCount_Normal".
    /// </summary>
    private string ReturnCurrentSceneName()
    {
        // Stays empty for the MENU type or for any combination without a branch below.
        string SceneName = string.Empty;

        if(GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.SOLO)
        {
            if(GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.SURVIVAL)
            {
                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
                {
                    SceneName = "Solo_Survival_Easy";
                }

                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
                {
                    SceneName = "Solo_Survival_Normal";
                }

                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
                {
                    SceneName = "Solo_Survival_Hard";
                }

                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.NEXUS)
                {
                    SceneName = "Solo_Survival_Nexus";
                }
            }

            if (GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
            {
                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
                {
                    SceneName = "Solo_Collect_Easy";
                }

                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
                {
                    SceneName = "Solo_Collect_Normal";
                }

                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
                {
                    SceneName = "Solo_Collect_Hard";
                }

                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.NEXUS)
                {
                    SceneName = "Solo_Collect_Nexus";
                }
            }

            if (GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.LIFE_COUNT)
            {
                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
                {
                    SceneName = "Solo_LifeCount_Easy";
                }

                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
                {
                    SceneName = "Solo_LifeCount_Normal";
                }

                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
                {
                    SceneName = "Solo_LifeCount_Hard";
                }

                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.NEXUS)
                {
                    SceneName = "Solo_LifeCount_Nexus";
                }
            }
        }

        // The difficulty checks are separate if statements. The current values can match only one
        // of them, so at most one name is assigned.
        if (GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.COOP)
        {
            if (GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.SURVIVAL)
            {
                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
                {
                    SceneName = "Coop_Survival_Easy";
                }

                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
                {
                    SceneName = "Coop_Survival_Normal";
                }

                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
                {
                    SceneName = "Coop_Survival_Hard";
                }

                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.NEXUS)
                {
                    SceneName = "Coop_Survival_Nexus";
                }
            }

            if (GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
            {
                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
                {
                    SceneName = "Coop_Collect_Easy";
                }

                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
                {
                    SceneName = "Coop_Collect_Normal";
                }

                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
                {
                    SceneName = "Coop_Collect_Hard";
                }

                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.NEXUS)
                {
                    SceneName = "Coop_Collect_Nexus";
                }
            }

            if (GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.LIFE_COUNT)
            {
                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
                {
                    SceneName = "Coop_LifeCount_Easy";
                }

                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
                {
                    SceneName = "Coop_LifeCount_Normal";
                }

                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
                {
                    SceneName = "Coop_LifeCount_Hard";
                }

                if (GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.NEXUS)
                {
                    SceneName = "Coop_LifeCount_Nexus";
                }
            }
        }

        return SceneName;
    }

    /// <summary>
    /// Takes over the sound manager that ReloadLevel kept through DontDestroyOnLoad once the new
    /// scene is loaded.
    /// </summary>
    public void LoadSavedSoundManager()
    {
        // Replaces the reference set in the Inspector with the shared instance, so later
        // SoundManager calls reach the kept manager.
        SoundManager = SoundManagerScript.Instance;
        // Moves the kept manager under this object's parent. If this object has no parent, the
        // manager stays at the root.
        SoundManager.transform.SetParent(transform.parent);
    }
}
