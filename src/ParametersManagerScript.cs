/*
 * Holds the player's settings (sensitivity, volume, vibration, video, name, colours, ship, mods
 * and death counts) in fields and persists each one to PlayerPrefs or SecurePlayerPrefs under a
 * fixed key. Awake branches on the game type. In the intro scene it detects a first launch, seeds
 * every missing key with a default and zeroes the death counts. In menus and runs it reads the
 * saved values back and hands them to the interface, sound, camera and controller managers, then
 * loads the solo or coop data. Menu buttons call the Increase, Decrease and Change methods, which
 * clamp, save and refresh the menu text, while the Apply methods push the pending video values to
 * Screen and QualitySettings. Several loaders read keys without checking that they exist, so the
 * intro's seeding decides what they see on a fresh install.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using XInputDotNetPure;

[Serializable]
public class ParametersManagerScript : MonoBehaviour
{
    /// <summary>
    /// Set in the inspector and indexed by the two colour ints, so it needs an entry for every
    /// index the fusion table handles, 0 to 6.
    /// </summary>
    [SerializeField]
    private List<Color> _colourList;

    /// <summary>
    /// Indexed by the same two ints as _colourList, so both lists must keep the same order and
    /// length.
    /// </summary>
    [SerializeField]
    private List<Gradient> _baseGradientList;

    /// <summary>
    /// Indexed by _currentGradientFusionInt, which GetFusionGradient sets between 0 and 20, one
    /// value per unordered pair of distinct colours, so it needs 21 entries in the order of
    /// FusionPlayerColor.
    /// </summary>
    [SerializeField]
    private List<Gradient> _FusionGradientList;
    #region Variables
    #region Enums
    /// <summary>
    /// Values start at 1 while Unity quality levels start at 0, so the conversions are off by one:
    /// GetGraphicsQuality maps level 0 to LOW and ApplyCurrentGraphicsQuality sends the value minus
    /// one.
    /// </summary>
    public enum GraphicsQuality
    {
        LOW=1,
        MEDIUM=2,
        HIGH=3,
        VERY_HIGH=4
    }
    /// <summary>
    /// ChangeCurrentDisplayMode toggles between these two values, and ApplyDisplayMode maps them
    /// onto Screen.fullScreen.
    /// </summary>
    public enum DisplayMode
    {
        WINDOWED=1,
        FULLSCREEN=2
    }
    /// <summary>
    /// Names the options held in a Mods object; this class stores and reloads whole Mods objects
    /// per game mode and does not read these values itself.
    /// </summary>
    public enum Mods_Name
    {
        SMALL_HITBOX,       //The small box select in the menu doesn't hit the entire car
        BIG_HITBOX,         //The big box select in the menu doesn't hit the entire car
        DECREASED_SPEED,    //The car will move slower
        INCREASED_SPEED,    //The car will move faster
        CLOSER_CAMERA,		//The camera will zoom on the cars
        SHARED_FUSION_CONTROLS,		//The player can chose wich of the two players will move
        SMALL_FUSION_DISTANCE,		//The two players need to be closer in the fusion mode
        TIME_BOMB,			//The two player need to be close in the fusion mode otherwise they explode (timer)
        NO_RESPAWN,			//The players lose the game when they die
        FRIENDLY_EXPLOSION	//The explosions only damage the ennemies
    }
    /// <summary>
    /// Positions 0 to 6 line up with the colour ints used here, so the default pair 6 and 0 is
    /// YELLOW and BLUE.
    /// </summary>
    public enum BasePlayerColor
    {
        BLUE, CYAN, GREEN, ORANGE, PURPLE, RED, YELLOW
    }
    /// <summary>
    /// Lists each unordered pair once, in the numbering GetFusionGradient produces: pair (0,1) is 0
    /// BLUE_CYAN, (1,2) is 6 CYAN_GREEN and (5,6) is 20 RED_YELLOW.
    /// </summary>
    public enum FusionPlayerColor
    {
        BLUE_CYAN, BLUE_GREEN, BLUE_ORANGE, BLUE_PURPLE, BLUE_RED, BLUE_YELLOW, CYAN_GREEN, CYAN_ORANGE, CYAN_PURPLE, CYAN_RED, CYAN_YELLOW, GREEN_ORANGE, GREEN_PURPLE, GREEN_RED, GREEN_YELLOW, ORANGE_PURPLE, ORANGE_RED, ORANGE_YELLOW, PURPLE_RED, PURPLE_YELLOW, RED_YELLOW
    }
    #endregion
    #region SensitivityParams
    /// <summary>
    /// Sensitivities are kept between 0 and 8 by the Increase and Decrease methods, and start at 2
    /// when no value has been saved.
    /// </summary>
    int _sensitivityPlayerSolo;
    int _sensitivityPlayerOne;
    int _sensitivityPlayerTwo;
    #endregion
    #region VolumeParams
    /// <summary>
    /// Volumes are kept between 0 and 10 by the volume methods, and are seeded at 10 when missing.
    /// </summary>
    int _volumeMusic;
    int _volumeFX;
    #endregion
    #region VibrationParams
    /// <summary>
    /// Saved as 1 or 0, then copied onto the controller pads by LoadVibrationParams.
    /// </summary>
    bool _enabledVibrationPlayerSolo;
    bool _enabledVibrationPlayerOne;
    bool _enabledVibrationPlayerTwo;
    #endregion
    #region FirstLaunch
    /// <summary>
    /// Set only by CheckIfIsFirstLaunch, and true only on the run that creates the IsFirstLaunch
    /// key.
    /// </summary>
    bool _isFirstLaunch;
    #endregion

    #region PlayerName
    /// <summary>
    /// Filled by LoadPlayerName, either from Steam or from the PlayerName key.
    /// </summary>
    string _currentPlayerName;
    #endregion

    #region Mods/PowerUps
    /// <summary>
    /// A single field shared by every game mode, so it holds whichever mode's mods LoadMods read
    /// last.
    /// </summary>
    Mods _currentMods;
    #endregion

    #region Colors Factions
    /// <summary>
    /// Solo and coop share these two ints, so they hold whichever pair was loaded or saved last;
    /// both index _colourList and _baseGradientList.
    /// </summary>
    int _currentColour1Int;
    int _currentColour2Int;
    /// <summary>
    /// Derived from the colour pair by GetFusionGradient only; the colour setters and the Save
    /// methods leave it on the old pair.
    /// </summary>
    int _currentGradientFusionInt;
    #endregion

    #region Ships Params
    /// <summary>
    /// One field for both solo and coop; LoadSoloShipParams and LoadCoopShipParams each overwrite
    /// it.
    /// </summary>
    PlayerShipControlScript.Ship_Type _currentShip;
    #endregion

    #region VideoParams
    int _graphicsQuality = 1;
    /// <summary>
    /// The quality chosen in the menu; it reaches QualitySettings only when
    /// ApplyCurrentGraphicsQuality runs.
    /// </summary>
    GraphicsQuality _currentGraphicsQuality;
    /// <summary>
    /// The mode chosen in the menu; the screen changes only when an Apply method runs.
    /// </summary>
    DisplayMode _currentDisplayMode;
    #endregion
    #region Managers
    GameManagerScript _gameManager;
    /// <summary>
    /// Assigned only in the non-intro branch of Awake, so it stays null in the intro scene;
    /// OnDestroy checks for that.
    /// </summary>
    Xbox360ControllerManagerScript _XCM;
    #endregion
    #region Resolution
    /// <summary>
    /// Refreshed from Screen.resolutions on every resolution step, so the list reflects the display
    /// as it is at click time.
    /// </summary>
    Resolution[] _availableResolutions;
    /// <summary>
    /// Starts as Screen.currentResolution in Awake, moves through the available list on menu steps,
    /// and reaches the screen only through ApplyCurrentResolutionAndWindowMode.
    /// </summary>
    Resolution _currentResolution;	//Current resolution of the game
    #endregion
    #region SongList
    List<Song> _songList;	//The list of songs, from the SoundManager script
    #endregion
    #region DeathCount
    /// <summary>
    /// Holds one entry in solo and two in coop (player one, then player two); the Save methods
    /// index it, so the matching Load method has to run first.
    /// </summary>
    List<int> _currentDeathCount;
    #endregion
    #region ModsGameMode
    GameplayManagerScript.Game_Modes_List _currentModsGameMode;
    #endregion
    #region DebugVariables
    /// <summary>
    /// Rebuilt after each resolution step as width, "x", height, for example "1920x1080".
    /// </summary>
    string _currentResolutionString;
    string[] _currentInputSoloKeyboard;
    #endregion
    #region Accesseurs
    public int SensitivityPlayerSolo
    {
        get { return _sensitivityPlayerSolo; }
        set { _sensitivityPlayerSolo = value; }
    }
    public int SensitivityPlayerOne
    {
        get { return _sensitivityPlayerOne; }
        set { _sensitivityPlayerOne = value; }
    }
    public int SensitivityPlayerTwo
    {
        get { return _sensitivityPlayerTwo; }
        set { _sensitivityPlayerTwo = value; }
    }
    public int VolumeMusic
    {
        get { return _volumeMusic; }
        set { _volumeMusic = value; }
    }
    public int VolumeFX
    {
        get { return _volumeFX; }
        set { _volumeFX = value; }
    }
    public Resolution CurrentResolution
    {
        get { return _currentResolution; }
        set { _currentResolution = value; }
    }
    public DisplayMode CurrentDisplayMode
    {
        get { return _currentDisplayMode; }
        set { _currentDisplayMode = value; }
    }
    public string CurrentResolutionString
    {
        get { return _currentResolutionString; }
        set { _currentResolutionString = value; }
    }
    public string[] CurrentInputsSoloKeyboard
    {
        get { return _currentInputSoloKeyboard; }
        set { _currentInputSoloKeyboard = value; }
    }
    public GameManagerScript GameManager
    {
        get { return _gameManager; }
        set { _gameManager = value; }
    }
    public bool EnabledVibrationPlayerSolo
    {
        get { return _enabledVibrationPlayerSolo; }
        set { _enabledVibrationPlayerSolo = value; }
    }
    public bool EnabledVibrationPlayerOne
    {
        get { return _enabledVibrationPlayerOne; }
        set { _enabledVibrationPlayerOne = value; }
    }
    public bool EnabledVibrationPlayerTwo
    {
        get { return _enabledVibrationPlayerTwo; }
        set { _enabledVibrationPlayerTwo = value; }
    }
    public string CurrentPlayerName
    {
        get { return _currentPlayerName; }
        set { _currentPlayerName = value; }
    }
    public Mods CurrentMods
    {
        get { return _currentMods; }
        set { _currentMods = value; }
    }
    public GameplayManagerScript.Game_Modes_List CurrentModsGameMode
    {
        get { return _currentModsGameMode; }
        set { _currentModsGameMode = value; }
    }
    /// <summary>
    /// No range check: an int outside _colourList makes the List indexer throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public Color CurrentColour1
    {
        get { return _colourList[_currentColour1Int]; }
    }
    public Color CurrentColour2
    {
        get { return _colourList[_currentColour2Int]; }
    }
    public List<Color> ColourList
    {
        get { return _colourList; }
    }
    public Gradient CurrentGradient1
    {
        get { return _baseGradientList[_currentColour1Int]; }
    }
    public Gradient CurrentGradient2
    {
        get { return _baseGradientList[_currentColour2Int]; }
    }
    /// <summary>
    /// Reads the fusion index as GetFusionGradient or the setter left it, which can lag behind a
    /// colour pair set through the int setters.
    /// </summary>
    public Gradient CurrentGradientFusion
    {
        get { return _FusionGradientList[_currentGradientFusionInt]; }
    }
    /// <summary>
    /// Stores the raw index only; persisting it needs the parameterless SavePlayerSoloColours or
    /// SavePlayerCoopColours, and the fusion index is not recomputed here.
    /// </summary>
    public int CurrentColour1Int
    {
        get { return _currentColour1Int; }
        set 
        { 
            _currentColour1Int = value;
        }
    }
    public int CurrentColour2Int
    {
        get { return _currentColour2Int; }
        set
        { 
            _currentColour2Int = value;
        }
    }
    public int CurrentGradientFusionInt
    {
        get { return _currentGradientFusionInt; }
        set { _currentGradientFusionInt = value; }
    }
    /// <summary>
    /// Exposes the same list that SaveSoloDeathCount and SaveCoopDeathCount write, so changes
    /// callers make to it are what gets saved.
    /// </summary>
    public List<int> CurrentDeathCount
    {
        get { return _currentDeathCount; }
        set { _currentDeathCount = value; }
    }
    public PlayerShipControlScript.Ship_Type CurrentShip
    {
        get { return _currentShip; }
        set { _currentShip = value; }
    }
    #endregion
    #endregion
    #region Basic
    /// <summary>
    /// Reads GameManager on its first line, so _gameManager has to be assigned through that
    /// property before Unity calls Awake. The else-if below tests the opposite condition, so every
    /// non-intro scene takes it.
    /// </summary>
    private void Awake()
    {
        //If we launched the game on the Intro
        if (GameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.INTRO)
        {
            // On the first launch only, the progression and key binding managers set up their own
            // saved data before the parameter defaults are seeded.
            CheckIfIsFirstLaunch();
            if (_isFirstLaunch)
            {
                GameManager.ProgressionManager.InitializeSceneLocksInfo();
                GameManager.ProgressionManager.InitializeShipLocksInfo();
                GameManager.KeyBindingManager.InitializeKeyBinding();
            }
            // Fills in only the keys that are missing, so values the player changed earlier
            // survive every intro.
            CheckExistenceOfAllParams();
            // Runs on every intro, not just the first launch, so death counts restart whenever the
            // game starts from the intro.
            ResetDeathCount();
        }
            //If we launched the game on a Menu or a Game
        else if (GameManager.GameplayManager.CurrentGameType != GameplayManagerScript.Current_Game_Type.INTRO)
        {
            // The subscription is undone in OnDestroy, since the controller manager is a shared
            // instance that can raise events after this scene's parameters are gone.
            _XCM = Xbox360ControllerManagerScript.Instance;
            //A pad plugged in later gets the saved vibration of its player
            _XCM.OnConnection += ApplyVibrationParamsOnConnection;
            // The menu steps resolution from this starting point; if it matches no entry of
            // Screen.resolutions, the step methods leave it unchanged.
            _currentResolution = Screen.currentResolution;

            // Reads the real screen and quality state into the pending fields, so the menu shows
            // what is actually in use.
            GetDisplayMode();
            GetGraphicsQuality();


            //We go to the menu
            if (_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.MENU)
            {
                
                // These write to the menu's option texts on InterfaceManager and run only when the
                // scene is the MENU.
                SetResolutionToMenu();
                SetDisplayModeToMenu();
                SetGraphicsQualityToMenu();

                //The controls options show and step from the saved values
                LoadSensitivityParams();
                LoadVibrationParams();
                _gameManager.InterfaceManager.InitializeControlsOptions();
            }

            // Volumes are loaded and applied in every non-intro scene, but the menu text is
            // written only in the MENU.
            LoadVolumes();
            if (_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.MENU)
            {
                SetVolumeToMenu();
            }

            LoadPlayerName();
            // Until a run end has stored LastRunEndPlayerName, the gameplay manager shows the
            // current player name instead.
            if (!SecurePlayerPrefs.HasKey("LastRunEndPlayerName"))
            {
                _gameManager.GameplayManager.LastRunEndPlayerName = _currentPlayerName;
            }
            else
            {
                _gameManager.GameplayManager.LastRunEndPlayerName = SecurePlayerPrefs.GetString("LastRunEndPlayerName", "password");
            }

            _songList = _gameManager.SoundManager.SongsPlaylist.SongsList;

            // Solo and coop each load their own saved colour pair, ship and death counts into the
            // shared fields; the MENU loads none of them, so there the death count list stays
            // null.
            if (_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.SOLO)
            {
                LoadPlayerSoloColours();
                LoadSoloShipParams();
                LoadSoloDeathCount();
            }
            else if (_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.COOP)
            {
                LoadPlayerCoopColours();
                // Applied right after the coop colours load, so the ship materials use the coop
                // pair rather than the field defaults.
                _gameManager.GameplayManager.ApplyCurrentColorToAllShipsMaterial();
                LoadCoopShipParams();
                LoadCoopDeathCount();
            }

            // Outside the menu the saved anti-aliasing, SSAO and motion blur choices are applied
            // to the cameras at once; in the menu they are only saved.
            if (_gameManager.GameplayManager.CurrentGameType != GameplayManagerScript.Current_Game_Type.MENU)
            {
                LoadAndApplyAdvancedVideoSettings();
            }
        }
    }


    /// <summary>
    /// Trace: the first run finds no key, writes "Yes" and sets the flag; the second run finds
    /// "Yes" and rewrites it as "Nope"; every later run reads "Nope". From the second run on, the
    /// flag is false.
    /// </summary>
    void CheckIfIsFirstLaunch()
    {
        if (SecurePlayerPrefs.HasKey("IsFirstLaunch"))
        {
            if (SecurePlayerPrefs.GetString("IsFirstLaunch", "password").Equals("Yes"))
            {
                SecurePlayerPrefs.SetString("IsFirstLaunch", "Nope", "password");
            }
            _isFirstLaunch = false;
        }
        else
        {
            // Creating the key is what marks later runs as not first, so this write has to happen
            // on the first run.
            SecurePlayerPrefs.SetString("IsFirstLaunch", "Yes", "password");
            _isFirstLaunch = true;
        }
    }
    void DeactivateFirstLaunch()
    {
        
    }
    /// <summary>
    /// _XCM stays null when the scene is the intro, which is why the handler is removed only when
    /// it was set.
    /// </summary>
    void OnDestroy()
    {
        //The controller manager is kept across scene loads, this scene's parameters are not
        if (_XCM != null)
        {
            _XCM.OnConnection -= ApplyVibrationParamsOnConnection;
        }
    }
    #endregion
    #region VibrationParams
    #region SoloParams
    /// <summary>
    /// Seeds vibration as on and saves it right away, so the next load finds the key.
    /// </summary>
    void InitializeVibrationParamsPSolo()
    {
        _enabledVibrationPlayerSolo = true;
        SaveVibrationParamsPSolo();
    }
    /// <summary>
    /// Saves the vibration parameters of the player Solo
    /// </summary>
    public void SaveVibrationParamsPSolo()
    {
        // PlayerPrefs has no bool type, so the flag is stored as 1 or 0; on load any value other
        // than 1 reads as off.
        PlayerPrefs.SetInt("IPSoloEnableVibration", (_enabledVibrationPlayerSolo ? 1 : 0));
        // PlayerPrefs.Save writes to disk now, rather than waiting for Unity to save at quit.
        PlayerPrefs.Save();
    }
    #endregion
    #region COOP Params
    void InitializeVibrationParamsPOne()
    {
        _enabledVibrationPlayerOne = true;
        SaveVibrationParamsPOne();
    }
    /// <summary>
    /// Saves the vibration parameters of the first player in COOP
    /// </summary>
    public void SaveVibrationParamsPOne()
    {
        PlayerPrefs.SetInt("IPOneEnableVibration", (_enabledVibrationPlayerOne ? 1 : 0));
        PlayerPrefs.Save();
    }
    void InitializeVibrationParamsPTwo()
    {
        _enabledVibrationPlayerTwo = true;
        SaveVibrationParamsPTwo();
    }
    /// <summary>
    /// Saves the vibration parameters of the second player in COOP
    /// </summary>
    public void SaveVibrationParamsPTwo()
    {
        PlayerPrefs.SetInt("IPTwoEnableVibration", (_enabledVibrationPlayerTwo ? 1 : 0));
        PlayerPrefs.Save();
    }
    #endregion
    #region SoloCoopParams
    /// <summary>
    /// Loads the saved params of vibration of the three players
    /// </summary>
    public void LoadVibrationParams()
    {
        // Each missing key is seeded as on and saved, so after this call all three vibration keys
        // exist.
        if (PlayerPrefs.HasKey("IPSoloEnableVibration"))
        {
            _enabledVibrationPlayerSolo = PlayerPrefs.GetInt("IPSoloEnableVibration") == 1 ? true : false;
        }
        else
        {
            InitializeVibrationParamsPSolo();
        }
        if (PlayerPrefs.HasKey("IPOneEnableVibration"))
        {
            _enabledVibrationPlayerOne = PlayerPrefs.GetInt("IPOneEnableVibration") == 1 ? true : false;
        }
        else
        {
            InitializeVibrationParamsPOne();
        }
        if (PlayerPrefs.HasKey("IPTwoEnableVibration"))
        {
            _enabledVibrationPlayerTwo = PlayerPrefs.GetInt("IPTwoEnableVibration") == 1 ? true : false;
        }
        else
        {
            InitializeVibrationParamsPTwo();
        }

        //The pads of a run get the setting of their player
        if (_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.SOLO)
        {
            // In solo, only pad one receives the solo setting and pad two is not touched. In the
            // MENU neither pad is changed.
            if (_XCM.GamePadOne !=null){
            _XCM.GamePadOne.EnableVibration = _enabledVibrationPlayerSolo;
            }
        }
        else if(_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.COOP)
        {
            // Either pad may be null here; a pad that appears later gets its setting when
            // OnConnection runs ApplyVibrationParamsOnConnection.
            if (_XCM.GamePadOne != null)
            {
                _XCM.GamePadOne.EnableVibration = _enabledVibrationPlayerOne;
            }
            if (_XCM.GamePadTwo != null)
            {
                _XCM.GamePadTwo.EnableVibration = _enabledVibrationPlayerTwo;
            }
        }
    }
    /// <summary>
    /// The handler ignores which pad connected: it reloads all three flags and reapplies them to
    /// whichever pads exist for the current game type.
    /// </summary>
    void ApplyVibrationParamsOnConnection(PlayerIndex Index)
    {
        LoadVibrationParams();
    }
    #endregion
    #endregion
    #region VideoParams
    #region MenuManager
    /// <summary>
    /// Refreshes all three video texts from the pending fields and applies nothing to the screen.
    /// </summary>
    public void SetAllVideoParamsToMenu()
    {
        SetDisplayModeToMenu();
        SetGraphicsQualityToMenu();
        SetResolutionToMenu();
    }
    #endregion
    #region Resolution
    #region Menu
    /// <summary>
    /// Moves one entry later in Screen.resolutions, which Unity lists from lowest to highest. For
    /// example, with [1280x720, 1600x900, 1920x1080] and 1600x900 current, i=1 matches, 2 &lt; 3,
    /// and 1920x1080 becomes current. At the last entry, or with no match, the resolution stays as
    /// it was.
    /// </summary>
    public void GetUpperResolution()
    {
        _availableResolutions = Screen.resolutions;
        for (int i = 0; i < _availableResolutions.Length; i++)
        {
            if (_availableResolutions[i].Equals(_currentResolution) && (i + 1) < _availableResolutions.Length)
            {
                _currentResolution = _availableResolutions[i + 1];
                break;
            }
            else if (_availableResolutions[i].Equals(_currentResolution))
            {
                break;
            }
            else
            {
                print("Error : No Resolution Found");
            }
        }
        // The string and the menu text are rebuilt even when nothing moved, so they always show
        // the pending resolution.
        CurrentResolutionString = _currentResolution.width + "x" + _currentResolution.height;
        SetResolutionToMenu();
    }
    /// <summary>
    /// Mirror of GetUpperResolution that moves one entry earlier. At the first entry, i-1 is -1, so
    /// the loop stops and the resolution is kept.
    /// </summary>
    public void GetLowerResolution()
    {
        _availableResolutions = Screen.resolutions;
        for (int i = 0; i < _availableResolutions.Length; i++)
        {
            if (_availableResolutions[i].Equals(_currentResolution) && (i - 1) >= 0)
            {
                _currentResolution = _availableResolutions[i - 1];
                break;
            }
            else if (_availableResolutions[i].Equals(_currentResolution))
            {
                break;

            }
            else
            {
                print("Error : No Resolution Found");
            }
        }
        CurrentResolutionString = _currentResolution.width + "x" + _currentResolution.height;
        SetResolutionToMenu();
    }
    /// <summary>
    /// Changes the Text of the ARVideoSettings panel to the correct value when we go to the menu
    /// </summary>
    public void SetResolutionToMenu()
    {
        // Shows the pending resolution, which may differ from the screen until the Apply method
        // runs.
        _gameManager.InterfaceManager.CurrentResolutionText.text = _currentResolution.width + "x" + _currentResolution.height;
    }
    #endregion
    #region Options
    public void ApplyCurrentResolutionAndWindowMode()
    {
        // The pending display mode is applied here through SetResolution's fullscreen flag,
        // together with the size.
        if (_currentDisplayMode == DisplayMode.FULLSCREEN)
        {
            Screen.SetResolution(_currentResolution.width, _currentResolution.height, true);
            // The coroutine is started by name, so renaming RefreshScreen breaks this call without
            // a compile error.
            StartCoroutine("RefreshScreen");
        }
        else if (_currentDisplayMode == DisplayMode.WINDOWED)
        {
            Screen.SetResolution(_currentResolution.width, _currentResolution.height, false);
        }

    }
    //Sometimes when we switch between windowed and fullscreen mode, the currentresolution don't change. 
    //Needs to deactivate the fullscreen mode, then reactivate it to apply correctly the currentresolution
    /// <summary>
    /// Deactivate the fullscreen mode, then reactivate it to correctly apply the currentresolution
    /// </summary>
    IEnumerator RefreshScreen()
    {
        // Yielding null waits one frame between leaving and re-entering fullscreen, so the two
        // changes don't land in the same frame.
        Screen.fullScreen = false;
        yield return null;
        Screen.fullScreen = true;
    }
    #endregion
    #endregion
    #region DisplayMode
    #region Menu
    /// <summary>
    /// Get the current display mode
    /// </summary>
    public void GetDisplayMode()
    {
        // Copies the real Screen.fullScreen state into the pending mode.
        if (Screen.fullScreen)
        {
            CurrentDisplayMode = DisplayMode.FULLSCREEN;
        }
        else
        {
            CurrentDisplayMode = DisplayMode.WINDOWED;
        }
    }
    /// <summary>
    /// Change the current display mode
    /// </summary>
    public void ChangeCurrentDisplayMode()
    {
        // Only the pending mode flips; the screen keeps its mode until ApplyDisplayMode or
        // ApplyCurrentResolutionAndWindowMode runs.
        if (CurrentDisplayMode == DisplayMode.FULLSCREEN)
        {
            CurrentDisplayMode = DisplayMode.WINDOWED;
        }
        else if (CurrentDisplayMode == DisplayMode.WINDOWED)
        {
            CurrentDisplayMode = DisplayMode.FULLSCREEN;
        }

        // InterfaceManager refreshes its display mode from the new pending value.
        _gameManager.InterfaceManager.LoadCurrentDisplayMode();
    }
    #endregion
    #region Options
    public void ApplyDisplayMode(DisplayMode DM)
    {
        // Takes its mode as a parameter and changes only Screen.fullScreen, so it neither reads
        // the pending field nor changes the resolution.
        if (DM == DisplayMode.FULLSCREEN)
        {
            Screen.fullScreen = true;
        }
        if (DM == DisplayMode.WINDOWED)
        {
            Screen.fullScreen = false;
        }
    }
    #endregion
    #region MenuManager
    //Changes the Text of the ARVideoSettings panel to the correct value when we go to the menu
    /// <summary>
    /// Changes the Text of the ARVideoSettings panel to the correct value when we go to the menu
    /// </summary>
    public void SetDisplayModeToMenu()
    {
        // Uses the enum name as written, so the text reads "WINDOWED" or "FULLSCREEN".
        _gameManager.InterfaceManager.CurrentDisplayModeText.text = CurrentDisplayMode.ToString();
    }
    #endregion
    #endregion
    #region GraphicsQuality
    #region MenuManager
    //Changes the Text of the ARVideoSettings panel to the correct value when we go to the menu
    /// <summary>
    /// Changes the Text of the ARVideoSettings panel to the correct value when we go to the menu
    /// </summary>
    public void SetGraphicsQualityToMenu()
    {
        // A value outside the four members matches no case, so the text stays as it was.
        switch (_currentGraphicsQuality)
        {
            case GraphicsQuality.LOW:
                _gameManager.InterfaceManager.CurrentGraphicsQualityText.text = "LOW";
                break;
            case GraphicsQuality.MEDIUM:
                _gameManager.InterfaceManager.CurrentGraphicsQualityText.text = "MEDIUM";
                break;
            case GraphicsQuality.HIGH:
                _gameManager.InterfaceManager.CurrentGraphicsQualityText.text = "HIGH";
                break;
            case GraphicsQuality.VERY_HIGH:
                _gameManager.InterfaceManager.CurrentGraphicsQualityText.text = "VERY HIGH";
                break;
        }
    }
    #endregion

    /// <summary>
    /// Quality levels 0 to 3 map onto LOW to VERY_HIGH; any other level leaves the field unchanged.
    /// </summary>
    public void GetGraphicsQuality()
    {
        switch (QualitySettings.GetQualityLevel())
        {
            case 0:
                _currentGraphicsQuality = GraphicsQuality.LOW;
                break;
            case 1:
                _currentGraphicsQuality = GraphicsQuality.MEDIUM;
                break;
            case 2:
                _currentGraphicsQuality = GraphicsQuality.HIGH;
                break;
            case 3:
                _currentGraphicsQuality = GraphicsQuality.VERY_HIGH;
                break;
        }
    }
    /// <summary>
    /// Increase the current graphics quality
    /// </summary>
    public void IncreaseCurrentGraphicsQuality()
    {
        // VERY_HIGH has no case, so it is the ceiling: HIGH goes to VERY_HIGH, and VERY_HIGH stays
        // VERY_HIGH.
        switch (_currentGraphicsQuality)
        {
            case GraphicsQuality.LOW:
                _currentGraphicsQuality = GraphicsQuality.MEDIUM;
                break;
            case GraphicsQuality.MEDIUM:
                _currentGraphicsQuality = GraphicsQuality.HIGH;
                break;
            case GraphicsQuality.HIGH:
                _currentGraphicsQuality = GraphicsQuality.VERY_HIGH;
                break;
        }
        SetGraphicsQualityToMenu();
    }
    /// <summary>
    /// Decrease the current graphics quality
    /// </summary>
    public void DecreaseCurrentGraphicsQuality()
    {
        // LOW has no case, so it is the floor: MEDIUM goes to LOW, and LOW stays LOW.
        switch (_currentGraphicsQuality)
        {
            case GraphicsQuality.MEDIUM:
                _currentGraphicsQuality = GraphicsQuality.LOW;
                break;
            case GraphicsQuality.HIGH:
                _currentGraphicsQuality = GraphicsQuality.MEDIUM;
                break;
            case GraphicsQuality.VERY_HIGH:
                _currentGraphicsQuality = GraphicsQuality.HIGH;
                break;
        }
        SetGraphicsQualityToMenu();
    }
    /// <summary>
    /// Apply the current graphics quality
    /// </summary>
    public void ApplyCurrentGraphicsQuality()
    {
        // Undoes the enum's one-based numbering, so HIGH (3) sets quality level 2.
        QualitySettings.SetQualityLevel((int)_currentGraphicsQuality - 1);
    }
    #endregion
    /// <summary>
    /// Applies resolution and window mode first, then quality, from the pending fields set in the
    /// menu.
    /// </summary>
    public void ApplyVideoParameters()
    {
        ApplyCurrentResolutionAndWindowMode();
        ApplyCurrentGraphicsQuality();
    }
    /// <summary>
    /// Can only turn effects off. A stored 1 leaves the camera effect as it already is, while a 0
    /// or a missing key (GetInt returns 0) disables it.
    /// </summary>
    public void LoadAndApplyAdvancedVideoSettings()
    {
        if(PlayerPrefs.GetInt("VideoSetting-AA") != 1)
        {
            _gameManager.CameraManager.DisableAA();
        }
        if (PlayerPrefs.GetInt("VideoSetting-SSAO") != 1)
        {
            _gameManager.CameraManager.DisableSSAO();
        }
        if (PlayerPrefs.GetInt("VideoSetting-MotionBlur") != 1)
        {
            _gameManager.CameraManager.DisableAmplifyMotion();
        }
    }
    #region AA
    /// <summary>
    /// Reads the menu toggle, stores 1 or 0, and outside the menu applies the result to the camera
    /// at once.
    /// </summary>
    public void SaveAASetting()
    {
        
        if (_gameManager.InterfaceManager.AntiAliasingToggle.isOn)
        {
            PlayerPrefs.SetInt("VideoSetting-AA", 1);
        }
        else
        {
            PlayerPrefs.SetInt("VideoSetting-AA", 0);
        }
        
        if (_gameManager.GameplayManager.CurrentGameType != GameplayManagerScript.Current_Game_Type.MENU)
        {
            LoadAndApplyAdvancedVideoSettings();
        }
    }
    /// <summary>
    /// True only for a stored 1, so a missing key counts as off.
    /// </summary>
    public bool GetAASetting()
    {
        if(PlayerPrefs.GetInt("VideoSetting-AA") == 1)
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Seeded as on by CheckExistenceOfAllParams when the key is missing.
    /// </summary>
    public void InitializeAASetting()
    {
        PlayerPrefs.SetInt("VideoSetting-AA", 1);
    }
    #endregion
    #region SSAO
    /// <summary>
    /// Same pattern as SaveAASetting: the toggle state is stored as 1 or 0 and applied immediately
    /// outside the menu.
    /// </summary>
    public void SaveSSAOSetting()
    {
        if (_gameManager.InterfaceManager.SSAOToggle.isOn)
        {
            PlayerPrefs.SetInt("VideoSetting-SSAO", 1);
        }
        else
        {
            PlayerPrefs.SetInt("VideoSetting-SSAO", 0);
        }
        if (_gameManager.GameplayManager.CurrentGameType != GameplayManagerScript.Current_Game_Type.MENU)
        {
            LoadAndApplyAdvancedVideoSettings();
        }
    }
    /// <summary>
    /// True only for a stored 1; a missing key reads as 0, so it counts as off.
    /// </summary>
    public bool GetSSAOSetting()
    {
        if (PlayerPrefs.GetInt("VideoSetting-SSAO") == 1)
        {
            return true;
        }
        return false;
    }
    public void InitializeSSAOSetting()
    {
        PlayerPrefs.SetInt("VideoSetting-SSAO", 1);
    }
    #endregion
    #region MotionBlur
    /// <summary>
    /// Same pattern for motion blur; outside the menu, a 0 makes the camera manager disable amplify
    /// motion.
    /// </summary>
    public void SaveMotionBlurSetting()
    {
        if (_gameManager.InterfaceManager.MotionBlurToggle.isOn)
        {
            PlayerPrefs.SetInt("VideoSetting-MotionBlur", 1);
        }
        else
        {
            PlayerPrefs.SetInt("VideoSetting-MotionBlur", 0);
        }
        if (_gameManager.GameplayManager.CurrentGameType != GameplayManagerScript.Current_Game_Type.MENU)
        {
            LoadAndApplyAdvancedVideoSettings();
        }
    }
    public bool GetMotionBlurSetting()
    {
        if (PlayerPrefs.GetInt("VideoSetting-MotionBlur") == 1)
        {
            return true;
        }
        return false;
    }
    public void InitializeMotionBlurSetting()
    {
        PlayerPrefs.SetInt("VideoSetting-MotionBlur", 1);
    }
    #endregion
    #endregion
    #region Sensitivity
    /// <summary>
    /// Initializes the sensitivity params for the player solo
    /// </summary>
    public void InitializeSensitivityPSolo()
    {
        // Default 2 within the 0 to 8 range, saved immediately so the key exists from then on.
        _sensitivityPlayerSolo = 2;
        SaveSensitivityPSolo();
    }
    /// <summary>
    /// Increases the sensitivity for the player solo
    /// </summary>
    public void IncreaseSensitivityPSolo()
    {
        // Clamped before saving, for example 8 becomes 9 and is set back to 8, so neither the
        // stored value nor the text ever goes above 8.
        _sensitivityPlayerSolo++;
        if (_sensitivityPlayerSolo > 8)
        {
            _sensitivityPlayerSolo = 8;
        }
        SaveSensitivityPSolo();
        _gameManager.InterfaceManager.CurrentSensitivityPlayerSoloText.text = _sensitivityPlayerSolo.ToString();
    }
    /// <summary>
    /// Decreases the sensitivity for the player solo
    /// </summary>
    public void DecreaseSensitivityPSolo()
    {
        // Clamped at the floor, for example 0 becomes -1 and is set back to 0.
        _sensitivityPlayerSolo--;
        if (_sensitivityPlayerSolo < 0)
        {
            _sensitivityPlayerSolo = 0;
        }
        SaveSensitivityPSolo();
        _gameManager.InterfaceManager.CurrentSensitivityPlayerSoloText.text = _sensitivityPlayerSolo.ToString();
    }
    /// <summary>
    /// Saves the sensitivity params for the player solo
    /// </summary>
    public void SaveSensitivityPSolo()
    {
        // Written under the key that LoadSensitivityParams and CheckExistenceOfAllParams test.
        PlayerPrefs.SetInt("IPSoloSensitivity", _sensitivityPlayerSolo);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Initializes the sensitivity params for the player one
    /// </summary>
    public void InitializeSensitivityPOne()
    {
        // Same default as the solo player, under player one's own key.
        _sensitivityPlayerOne = 2;
        SaveSensitivityPOne();
    }
    /// <summary>
    /// Increases the sensitivity for the player one
    /// </summary>
    public void IncreaseSensitivityPOne()
    {
        // Same 0 to 8 clamp as the solo player, and it updates player one's text.
        _sensitivityPlayerOne++;
        if (_sensitivityPlayerOne > 8)
        {
            _sensitivityPlayerOne = 8;
        }
        SaveSensitivityPOne();
        _gameManager.InterfaceManager.CurrentSensitivityPlayerOneText.text = _sensitivityPlayerOne.ToString();
    }
    /// <summary>
    /// Decreases the sensitivity for the player one
    /// </summary>
    public void DecreaseSensitivityPOne()
    {
        // Lower clamp at 0 for player one, with the same save and text update.
        _sensitivityPlayerOne--;
        if (_sensitivityPlayerOne < 0)
        {
            _sensitivityPlayerOne = 0;
        }
        SaveSensitivityPOne();
        _gameManager.InterfaceManager.CurrentSensitivityPlayerOneText.text = _sensitivityPlayerOne.ToString();
    }
    /// <summary>
    /// Saves the sensitivity params for the player one
    /// </summary>
    public void SaveSensitivityPOne()
    {
        // Read back by LoadSensitivityParams under IPOneSensitivity.
        PlayerPrefs.SetInt("IPOneSensitivity", _sensitivityPlayerOne);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Initializes the sensitivity params for the player two
    /// </summary>
    public void InitializeSensitivityPTwo()
    {
        // Player two gets the same default of 2.
        _sensitivityPlayerTwo = 2;
        SaveSensitivityPTwo();
    }
    /// <summary>
    /// Increases the sensitivity for the player two
    /// </summary>
    public void IncreaseSensitivityPTwo()
    {
        // Same upper clamp of 8 for player two.
        _sensitivityPlayerTwo++;
        if (_sensitivityPlayerTwo > 8)
        {
            _sensitivityPlayerTwo = 8;
        }
        SaveSensitivityPTwo();
        _gameManager.InterfaceManager.CurrentSensitivityPlayerTwoText.text = _sensitivityPlayerTwo.ToString();
    }
    /// <summary>
    /// Decreases the sensitivity for the player two
    /// </summary>
    public void DecreaseSensitivityPTwo()
    {
        _sensitivityPlayerTwo--;
        if (_sensitivityPlayerTwo < 0)
        {
            _sensitivityPlayerTwo = 0;
        }
        SaveSensitivityPTwo();
        _gameManager.InterfaceManager.CurrentSensitivityPlayerTwoText.text = _sensitivityPlayerTwo.ToString();
    }
    /// <summary>
    /// Saves the sensitivity params for the player two
    /// </summary>
    public void SaveSensitivityPTwo()
    {
        PlayerPrefs.SetInt("IPTwoSensitivity", _sensitivityPlayerTwo);
        PlayerPrefs.Save();
    }
    public void LoadSensitivityParams()
    {
        // Stored values are taken as they are, without clamping; each missing key is seeded to 2
        // and saved.
        if (PlayerPrefs.HasKey("IPSoloSensitivity"))
        {
            _sensitivityPlayerSolo = PlayerPrefs.GetInt("IPSoloSensitivity");
        }
        else
        {
            InitializeSensitivityPSolo();
        }
        if (PlayerPrefs.HasKey("IPOneSensitivity"))
        {
            _sensitivityPlayerOne = PlayerPrefs.GetInt("IPOneSensitivity");
        }
        else
        {
            InitializeSensitivityPOne();
        }
        if (PlayerPrefs.HasKey("IPTwoSensitivity"))
        {
            _sensitivityPlayerTwo = PlayerPrefs.GetInt("IPTwoSensitivity");
        }
        else
        {
            InitializeSensitivityPTwo();
        }
    }
    #endregion
    #region Volume
    #region Increase
    /// <summary>
    /// Increases the volume of the music
    /// </summary>
    public void IncreaseMusicVolume()
    {
        // The clamp runs before the sound manager, menu text and save steps, so all three see the
        // clamped value, for example 10 becomes 11 and is set back to 10.
        VolumeMusic++;
        if (VolumeMusic > 10)
        {
            VolumeMusic = 10;
        }
        _gameManager.SoundManager.ApplyVolume();
        SetVolumeToMenu();
        SaveCurrentVolumes();
    }
    /// <summary>
    /// Increases the volume of the FX
    /// </summary>
    public void IncreaseFXVolume()
    {
        VolumeFX++;
        if (VolumeFX > 10)
        {
            VolumeFX = 10;
        }
        _gameManager.SoundManager.ApplyVolume();
        SetVolumeToMenu();
        SaveCurrentVolumes();
    }
    #endregion
    #region Decrease
    /// <summary>
    /// Decreases the volume of the music
    /// </summary>
    public void DecreaseMusicVolume()
    {
        // Floor of 0, for example 0 becomes -1 and is set back to 0, then applied, shown and saved
        // like the increase.
        VolumeMusic--;
        if (VolumeMusic < 0)
        {
            VolumeMusic = 0;
        }
        _gameManager.SoundManager.ApplyVolume();
        SetVolumeToMenu();
        SaveCurrentVolumes();
    }
    /// <summary>
    /// Decreases the volume of the FX
    /// </summary>
    public void DecreaseFXVolume()
    {
        VolumeFX--;
        if (VolumeFX < 0)
        {
            VolumeFX = 0;
        }
        _gameManager.SoundManager.ApplyVolume();
        SetVolumeToMenu();
        SaveCurrentVolumes();
    }
    #endregion

    #region MenuManager
    /// <summary>
    /// Changes the Text of the ARVideoSettings panel to the correct value when we go to the menu
    /// </summary>
    public void SetVolumeToMenu()
    {
        // Writes both volume texts from the fields, whichever of the two changed.
        _gameManager.InterfaceManager.CurrentMusicVolumeText.text = VolumeMusic.ToString();
        _gameManager.InterfaceManager.CurrentFXVolumeText.text = VolumeFX.ToString();
    }

    /// <summary>
    /// Saves both volumes together, even when only one of them changed.
    /// </summary>
    void SaveCurrentVolumes()
    {
        PlayerPrefs.SetInt("VolumeMusic",VolumeMusic);
        PlayerPrefs.SetInt("VolumeFX",VolumeFX);
        PlayerPrefs.Save();
    }
    #endregion
    /// <summary>
    /// GetInt returns 0 for a missing key, so without the intro's seeding both volumes would start
    /// at 0.
    /// </summary>
    void LoadVolumes()
    {
        VolumeMusic = PlayerPrefs.GetInt("VolumeMusic");
        VolumeFX = PlayerPrefs.GetInt("VolumeFX");
        _gameManager.SoundManager.ApplyVolume();
    }
    /// <summary>
    /// Initializes the FX volume to 10
    /// </summary>
    public void InitializeFXVolume()
    {
        // Seeds the FX volume at the top of the 0 to 10 range, saves it, and applies it.
        VolumeFX = 10;
        PlayerPrefs.SetInt("VolumeFX",VolumeFX);
        PlayerPrefs.Save();
        _gameManager.SoundManager.ApplyVolume();
    }
    /// <summary>
    /// Initializes the music volume to 10
    /// </summary>
    public void InitializeMusicVolume()
    {
        VolumeMusic = 10;
        PlayerPrefs.SetInt("VolumeMusic",VolumeMusic);
        PlayerPrefs.Save();
        _gameManager.SoundManager.ApplyVolume();
    }
    #endregion
    #region Name
    /// <summary>
    /// Uses the Steam name when the Steamworks manager exists and SteamManager reports it is
    /// initialized; otherwise it uses the PlayerName key, which is empty when missing. The Steam
    /// name is not written back to PlayerPrefs here.
    /// </summary>
    public void LoadPlayerName()
    {
        if(_gameManager.SteamworksManager == null)
        {
            _currentPlayerName = PlayerPrefs.GetString("PlayerName");
        }
        else if(_gameManager.SteamworksManager != null && (SteamManager.Initialized))
        {
            _currentPlayerName = _gameManager.SteamworksManager.GetConnectedPlayerName();
        }
        else
        {
            _currentPlayerName = PlayerPrefs.GetString("PlayerName");
        }
        
    }
    /// <summary>
    /// Changes the field and the stored value together, without calling PlayerPrefs.Save, so the
    /// name is written to disk when Unity next saves prefs.
    /// </summary>
    public void SavePlayerName(string NewName)
    {
        _currentPlayerName = NewName;
        PlayerPrefs.SetString("PlayerName", _currentPlayerName);
    }
    /// <summary>
    /// Save the current player name. Should be used when there is no text string to set (see OTHER SavePlayerName())
    /// </summary>
    public void SavePlayerName()
    {
        // Stores the field as it is, for example a name already set through CurrentPlayerName.
        PlayerPrefs.SetString("PlayerName", _currentPlayerName);
    }
    /// <summary>
    /// Writes "Player" to storage only; _currentPlayerName keeps its value until LoadPlayerName
    /// runs.
    /// </summary>
    public void SetPlayerNameToDefault()
    {
        PlayerPrefs.SetString("PlayerName", "Player");
    }
    #endregion
    #region Mods
    /// <summary>
    /// Overwrites all six game modes with fresh Mods, whereas CheckExistenceOfAllParams fills only
    /// the missing ones.
    /// </summary>
    public void InitializeAllMods()
    {
        SaveMods(GameplayManagerScript.Game_Modes_List.SOLO_SURVIVAL, new Mods());
        SaveMods(GameplayManagerScript.Game_Modes_List.SOLO_COLLECT, new Mods());
        SaveMods(GameplayManagerScript.Game_Modes_List.SOLO_LIFE_COUNT, new Mods());
        SaveMods(GameplayManagerScript.Game_Modes_List.COOP_SURVIVAL, new Mods());
        SaveMods(GameplayManagerScript.Game_Modes_List.COOP_COLLECT, new Mods());
        SaveMods(GameplayManagerScript.Game_Modes_List.COOP_LIFE_COUNT, new Mods());
    }
    #region Save
    public void SaveMods(GameplayManagerScript.Game_Modes_List LinkedGameMode,Mods SaveMods)
    {
        // BinaryFormatter can only write Mods if that type is marked serializable.
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
        bf.Serialize(memoryStream, SaveMods);
        // The key is the game mode's enum name, for example "SOLO_SURVIVAL", so renaming an enum
        // member orphans the data saved under the old name.
        PlayerPrefs.SetString(LinkedGameMode.ToString(), System.Convert.ToBase64String(memoryStream.GetBuffer()));
    }
    #endregion
    #region Load
    public Mods LoadMods(GameplayManagerScript.Game_Modes_List LinkedGameMode)
    {
        // GetString returns an empty string for a missing key, which sends the method to the
        // default branch.
        string data = PlayerPrefs.GetString(LinkedGameMode.ToString());

        if(!String.IsNullOrEmpty(data))
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(System.Convert.FromBase64String(data));
            // Also sets CurrentMods, so the shared field ends up holding this mode's mods.
            CurrentMods = (Mods)bf.Deserialize(memoryStream);
        }
        else
        {
            // A mode with no saved data gets default Mods, which are saved so the next load finds
            // them.
            CurrentMods = new Mods();
            SaveMods(LinkedGameMode, CurrentMods);
        }
        
        return CurrentMods;
    } 
    #endregion
    #endregion
    #region Colours
    #region Save
    /// <summary>
    /// Persists the new pair under the solo keys; the fusion index is not recomputed until
    /// LoadPlayerSoloColours runs.
    /// </summary>
    public void SavePlayerSoloColours(int NewColourInt1, int NewColourInt2)
    {
        _currentColour1Int = NewColourInt1;
        _currentColour2Int = NewColourInt2;

        PlayerPrefs.SetInt("SoloColour1", _currentColour1Int);
        PlayerPrefs.SetInt("SoloColour2", _currentColour2Int);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Same as the solo overload, but under the coop keys.
    /// </summary>
    public void SavePlayerCoopColours(int NewColourInt1, int NewColourInt2)
    {
        _currentColour1Int = NewColourInt1;
        _currentColour2Int = NewColourInt2;

        PlayerPrefs.SetInt("CoopColour1", _currentColour1Int);
        PlayerPrefs.SetInt("CoopColour2", _currentColour2Int);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Stores the current ints under the solo keys, for example after the CurrentColour1Int and
    /// CurrentColour2Int setters.
    /// </summary>
    public void SavePlayerSoloColours()
    {
        PlayerPrefs.SetInt("SoloColour1", _currentColour1Int);
        PlayerPrefs.SetInt("SoloColour2", _currentColour2Int);
        PlayerPrefs.Save();
        print("yes");
    }
    /// <summary>
    /// Stores the current ints under the coop keys.
    /// </summary>
    public void SavePlayerCoopColours()
    {
        PlayerPrefs.SetInt("CoopColour1", _currentColour1Int);
        PlayerPrefs.SetInt("CoopColour2", _currentColour2Int);
        PlayerPrefs.Save();
    }
    #endregion
    #region Load
    /// <summary>
    /// Loads the saved colours of the MainPlayer of the Solo Game
    /// </summary>
    public void LoadPlayerSoloColours()
    {
        _currentColour1Int = PlayerPrefs.GetInt("SoloColour1");
        _currentColour2Int = PlayerPrefs.GetInt("SoloColour2");
        // A pair of equal colours has no fusion entry, so it resets to the default. Missing keys
        // read as 0 and 0 and take this path too; a stored 3 and 3 becomes 6 and 0.
        if (_currentColour1Int == _currentColour2Int)
        {
            InitializePlayerSoloColours();
        }
        // Runs after the possible reset, so the fusion index always matches the pair in use.
        GetFusionGradient();
        
    }

    /// <summary>
    /// Loads the saved colours of the MainPlayer of the Coop Game
    /// </summary>
    public void LoadPlayerCoopColours()
    {
        // Same reading and reset rule as the solo load, but on the coop keys.
        _currentColour1Int = PlayerPrefs.GetInt("CoopColour1");
        _currentColour2Int = PlayerPrefs.GetInt("CoopColour2");
        if (_currentColour1Int == _currentColour2Int)
        {
            InitializePlayerCoopColours();
        }
        GetFusionGradient();
    }
    #endregion
    #region Initialize
    /// <summary>
    /// Initializes the Solo Colours to Yellow and Blue
    /// </summary>
    public void InitializePlayerSoloColours()
    {
        // 6 and 0 are YELLOW and BLUE in BasePlayerColor, and this pair has fusion index 5.
        _currentColour1Int = 6;
        _currentColour2Int = 0;

        PlayerPrefs.SetInt("SoloColour1", _currentColour1Int);
        PlayerPrefs.SetInt("SoloColour2", _currentColour2Int);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Initializes the Coop Colours to Yellow and Blue
    /// </summary>
    public void InitializePlayerCoopColours()
    {
        // Same default pair as solo, saved under the coop keys.
        _currentColour1Int = 6;
        _currentColour2Int = 0;

        PlayerPrefs.SetInt("CoopColour1", _currentColour1Int);
        PlayerPrefs.SetInt("CoopColour2", _currentColour2Int);
        PlayerPrefs.Save();
    }
    #endregion
    /// <summary>
    /// Maps an unordered pair of distinct colours to its FusionPlayerColor index, so (2,4) and
    /// (4,2) both give 12. For a &lt; b the index is the sum of (6 - k) for k below a, plus b - a -
    /// 1; for (2,4) that is 6 + 5 + 1 = 12. Equal ints or values outside 0 to 6 match no case and
    /// leave the old index.
    /// </summary>
    void GetFusionGradient()
    {
        // Row for colour 0: partner b maps to b - 1, so (0,6) gives 5.
        if (_currentColour1Int == 0)
        {
            switch (_currentColour2Int)
            {
                case 1:
                    _currentGradientFusionInt = 0;
                    break;
                case 2:
                    _currentGradientFusionInt = 1;
                    break;
                case 3:
                    _currentGradientFusionInt = 2;
                    break;
                case 4:
                    _currentGradientFusionInt = 3;
                    break;
                case 5:
                    _currentGradientFusionInt = 4;
                    break;
                case 6:
                    _currentGradientFusionInt = 5;
                    break;
            }
        }
        else if (_currentColour1Int == 1)
        {
            // Row for colour 1: partner 0 mirrors (0,1) as 0, and partners 2 to 6 give 6 to 10.
            switch (_currentColour2Int)
            {
                case 0:
                    _currentGradientFusionInt = 0;
                    break;
                case 2:
                    _currentGradientFusionInt = 6;
                    break;
                case 3:
                    _currentGradientFusionInt = 7;
                    break;
                case 4:
                    _currentGradientFusionInt = 8;
                    break;
                case 5:
                    _currentGradientFusionInt = 9;
                    break;
                case 6:
                    _currentGradientFusionInt = 10;
                    break;
            }
        }
        if (_currentColour1Int == 2)
        {
            // Row for colour 2: partners 0 and 1 mirror earlier rows, and partners 3 to 6 give 11
            // to 14.
            switch (_currentColour2Int)
            {
                case 0:
                    _currentGradientFusionInt = 1;
                    break;
                case 1:
                    _currentGradientFusionInt = 6;
                    break;
                case 3:
                    _currentGradientFusionInt = 11;
                    break;
                case 4:
                    _currentGradientFusionInt = 12;
                    break;
                case 5:
                    _currentGradientFusionInt = 13;
                    break;
                case 6:
                    _currentGradientFusionInt = 14;
                    break;
            }
        }
        else if (_currentColour1Int == 3)
        {
            // Row for colour 3: partners 4 to 6 give 15 to 17, and the lower partners repeat the
            // values already assigned to those pairs.
            switch (_currentColour2Int)
            {
                case 0:
                    _currentGradientFusionInt = 2;
                    break;
                case 1:
                    _currentGradientFusionInt = 7;
                    break;
                case 2:
                    _currentGradientFusionInt = 11;
                    break;
                case 4:
                    _currentGradientFusionInt = 15;
                    break;
                case 5:
                    _currentGradientFusionInt = 16;
                    break;
                case 6:
                    _currentGradientFusionInt = 17;
                    break;
            }
        }
        else if (_currentColour1Int == 4)
        {
            // Row for colour 4: partners 5 and 6 give 18 and 19.
            switch (_currentColour2Int)
            {
                case 0:
                    _currentGradientFusionInt = 3;
                    break;
                case 1:
                    _currentGradientFusionInt = 8;
                    break;
                case 2:
                    _currentGradientFusionInt = 12;
                    break;
                case 3:
                    _currentGradientFusionInt = 15;
                    break;
                case 5:
                    _currentGradientFusionInt = 18;
                    break;
                case 6:
                    _currentGradientFusionInt = 19;
                    break;
            }
        }
        if (_currentColour1Int == 5)
        {
            // Row for colour 5: only partner 6 is new and gives 20; the rest mirror earlier pairs.
            switch (_currentColour2Int)
            {
                case 0:
                    _currentGradientFusionInt = 4;
                    break;
                case 1:
                    _currentGradientFusionInt = 9;
                    break;
                case 2:
                    _currentGradientFusionInt = 13;
                    break;
                case 3:
                    _currentGradientFusionInt = 16;
                    break;
                case 4:
                    _currentGradientFusionInt = 18;
                    break;
                case 6:
                    _currentGradientFusionInt = 20;
                    break;
            }
        }
        else if (_currentColour1Int == 6)
        {
            // Row for colour 6: every partner mirrors an earlier pair, for example 0 gives 5 and 5
            // gives 20.
            switch (_currentColour2Int)
            {
                case 0:
                    _currentGradientFusionInt = 5;
                    break;
                case 1:
                    _currentGradientFusionInt = 10;
                    break;
                case 2:
                    _currentGradientFusionInt = 14;
                    break;
                case 3:
                    _currentGradientFusionInt = 17;
                    break;
                case 4:
                    _currentGradientFusionInt = 19;
                    break;
                case 5:
                    _currentGradientFusionInt = 20;
                    break;
            }
        }

    }
    #region SetColour
    void SetColour()
    {
    }
    #endregion
    #endregion
    #region Ships
    #region Solo Params
    /// <summary>
    /// Saves the current ship params for the Solo Game
    /// </summary>
    public void SaveSoloShipParams()
    {
        // Serializes the ship enum with BinaryFormatter and stores it as Base64 through
        // SecurePlayerPrefs.
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
        bf.Serialize(memoryStream, _currentShip);
        // The coop save uses the same field but the ShipCoop key, so solo and coop keep separate
        // saved ships.
        SecurePlayerPrefs.SetString("ShipSolo", System.Convert.ToBase64String(memoryStream.GetBuffer()), "password");
    }
    /// <summary>
    /// initializes the current ship params to Reinoh for the Solo Game
    /// </summary>
    public void InitializeSoloShipParams()
    {
        // REINOH is the fallback whenever no solo ship has been saved.
        _currentShip = PlayerShipControlScript.Ship_Type.REINOH;
        SaveSoloShipParams();
    }
    /// <summary>
    /// Loads the current ship params for the Solo Game
    /// </summary>
    public void LoadSoloShipParams()
    {
        // An empty or missing value sends the method to the REINOH default, which is saved at
        // once.
        string data = SecurePlayerPrefs.GetString("ShipSolo", "password");
        
        if (!String.IsNullOrEmpty(data))
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(System.Convert.FromBase64String(data));
            // The double cast unboxes the stored enum to its int, then converts that int back to
            // Ship_Type.
            _currentShip = (PlayerShipControlScript.Ship_Type)(int)bf.Deserialize(memoryStream);
        }
        else
        {
            InitializeSoloShipParams();
        }
    }
    #endregion
    #region Coop Params
    /// <summary>
    /// Saves the current ship params for the Coop Game
    /// </summary>
    public void SaveCoopShipParams()
    {
        // Same format as the solo save, under the ShipCoop key.
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
        bf.Serialize(memoryStream, _currentShip);
        SecurePlayerPrefs.SetString("ShipCoop", System.Convert.ToBase64String(memoryStream.GetBuffer()), "password");
    }    
    /// <summary>
    /// initializes the current ship params to Reinoh for the Coop Game
    /// </summary>
    public void InitializeCoopShipParams()
    {
        // Coop falls back to REINOH in the same way and saves it under ShipCoop.
        _currentShip = PlayerShipControlScript.Ship_Type.REINOH;
        SaveCoopShipParams();
        
    }    
    /// <summary>
    /// Loads the current ship params for the Coop Game
    /// </summary>
    public void LoadCoopShipParams()
    {
        // Missing coop data takes the REINOH default branch.
        string data = SecurePlayerPrefs.GetString("ShipCoop", "password");
        if (!String.IsNullOrEmpty(data))
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(System.Convert.FromBase64String(data));
            _currentShip = (PlayerShipControlScript.Ship_Type)(int)bf.Deserialize(memoryStream);
        }
        else
        {
            InitializeCoopShipParams();
        }
    }
    #endregion
    #endregion
    #region DeathCount
    /// <summary>
    /// Zeroes all three counters together without calling PlayerPrefs.Save, so they reach disk when
    /// Unity next saves prefs.
    /// </summary>
    void ResetDeathCount()
    {
        PlayerPrefs.SetInt("PlayerSoloDeathCount", 0);
        PlayerPrefs.SetInt("PlayerOneDeathCount", 0);
        PlayerPrefs.SetInt("PlayerTwoDeathCount", 0);
    }
    /// <summary>
    /// Replaces the list rather than clearing it, so any earlier reference taken through
    /// CurrentDeathCount keeps the old values.
    /// </summary>
    void LoadSoloDeathCount()
    {
        _currentDeathCount = new List<int>();
        _currentDeathCount.Add(PlayerPrefs.GetInt("PlayerSoloDeathCount"));
    }
    /// <summary>
    /// Builds the two-entry coop list, with player one at index 0 and player two at index 1.
    /// </summary>
    void LoadCoopDeathCount()
    {
        _currentDeathCount = new List<int>();
        _currentDeathCount.Add(PlayerPrefs.GetInt("PlayerOneDeathCount"));
        _currentDeathCount.Add(PlayerPrefs.GetInt("PlayerTwoDeathCount"));
    }

    /// <summary>
    /// Needs a loaded list: before any Load the field is null and this throws, and in coop index 0
    /// is player one.
    /// </summary>
    public void SaveSoloDeathCount()
    {
        PlayerPrefs.SetInt("PlayerSoloDeathCount", _currentDeathCount[0]);
    }
    /// <summary>
    /// Needs the two entries built by LoadCoopDeathCount; a solo list of one entry makes index 1
    /// throw.
    /// </summary>
    public void SaveCoopDeathCount()
    {
        PlayerPrefs.SetInt("PlayerOneDeathCount", _currentDeathCount[0]);
        PlayerPrefs.SetInt("PlayerTwoDeathCount", _currentDeathCount[1]);
    }
    #endregion
    #region All
    /// <summary>
    /// Checks if all params exists
    /// </summary>
    public void CheckExistenceOfAllParams()
    {
        #region VibrationCheck
        // Sets the flags directly and saves them, with the same result as the Initialize vibration
        // methods.
        if (!PlayerPrefs.HasKey("IPSoloEnableVibration"))
        {
            _enabledVibrationPlayerSolo = true;
            SaveVibrationParamsPSolo();
        }
        if (!PlayerPrefs.HasKey("IPOneEnableVibration"))
        {
            _enabledVibrationPlayerOne = true;
            SaveVibrationParamsPOne();
        }
        if (!PlayerPrefs.HasKey("IPTwoEnableVibration"))
        {
            _enabledVibrationPlayerTwo = true;
            SaveVibrationParamsPTwo();
        }
        #endregion

        #region SensitivityCheck
        // Each sensitivity that is missing is seeded to 2 and saved.
        if (!PlayerPrefs.HasKey("IPSoloSensitivity"))
        {
            InitializeSensitivityPSolo();
        }
        if (!PlayerPrefs.HasKey("IPOneSensitivity"))
        {
            InitializeSensitivityPOne();
        }
        if (!PlayerPrefs.HasKey("IPTwoSensitivity"))
        {
            InitializeSensitivityPTwo();
        }
        #endregion

        #region VolumeCheck
        // Both volumes are seeded at 10, and the sound manager applies each one as it is set.
        if (!PlayerPrefs.HasKey("VolumeFX"))
        {
            InitializeFXVolume();
        }

        if (!PlayerPrefs.HasKey("VolumeMusic"))
        {
            InitializeMusicVolume();
        }
        #endregion
        #region PlayerNameCheck
        // Stores "Player" only when no name has ever been saved.
        if (!PlayerPrefs.HasKey("PlayerName"))
        {
            SetPlayerNameToDefault();
        }
        #endregion
        #region SongInfo
        // The sound manager writes its own default for the song info setting.
        if (!PlayerPrefs.HasKey("SongEnableInfo"))
        {
            _gameManager.SoundManager.SetSongEnableInfoParamsToDefault();
        }
        #endregion
        #region Mods
        // Only modes with no saved mods get default Mods, so InitializeAllMods is the way to reset
        // all of them.
        if (!PlayerPrefs.HasKey(GameplayManagerScript.Game_Modes_List.SOLO_SURVIVAL.ToString()))
        {
            SaveMods(GameplayManagerScript.Game_Modes_List.SOLO_SURVIVAL, new Mods());
        }
        if (!PlayerPrefs.HasKey(GameplayManagerScript.Game_Modes_List.SOLO_COLLECT.ToString()))
        {
            SaveMods(GameplayManagerScript.Game_Modes_List.SOLO_COLLECT, new Mods());
        }
        if (!PlayerPrefs.HasKey(GameplayManagerScript.Game_Modes_List.SOLO_LIFE_COUNT.ToString()))
        {
            SaveMods(GameplayManagerScript.Game_Modes_List.SOLO_LIFE_COUNT, new Mods());
        }
        if (!PlayerPrefs.HasKey(GameplayManagerScript.Game_Modes_List.COOP_SURVIVAL.ToString()))
        {
            SaveMods(GameplayManagerScript.Game_Modes_List.COOP_SURVIVAL, new Mods());
        }
        if (!PlayerPrefs.HasKey(GameplayManagerScript.Game_Modes_List.COOP_COLLECT.ToString()))
        {
            SaveMods(GameplayManagerScript.Game_Modes_List.COOP_COLLECT, new Mods());
        }
        if (!PlayerPrefs.HasKey(GameplayManagerScript.Game_Modes_List.COOP_LIFE_COUNT.ToString()))
        {
            SaveMods(GameplayManagerScript.Game_Modes_List.COOP_LIFE_COUNT, new Mods());
        }
        #endregion
        #region ColorsCheck
        // If either colour key is missing, both are reseeded to 6 and 0 as a pair.
        if (!PlayerPrefs.HasKey("SoloColour1") || !PlayerPrefs.HasKey("SoloColour2"))
        {
            InitializePlayerSoloColours();
        }
        if (!PlayerPrefs.HasKey("CoopColour1") || !PlayerPrefs.HasKey("CoopColour2"))
        {
            InitializePlayerCoopColours();
        }
        #endregion
        #region VideoSettingsCheck
        // Advanced video effects are seeded as on, which LoadAndApplyAdvancedVideoSettings then
        // leaves enabled.
        if (!PlayerPrefs.HasKey("VideoSetting-AA"))
        {
            InitializeAASetting();
        }
        if (!PlayerPrefs.HasKey("VideoSetting-SSAO"))
        {
            InitializeSSAOSetting();
        }
        if (!PlayerPrefs.HasKey("VideoSetting-MotionBlur"))
        {
            InitializeMotionBlurSetting();
        }
        #endregion
        #region DeathCount
        // If any one of the three counters is missing, all three are reset.
        if (!PlayerPrefs.HasKey("PlayerSoloDeathCount") || !PlayerPrefs.HasKey("PlayerOneDeathCount") || !PlayerPrefs.HasKey("PlayerTwoDeathCount"))
        {
            ResetDeathCount();
        }
        #endregion
    }

    /// <summary>
    /// Returns a new list of 18 flags each time, where true means locked.
    /// </summary>
    public List<bool> LoadSceneLocksParams()
    {
        List<bool> SceneLockList = new List<bool>();

        // Read as ProgressionManagerScript saves them: one byte per scene (1 = locked), from
        // SOLO_SURVIVAL_NORMAL to COOP_LIFE_COUNT_NEXUS, Base64-encoded.
        string tempString = SecurePlayerPrefs.GetString("SceneLocks", "password");
        // GetString gives an empty string when nothing was saved, which skips decoding and falls
        // through to the all-locked list.
        if (!string.IsNullOrEmpty(tempString))
        {
            byte[] bytes = Convert.FromBase64String(tempString);
            // Stops at the first byte above 1, so a save with such a byte gives a short list. For
            // example, if bytes[5] is 2, only 5 entries are added and the count check then
            // replaces them with all-locked.
            for (int i = 0; i < bytes.Length && bytes[i] <= 1; i++)
            {
                SceneLockList.Add(bytes[i] == 1);
            }
        }

        // No save, or one ProgressionManagerScript would reject: every scene counts as locked.
        if (SceneLockList.Count != 18)
        {
            // Also applies when more than 18 valid bytes were read, so only a list of exactly 18
            // is ever returned.
            SceneLockList.Clear();
            for (int i = 0; i < 18; i++)
            {
                SceneLockList.Add(true);
            }
        }

        return SceneLockList;
    }
    #endregion
}
