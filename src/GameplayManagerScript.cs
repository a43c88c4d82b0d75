/*
 * Runs the play of a run scene. Awake, Start and Update do nothing unless the game type is SOLO or
 * COOP. Each frame first reads the pause input, then, while the run is neither over nor paused,
 * scrolls the band, advances the clock and the speed-up steps, runs down the combo chrono and
 * checks fusion (solo by colour, coop by distance and calls, plus the time bomb). The managers
 * reached through _gameManager supply the mods, colours and HUD and receive the score. Ships
 * report their deaths to PlayerDestroyed, which respawns them, lays the coop life item, or calls
 * EndRun. EndRun starts one run-end coroutine that saves the score and then shows the menu and
 * unlocks. The clock and the speed-ups start only when other code calls InitializeTime and
 * StartSpeedUp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using XInputDotNetPure;

/// <summary>
/// Drives a run: the scrolling band, the run clock and its speed-up steps, the score and the life
/// count, the coop fusion, the pause, and the end of the run with its scores and unlocks.
/// </summary>
[System.Serializable]
public class GameplayManagerScript : MonoBehaviour
{
    #region Enums
    /// <summary>
    /// Only SOLO and COOP count as run scenes here. INTRO and MENU scenes skip every per-frame
    /// step. A tutorial is a SOLO or COOP run whose mode is TUTORIAL.
    /// </summary>
    public enum Current_Game_Type
    {
        INTRO,
        MENU,
        SOLO,
        COOP
    }

    /// <summary>
    /// The names are save keys and leaderboard names, so they must not change.
    /// </summary>
    public enum Current_Game_Mode
    {
        /// <summary>
        /// TUTORIAL loads no mods, writes no time to the HUD, has no time bomb and leaves deaths to
        /// the tutorial.
        /// </summary>
        SURVIVAL,
        COLLECT,
        LIFE_COUNT,
        TUTORIAL
    }

    public enum Current_Game_Difficulty
    {
        EASY,
        NORMAL,
        HARD,
        NEXUS
    }

    /// <summary>
    /// The values run by type, then mode, then difficulty, so each is type × 12 + mode × 4 +
    /// difficulty; for example COOP_COLLECT_HARD is 12 + 4 + 2 = 18.
    /// </summary>
    public enum Scene_Name
    {
        SOLO_SURVIVAL_EASY,
        SOLO_SURVIVAL_NORMAL,
        SOLO_SURVIVAL_HARD,
        SOLO_SURVIVAL_NEXUS,
        SOLO_COLLECT_EASY,
        SOLO_COLLECT_NORMAL,
        SOLO_COLLECT_HARD,
        SOLO_COLLECT_NEXUS,
        SOLO_LIFE_COUNT_EASY,
        SOLO_LIFE_COUNT_NORMAL,
        SOLO_LIFE_COUNT_HARD,
        SOLO_LIFE_COUNT_NEXUS,
        COOP_SURVIVAL_EASY,
        COOP_SURVIVAL_NORMAL,
        COOP_SURVIVAL_HARD,
        COOP_SURVIVAL_NEXUS,
        COOP_COLLECT_EASY,
        COOP_COLLECT_NORMAL,
        COOP_COLLECT_HARD,
        COOP_COLLECT_NEXUS,
        COOP_LIFE_COUNT_EASY,
        COOP_LIFE_COUNT_NORMAL,
        COOP_LIFE_COUNT_HARD,
        COOP_LIFE_COUNT_NEXUS
    }

    /// <summary>
    /// GetCurrentGameModesListName maps the type and mode to one of these; every mode other than
    /// COLLECT and LIFE_COUNT maps to the SURVIVAL entry.
    /// </summary>
    public enum Game_Modes_List
    {
        SOLO_SURVIVAL,
        SOLO_COLLECT,
        SOLO_LIFE_COUNT,
        COOP_SURVIVAL,
        COOP_COLLECT,
        COOP_LIFE_COUNT
    }
    #endregion

    #region Delegates
    public delegate void GameplayDelegate();
    public delegate void EnergyCollectedDelegate(float Score);

    /// <summary>
    /// Raised at the start of the run-end coroutine, after the ship controls are turned off and
    /// before the score is saved.
    /// </summary>
    public GameplayDelegate OnGameOver;
    /// <summary>
    /// Raised in solo when the ship takes the fusion colour, and in coop when ExecuteFusion joins
    /// the ships.
    /// </summary>
    public GameplayDelegate OnPlayerFusion;
    /// <summary>
    /// Raised by BreakFusion, by a solo ship leaving the fusion colour, and after the coop ships
    /// respawn from a destroyed fused ship.
    /// </summary>
    public GameplayDelegate OnPlayerBreakFusion;
    /// <summary>
    /// Receives the new total score after the points are added, not the points of the pickup.
    /// </summary>
    public EnergyCollectedDelegate OnEnergyCollected;
    #endregion

    #region Attributes
    [SerializeField]
    private Current_Game_Type _currentGameType;
    [SerializeField]
    private Current_Game_Mode _currentGameMode;
    /// <summary>
    /// Used in the intro text, the saved high score and the unlock checks at the end of the run.
    /// </summary>
    [SerializeField]
    private Current_Game_Difficulty _currentGameDifficulty;

    // Top and bottom of the scrolling band.
    [SerializeField]
    private Transform _limitUp;
    [SerializeField]
    private Transform _limitDown;

    [SerializeField]
    private PlayerShipControlScript _playerSolo;
    [SerializeField]
    private PlayerShipControlScript _playerCoopOne;
    [SerializeField]
    private PlayerShipControlScript _playerCoopTwo;
    [SerializeField]
    private PlayerShipControlScript _playerCoopFusion;

    [SerializeField]
    private LifeItemScript _linkedLifeItem;

    [SerializeField]
    private Material _propellerPlayerOneMaterial;
    [SerializeField]
    private Material _propellerPlayerTwoMaterial;
    // Ship materials carrying both player colours ("_GlowColorJ1" and "_GlowColorJ2").
    [SerializeField]
    private List<Material> _shipsMaterials;

    /// <summary>
    /// Raised by the speed-up steps and set to 0 at the end of the run, which stops ScrollBand.
    /// </summary>
    [SerializeField]
    private float _cameraScrollingMovementSpeed;

    // Speed-up: every _speedUpDelay seconds of run time the scrolling speed rises by
    // _speedUpValue, at most _maxSpeedUpAmount times.
    [SerializeField]
    private float _speedUpDelay = 20f;
    [SerializeField]
    private float _speedUpValue = 1f;
    [SerializeField]
    private int _maxSpeedUpAmount = 10;

    [SerializeField]
    private int _startLifeCount = 3;
    [SerializeField]
    private float _respawnDelay = 2f;
    /// <summary>
    /// Measured with WaitForSeconds, which counts scaled time, so it does not elapse while
    /// timeScale is 0.
    /// </summary>
    [SerializeField]
    private float _runEndMenuDelay = 1.5f;

    // Coop fusion: the ships fuse when a fusion call is active and they are this close. The
    // SmallFusionDistance mod halves the distance.
    [SerializeField]
    private float _fusionDistance = 3f;
    /// <summary>
    /// A call counts as active while Time.time is at most this many seconds after it.
    /// </summary>
    [SerializeField]
    private float _fusionCallDuration = 1f;
    /// <summary>
    /// On a break, ship one goes this far left of the fused ship and ship two this far right; a
    /// fused ship at x = 2 with a gap of 1.5 gives 0.5 and 3.5.
    /// </summary>
    [SerializeField]
    private float _breakFusionGap = 1.5f;

    // TimeBomb mod: seconds the coop ships may stay apart before they explode.
    [SerializeField]
    private float _timeBombDuration = 15f;

    // Combo: an orb taken while the combo chrono of the one before still runs raises the points
    // multiplyer one level, up to _maxPointsMultiplyer. Each orb starts the chrono again.
    [SerializeField]
    private float _comboChronoDuration = 2f;
    [SerializeField]
    private int _maxPointsMultiplyer = 5;

    [SerializeField]
    private float _dashingBlockMoveSpeed;
    [SerializeField]
    private float _dashingBlockMoveSpeedMultiplyer;
    [SerializeField]
    private float _fusionBlockMoveSpeed;
    [SerializeField]
    private float _fusionBlocksMoveSpeedMultiplyer;
    [SerializeField]
    private float _fusionBlockFusionSpeed;
    [SerializeField]
    private float _fusionBlocksFusionSpeedMultiplyer;
    [SerializeField]
    private float _helixSpinTime;
    [SerializeField]
    private float _helixSpinTimeMultiplyer;
    [SerializeField]
    private float _mobileWallMoveSpeed;
    [SerializeField]
    private float _mobileWallMoveSpeedMultiplyer;
    [SerializeField]
    private float _spinningBlockSpinTime;
    [SerializeField]
    private float _spinningBlockSpinTimeMultiplyer;
    [SerializeField]
    private float _spinningBlockSpinDelay;

    // Bonus given for each active mod at the end of a run.
    [SerializeField]
    private float _modsBonusScore;

    /// <summary>
    /// When set, UpdateSpeedUp neither counts nor steps, and the timer keeps its value.
    /// </summary>
    [SerializeField]
    private bool _preventSpeedUp;
    /// <summary>
    /// Only when this is set does a fusion called by both players shake the camera.
    /// </summary>
    [SerializeField]
    private bool _canPerfectFusion;

    private GameManagerScript _gameManager;

    private float _currentTime;
    private int _currentScore;
    private int _currentLifeCount;
    /// <summary>
    /// The active mod count × _modsBonusScore; for example 3 mods at 50 gives 150.
    /// </summary>
    private float _totalModsBonusScore;
    private int _totalBonusAdded;
    /// <summary>
    /// -1 means no place in the high score list. It is reset in Awake and before each save at the
    /// end of the run.
    /// </summary>
    private int _highscoreIndex = -1;
    private string _lastRunEndPlayerName;

    /// <summary>
    /// Set when the run-end coroutine starts. It stops Update's run steps, scoring, pausing and
    /// fusion calls.
    /// </summary>
    private bool _gameIsOver;
    private bool _isPaused;
    private bool _canPause;
    private int _speedUpAmount;
    private bool _isFusionned;

    private bool _isTimeRunning;
    private bool _isSpeedUpRunning;
    /// <summary>
    /// Set at once by EndRun, before _gameIsOver, so a second death in the same frame cannot start
    /// another run end.
    /// </summary>
    private bool _isEndingRun;
    private float _speedUpTimer;
    private float _timeBombTimer;
    /// <summary>
    /// Time left in the combo window; 0 means no combo.
    /// </summary>
    private float _comboChronoTimer;
    private int _pointsMultiplyer = 1;
    /// <summary>
    /// Starts far in the past, so Time.time minus it exceeds any call duration, and no call counts
    /// until a player makes one.
    /// </summary>
    private float _fusionCallTimePlayerOne = -1000f;
    private float _fusionCallTimePlayerTwo = -1000f;

    // Horizontal place of each ship in the band, kept for respawns.
    private float _spawnOffsetSolo;
    private float _spawnOffsetOne;
    private float _spawnOffsetTwo;
    #endregion

    #region Getters / Setters
    public GameManagerScript GameManager
    {
        get { return _gameManager; }
        set { _gameManager = value; }
    }

    public Current_Game_Type CurrentGameType
    {
        get { return _currentGameType; }
        set { _currentGameType = value; }
    }

    public Current_Game_Mode CurrentGameMode
    {
        get { return _currentGameMode; }
        set { _currentGameMode = value; }
    }

    public Current_Game_Difficulty CurrentGameDifficulty
    {
        get { return _currentGameDifficulty; }
        set { _currentGameDifficulty = value; }
    }

    public Transform LimitUp
    {
        get { return _limitUp; }
        set { _limitUp = value; }
    }

    public Transform LimitDown
    {
        get { return _limitDown; }
        set { _limitDown = value; }
    }

    public PlayerShipControlScript PlayerSolo
    {
        get { return _playerSolo; }
        set { _playerSolo = value; }
    }

    public PlayerShipControlScript PlayerCoopOne
    {
        get { return _playerCoopOne; }
        set { _playerCoopOne = value; }
    }

    public PlayerShipControlScript PlayerCoopTwo
    {
        get { return _playerCoopTwo; }
        set { _playerCoopTwo = value; }
    }

    public PlayerShipControlScript PlayerCoopFusion
    {
        get { return _playerCoopFusion; }
        set { _playerCoopFusion = value; }
    }

    public LifeItemScript LinkedLifeItem
    {
        get { return _linkedLifeItem; }
        set { _linkedLifeItem = value; }
    }

    public Material PropellerPlayerOneMaterial
    {
        get { return _propellerPlayerOneMaterial; }
        set { _propellerPlayerOneMaterial = value; }
    }

    public Material PropellerPlayerTwoMaterial
    {
        get { return _propellerPlayerTwoMaterial; }
        set { _propellerPlayerTwoMaterial = value; }
    }

    public float CameraScrollingMovementSpeed
    {
        get { return _cameraScrollingMovementSpeed; }
        set { _cameraScrollingMovementSpeed = value; }
    }

    public float CurrentTime
    {
        get { return _currentTime; }
        set { _currentTime = value; }
    }

    public int CurrentScore
    {
        get { return _currentScore; }
        set { _currentScore = value; }
    }

    public int CurrentLifeCount
    {
        get { return _currentLifeCount; }
        set { _currentLifeCount = value; }
    }

    public float TotalModsBonusScore
    {
        get { return _totalModsBonusScore; }
        set { _totalModsBonusScore = value; }
    }

    public int TotalBonusAdded
    {
        get { return _totalBonusAdded; }
        set { _totalBonusAdded = value; }
    }

    public int HighscoreIndex
    {
        get { return _highscoreIndex; }
        set { _highscoreIndex = value; }
    }

    public string LastRunEndPlayerName
    {
        get { return _lastRunEndPlayerName; }
        set { _lastRunEndPlayerName = value; }
    }

    public bool GameIsOver
    {
        get { return _gameIsOver; }
        set { _gameIsOver = value; }
    }

    public bool IsPaused
    {
        get { return _isPaused; }
        set { _isPaused = value; }
    }

    public bool CanPause
    {
        get { return _canPause; }
        set { _canPause = value; }
    }

    public bool CanPerfectFusion
    {
        get { return _canPerfectFusion; }
        set { _canPerfectFusion = value; }
    }

    public bool PreventSpeedUp
    {
        get { return _preventSpeedUp; }
        set { _preventSpeedUp = value; }
    }

    public int SpeedUpAmount
    {
        get { return _speedUpAmount; }
        set { _speedUpAmount = value; }
    }

    public bool IsFusionned
    {
        get { return _isFusionned; }
        set { _isFusionned = value; }
    }

    public float DashingBlockMoveSpeed
    {
        get { return _dashingBlockMoveSpeed; }
        set { _dashingBlockMoveSpeed = value; }
    }

    public float DashingBlockMoveSpeedMultiplyer
    {
        get { return _dashingBlockMoveSpeedMultiplyer; }
        set { _dashingBlockMoveSpeedMultiplyer = value; }
    }

    public float FusionBlockMoveSpeed
    {
        get { return _fusionBlockMoveSpeed; }
        set { _fusionBlockMoveSpeed = value; }
    }

    public float FusionBlocksMoveSpeedMultiplyer
    {
        get { return _fusionBlocksMoveSpeedMultiplyer; }
        set { _fusionBlocksMoveSpeedMultiplyer = value; }
    }

    public float FusionBlockFusionSpeed
    {
        get { return _fusionBlockFusionSpeed; }
        set { _fusionBlockFusionSpeed = value; }
    }

    public float FusionBlocksFusionSpeedMultiplyer
    {
        get { return _fusionBlocksFusionSpeedMultiplyer; }
        set { _fusionBlocksFusionSpeedMultiplyer = value; }
    }

    public float HelixSpinTime
    {
        get { return _helixSpinTime; }
        set { _helixSpinTime = value; }
    }

    public float HelixSpinTimeMultiplyer
    {
        get { return _helixSpinTimeMultiplyer; }
        set { _helixSpinTimeMultiplyer = value; }
    }

    public float MobileWallMoveSpeed
    {
        get { return _mobileWallMoveSpeed; }
        set { _mobileWallMoveSpeed = value; }
    }

    public float MobileWallMoveSpeedMultiplyer
    {
        get { return _mobileWallMoveSpeedMultiplyer; }
        set { _mobileWallMoveSpeedMultiplyer = value; }
    }

    public float SpinningBlockSpinTime
    {
        get { return _spinningBlockSpinTime; }
        set { _spinningBlockSpinTime = value; }
    }

    public float SpinningBlockSpinTimeMultiplyer
    {
        get { return _spinningBlockSpinTimeMultiplyer; }
        set { _spinningBlockSpinTimeMultiplyer = value; }
    }

    public float SpinningBlockSpinDelay
    {
        get { return _spinningBlockSpinDelay; }
        set { _spinningBlockSpinDelay = value; }
    }

    public float ModsBonusScore
    {
        get { return _modsBonusScore; }
        set { _modsBonusScore = value; }
    }
    #endregion

    #region Initialisation
    /// <summary>
    /// GameManagerScript wakes first and sets GameManager. The mods are loaded here, before the
    /// interface reads them while it wakes.
    /// </summary>
    void Awake()
    {
        // Falls back to the shared instance when nothing assigned the manager before this Awake.
        if (_gameManager == null)
        {
            _gameManager = GameManagerScript.Instance;
        }

        _highscoreIndex = -1;
        // Each scene load restarts at the start life count, 3 unless set otherwise, and a full
        // time bomb.
        _currentLifeCount = _startLifeCount;
        _timeBombTimer = _timeBombDuration;

        if (IsRunScene())
        {
            LoadCurrentGameModeMods();
        }
    }

    void Start()
    {
        if (!IsRunScene())
        {
            return;
        }

        // Start also dereferences _gameManager directly, so in a run scene it must be set by the
        // time Start runs.
        if (_gameManager.ParametersManager != null)
        {
            _gameManager.ParametersManager.LoadVibrationParams();
            _gameManager.ParametersManager.LoadSensitivityParams();

            // The pause menu's control options were filled while the interface woke, before these loaded.
            if (_gameManager.InterfaceManager != null)
            {
                _gameManager.InterfaceManager.InitializeControlsOptions();
            }
        }

        // The ships get their colours before the tint is applied, because
        // ApplyCurrentColorToAllShipsMaterial reapplies each ship's CurrentPlayerColor.
        InitializeShips();
        ApplyCurrentColorToAllShipsMaterial();

        // The tutorial hands out the controls step by step and starts its own intro.
        if (_currentGameMode != Current_Game_Mode.TUTORIAL)
        {
            InitializeAllControls();

            if (_gameManager.InterfaceManager != null)
            {
                // The intro shows once after a level is loaded from the menu, not on reloads.
                if (PlayerPrefs.GetInt("CanLaunchIntroInScenes", 0) == 1)
                {
                    // The flag is cleared before the intro shows, so a reload of the same scene
                    // shows no intro.
                    PlayerPrefs.SetInt("CanLaunchIntroInScenes", 0);
                    _gameManager.InterfaceManager.ShowIntro(GetIntroText());
                }

                _gameManager.InterfaceManager.InitializeHUDWithMods();
                // Writes the starting scroll speed into the left HUD text before any speed-up
                // happens.
                UpdateSpeedHUD();
            }
        }
    }

    private bool IsRunScene()
    {
        return _currentGameType == Current_Game_Type.SOLO || _currentGameType == Current_Game_Type.COOP;
    }

    /// <summary>
    /// Each coop ship has its own colour, the fused ship is kept out of play until the ships fuse,
    /// and each ship's horizontal place in the band is kept for respawns.
    /// </summary>
    private void InitializeShips()
    {
        // The x of the upper limit is taken as the band's centre; with no limit the centre is 0.
        float CenterX = _limitUp != null ? _limitUp.position.x : 0f;

        if (_currentGameType == Current_Game_Type.SOLO)
        {
            if (_playerSolo != null)
            {
                // A solo ship at x = 3 in a band centred on 0 keeps an offset of 3 for its
                // respawns.
                _spawnOffsetSolo = _playerSolo.GetPosition.x - CenterX;
            }
        }
        else if (_currentGameType == Current_Game_Type.COOP)
        {
            _isFusionned = false;

            if (_playerCoopOne != null)
            {
                _spawnOffsetOne = _playerCoopOne.GetPosition.x - CenterX;
                _playerCoopOne.IsFusionned = false;
                _playerCoopOne.CurrentPlayerColor = PlayerShipControlScript.Player_Color.COLOUR1;
            }
            if (_playerCoopTwo != null)
            {
                _spawnOffsetTwo = _playerCoopTwo.GetPosition.x - CenterX;
                _playerCoopTwo.IsFusionned = false;
                _playerCoopTwo.CurrentPlayerColor = PlayerShipControlScript.Player_Color.COLOUR2;
            }
            if (_playerCoopFusion != null)
            {
                // The fused ship starts marked fused, dead and inactive, so it is out of play
                // until ExecuteFusion revives it.
                _playerCoopFusion.CurrentPlayerColor = PlayerShipControlScript.Player_Color.COLOUR_FUSION;
                _playerCoopFusion.IsFusionned = true;
                _playerCoopFusion.IsDead = true;
                _playerCoopFusion.gameObject.SetActive(false);
            }
        }
    }

    private void InitializeAllControls()
    {
        if (_currentGameType == Current_Game_Type.SOLO)
        {
            if (_playerSolo != null)
            {
                _playerSolo.InitializeControlsPlayerSolo(PlayerIndex.One);
            }
        }
        else if (_currentGameType == Current_Game_Type.COOP)
        {
            if (_playerCoopOne != null)
            {
                _playerCoopOne.InitializeControlsPlayerOne(PlayerIndex.One);
            }
            if (_playerCoopTwo != null)
            {
                _playerCoopTwo.InitializeControlsPlayerTwo(PlayerIndex.Two);
            }
            if (_playerCoopFusion != null)
            {
                // The fused ship is bound to pad two, the same pad as coop ship two.
                _playerCoopFusion.InitializeControlsPlayerFusion(PlayerIndex.Two);
            }
        }
    }

    private string GetIntroText()
    {
        // For example SOLO, LIFE_COUNT and HARD give "SOLO LIFE COUNT - HARD"; underscores in the
        // mode become spaces.
        return _currentGameType.ToString() + " " + _currentGameMode.ToString().Replace("_", " ") + " - " + _currentGameDifficulty.ToString();
    }

    /// <summary>
    /// Starts the run clock at zero. It counts only while the run is live and not paused.
    /// </summary>
    public void InitializeTime()
    {
        _currentTime = 0f;
        _isTimeRunning = true;
        // Also refills the time bomb, so it starts full with the clock.
        _timeBombTimer = _timeBombDuration;
    }

    /// <summary>
    /// Starts the speed-up steps of the scrolling speed. PreventSpeedUp holds them while it is
    /// set.
    /// </summary>
    public void StartSpeedUp()
    {
        _speedUpTimer = 0f;
        _isSpeedUpRunning = true;
    }

    /// <summary>
    /// Loads the mods of the current type and mode. A tutorial runs without mods.
    /// </summary>
    public void LoadCurrentGameModeMods()
    {
        // Without a parameters manager the mods keep whatever the parameters manager already held;
        // GetCurrentMods then gives a new Mods.
        if (_gameManager == null || _gameManager.ParametersManager == null)
        {
            return;
        }

        if (IsRunScene() && _currentGameMode != Current_Game_Mode.TUTORIAL)
        {
            Game_Modes_List ModeName = GetCurrentGameModesListName();
            // The mode name is set before LoadMods is called with the same name.
            _gameManager.ParametersManager.CurrentModsGameMode = ModeName;
            _gameManager.ParametersManager.LoadMods(ModeName);
        }
        else
        {
            // Tutorials and non-run scenes get a new Mods object rather than the saved mods of a
            // mode.
            _gameManager.ParametersManager.CurrentMods = new Mods();
        }
    }

    private Game_Modes_List GetCurrentGameModesListName()
    {
        if (_currentGameType == Current_Game_Type.COOP)
        {
            if (_currentGameMode == Current_Game_Mode.COLLECT)
            {
                return Game_Modes_List.COOP_COLLECT;
            }
            if (_currentGameMode == Current_Game_Mode.LIFE_COUNT)
            {
                return Game_Modes_List.COOP_LIFE_COUNT;
            }
            return Game_Modes_List.COOP_SURVIVAL;
        }

        if (_currentGameMode == Current_Game_Mode.COLLECT)
        {
            return Game_Modes_List.SOLO_COLLECT;
        }
        if (_currentGameMode == Current_Game_Mode.LIFE_COUNT)
        {
            return Game_Modes_List.SOLO_LIFE_COUNT;
        }
        return Game_Modes_List.SOLO_SURVIVAL;
    }

    /// <summary>
    /// Returns a new Mods when none can be reached, so callers can read a flag such as TimeBomb
    /// without checking for null.
    /// </summary>
    private Mods GetCurrentMods()
    {
        if (_gameManager != null && _gameManager.ParametersManager != null && _gameManager.ParametersManager.CurrentMods != null)
        {
            return _gameManager.ParametersManager.CurrentMods;
        }
        return new Mods();
    }
    #endregion

    #region Update
    void Update()
    {
        if (!IsRunScene())
        {
            return;
        }

        // Runs before the over-or-paused return, so a paused run can still be resumed from here.
        CheckPauseInput();

        if (_gameIsOver || _isPaused)
        {
            return;
        }

        // Every timer below advances by the same frame time, read once here.
        float DeltaTime = Time.deltaTime;

        ScrollBand(DeltaTime);

        if (_isTimeRunning)
        {
            _currentTime += DeltaTime;
            UpdateTimeHUD();
        }

        UpdateSpeedUp(DeltaTime);
        UpdateComboChrono(DeltaTime);

        // Only one fusion check runs, chosen by type; the time bomb exists only in coop.
        if (_currentGameType == Current_Game_Type.SOLO)
        {
            CheckSoloFusionColour();
        }
        else if (_currentGameType == Current_Game_Type.COOP)
        {
            CheckCoopFusion();
            UpdateTimeBomb(DeltaTime);
        }
    }

    /// <summary>
    /// Escape or a pad's Start pauses the run. While paused, Start resumes it; Escape is left to
    /// the pause menu, whose back button resumes.
    /// </summary>
    private void CheckPauseInput()
    {
        if (_gameIsOver)
        {
            return;
        }

        bool StartPressed = false;
        Xbox360ControllerManagerScript XCM = Xbox360ControllerManagerScript.Instance;
        if (XCM != null)
        {
            if (XCM.GamePadOne != null && XCM.GamePadOne.ButtonStart.Pressed())
            {
                StartPressed = true;
            }
            if (XCM.GamePadTwo != null && XCM.GamePadTwo.ButtonStart.Pressed())
            {
                StartPressed = true;
            }
        }

        if (!_isPaused)
        {
            // Pausing needs _canPause, which starts false and is cleared at the end of the run;
            // resuming with Start does not check it.
            if (_canPause && (Input.GetKeyDown(KeyCode.Escape) || StartPressed))
            {
                Pause();
            }
        }
        else if (StartPressed)
        {
            Pause();
        }
    }

    /// <summary>
    /// The scroller carries the band upward; the limits and the ships that are not under it move
    /// with it, so the ships keep their place in the band.
    /// </summary>
    private void ScrollBand(float DeltaTime)
    {
        // A speed of 0, as set at the end of the run, stops all band movement, including that of
        // the ships.
        if (_cameraScrollingMovementSpeed <= 0f)
        {
            return;
        }

        // At a speed of 6 and 1/60 s per frame, the band moves 0.1 units up each frame.
        Vector3 Offset = new Vector3(0f, _cameraScrollingMovementSpeed * DeltaTime, 0f);
        Transform Scroller = null;
        if (_gameManager != null && _gameManager.CameraManager != null)
        {
            Scroller = _gameManager.CameraManager.ScrollingHandlerTransform;
        }

        if (Scroller != null)
        {
            Scroller.position = Scroller.position + Offset;
        }

        // Objects under the scroller already move with it, so MoveWithBand skips them; moving them
        // again would double their speed.
        MoveWithBand(_limitUp, Scroller, Offset);
        MoveWithBand(_limitDown, Scroller, Offset);

        if (_playerSolo != null)
        {
            // The ships are moved by the same offset as the band, so their height within the band
            // stays the same; inactive ships are moved as well.
            MoveWithBand(_playerSolo.ShipTransform, Scroller, Offset);
        }
        if (_playerCoopOne != null)
        {
            MoveWithBand(_playerCoopOne.ShipTransform, Scroller, Offset);
        }
        if (_playerCoopTwo != null)
        {
            MoveWithBand(_playerCoopTwo.ShipTransform, Scroller, Offset);
        }
        if (_playerCoopFusion != null)
        {
            MoveWithBand(_playerCoopFusion.ShipTransform, Scroller, Offset);
        }
    }

    private void MoveWithBand(Transform Target, Transform Scroller, Vector3 Offset)
    {
        if (Target == null || IsUnder(Target, Scroller))
        {
            return;
        }
        Target.position = Target.position + Offset;
    }

    /// <summary>
    /// The walk starts at Target itself, so the scroller is also counted as under itself. With no
    /// scroller every target is moved by the offset.
    /// </summary>
    private bool IsUnder(Transform Target, Transform Parent)
    {
        if (Parent == null)
        {
            return false;
        }
        Transform Current = Target;
        while (Current != null)
        {
            if (Current == Parent)
            {
                return true;
            }
            Current = Current.parent;
        }
        return false;
    }

    private void UpdateSpeedUp(float DeltaTime)
    {
        // Stops stepping once _maxSpeedUpAmount steps are done; with a limit of 3 the speed stays
        // at its fourth value.
        if (!_isSpeedUpRunning || _preventSpeedUp || _speedUpAmount >= _maxSpeedUpAmount || _speedUpDelay <= 0f)
        {
            return;
        }

        _speedUpTimer += DeltaTime;
        if (_speedUpTimer >= _speedUpDelay)
        {
            // Subtracting the delay keeps the time left over, so steps stay on 10 s marks. A frame
            // longer than the delay still makes only one step.
            _speedUpTimer -= _speedUpDelay;
            _cameraScrollingMovementSpeed += _speedUpValue;
            _speedUpAmount++;
            UpdateSpeedHUD();
        }
    }

    private void UpdateSpeedHUD()
    {
        if (_gameManager.InterfaceManager != null && _gameManager.InterfaceManager.CurrentLeftHUDDataText != null)
        {
            // The speed is written unformatted, for example "8" after the first step from 6 by 2.
            _gameManager.InterfaceManager.CurrentLeftHUDDataText.text = _cameraScrollingMovementSpeed.ToString();
        }
    }

    private void UpdateTimeHUD()
    {
        // In collect the right HUD shows the points instead.
        if (_currentGameMode == Current_Game_Mode.COLLECT || _currentGameMode == Current_Game_Mode.TUTORIAL)
        {
            return;
        }
        if (_gameManager.InterfaceManager != null && _gameManager.InterfaceManager.CurrentRightHUDDataText != null)
        {
            // For example 12.345 s shows as "12.35".
            _gameManager.InterfaceManager.CurrentRightHUDDataText.text = _currentTime.ToString("F2");
        }
    }
    #endregion

    #region Pause
    /// <summary>
    /// Pauses the run (time stops, the pause menu shows) or, called again, resumes it.
    /// </summary>
    public void Pause()
    {
        // Called both from the pause input and from the pause menu, so each call flips the state.
        Xbox360ControllerManagerScript XCM = Xbox360ControllerManagerScript.Instance;

        if (!_isPaused)
        {
            // A finished run cannot be paused, but a paused one can still be resumed.
            if (_gameIsOver)
            {
                return;
            }

            _isPaused = true;
            // With timeScale 0, Time.deltaTime is 0, and WaitForSeconds in the respawn and run-end
            // coroutines does not count down.
            Time.timeScale = 0f;

            if (XCM != null)
            {
                if (XCM.GamePadOne != null)
                {
                    XCM.GamePadOne.PauseVibration();
                }
                if (XCM.GamePadTwo != null)
                {
                    XCM.GamePadTwo.PauseVibration();
                }
            }

            if (_gameManager.InterfaceManager != null)
            {
                _gameManager.InterfaceManager.ShowPauseMenu();
            }
        }
        else
        {
            _isPaused = false;
            Time.timeScale = 1f;

            if (XCM != null)
            {
                if (XCM.GamePadOne != null)
                {
                    XCM.GamePadOne.ResumeVibration();
                }
                if (XCM.GamePadTwo != null)
                {
                    XCM.GamePadTwo.ResumeVibration();
                }
            }

            if (_gameManager.InterfaceManager != null)
            {
                _gameManager.InterfaceManager.HidePauseMenu();
            }
        }
    }
    #endregion

    #region Score
    /// <summary>
    /// Adds collected points times the multiplyer, shows them at the pickup and reports the new
    /// score.
    /// </summary>
    public void IncrementScore(int Points, Vector3 Position, PlayerShipControlScript.Player_ID ID)
    {
        if (_gameIsOver)
        {
            return;
        }

        // The multiplier rises only while the previous pickup's window is open. For 10-point orbs
        // taken less than 2 s apart, the first gives 10, the second 20 and the third 30, up to 5
        // times the points.
        if (_comboChronoTimer > 0f && _pointsMultiplyer < _maxPointsMultiplyer)
        {
            _pointsMultiplyer++;
            if (_gameManager.InterfaceManager != null && _gameManager.InterfaceManager.PointsMultiplyerAnimator != null)
            {
                _gameManager.InterfaceManager.UpdatePointsMultiplyerHint(_pointsMultiplyer);
            }
        }
        // Every pickup reopens the full window, including one taken at the highest multiplier.
        _comboChronoTimer = _comboChronoDuration;

        // The multiplied points are both added to the score and shown in the hint.
        Points *= _pointsMultiplyer;
        _currentScore += Points;

        if (_gameManager.InterfaceManager != null)
        {
            _gameManager.InterfaceManager.ShowPointsIncrementHint(Points, Position, ID);
        }

        if (OnEnergyCollected != null)
        {
            OnEnergyCollected(_currentScore);
        }
    }

    /// <summary>
    /// The combo chrono runs down on the HUD's circle; when it runs out the multiplyer is back
    /// to 1 and its hint is reset.
    /// </summary>
    private void UpdateComboChrono(float DeltaTime)
    {
        if (_comboChronoTimer <= 0f)
        {
            return;
        }

        // Once the window closes, the timer is clamped to 0, so the circle below shows empty and
        // the next pickup scores at 1×.
        _comboChronoTimer -= DeltaTime;
        if (_comboChronoTimer <= 0f)
        {
            _comboChronoTimer = 0f;
            _pointsMultiplyer = 1;
            if (_gameManager.InterfaceManager != null && _gameManager.InterfaceManager.PointsMultiplyerAnimator != null)
            {
                _gameManager.InterfaceManager.HidePointsMultiplyerHint();
            }
        }

        if (_gameManager.InterfaceManager != null && _gameManager.InterfaceManager.ComboChronoTimerCircleImage != null && _comboChronoDuration > 0f)
        {
            // The circle shows the share of the window left: 0.5 s left of 2 s fills a quarter.
            _gameManager.InterfaceManager.ComboChronoTimerCircleImage.fillAmount = _comboChronoTimer / _comboChronoDuration;
        }
    }
    #endregion

    #region Colours
    /// <summary>
    /// Re-tints the propellers, the shared ship materials and every ship with the current colours.
    /// </summary>
    public void ApplyCurrentColorToAllShipsMaterial()
    {
        if (_gameManager == null || _gameManager.ParametersManager == null)
        {
            return;
        }

        // The two player colours come from the parameters manager each time, so calling this again
        // after a colour change re-tints everything.
        Color Colour1 = _gameManager.ParametersManager.CurrentColour1;
        Color Colour2 = _gameManager.ParametersManager.CurrentColour2;

        if (_propellerPlayerOneMaterial != null)
        {
            _propellerPlayerOneMaterial.color = Colour1;
            // Both the main colour and the "_TintColor" property are set.
            _propellerPlayerOneMaterial.SetColor("_TintColor", Colour1);
        }
        if (_propellerPlayerTwoMaterial != null)
        {
            _propellerPlayerTwoMaterial.color = Colour2;
            _propellerPlayerTwoMaterial.SetColor("_TintColor", Colour2);
        }

        if (_shipsMaterials != null)
        {
            for (int i = 0; i < _shipsMaterials.Count; i++)
            {
                if (_shipsMaterials[i] != null)
                {
                    _shipsMaterials[i].SetColor("_GlowColorJ1", Colour1);
                    _shipsMaterials[i].SetColor("_GlowColorJ2", Colour2);
                }
            }
        }

        if (_playerSolo != null)
        {
            // Each ship reapplies its own current colour, so the solo ship keeps its colour, and a
            // fused ship keeps the fusion colour.
            _playerSolo.ApplyNewColour(_playerSolo.CurrentPlayerColor);
        }
        if (_playerCoopOne != null)
        {
            _playerCoopOne.ApplyNewColour(_playerCoopOne.CurrentPlayerColor);
        }
        if (_playerCoopTwo != null)
        {
            _playerCoopTwo.ApplyNewColour(_playerCoopTwo.CurrentPlayerColor);
        }
        if (_playerCoopFusion != null)
        {
            _playerCoopFusion.ApplyNewColour(_playerCoopFusion.CurrentPlayerColor);
        }
    }
    #endregion

    #region Fusion
    /// <summary>
    /// In solo the fusion colour stands for the fused state: taking it raises OnPlayerFusion and
    /// leaving it raises OnPlayerBreakFusion.
    /// </summary>
    private void CheckSoloFusionColour()
    {
        if (_playerSolo == null)
        {
            return;
        }

        // Acts only when the colour changes: each frame the ship keeps the fusion colour raises
        // nothing after the first.
        bool SoloIsFusion = _playerSolo.CurrentPlayerColor == PlayerShipControlScript.Player_Color.COLOUR_FUSION;
        if (SoloIsFusion && !_isFusionned)
        {
            _isFusionned = true;
            if (OnPlayerFusion != null)
            {
                OnPlayerFusion();
            }
        }
        else if (!SoloIsFusion && _isFusionned)
        {
            _isFusionned = false;
            if (OnPlayerBreakFusion != null)
            {
                OnPlayerBreakFusion();
            }
        }
    }

    /// <summary>
    /// A coop ship calls for the fusion; the call lasts a moment and shows its energy particle.
    /// </summary>
    public void CallFusion(PlayerShipControlScript.Player_ID ID)
    {
        if (_gameIsOver || _isFusionned)
        {
            return;
        }

        // Only the two coop ships can call; any other id returns without a particle or a check.
        if (ID == PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE)
        {
            _fusionCallTimePlayerOne = Time.time;
        }
        else if (ID == PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO)
        {
            _fusionCallTimePlayerTwo = Time.time;
        }
        else
        {
            return;
        }

        if (_gameManager.ParticleManager != null)
        {
            _gameManager.ParticleManager.LaunchFusionCallParticle(ID);
        }

        // Checked at once, so a call made while the ships are already close fuses them in the same
        // frame.
        CheckCoopFusion();
    }

    private float GetFusionDistance()
    {
        // For example 3 units become 1.5.
        if (GetCurrentMods().SmallFusionDistance)
        {
            return _fusionDistance * 0.5f;
        }
        return _fusionDistance;
    }

    /// <summary>
    /// The two ships fuse when both are in play, at least one fusion call is active and they are
    /// close enough.
    /// </summary>
    private void CheckCoopFusion()
    {
        if (_isFusionned || _playerCoopOne == null || _playerCoopTwo == null || _playerCoopFusion == null)
        {
            return;
        }
        // No fusion while either coop ship is down, so a lone survivor cannot fuse.
        if (_playerCoopOne.IsDead || _playerCoopTwo.IsDead)
        {
            return;
        }

        // A call at Time.time 5 with a 1 s duration counts until Time.time 6. Ships 2.5 units
        // apart then fuse, since 2.5 is within 3.
        bool CallOne = Time.time - _fusionCallTimePlayerOne <= _fusionCallDuration;
        bool CallTwo = Time.time - _fusionCallTimePlayerTwo <= _fusionCallDuration;
        if (!CallOne && !CallTwo)
        {
            return;
        }

        if (Vector3.Distance(_playerCoopOne.GetPosition, _playerCoopTwo.GetPosition) <= GetFusionDistance())
        {
            ExecuteFusion(CallOne && CallTwo);
        }
    }

    private void ExecuteFusion(bool BothCalled)
    {
        // The fused ship appears at the midpoint: ships at x -4 and 4 fuse at x 0.
        Vector3 FusionPosition = (_playerCoopOne.GetPosition + _playerCoopTwo.GetPosition) * 0.5f;

        _isFusionned = true;
        // The call times are cleared, so after a break the players must call again before the
        // ships fuse again.
        _fusionCallTimePlayerOne = -1000f;
        _fusionCallTimePlayerTwo = -1000f;

        _playerCoopOne.IsFusionned = true;
        _playerCoopTwo.IsFusionned = true;
        // Sticks are zeroed before the ships are switched, so no held input carries into the ship
        // that takes over.
        _playerCoopOne.ResetStickValue();
        _playerCoopTwo.ResetStickValue();
        _playerCoopOne.gameObject.SetActive(false);
        _playerCoopTwo.gameObject.SetActive(false);

        _playerCoopFusion.ShipTransform.position = FusionPosition;
        _playerCoopFusion.ResetStickValue();
        _playerCoopFusion.IsFusionned = true;
        _playerCoopFusion.IsDead = false;
        _playerCoopFusion.gameObject.SetActive(true);
        _playerCoopFusion.ApplyNewColour(PlayerShipControlScript.Player_Color.COLOUR_FUSION);

        if (_gameManager.ParticleManager != null)
        {
            _gameManager.ParticleManager.LaunchFusionParticle(_playerCoopFusion.ShipTransform);
        }

        // Both players calling together makes a perfect fusion, felt as a shake.
        if (BothCalled && _canPerfectFusion && _gameManager.CameraManager != null)
        {
            _gameManager.CameraManager.ShakeLow();
        }

        // Vibrates for 0.2 s at 0.4 on both motors, on pads whose player has vibration on.
        VibrateAllPads(0.2f, 0.4f, 0.4f);

        // A fusion refills the time bomb.
        _timeBombTimer = _timeBombDuration;

        if (OnPlayerFusion != null)
        {
            OnPlayerFusion();
        }
    }

    /// <summary>
    /// Splits the fused ship back into the two coop ships on each side of it.
    /// </summary>
    public void BreakFusion()
    {
        if (!_isFusionned || _gameIsOver || _currentGameType != Current_Game_Type.COOP)
        {
            return;
        }

        // The position is read before the fused ship is turned off, so the split happens where it
        // was.
        Vector3 FusionPosition = _playerCoopFusion.GetPosition;

        if (_gameManager.ParticleManager != null)
        {
            _gameManager.ParticleManager.LaunchBreakFusionParticle(_playerCoopFusion.ShipTransform);
        }

        _playerCoopFusion.ResetStickValue();
        _playerCoopFusion.IsDead = true;
        _playerCoopFusion.gameObject.SetActive(false);

        PlaceCoopShipsApart(FusionPosition);

        _isFusionned = false;
        // The time bomb starts a full run-down from the moment of the split.
        _timeBombTimer = _timeBombDuration;

        VibrateAllPads(0.2f, 0.3f, 0.3f);

        if (OnPlayerBreakFusion != null)
        {
            OnPlayerBreakFusion();
        }
    }

    private void PlaceCoopShipsApart(Vector3 Position)
    {
        _playerCoopOne.IsFusionned = false;
        _playerCoopTwo.IsFusionned = false;
        _playerCoopOne.RespawnPlayer(new Vector3(Position.x - _breakFusionGap, Position.y, Position.z));
        _playerCoopTwo.RespawnPlayer(new Vector3(Position.x + _breakFusionGap, Position.y, Position.z));
    }

    /// <summary>
    /// TimeBomb mod (coop): while the ships are apart a timer runs down, shown on the HUD; at
    /// zero both ships explode. Fusing resets it.
    /// </summary>
    private void UpdateTimeBomb(float DeltaTime)
    {
        if (!_isTimeRunning || _currentGameMode == Current_Game_Mode.TUTORIAL || !GetCurrentMods().TimeBomb)
        {
            return;
        }

        if (_isFusionned)
        {
            // While fused, the timer stays full. At 15 s, ships kept apart for 15 s of play
            // explode together.
            _timeBombTimer = _timeBombDuration;
        }
        else
        {
            _timeBombTimer -= DeltaTime;
        }

        // The timer is clamped before it is shown, so the HUD never shows a negative value.
        if (_timeBombTimer < 0f)
        {
            _timeBombTimer = 0f;
        }

        if (_gameManager.InterfaceManager != null)
        {
            if (_gameManager.InterfaceManager.TimeBombTimerText != null)
            {
                _gameManager.InterfaceManager.TimeBombTimerText.text = _timeBombTimer.ToString("F1");
            }
            if (_gameManager.InterfaceManager.TimeBombTimerCircle != null && _timeBombDuration > 0f)
            {
                _gameManager.InterfaceManager.TimeBombTimerCircle.fillAmount = _timeBombTimer / _timeBombDuration;
            }
        }

        if (_timeBombTimer <= 0f)
        {
            // The timer refills before the kills, so the next countdown starts over.
            _timeBombTimer = _timeBombDuration;
            if (_playerCoopOne != null)
            {
                _playerCoopOne.KillPlayer();
            }
            if (_playerCoopTwo != null)
            {
                _playerCoopTwo.KillPlayer();
            }
        }
    }
    #endregion

    #region Deaths
    /// <summary>
    /// Called by a ship once it is destroyed: counts the death, then respawns it, lays the coop
    /// life item for it, or ends the run when no ship or no life is left.
    /// </summary>
    public void PlayerDestroyed(PlayerShipControlScript Ship)
    {
        if (_gameIsOver || _isEndingRun || Ship == null)
        {
            return;
        }

        // The camera shakes even in a tutorial, before the tutorial return.
        if (_gameManager.CameraManager != null)
        {
            _gameManager.CameraManager.ShakeHigh();
        }

        // The tutorial revives its ships itself.
        if (_currentGameMode == Current_Game_Mode.TUTORIAL)
        {
            return;
        }

        AddDeathCount(Ship);

        bool NoRespawn = GetCurrentMods().NoRespawn;
        // Only a coop death of the fused ship counts as a fused-ship death; a solo ship never
        // does.
        bool IsFusionShip = _currentGameType == Current_Game_Type.COOP && Ship == _playerCoopFusion;

        if (IsFusionShip)
        {
            // Both players were in the fused ship.
            _isFusionned = false;
            // Both coop ships are marked dead, so neither can fuse or lay the life item until they
            // respawn.
            if (_playerCoopOne != null)
            {
                _playerCoopOne.IsFusionned = false;
                _playerCoopOne.IsDead = true;
            }
            if (_playerCoopTwo != null)
            {
                _playerCoopTwo.IsFusionned = false;
                _playerCoopTwo.IsDead = true;
            }
        }

        // With 3 lives the first two deaths respawn and the third ends the run. With the NoRespawn
        // mod, a life count run uses the survival rules below instead.
        if (_currentGameMode == Current_Game_Mode.LIFE_COUNT && !NoRespawn)
        {
            LoseLife();
            if (_currentLifeCount <= 0)
            {
                EndRun();
            }
            else if (IsFusionShip)
            {
                StartCoroutine(RespawnFusionnedPlayersAfterDelay(Ship.GetPosition));
            }
            else
            {
                StartCoroutine(RespawnPlayerAfterDelay(Ship));
            }
            return;
        }

        // Without lives, losing the solo ship or the fused ship ends the run.
        if (_currentGameType == Current_Game_Type.SOLO || IsFusionShip)
        {
            EndRun();
            return;
        }

        // Coop: the partner can bring the fallen ship back with the life item, laid where it fell
        // (not with the NoRespawn mod); with both ships down the run is over.
        PlayerShipControlScript Partner = Ship == _playerCoopOne ? _playerCoopTwo : _playerCoopOne;
        if (Partner == null || Partner.IsDead)
        {
            EndRun();
        }
        else if (!NoRespawn && _linkedLifeItem != null)
        {
            // The item is laid where the ship fell and keeps which coop ship it is for.
            _linkedLifeItem.Activate(Ship.GetPosition, Ship == _playerCoopOne ? PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE : PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO);
        }
    }

    private void AddDeathCount(PlayerShipControlScript Ship)
    {
        if (_gameManager.ParametersManager == null || _gameManager.ParametersManager.CurrentDeathCount == null)
        {
            return;
        }

        List<int> DeathCount = _gameManager.ParametersManager.CurrentDeathCount;

        // Solo deaths go in entry 0 and are saved right away; an empty list counts nothing.
        if (_currentGameType == Current_Game_Type.SOLO)
        {
            if (DeathCount.Count > 0)
            {
                DeathCount[0]++;
                _gameManager.ParametersManager.SaveSoloDeathCount();
            }
        }
        else if (_currentGameType == Current_Game_Type.COOP && DeathCount.Count > 1)
        {
            // A fused-ship death counts for both players, adding one to both entries; coop counts
            // need at least two entries.
            if (Ship == _playerCoopOne || Ship == _playerCoopFusion)
            {
                DeathCount[0]++;
            }
            if (Ship == _playerCoopTwo || Ship == _playerCoopFusion)
            {
                DeathCount[1]++;
            }
            _gameManager.ParametersManager.SaveCoopDeathCount();
        }
    }

    private void LoseLife()
    {
        _currentLifeCount--;
        // Clamped at 0, so extra deaths after the last life do not make the count negative.
        if (_currentLifeCount < 0)
        {
            _currentLifeCount = 0;
        }

        if (_gameManager.InterfaceManager != null && _gameManager.ParametersManager != null)
        {
            _gameManager.InterfaceManager.CheckLifeCountToggles(_gameManager.ParametersManager.CurrentColour1, _gameManager.ParametersManager.CurrentColour2);
        }
    }

    private Vector3 GetSpawnPosition(float OffsetX, float Z)
    {
        float CenterX = _limitUp != null ? _limitUp.position.x : 0f;
        float CenterY = 0f;
        if (_limitUp != null && _limitDown != null)
        {
            // The height is midway between the limits, wherever the band has scrolled to: limits
            // at 40 and 20 give 30.
            CenterY = (_limitUp.position.y + _limitDown.position.y) * 0.5f;
        }
        // An offset of -4 in a band centred on x 0 gives x -4; the depth stays as passed.
        return new Vector3(CenterX + OffsetX, CenterY, Z);
    }

    private IEnumerator RespawnPlayerAfterDelay(PlayerShipControlScript Ship)
    {
        yield return new WaitForSeconds(_respawnDelay);

        // Skips the respawn if the run ended during the delay, or if the ship was already revived.
        if (_gameIsOver || !Ship.IsDead)
        {
            yield break;
        }

        // Any ship other than coop one and two uses the solo offset.
        float Offset = _spawnOffsetSolo;
        if (Ship == _playerCoopOne)
        {
            Offset = _spawnOffsetOne;
        }
        else if (Ship == _playerCoopTwo)
        {
            Offset = _spawnOffsetTwo;
        }

        Ship.RespawnPlayer(GetSpawnPosition(Offset, Ship.GetPosition.z));
    }

    private IEnumerator RespawnFusionnedPlayersAfterDelay(Vector3 Position)
    {
        yield return new WaitForSeconds(_respawnDelay);

        if (_gameIsOver)
        {
            yield break;
        }

        // Both coop ships come back at the band's centre, the gap apart on either side, regardless
        // of where the fused ship fell.
        PlaceCoopShipsApart(GetSpawnPosition(0f, Position.z));

        if (OnPlayerBreakFusion != null)
        {
            OnPlayerBreakFusion();
        }
    }
    #endregion

    #region Run End
    private void EndRun()
    {
        if (_isEndingRun)
        {
            return;
        }
        _isEndingRun = true;

        // Resumes first, because ExecuteRunEnd waits with WaitForSeconds, which counts scaled time
        // and would not elapse with timeScale 0.
        if (_isPaused)
        {
            Pause();
        }

        StartCoroutine(ExecuteRunEnd());
    }

    /// <summary>
    /// Stops the run, saves its score (the time, or the points in collect) with the mods bonus,
    /// applies the unlocks and shows the run end menu with the place reached.
    /// </summary>
    private IEnumerator ExecuteRunEnd()
    {
        _gameIsOver = true;
        _canPause = false;
        _isTimeRunning = false;
        _isSpeedUpRunning = false;
        // With the speed at 0, ScrollBand stops moving the band and the ships.
        _cameraScrollingMovementSpeed = 0f;

        // All four ship slots are passed; the ones a type does not use are null and skipped.
        DisableShipControls(_playerSolo);
        DisableShipControls(_playerCoopOne);
        DisableShipControls(_playerCoopTwo);
        DisableShipControls(_playerCoopFusion);

        Xbox360ControllerManagerScript XCM = Xbox360ControllerManagerScript.Instance;
        if (XCM != null)
        {
            if (XCM.GamePadOne != null)
            {
                XCM.GamePadOne.StopContinousVibration();
            }
            if (XCM.GamePadTwo != null)
            {
                XCM.GamePadTwo.StopContinousVibration();
            }
        }

        if (OnGameOver != null)
        {
            OnGameOver();
        }

        // Each active mod adds its bonus.
        int[] ModsState = GetCurrentMods().ToInts();
        _totalBonusAdded = 0;
        for (int i = 0; i < ModsState.Length; i++)
        {
            if (ModsState[i] != 0)
            {
                _totalBonusAdded++;
            }
        }
        _totalModsBonusScore = _totalBonusAdded * _modsBonusScore;

        float Score;
        _highscoreIndex = -1;
        // Collect saves the points; every other mode saves the time survived in seconds. The same
        // value goes to the unlock checks below.
        if (_currentGameMode == Current_Game_Mode.COLLECT)
        {
            Score = _currentScore;
            if (_gameManager.HighScoresManager != null)
            {
                _highscoreIndex = _gameManager.HighScoresManager.SaveScoresInTheList(_currentScore, _totalModsBonusScore, _currentGameType, _currentGameMode, _currentGameDifficulty);
            }
        }
        else
        {
            Score = _currentTime;
            if (_gameManager.HighScoresManager != null)
            {
                _highscoreIndex = _gameManager.HighScoresManager.SaveScoresInTheList(_currentTime, _totalModsBonusScore, _currentGameType, _currentGameMode, _currentGameDifficulty);
            }
        }

        // The save is written to disk before the menu delay.
        PlayerPrefs.Save();

        // Retry is allowed from the run end menu; a notification shown below holds it until it is
        // dismissed.
        _gameManager.CanReload = true;

        // The delay runs after the score is saved, so it delays only the menu and the unlocks.
        yield return new WaitForSeconds(_runEndMenuDelay);

        if (_gameManager.InterfaceManager != null)
        {
            _gameManager.InterfaceManager.ExecuteShowRunEndMenu(_highscoreIndex);
        }

        if (_gameManager.ProgressionManager != null)
        {
            // Unlocks are checked against the same Score used for the high score: points in
            // collect, seconds otherwise.
            _gameManager.ProgressionManager.ApplySceneUnlock(_currentGameType, _currentGameMode, _currentGameDifficulty, Score);
            _gameManager.ProgressionManager.ApplyShipUnlock(_currentGameType, _currentGameMode, _currentGameDifficulty, Score);

            if (_currentGameMode == Current_Game_Mode.LIFE_COUNT)
            {
                _gameManager.ProgressionManager.CheckLifeCountTutorial();
            }
            else if (_currentGameMode == Current_Game_Mode.COLLECT)
            {
                _gameManager.ProgressionManager.CheckCollectTutorial();
            }
            // The mods check runs for every mode; the life count and collect checks run only in
            // their own modes.
            _gameManager.ProgressionManager.CheckModsTutorial();
        }
    }

    private void DisableShipControls(PlayerShipControlScript Ship)
    {
        if (Ship != null)
        {
            // Turns off the ship's player input and zeroes its stick, so no move is held while the
            // menu shows.
            Ship.DisableControlsPlayerForTutorial();
            Ship.ResetStickValue();
        }
    }

    private void VibrateAllPads(float Duration, float ForceLeft, float ForceRight)
    {
        Xbox360ControllerManagerScript XCM = Xbox360ControllerManagerScript.Instance;
        if (XCM == null || _gameManager.ParametersManager == null)
        {
            return;
        }
        // Each pad vibrates only if its own player's vibration option is on.
        if (XCM.GamePadOne != null && _gameManager.ParametersManager.EnabledVibrationPlayerOne)
        {
            XCM.GamePadOne.Vibrate(Duration, ForceLeft, ForceRight);
        }
        if (XCM.GamePadTwo != null && _gameManager.ParametersManager.EnabledVibrationPlayerTwo)
        {
            XCM.GamePadTwo.Vibrate(Duration, ForceLeft, ForceRight);
        }
    }
    #endregion
}
