/*
 * Drives the game's menus and in-game HUD from one component. It shows and hides panels and hint
 * popups through animator triggers, copies saved settings into option widgets, and passes edits
 * back to the game manager's parameter, progression, key-binding and highscore managers. Keyboard
 * and gamepad navigation run in a coroutine that handles one pass per frame. That loop moves the
 * EventSystem selection along Selectable neighbours and clicks buttons after a short press
 * animation. It is gated by _isWaitingForUIInput, which cooldowns, panel transitions, ship swaps
 * and key capture switch off and on again. Awake picks a set-up from the current game type and
 * subscribes HUD reveals, song hints and gamepad hints to events of other managers. Many
 * coroutines are started and stopped by name, and Unity's StopCoroutine with a string only matches
 * coroutines started with that string, so each restart here stops the old one first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using XInputDotNetPure;
using UnityEngine.EventSystems;

[System.Serializable]
public class InterfaceManagerScript : MonoBehaviour
{
    public enum UIInputs
    {
        NONE,
        UP,
        RIGHT,
        DOWN,
        LEFT,
        SELECT,
        BACK,
        OPTION1,
        OPTION2
    }
    public enum HighScoreDifficulty
    {
        EASY,
        NORMAL,
        HARD, 
        NEXUS
    }
    public enum HighScoreGameMode
    {
        SURVIVAL,
        COLLECT
    }
    /// <summary>
    /// Which reset-to-default question is waiting for confirmation. A Launch method sets it
    /// together with its question text, and ExecuteSetToDefaultFunction maps it to the reset to
    /// run. NONE is the starting value and matches no case there, so confirming before any Launch
    /// call does nothing.
    /// </summary>
    public enum WaitingResponseType
    {
        NONE,
        AUDIO_DEFAULT,
        CUSTOMIZE_SHIP_SOLO_DEFAUT,
        CUSTOMIZE_SHIP_COOP_DEFAUT,
        PLAYER_SOLO_BINDING_DEFAULT,
        PLAYER_ONE_BINDING_DEFAULT,
        PLAYER_TWO_BINDING_DEFAULT,
        PLAYER_SOLO_CONTROLS_DEFAULT,
        PLAYER_ONE_CONTROLS_DEFAULT,
        PLAYER_TWO_CONTROLS_DEFAULT,
        HIGHSCORES_DEFAULT
    }

    [SerializeField]
    private Text _currentGraphicsQualityText;
    [SerializeField]
    private Text _currentDisplayModeText;
    [SerializeField]
    private Text _currentResolutionText;
    [SerializeField]
    private Text _currentMusicVolumeText;
    [SerializeField]
    private Text _currentFXVolumeText;
    [SerializeField]
    private Text _currentSensitivityPlayerSoloText;
    [SerializeField]
    private Text _currentSensitivityPlayerOneText;
    [SerializeField]
    private Text _currentSensitivityPlayerTwoText;
    [SerializeField]
    private Text _waitForInputText;
    [SerializeField]
    private Text _timeBombTimerText;
    [SerializeField]
    private Text _currentRightHUDDataText;
    [SerializeField]
    private Text _currentLeftHUDDataText;
    [SerializeField]
    private Text _gamePadConnectionHintText;
    [SerializeField]
    private Text _playingSongNameText;
    [SerializeField]
    private Text _playingArtistNameText;
    [SerializeField]
    private Text _modBonusText;
    [SerializeField]
    private Text _pointsMultiplyerText;
    [SerializeField]
    private Text _runEndFinalScoreText;
    [SerializeField]
    private Text _setToDefaultScreenText;
    [SerializeField]
    private Text _currentSelectedColor1Text;
    [SerializeField]
    private Text _currentSelectedColor2Text;
    [SerializeField]
    private Text _currentSelectedShipText;
    [SerializeField]
    private Text _playerNameGameOptionsPanelText;
    [SerializeField]
    private Text _playerNameInputFieldText;
    [SerializeField]
    private Text _currentDisplayedPlayerHintText1;
    [SerializeField]
    private Text _currentDisplayedPlayerHintText2;
    [SerializeField]
    private Text _errorPanelText;
    [SerializeField]
    private Text _runEndPlayerNameText;
    [SerializeField]
    private Text _runEndPlaceText;
    [SerializeField]
    private Text _runEndPlayerNameInputFieldText;
    [SerializeField]
    private Text _runEndPlayerDeathCountText;
    [SerializeField]
    private Text _introHUDText;
    [SerializeField]
    private Text _welcomeUserText;
    /// <summary>
    /// Menu panels that ShowPauseMenu resets to a hidden state and that DeactivateMenuRootCanvas
    /// later switches off, so only the pause panel fades in over a clean menu.
    /// </summary>
    [SerializeField]
    private List<CanvasGroup> _menuCanvasGroups;
    /// <summary>
    /// Preview models with one entry per ship. Entries are picked by the ship's enum value cast to
    /// int, and the ship-change coroutines use indices 0 to 4. Loops walk all three preview lists
    /// by the count of _fakeShipMultiOneGO, so the solo and player two lists must be at least that
    /// long.
    /// </summary>
    [SerializeField]
    List<GameObject> _fakeShipSoloGO;
    [SerializeField]
    List<GameObject> _fakeShipMultiOneGO;
    [SerializeField]
    List<GameObject> _fakeShipMultiTwoGO;
    /// <summary>
    /// Score popup texts. ShowPointsIncrementHint writes slots 0, 1 and 2, so at least three
    /// entries are needed.
    /// </summary>
    [SerializeField]
    List<Text> _pointsIncrementText;
    /// <summary>
    /// Pool scanned by DisplayPointsIncrementHintFromPool for the first entry whose object is
    /// active in the hierarchy.
    /// </summary>
    [SerializeField]
    List<RectTransform> _pointsIncrementRectTransformList;
    [SerializeField]
    List<Animator> _pointsIncrementAnimatorList;
    [SerializeField]
    private Text _shipSelectionLockText;
    [SerializeField]
    private Scrollbar _playlistScrollBar;
    [SerializeField]
    private CanvasGroup _MenuRootCanvas;
    /// <summary>
    /// Scrolled one step per frame of mouse wheel motion while a playlist row is the selected
    /// object.
    /// </summary>
    [SerializeField]
    private SongListUIPanelScript _songListPanel;
    [SerializeField]
    private HighscoresListUIScript _highscoreList;
    [SerializeField]
    private Toggle _playerSoloVibrationToggle;
    [SerializeField]
    private Toggle _playerOneVibrationToggle;
    [SerializeField]
    private Toggle _playerTwoVibrationToggle;
    [SerializeField]
    private Toggle _antiAliasingToggle;
    [SerializeField]
    private Toggle _SSAOToggle;
    [SerializeField]
    private Toggle _motionBlurToggle;
    /// <summary>
    /// Working variable of the navigation loop. It first holds the selected object's Selectable,
    /// then the neighbour found in the pressed direction.
    /// </summary>
    [SerializeField]
    private Selectable _currentlySelectedObjectAsSelectable;
    [SerializeField]
    private Image _timeBombTimerCircleImage;
    [SerializeField]
    private Image _comboChronoTimerCircleImage;
    [SerializeField]
    private Animator _gamePadConnectionHintAnimator;
    [SerializeField]
    private Animator _playingSongHintAnimator;
    [SerializeField]
    private Animator _newRecordHintAnimator;
    [SerializeField]
    private Animator _bonusHintAnimator;
    [SerializeField]
    private Animator _UIFadeAnimator;
    [SerializeField]
    private Animator _waitForInputAnimator;
    [SerializeField]
    private Animator _pointsMultiplyerAnimator;
    [SerializeField]
    private Animator _transitionBlackPanelAnimator;
    [SerializeField]
    private Animator _pauseMenuAnimator;
    [SerializeField]
    private Animator _backgroundPanelAnimator;
    [SerializeField]
    private Animator _runEndMenuAnimator;
    [SerializeField]
    private Animator _fakeShipSoloAnimator;
    [SerializeField]
    private Animator _shipSelectionFieldAnimator;
    [SerializeField]
    private Animator _errorPanelAnimator;
    [SerializeField]
    private Animator _HUDAnimator;
    [SerializeField]
    private Animator _lifeCountHUDAnimator;
    [SerializeField]
    private Animator _collectHUDAnimator;
    [SerializeField]
    private Animator _nexusSignAnimator;
    [SerializeField]
    private Animator _timeBombHUDAnimator;
    [SerializeField]
    private Animator _introHUDAnimator;
    [SerializeField]
    private Animator _introCameraAnimator;
    [SerializeField]
    private Animator _welcomeUserAnimator;
    [SerializeField]
    private RuntimeAnimatorController _unlockedButtonController;
    [SerializeField]
    private RuntimeAnimatorController _lockedButtonController;
    /// <summary>
    /// Paired with _pointsIncrementText by index, so one slot receives both the new text and the
    /// Show trigger.
    /// </summary>
    [SerializeField]
    private List<Animator> _pointsIncrementAnimator;
    /// <summary>
    /// Buttons that shortcut keys click from anywhere in a menu: back on Escape or gamepad B,
    /// option 1 on X or gamepad X, option 2 on C or gamepad Y. Panels replace them as they open. A
    /// null entry makes its key do nothing, though the key still starts the cooldown.
    /// _titleScreenButton is clicked from the title screen and becomes option 2 on the run end
    /// menu.
    /// </summary>
    [SerializeField]
    private Button _currentBackButton, _currentOption1Button, _currentOption2Button, _titleScreenButton;
    /// <summary>
    /// First button of the pause menu. It is also installed as the back button when the pause menu
    /// or the run end menu opens.
    /// </summary>
    [SerializeField]
    private Button _pauseMenuFirstSelectedButton;
    [SerializeField]
    private Button _runEndMenuFirstSelectedButton;
    /// <summary>
    /// One toggle per life, indexed by the remaining life count that hides it; see
    /// CheckLifeCountToggles.
    /// </summary>
    [SerializeField]
    private List<LifeCountToggleUIScript> _lifeCountToggle;
    /// <summary>
    /// Song rows of the playlist. Each row's linked toggle can be asked to recheck whether its song
    /// is the one playing.
    /// </summary>
    [SerializeField]
    private List<SongUIFieldScript> _generatedSongUIFields;
    /// <summary>
    /// Its sorting order drops to -2, behind the menus, while paused or at run end, and
    /// HidePauseMenu sets it back to 0.
    /// </summary>
    [SerializeField]
    private Canvas _HUDCanvas;
    /// <summary>
    /// Scratch references reused by the navigation loop. Each one is reassigned right before the
    /// code that reads it.
    /// </summary>
    private Button _tempButton;
    private Button _nextSelectedBackButton;
    private Button _nextTargetButton;
    private Toggle _tempToggle;
    private InputField _tempInputField;
    /// <summary>
    /// Gate for all keyboard and gamepad handling in CheckUIInputs. InputCheckCoolDown clears it
    /// for 0.2 s after each handled input. Panel waits, ship swaps, display switches and key
    /// capture clear it until their work ends, and HidePauseMenu clears it outright.
    /// </summary>
    private bool _isWaitingForUIInput;
    /// <summary>
    /// Cleared for 0.5 s by ChangeCurrentDisplayedCoolDown. Awake sets it to true for menu and
    /// gameplay scenes.
    /// </summary>
    private bool _canChangeCurrentDisplayed;
    private bool _isShowingGamePadConnectionHint;
    private bool _tempBool;
    private WaitingResponseType _isWaitingForResponse = WaitingResponseType.NONE;
    /// <summary>
    /// 0 shows and edits the solo ship and colours, 1 the coop pair. SwitchDisplayedPlayer flips
    /// it, and any other value matches none of the branches that load, save or switch.
    /// </summary>
    private int _currentDisplayedPlayerColourSelection;
    private int _tempInt;
    private Animator _targetAnimator, _tempAnimator;
    private CanvasGroup _tempCanvasGroup, _pauseMenuCanvasGroup;
    /// <summary>
    /// Last selection this component knows of. CheckUIInputs restores it whenever the EventSystem
    /// has nothing selected, for instance after a mouse click on empty space. ExecutePanelWait
    /// re-selects it once a panel becomes interactable.
    /// </summary>
    private GameObject _currentlySelectedObjectAsGO;
    /// <summary>
    /// Staged selection that SelectNextSlectedObject applies and remembers; null leaves the
    /// selection alone.
    /// </summary>
    private GameObject _nextSelectedObject;
    private GameManagerScript _gameManager;
    private Xbox360ControllerManagerScript _XCM;
    private Selectable _tempSelectable;
    /// <summary>
    /// Index returned last by DisplayPointsIncrementHintFromPool. It is returned again when no
    /// pooled entry is active, and it starts at 0.
    /// </summary>
    private int _lastPointsIncrementTextRectTransformIndex;
    /// <summary>
    /// Progress through the hidden button sequence. Values 0 to 9 count correct steps, and -1 marks
    /// the sequence as done, so neither gamepad is read for it again until CheckStartScreenInputs
    /// resets it to 0.
    /// </summary>
    private int _konamiCode;
    /// <summary>
    /// Bind fields to refresh after a binding reset. Awake starts it as an empty list, and entries
    /// arrive through the InputBindFields accessor.
    /// </summary>
    private List<InputBindFieldScript> _inputBindFields;


    #region Accessors

    public Text CurrentGraphicsQualityText
    {
        set { _currentGraphicsQualityText = value; }
        get { return _currentGraphicsQualityText; }
    }
    public Text CurrentDisplayModeText
    {
        set { _currentDisplayModeText = value; }
        get { return _currentDisplayModeText; }
    }
    public Text CurrentResolutionText
    {
        set { _currentResolutionText = value; }
        get { return _currentResolutionText; }
    }
    public Text CurrentMusicVolumeText
    {
        set { _currentMusicVolumeText = value; }
        get { return _currentMusicVolumeText; }
    }
    public Text CurrentFXVolumeText
    {
        set { _currentFXVolumeText = value; }
        get { return _currentFXVolumeText; }
    }
    public Text CurrentSensitivityPlayerSoloText
    {
        set { _currentSensitivityPlayerSoloText = value; }
        get { return _currentSensitivityPlayerSoloText; }
    }
    public Text CurrentSensitivityPlayerOneText
    {
        set { _currentSensitivityPlayerOneText = value; }
        get { return _currentSensitivityPlayerOneText; }
    }
    public Text CurrentSensitivityPlayerTwoText
    {
        set { _currentSensitivityPlayerTwoText = value; }
        get { return _currentSensitivityPlayerTwoText; }
    }
    public Text WaitForInputText
    {
        set { _waitForInputText = value; }
        get { return _waitForInputText; }
    }
    public Text TimeBombTimerText
    {
        set { _timeBombTimerText = value; }
        get { return _timeBombTimerText; }
    }
    public Text CurrentRightHUDDataText
    {
        set { _currentRightHUDDataText = value; }
        get { return _currentRightHUDDataText; }
    }
    public Text CurrentLeftHUDDataText
    {
        set { _currentLeftHUDDataText = value; }
        get { return _currentLeftHUDDataText; }
    }
    public Text PlayingArtistNameText
    {
        set { _playingArtistNameText = value; }
        get { return _playingArtistNameText; }
    }
    public Text PlayingSongNameText
    {
        set { _playingSongNameText = value; }
        get { return _playingSongNameText; }
    }
    public Text GamePadConnectionHintText
    {
        set { _gamePadConnectionHintText = value; }
        get { return _gamePadConnectionHintText; }
    }
    public List<Text> PointsIncrementText
    {
        set { _pointsIncrementText = value; }
        get { return _pointsIncrementText; }
    }
    public Text PointsMultiplyerText
    {
        set { _pointsMultiplyerText = value; }
        get { return _pointsMultiplyerText; }
    }
    public Text ModBonusText
    {
        set { _modBonusText = value; }
        get { return _modBonusText; }
    }
    public Text RunEndFinalScoreText
    {
        set { _runEndFinalScoreText = value; }
        get { return _runEndFinalScoreText; }
    }
    public Text CurrentSelectedColor1Text
    {
        set { _currentSelectedColor1Text = value; }
        get { return _currentSelectedColor1Text; }
    }
    public Text CurrentSelectedColor2Text
    {
        set { _currentSelectedColor2Text = value; }
        get { return _currentSelectedColor2Text; }
    }
    public Text CurrentSelectedShipText
    {
        set { _currentSelectedShipText = value; }
        get { return _currentSelectedShipText; }
    }
    public Text CurrentDisplayedPlayerHintText1
    {
        set { _currentDisplayedPlayerHintText1 = value; }
        get { return _currentDisplayedPlayerHintText1; }
    }
    public Text CurrentDisplayedPlayerHintText2
    {
        set { _currentDisplayedPlayerHintText2 = value; }
        get { return _currentDisplayedPlayerHintText2; }
    }
    public Text PlayerNameInputFieldText
    {
        set { _playerNameInputFieldText = value; }
        get { return _playerNameInputFieldText; }
    }
    public Text ErrorPanelText
    {
        set { _errorPanelText = value; }
        get { return _errorPanelText; }
    }
    public Text RunEndPlayerNameText
    {
        set { _runEndPlayerNameText = value; }
        get { return _runEndPlayerNameText; }
    }
    public Text RunEndPlaceText
    {
        set { _runEndPlaceText = value; }
        get { return _runEndPlaceText; }
    }
    public Text RunEndPlayerNameInputFieldText
    {
        set { _runEndPlayerNameInputFieldText = value; }
        get { return _runEndPlayerNameInputFieldText; }
    }
    public Text ShipSelectionLockText
    {
        set { _shipSelectionLockText = value; }
        get { return _shipSelectionLockText; }
    }
    public Image TimeBombTimerCircle
    {
        set { _timeBombTimerCircleImage = value; }
        get { return _timeBombTimerCircleImage; }
    }
    public Image ComboChronoTimerCircleImage
    {
        set { _comboChronoTimerCircleImage = value; }
        get { return _comboChronoTimerCircleImage; }
    }
    public Button CurrentBackButton
    {
        set { _currentBackButton = value; }
        get { return _currentBackButton; }
    }
    public Button CurrentOption1Button
    {
        set { _currentOption1Button = value; }
        get { return _currentOption1Button; }
    }
    public Button CurrentOption2Button
    {
        set { _currentOption2Button = value; }
        get { return _currentOption2Button; }
    }
    /// <summary>
    /// Staged back button. SelectNextSelectedBackButton copies it into CurrentBackButton when a
    /// panel opens.
    /// </summary>
    public Button NextSelectedBackButton
    {
        set { _nextSelectedBackButton = value; }
        get { return _nextSelectedBackButton; }
    }
    /// <summary>
    /// Button clicked by ClickOnNextTargetButton, which can clear it afterwards.
    /// </summary>
    public Button NextTargetButton
    {
        set { _nextTargetButton = value; }
        get { return _nextTargetButton; }
    }
    public Button PauseMenuFirstSelectedButton
    {
        set { _pauseMenuFirstSelectedButton = value; }
        get { return _pauseMenuFirstSelectedButton; }
    }
    public Animator GamePadConnectionHintAnimator
    {
        set { _gamePadConnectionHintAnimator = value; }
        get { return _gamePadConnectionHintAnimator; }
    }
    public Animator PlayingSongHintAnimator
    {
        set { _playingSongHintAnimator = value; }
        get { return _playingSongHintAnimator; }
    }
    public Animator NewRecordHintAnimator
    {
        set { _newRecordHintAnimator = value; }
        get { return _newRecordHintAnimator; }
    }
    public Animator PauseMenuAnimator
    {
        set { _pauseMenuAnimator = value; }
        get { return _pauseMenuAnimator; }
    }
    public Animator BonusHintAnimator
    {
        set { _bonusHintAnimator = value; }
        get { return _bonusHintAnimator; }
    }
    public List<Animator> PointsIncrementAnimator
    {
        set { _pointsIncrementAnimator = value; }
        get { return _pointsIncrementAnimator; }
    }
    public Animator PointsMultiplyerAnimator
    {
        set { _pointsMultiplyerAnimator = value; }
        get { return _pointsMultiplyerAnimator; }
    }
    /// <summary>
    /// Panel animator that ShowTargetAnimator and ShowTargetAnimatorHandler trigger; while it is
    /// null both do nothing.
    /// </summary>
    public Animator TargetAnimator
    {
        set { _targetAnimator = value; }
        get { return _targetAnimator; }
    }
    public Animator RunEndMenuAnimator
    {
        set { _runEndMenuAnimator = value; }
        get { return _runEndMenuAnimator; }
    }
    public Animator ShipSelectionFieldAnimator
    {
        set { _shipSelectionFieldAnimator = value; }
        get { return _shipSelectionFieldAnimator; }
    }
    public Animator ErrorPanelAnimator
    {
        set { _errorPanelAnimator = value; }
        get { return _errorPanelAnimator; }
    }
    public Animator TimeBombHUDAnimator
    {
        set { _timeBombHUDAnimator = value; }
        get { return _timeBombHUDAnimator; }
    }
    public Animator HUDAnimator
    {
        set { _HUDAnimator = value; }
        get { return _HUDAnimator; }
    }
    public Toggle PlayerSoloVibrationToggle
    {
        set { _playerSoloVibrationToggle = value; }
        get { return _playerSoloVibrationToggle; }
    }
    public Toggle PlayerOneVibrationToggle
    {
        set { _playerOneVibrationToggle = value; }
        get { return _playerOneVibrationToggle; }
    }
    public Toggle PlayerTwoVibrationToggle
    {
        set { _playerTwoVibrationToggle = value; }
        get { return _playerTwoVibrationToggle; }
    }
    public Toggle AntiAliasingToggle
    {
        set { _antiAliasingToggle = value; }
        get { return _antiAliasingToggle; }
    }
    public Toggle SSAOToggle
    {
        set { _SSAOToggle = value; }
        get { return _SSAOToggle; }
    }
    public Toggle MotionBlurToggle
    {
        set { _motionBlurToggle = value; }
        get { return _motionBlurToggle; }
    }
    public List<LifeCountToggleUIScript> LifeCountToggle
    {
        set { _lifeCountToggle = value; }
        get { return _lifeCountToggle; }
    }
    public GameObject NextSelectedObject
    {
        set { _nextSelectedObject = value; }
        get { return _nextSelectedObject; }
    }
    public RuntimeAnimatorController UnlockedButtonController
    {
        set { _unlockedButtonController = value; }
        get { return _unlockedButtonController; }
    }
    public RuntimeAnimatorController LockedButtonController
    {
        set { _lockedButtonController = value; }
        get { return _lockedButtonController; }
    }
    /// <summary>
    /// Awake reads the game manager right away, so this must be set before this component's Awake
    /// runs.
    /// </summary>
    public GameManagerScript GameManager
    {
        set { _gameManager = value; }
        get { return _gameManager; }
    }
    public CanvasGroup MenuRootCanvas
    {
        set { _MenuRootCanvas = value; }
        get { return _MenuRootCanvas; }
    }
    public HighscoresListUIScript HighscoreList
    {
        set { _highscoreList = value; }
        get { return _highscoreList; }
    }
    /// <summary>
    /// Setting it here does not reload the preview; LoadPlayerColorsAndShip or
    /// SwitchDisplayedPlayer apply a new value.
    /// </summary>
    public int CurrentDisplayedPlayerColourSelection
    {
        set { _currentDisplayedPlayerColourSelection = value; }
        get { return _currentDisplayedPlayerColourSelection; }
    }
    public List<SongUIFieldScript> GeneratedSongUIFields
    {
        set { _generatedSongUIFields = value; }
        get { return _generatedSongUIFields; }
    }
    /// <summary>
    /// Awake replaces this with a new empty list, so a list assigned before Awake is dropped.
    /// </summary>
    public List<InputBindFieldScript> InputBindFields
    {
        set { _inputBindFields = value; }
        get { return _inputBindFields; }
    }
    /// <summary>
    /// Setting it from outside turns navigation handling on or off. A running InputCheckCoolDown or
    /// panel wait can still flip it back when it finishes.
    /// </summary>
    public bool IsWaitingForUIInput
    {
        set { _isWaitingForUIInput = value; }
        get { return _isWaitingForUIInput; }
    }

    #endregion

    /// <summary>
    /// Reads _gameManager and the controller manager's Instance right away, so both must exist when
    /// this component wakes. The event subscriptions at the end apply to every scene type.
    /// </summary>
    void Awake()
    {
        _XCM = Xbox360ControllerManagerScript.Instance;
        InputBindFields = new List<InputBindFieldScript>();


        // Three set-ups by game type. MENU gets the title screen. Any type other than MENU and
        // INTRO gets the gameplay set-up. The last branch is therefore reached only for INTRO, and
        // there only the tutorial mode hides the cursor.
        if (_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.MENU)
        {
            Screen.showCursor = true;
            _canChangeCurrentDisplayed = true;

            // Runs once per frame until Return or a gamepad Start clicks the title button, and it
            // ends on its own after that click.
            StartCoroutine("CheckStartScreenInputs");
        }
        else if (_gameManager.GameplayManager.CurrentGameType != GameplayManagerScript.Current_Game_Type.MENU && 
            _gameManager.GameplayManager.CurrentGameType != GameplayManagerScript.Current_Game_Type.INTRO)
        {
            Screen.showCursor = false;
            _canChangeCurrentDisplayed = true;

            // Each of these loaders first checks that its widgets exist, so scenes without an
            // options panel pass through them unchanged.
            LoadCurrentDisplayMode();            
            InitializeControlsOptions();            
            LoadPlayerName();
            // ShowPauseMenu waits on this group to become interactable before it turns menu input
            // back on.
            _pauseMenuCanvasGroup = _pauseMenuAnimator.GetComponent<CanvasGroup>();

            // Tutorial runs get none of the mode HUDs.
            if (_gameManager.GameplayManager.CurrentGameMode != GameplayManagerScript.Current_Game_Mode.TUTORIAL)
            {
                // HUD reveals wait for the workshop's loading-finished event instead of showing at
                // once. The time bomb HUD applies only to coop runs with that mod. Collect and
                // life count are exclusive of each other, so at most one mode HUD is subscribed.
                if (_gameManager.ParametersManager.CurrentMods.TimeBomb && _gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.COOP)
                {
                    _gameManager.WorkShopManager.OnLoadingFinished += new WorkShopManagerScript.WorkshopLoadDelegate(ShowTimeBombHUD);
                }

                if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
                {
                    _gameManager.WorkShopManager.OnLoadingFinished += new WorkShopManagerScript.WorkshopLoadDelegate(ShowCollectHUD);
                }
                else if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.LIFE_COUNT)
                {    
                    _gameManager.WorkShopManager.OnLoadingFinished += new WorkShopManagerScript.WorkshopLoadDelegate(ShowLifeCountHUD);
                }
            }    
        }
        else if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.TUTORIAL)
        {
            Screen.showCursor = false;
        }

        // Every scene shows the now-playing hint when the sound manager reports a new song.
        _gameManager.SoundManager.OnNewSongPlayed += new SoundManagerScript.OnSongPlayedDelegate(ShowPlayingSong);

        // Plugging or unplugging a gamepad shows a short hint; OnDestroy removes these two
        // handlers.
        _XCM.OnConnection += new Xbox360ControllerManagerScript.GamePadConnectionDelegate(ShowGamePadConnectionHint);
        _XCM.OnDisconnection += new Xbox360ControllerManagerScript.GamePadConnectionDelegate(ShowGamePadDisconnectionHint);
    }
    /// <summary>
    /// The controller manager is kept across scene loads: the gamepad hints of this scene's interface leave it with this one.
    /// </summary>
    void OnDestroy()
    {
        // Removing a newly built delegate works because C# delegates compare equal by target and
        // method.
        _XCM.OnConnection -= new Xbox360ControllerManagerScript.GamePadConnectionDelegate(ShowGamePadConnectionHint);
        _XCM.OnDisconnection -= new Xbox360ControllerManagerScript.GamePadConnectionDelegate(ShowGamePadDisconnectionHint);
    }
    public void LoadCurrentDisplayMode()
    {
        // Scenes without the display mode text skip this.
        if (CurrentDisplayModeText != null)
        {
            CurrentDisplayModeText.text = _gameManager.ParametersManager.CurrentDisplayMode.ToString();
        }
    }
    /// <summary>
    /// Only the closer-camera mod changes the HUD. Collect moves its panel to a fixed local x of
    /// 690, while life count and the nexus warning switch position through an animator trigger.
    /// </summary>
    public void InitializeHUDWithMods()
    {
        if (_gameManager.ParametersManager.CurrentMods.CloserCamera)
        {
            if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
            {
                _collectHUDAnimator.GetComponent<RectTransform>().localPosition = new Vector3(690f, 0, 0);
            }

            if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.LIFE_COUNT)
            {
                _lifeCountHUDAnimator.SetTrigger("ToCloseCameraPosition");
            }

            if (_gameManager.GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.NEXUS)
            {
                _gameManager.NexusEventManager.NexusWarningAnimator.SetTrigger("ToCloseCameraPosition");
            }
        }
    }
    public void UpdateHUDScore()
    {
        // The right HUD slot shows the score as a plain integer string.
        CurrentRightHUDDataText.text = _gameManager.GameplayManager.CurrentScore.ToString();
    }


    #region Sets UI
    /// <summary>
    /// Each row's linked toggle rechecks whether it is playing; the argument passed is null.
    /// </summary>
    public void CheckIfSongIsPlayingForSongUIFields()
    {
        for (int i = 0; i < GeneratedSongUIFields.Count; i++)
        {
            GeneratedSongUIFields[i].LinkedToggleScript.CheckIfIsPlaying(null);
        }
    } 
    /// <summary>
    /// Goes through the game manager's InterfaceManager reference rather than this component's own
    /// field.
    /// </summary>
    public void ShowHUD()
    {
        _gameManager.InterfaceManager.HUDAnimator.SetTrigger("FadeIn");
    }
    /// <summary>
    /// Stopping the pending hide first restarts the timer. A second event in quick succession then
    /// stays on screen for the full wait, instead of being cut short by the first event's timer.
    /// Indices other than One and Two keep the previous text.
    /// </summary>
    public void ShowGamePadConnectionHint(PlayerIndex Index)
    {
        StopCoroutine("DeactivateGamepadConnectionHint");
        // The hint lives on the animator's parent object, which is shown here and switched off by
        // DeactivateGamepadConnectionHint.
        _gamePadConnectionHintAnimator.GetComponent<Transform>().parent.gameObject.SetActive(true);

        if (Index == PlayerIndex.One)
        {
            _gamePadConnectionHintText.text = "GAMEPAD ONE CONNECTED";
        }
        else if (Index == PlayerIndex.Two)
        {
            _gamePadConnectionHintText.text = "GAMEPAD TWO CONNECTED";
        }

        _gamePadConnectionHintAnimator.SetTrigger("Show");
        StartCoroutine("DeactivateGamepadConnectionHint");
    }
    public void ShowGamePadDisconnectionHint(PlayerIndex Index)
    {
        StopCoroutine("DeactivateGamepadConnectionHint");
        _gamePadConnectionHintAnimator.GetComponent<Transform>().parent.gameObject.SetActive(true);

        if (Index == PlayerIndex.One)
        {
            _gamePadConnectionHintText.text = "GAMEPAD ONE DISCONNECTED";
        }
        else if (Index == PlayerIndex.Two)
        {
            _gamePadConnectionHintText.text = "GAMEPAD TWO DISCONNECTED";
        }

        _gamePadConnectionHintAnimator.SetTrigger("Show");
        StartCoroutine("DeactivateGamepadConnectionHint");
    }
    /// <summary>
    /// DisplayWaitForInput shows this when a gamepad binding is picked while neither gamepad is
    /// connected.
    /// </summary>
    public void ShowNoGamePadConnectedHint()
    {
        StopCoroutine("DeactivateGamepadConnectionHint");
        _gamePadConnectionHintAnimator.GetComponent<Transform>().parent.gameObject.SetActive(true);
        _gamePadConnectionHintText.text = "NO GAMEPAD DECTED";
        _gamePadConnectionHintAnimator.SetTrigger("Show");

        StartCoroutine("DeactivateGamepadConnectionHint");
    }
    /// <summary>
    /// Hides the hint's parent after SpecialFunctionsScript.WaitForFrameCoroutine with a count of
    /// 70. Each show method stops this first, so only the latest timer hides the hint.
    /// </summary>
    IEnumerator DeactivateGamepadConnectionHint()
    {
        yield return StartCoroutine(SpecialFunctionsScript.WaitForFrameCoroutine(70));
        _gamePadConnectionHintAnimator.GetComponent<Transform>().parent.gameObject.SetActive(false);
    }
    /// <summary>
    /// Does nothing in scenes without the record hint. Otherwise it restarts the hide timer, like
    /// the gamepad hint does.
    /// </summary>
    public void ShowNewRecordHint()
    {
        if (_newRecordHintAnimator != null)
        {
            StopCoroutine("DeactivateNewRecordHint");
            _newRecordHintAnimator.gameObject.SetActive(true);
            _newRecordHintAnimator.SetTrigger("Show");
            StartCoroutine("DeactivateNewRecordHint");
        }
    }
    /// <summary>
    /// Uses a wait count of 86 before switching the record hint off.
    /// </summary>
    IEnumerator DeactivateNewRecordHint()
    {
        yield return StartCoroutine(SpecialFunctionsScript.WaitForFrameCoroutine(86));
        _newRecordHintAnimator.gameObject.SetActive(false);
    }
    /// <summary>
    /// Puts BonusMessage in the bonus text and restarts the hide timer. Scenes without the bonus
    /// animator skip it entirely.
    /// </summary>
    public void ShowModBonusHint(string BonusMessage)
    {
        if (_bonusHintAnimator != null)
        {
            StopCoroutine("DeactivateModBonusHint");
            _modBonusText.gameObject.SetActive(true);
            _modBonusText.text = BonusMessage;
            _bonusHintAnimator.SetTrigger("Show");
            StartCoroutine("DeactivateModBonusHint");
        }
    }
    /// <summary>
    /// After a wait count of 36, switches off the bonus animator's own object.
    /// </summary>
    IEnumerator DeactivateModBonusHint()
    {
        yield return StartCoroutine(SpecialFunctionsScript.WaitForFrameCoroutine(36));
        _bonusHintAnimator.gameObject.SetActive(false);
    }

    /// <summary>
    /// Handler for the sound manager's new-song event. It copies the song's artist and title into
    /// the hint and uses the same stop-then-start timer restart as the other hints.
    /// </summary>
    public void ShowPlayingSong(Song PlayingSong)
    {
        StopCoroutine("DeactivatePlayingSongHint");
        _playingSongHintAnimator.GetComponent<Transform>().parent.gameObject.SetActive(true);

        _playingArtistNameText.text = PlayingSong.SongArtistName;
        _playingSongNameText.text = PlayingSong.SongName;

        _playingSongHintAnimator.SetTrigger("Show");
        StartCoroutine("DeactivatePlayingSongHint");
    }
    /// <summary>
    /// Its wait count of 126 is the longest of the hint timers in this component.
    /// </summary>
    IEnumerator DeactivatePlayingSongHint()
    {
        yield return StartCoroutine(SpecialFunctionsScript.WaitForFrameCoroutine(126));
        _playingSongHintAnimator.GetComponent<Transform>().parent.gameObject.SetActive(false);
    }

    #endregion

    #region Life Count

    /// <summary>
    /// Subscribed in Awake to the workshop's loading event for life count runs, and called again
    /// when the pause menu closes.
    /// </summary>
    private void ShowLifeCountHUD()
    {
        _lifeCountHUDAnimator.SetTrigger("Show");        
    }
    private void HideLifeCountHUD()
    {
        _lifeCountHUDAnimator.SetTrigger("Hide");
    }

    #endregion

    #region Collect

    /// <summary>
    /// Subscribed in Awake to the workshop's loading event for collect runs, and called again when
    /// the pause menu closes.
    /// </summary>
    private void ShowCollectHUD()
    {
        _collectHUDAnimator.SetTrigger("Show");
    }
    private void HideCollectHUD()
    {
        _collectHUDAnimator.SetTrigger("Hide");
    }

    #endregion

    #region TimeBomb

    /// <summary>
    /// Every call here is guarded by the same two conditions: the TimeBomb mod is on and the run is
    /// coop.
    /// </summary>
    private void ShowTimeBombHUD()
    {
        _timeBombHUDAnimator.SetTrigger("Show");
    }
    private void HideTimeBombHUD()
    {
        _timeBombHUDAnimator.SetTrigger("Hide");
    }

    #endregion

    #region UI Input Handling
    #region UI Input Booleans Init

    /// <summary>
    /// Stops any running loop before starting one. Every start of CheckUIInputs uses its name, so
    /// stopping by name keeps a single loop running. The gate opens at the same time, so input is
    /// read on the loop's first full pass.
    /// </summary>
    public void StartCheckingNavigationInputs()
    {
        StopCoroutine("CheckUIInputs");
        _isWaitingForUIInput = true;
        StartCoroutine("CheckUIInputs");
    }
    /// <summary>
    /// Also clears the gate, so a CheckUIInputs loop started elsewhere stays idle until something
    /// sets the gate again.
    /// </summary>
    public void StopCheckingNavigationInputs()
    {
        StopCoroutine("CheckUIInputs");
        _isWaitingForUIInput = false;
    }

    #endregion

    #region UI Input Checking
    /// <summary>
    /// Title screen loop with one pass per frame. Nothing is read until _titleScreenButton exists.
    /// Return or Start clicks the title button once and ends the loop through break. Because of the
    /// else-if, gamepad two's Start is read only while gamepad one is absent.
    /// </summary>
    public IEnumerator CheckStartScreenInputs()
    {
        // Resets the sequence progress each time the title loop starts, including after a finished
        // sequence set it to -1.
        _konamiCode = 0;
        while (true)
        {
            if (_titleScreenButton != null)
            {
                // Runs on every frame of the title loop, so the sequence can be entered before
                // Start is pressed.
                CheckKonamiCode();

                if (Input.GetKeyDown(KeyCode.Return))
                {
                    StartCoroutine(DifferedClick(_titleScreenButton));
                    break;
                }

                if (_XCM.GamePadOne != null)
                {
                    if (_XCM.GamePadOne.ButtonStart.Pressed())
                    {
                        StartCoroutine(DifferedClick(_titleScreenButton));
                        break;
                    }
                }
                else if (_XCM.GamePadTwo != null)
                {
                    if (_XCM.GamePadTwo.ButtonStart.Pressed())
                    {
                        StartCoroutine(DifferedClick(_titleScreenButton));
                        break;
                    }
                }
            }

            yield return null;
        }
    }
    /// <summary>
    /// Hidden button sequence: up, up, down, down, left, right, left, right, B, then A. Each step
    /// needs the exact button. Any other button resets the counter to 0 without counting as a new
    /// first step. For example, up, up, up leaves the counter at 0, and the next up restarts it at 1.
    /// </summary>
    private void CheckKonamiCode()
    {
        // Skipped once the sequence is done (-1). Both pads feed the same shared counter, so steps
        // can alternate between the pads.
        if(_XCM.GamePadOne != null && _konamiCode != -1)
        {
            // A frame that reports NONE leaves the counter alone, so there is no time limit
            // between steps.
            X360GamePad.XC_Buttons_Name tempInput = _XCM.GamePadOne.GetAnyButtonPressed();

            if (tempInput != X360GamePad.XC_Buttons_Name.NONE)
            {
                if (_konamiCode == 0 && tempInput == X360GamePad.XC_Buttons_Name.DPAD_UP)
                {
                    _konamiCode++;
                }
                else if (_konamiCode == 0 && tempInput != X360GamePad.XC_Buttons_Name.DPAD_UP)
                {
                    _konamiCode = 0;
                }
                else if (_konamiCode == 1 && tempInput == X360GamePad.XC_Buttons_Name.DPAD_UP)
                {
                    _konamiCode++;
                }
                else if (_konamiCode == 1 && tempInput != X360GamePad.XC_Buttons_Name.DPAD_UP)
                {
                    _konamiCode = 0;
                }
                else if (_konamiCode == 2 && tempInput == X360GamePad.XC_Buttons_Name.DPAD_DOWN)
                {
                    _konamiCode++;
                }
                else if (_konamiCode == 2 && tempInput != X360GamePad.XC_Buttons_Name.DPAD_DOWN)
                {
                    _konamiCode = 0;
                }
                else if (_konamiCode == 3 && tempInput == X360GamePad.XC_Buttons_Name.DPAD_DOWN)
                {
                    _konamiCode++;
                }
                else if (_konamiCode == 3 && tempInput != X360GamePad.XC_Buttons_Name.DPAD_DOWN)
                {
                    _konamiCode = 0;
                }
                else if (_konamiCode == 4 && tempInput == X360GamePad.XC_Buttons_Name.DPAD_LEFT)
                {
                    _konamiCode++;
                }
                else if (_konamiCode == 4 && tempInput != X360GamePad.XC_Buttons_Name.DPAD_LEFT)
                {
                    _konamiCode = 0;
                }
                else if (_konamiCode == 5 && tempInput == X360GamePad.XC_Buttons_Name.DPAD_RIGHT)
                {
                    _konamiCode++;
                }
                else if (_konamiCode == 5 && tempInput != X360GamePad.XC_Buttons_Name.DPAD_RIGHT)
                {
                    _konamiCode = 0;
                }
                else if (_konamiCode == 6 && tempInput == X360GamePad.XC_Buttons_Name.DPAD_LEFT)
                {
                    _konamiCode++;
                }
                else if (_konamiCode == 6 && tempInput != X360GamePad.XC_Buttons_Name.DPAD_LEFT)
                {
                    _konamiCode = 0;
                }
                else if (_konamiCode == 7 && tempInput == X360GamePad.XC_Buttons_Name.DPAD_RIGHT)
                {
                    _konamiCode++;
                }
                else if (_konamiCode == 7 && tempInput != X360GamePad.XC_Buttons_Name.DPAD_RIGHT)
                {
                    _konamiCode = 0;
                }
                else if (_konamiCode == 8 && tempInput == X360GamePad.XC_Buttons_Name.B)
                {
                    _konamiCode++;
                }
                else if (_konamiCode == 8 && tempInput != X360GamePad.XC_Buttons_Name.B)
                {
                    _konamiCode = 0;
                }
                else if (_konamiCode == 9 && tempInput == X360GamePad.XC_Buttons_Name.A)
                {
                    // Last step. The counter goes to -1 so this runs only once, then a
                    // notification shows and the progression manager unlocks all scenes and ships.
                    Debug.Log("Konami Code !!! ");
                    _konamiCode = -1;
                    _gameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.KONAMI_CODE);
                    _gameManager.ProgressionManager.UnlockAllScenes();
                    _gameManager.ProgressionManager.UnlockAllShips();
                }
                else if (_konamiCode == 9 && tempInput != X360GamePad.XC_Buttons_Name.A)
                {
                    _konamiCode = 0;
                }
            }
        }
        // Same chain for the second pad. It also runs on the frame where pad one just finished the
        // sequence, but -1 then skips it.
        if (_XCM.GamePadTwo != null && _konamiCode != -1)
        {
            X360GamePad.XC_Buttons_Name tempInput = _XCM.GamePadTwo.GetAnyButtonPressed();

            if (tempInput != X360GamePad.XC_Buttons_Name.NONE)
            {
                if (_konamiCode == 0 && tempInput == X360GamePad.XC_Buttons_Name.DPAD_UP)
                {
                    _konamiCode++;
                }
                else if (_konamiCode == 0 && tempInput != X360GamePad.XC_Buttons_Name.DPAD_UP)
                {
                    _konamiCode = 0;
                }
                else if (_konamiCode == 1 && tempInput == X360GamePad.XC_Buttons_Name.DPAD_UP)
                {
                    _konamiCode++;
                }
                else if (_konamiCode == 1 && tempInput != X360GamePad.XC_Buttons_Name.DPAD_UP)
                {
                    _konamiCode = 0;
                }
                else if (_konamiCode == 2 && tempInput == X360GamePad.XC_Buttons_Name.DPAD_DOWN)
                {
                    _konamiCode++;
                }
                else if (_konamiCode == 2 && tempInput != X360GamePad.XC_Buttons_Name.DPAD_DOWN)
                {
                    _konamiCode = 0;
                }
                else if (_konamiCode == 3 && tempInput == X360GamePad.XC_Buttons_Name.DPAD_DOWN)
                {
                    _konamiCode++;
                }
                else if (_konamiCode == 3 && tempInput != X360GamePad.XC_Buttons_Name.DPAD_DOWN)
                {
                    _konamiCode = 0;
                }
                else if (_konamiCode == 4 && tempInput == X360GamePad.XC_Buttons_Name.DPAD_LEFT)
                {
                    _konamiCode++;
                }
                else if (_konamiCode == 4 && tempInput != X360GamePad.XC_Buttons_Name.DPAD_LEFT)
                {
                    _konamiCode = 0;
                }
                else if (_konamiCode == 5 && tempInput == X360GamePad.XC_Buttons_Name.DPAD_RIGHT)
                {
                    _konamiCode++;
                }
                else if (_konamiCode == 5 && tempInput != X360GamePad.XC_Buttons_Name.DPAD_RIGHT)
                {
                    _konamiCode = 0;
                }
                else if (_konamiCode == 6 && tempInput == X360GamePad.XC_Buttons_Name.DPAD_LEFT)
                {
                    _konamiCode++;
                }
                else if (_konamiCode == 6 && tempInput != X360GamePad.XC_Buttons_Name.DPAD_LEFT)
                {
                    _konamiCode = 0;
                }
                else if (_konamiCode == 7 && tempInput == X360GamePad.XC_Buttons_Name.DPAD_RIGHT)
                {
                    _konamiCode++;
                }
                else if (_konamiCode == 7 && tempInput != X360GamePad.XC_Buttons_Name.DPAD_RIGHT)
                {
                    _konamiCode = 0;
                }
                else if (_konamiCode == 8 && tempInput == X360GamePad.XC_Buttons_Name.B)
                {
                    _konamiCode++;
                }
                else if (_konamiCode == 8 && tempInput != X360GamePad.XC_Buttons_Name.B)
                {
                    _konamiCode = 0;
                }
                else if (_konamiCode == 9 && tempInput == X360GamePad.XC_Buttons_Name.A)
                {
                    Debug.Log("Konami Code !!! ");
                    _konamiCode = -1;
                    _gameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.KONAMI_CODE);
                    _gameManager.ProgressionManager.UnlockAllScenes();
                    _gameManager.ProgressionManager.UnlockAllShips();
                }
                else if (_konamiCode == 9 && tempInput != X360GamePad.XC_Buttons_Name.A)
                {
                    _konamiCode = 0;
                }
            }
        }
    }
    /// <summary>
    /// Main navigation loop with one pass per frame. It acts only while the selected object has one
    /// of the two navigable tags and the gate is open. Each handled input starts
    /// InputCheckCoolDown, which closes the gate for 0.2 s, so a held direction repeats about five
    /// times a second. A neighbour tagged InteractableUIElement is clicked in place rather than
    /// selected; a navigable neighbour becomes the selection and a navigation sound plays.
    /// </summary>
    public IEnumerator CheckUIInputs()
    {
        // Connects gamepad two for menu use when it is missing; HidePauseMenu disables it again
        // when play resumes outside coop.
        if(_XCM.GamePadTwo == null)
        {
            _XCM.InitializeConnectionGamePadTwo(false, false);
        }

        yield return null;

        while (true)
        {
            // With nothing selected, this frame restores the remembered object instead of reading
            // any input.
            if (EventSystem.current.currentSelectedGameObject != null)
            {
                _currentlySelectedObjectAsGO = EventSystem.current.currentSelectedGameObject;

                // A selected object with any other tag gets no key or pad handling on that frame.
                if (EventSystem.current.currentSelectedGameObject.tag == "NavigableUIElement" ||
                    EventSystem.current.currentSelectedGameObject.tag == "NavigableUIPlaylistScrollElement")
                {
                    if (_isWaitingForUIInput)
                    {
                        #region Keyboard
                        // Keyboard arrows are read with GetKey, so holding one repeats once per
                        // cooldown. When the neighbour is not interactable, the keyboard jumps one
                        // more step in the same direction. For example, from a field whose upper
                        // neighbour is a disabled button, Up lands on the element above that
                        // button. If that further step finds nothing, the move is dropped.
                        if (Input.GetKey(KeyCode.UpArrow))
                        {

                            _currentlySelectedObjectAsSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();

                            // The bool test uses Unity's object truthiness, so a missing neighbour
                            // skips the move.
                            if (_currentlySelectedObjectAsSelectable != null && _currentlySelectedObjectAsSelectable.FindSelectableOnUp())
                            {
                                if (_currentlySelectedObjectAsSelectable.FindSelectableOnUp().interactable)
                                {
                                    _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnUp();
                                }
                                else
                                {
                                    _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnUp().FindSelectableOnUp();
                                }

                                if (_currentlySelectedObjectAsSelectable != null)
                                {
                                    if (_currentlySelectedObjectAsSelectable.tag == "InteractableUIElement")
                                    {
                                        StartCoroutine(DifferedClickThenRelease(_currentlySelectedObjectAsSelectable.GetComponent<Button>()));
                                    }
                                    else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIElement")
                                    {
                                        _gameManager.SoundManager.PlayNavigation();
                                        EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                    }
                                    else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIPlaylistScrollElement")
                                    {
                                        _gameManager.SoundManager.PlayNavigation();
                                        EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                        // Playlist rows also run their own visibility check after
                                        // being selected.
                                        _currentlySelectedObjectAsSelectable.GetComponent<SongUIFieldScript>().LaunchVisibilityCheck();
                                    }
                                }
                            }

                            // Started after any Up press, whether or not a move happened, so
                            // pressing against an edge still waits out the cooldown.
                            StartCoroutine("InputCheckCoolDown");
                        }


                        if (Input.GetKey(KeyCode.DownArrow))
                        {
                            _currentlySelectedObjectAsSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
                            if (_currentlySelectedObjectAsSelectable != null && _currentlySelectedObjectAsSelectable.FindSelectableOnDown())
                            {
                                if (_currentlySelectedObjectAsSelectable.FindSelectableOnDown().interactable)
                                {
                                    _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnDown();
                                }
                                else
                                {
                                    _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnDown().FindSelectableOnDown();
                                }

                                if (_currentlySelectedObjectAsSelectable != null)
                                {
                                    if (_currentlySelectedObjectAsSelectable.tag == "InteractableUIElement")
                                    {
                                        StartCoroutine(DifferedClickThenRelease(_currentlySelectedObjectAsSelectable.GetComponent<Button>()));
                                    }
                                    else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIElement")
                                    {
                                        _gameManager.SoundManager.PlayNavigation();
                                        EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                    }
                                    else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIPlaylistScrollElement")
                                    {
                                        _gameManager.SoundManager.PlayNavigation();
                                        EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                        _currentlySelectedObjectAsSelectable.GetComponent<SongUIFieldScript>().LaunchVisibilityCheck();
                                    }
                                }
                            }

                            StartCoroutine("InputCheckCoolDown");
                        }
                        // Horizontal keyboard moves handle clickable and navigable neighbours
                        // only, so a playlist row reached sideways is neither clicked nor
                        // selected.
                        if (Input.GetKey(KeyCode.RightArrow))
                        {
                            _currentlySelectedObjectAsSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
                            if (_currentlySelectedObjectAsSelectable != null && _currentlySelectedObjectAsSelectable.FindSelectableOnRight())
                            {
                                if (_currentlySelectedObjectAsSelectable.FindSelectableOnRight().interactable)
                                {
                                    _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnRight();
                                }
                                else
                                {
                                    _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnRight().FindSelectableOnRight();
                                }

                                if (_currentlySelectedObjectAsSelectable != null)
                                {
                                    if (_currentlySelectedObjectAsSelectable.tag == "InteractableUIElement")
                                    {
                                      StartCoroutine(DifferedClickThenRelease(_currentlySelectedObjectAsSelectable.GetComponent<Button>()));
                                    }
                                    else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIElement")
                                    {
                                        _gameManager.SoundManager.PlayNavigation();
                                        EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                    }
                                }
                            }

                            StartCoroutine("InputCheckCoolDown");
                        }
                        if (Input.GetKey(KeyCode.LeftArrow))
                        {
                            _currentlySelectedObjectAsSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
                            if (_currentlySelectedObjectAsSelectable != null && _currentlySelectedObjectAsSelectable.FindSelectableOnLeft())
                            {
                                if (_currentlySelectedObjectAsSelectable.FindSelectableOnLeft().interactable)
                                {
                                    _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnLeft();
                                }
                                else
                                {
                                    _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnLeft().FindSelectableOnLeft();
                                }

                                if (_currentlySelectedObjectAsSelectable != null)
                                {
                                    if (_currentlySelectedObjectAsSelectable.tag == "InteractableUIElement")
                                    {
                                        StartCoroutine(DifferedClickThenRelease(_currentlySelectedObjectAsSelectable.GetComponent<Button>()));
                                    }
                                    else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIElement")
                                    {
                                        _gameManager.SoundManager.PlayNavigation();
                                        EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                    }
                                }
                            }

                            StartCoroutine("InputCheckCoolDown");
                        }

                        // Return acts on the selection by its type. A Button is clicked after its
                        // press animation; otherwise a Toggle, or failing that an InputField, gets
                        // a pointer click at once.
                        if (Input.GetKeyDown(KeyCode.Return))
                        {
                            _tempButton = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
                            if (_tempButton != null)
                            {
                                StartCoroutine(DifferedClick(_tempButton));
                            }
                            else
                            {
                                _tempToggle = EventSystem.current.currentSelectedGameObject.GetComponent<Toggle>();
                                if (_tempToggle != null)
                                {
                                    _tempToggle.OnPointerClick(new PointerEventData(EventSystem.current));
                                }
                                else
                                {
                                    _tempInputField = EventSystem.current.currentSelectedGameObject.GetComponent<InputField>();
                                    if (_tempInputField != null)
                                    {
                                        _tempInputField.OnPointerClick(new PointerEventData(EventSystem.current));
                                    }
                                }
                            }

                            StartCoroutine("InputCheckCoolDown");
                        }
                        // Escape first makes the back button the selection and then clicks it; the
                        // gamepad B branch clicks it without selecting it.
                        if (Input.GetKeyDown(KeyCode.Escape))
                        {
                            if (_currentBackButton != null)
                            {
                                EventSystem.current.SetSelectedGameObject(_currentBackButton.gameObject);
                                StartCoroutine(DifferedClick(_currentBackButton));
                            }

                            StartCoroutine("InputCheckCoolDown");
                        }
                        // X and C are the keyboard shortcuts for option 1 and option 2.
                        if (Input.GetKeyDown(KeyCode.X))
                        {
                            if (_currentOption1Button != null)
                            {
                                StartCoroutine(DifferedClick(_currentOption1Button));
                            }

                            StartCoroutine("InputCheckCoolDown");

                        }
                        if (Input.GetKeyDown(KeyCode.C))
                        {
                            if (_currentOption2Button != null)
                            {
                                StartCoroutine(DifferedClick(_currentOption2Button));
                            }

                            StartCoroutine("InputCheckCoolDown");
                        }
                        #endregion

                        #region Gamepad
                        // Gamepad one reads stick and D-pad combined through the PlusDPad helpers
                        // with a 0.1 dead zone, and also accepts a held D-pad. Unlike the
                        // keyboard, it never skips past a non-interactable neighbour. Its
                        // horizontal moves ignore playlist rows.
                        if (_XCM.GamePadOne != null)
                        {
                            if (_XCM.GamePadOne.GetLeftStickYValuePlusDPad() > 0.1f || _XCM.GamePadOne.ButtonDPadUp.Held())
                            {
                                _currentlySelectedObjectAsSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
                                if (_currentlySelectedObjectAsSelectable != null)
                                {
                                    _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnUp();
                                    if (_currentlySelectedObjectAsSelectable != null)
                                    {
                                        if (_currentlySelectedObjectAsSelectable.tag == "InteractableUIElement")
                                        {
                                            StartCoroutine(DifferedClickThenRelease(_currentlySelectedObjectAsSelectable.GetComponent<Button>()));
                                        }
                                        else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIElement")
                                        {
                                            _gameManager.SoundManager.PlayNavigation();
                                            EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                        }
                                        else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIPlaylistScrollElement")
                                        {
                                            _gameManager.SoundManager.PlayNavigation();
                                            EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                            _currentlySelectedObjectAsSelectable.GetComponent<SongUIFieldScript>().LaunchVisibilityCheck();
                                        }
                                    }
                                }

                                StartCoroutine("InputCheckCoolDown");
                            }
                            if (_XCM.GamePadOne.GetLeftStickYValuePlusDPad() < -0.1f || _XCM.GamePadOne.ButtonDPadDown.Held())
                            {
                                _currentlySelectedObjectAsSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
                                if (_currentlySelectedObjectAsSelectable != null)
                                {
                                    _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnDown();
                                    if (_currentlySelectedObjectAsSelectable != null)
                                    {
                                        if (_currentlySelectedObjectAsSelectable.tag == "InteractableUIElement")
                                        {
                                            StartCoroutine(DifferedClickThenRelease(_currentlySelectedObjectAsSelectable.GetComponent<Button>()));
                                        }
                                        else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIElement")
                                        {
                                            _gameManager.SoundManager.PlayNavigation();
                                            EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                        }
                                        else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIPlaylistScrollElement")
                                        {
                                            _gameManager.SoundManager.PlayNavigation();
                                            EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                            _currentlySelectedObjectAsSelectable.GetComponent<SongUIFieldScript>().LaunchVisibilityCheck();
                                        }
                                    }
                                }

                                StartCoroutine("InputCheckCoolDown");
                            }
                            if (_XCM.GamePadOne.GetLeftStickXValuePlusDPad() > 0.1f || _XCM.GamePadOne.ButtonDPadRight.Held())
                            {
                                _currentlySelectedObjectAsSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
                                if (_currentlySelectedObjectAsSelectable != null)
                                {
                                    _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnRight();
                                    if (_currentlySelectedObjectAsSelectable != null)
                                    {
                                        if (_currentlySelectedObjectAsSelectable.tag == "InteractableUIElement")
                                        {
                                            StartCoroutine(DifferedClickThenRelease(_currentlySelectedObjectAsSelectable.GetComponent<Button>()));
                                        }
                                        else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIElement")
                                        {
                                            _gameManager.SoundManager.PlayNavigation();
                                            EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                        }
                                    }
                                }

                                StartCoroutine("InputCheckCoolDown");
                            }
                            if (_XCM.GamePadOne.GetLeftStickXValuePlusDPad() < -0.1f || _XCM.GamePadOne.ButtonDPadLeft.Held())
                            {
                                _currentlySelectedObjectAsSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
                                if (_currentlySelectedObjectAsSelectable != null)
                                {
                                    _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnLeft();
                                    if (_currentlySelectedObjectAsSelectable != null)
                                    {
                                        if (_currentlySelectedObjectAsSelectable.tag == "InteractableUIElement")
                                        {
                                            StartCoroutine(DifferedClickThenRelease(_currentlySelectedObjectAsSelectable.GetComponent<Button>()));
                                        }
                                        else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIElement")
                                        {
                                            _gameManager.SoundManager.PlayNavigation();
                                            EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                        }
                                    }
                                }

                                StartCoroutine("InputCheckCoolDown");
                            }

                            // A on a Toggle plays the validation or cancel sound depending on
                            // whether the toggle is interactable, then submits it. Return and
                            // gamepad two use a pointer click instead.
                            if (_XCM.GamePadOne.ButtonA.Pressed())
                            {
                                _tempButton = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
                                if (_tempButton != null)
                                {
                                    StartCoroutine(DifferedClick(_tempButton));
                                }
                                else
                                {
                                    _tempToggle = EventSystem.current.currentSelectedGameObject.GetComponent<Toggle>();
                                    if (_tempToggle != null)
                                    {
                                        if (_tempToggle.interactable)
                                        { _gameManager.SoundManager.PlayValidation(); }
                                        else
                                        { _gameManager.SoundManager.PlayCancel(); }

                                        _tempToggle.OnSubmit(new PointerEventData(EventSystem.current));
                                    }
                                    else
                                    {
                                        _tempInputField = EventSystem.current.currentSelectedGameObject.GetComponent<InputField>();
                                        if (_tempInputField != null)
                                        {
                                            _tempInputField.OnPointerClick(new PointerEventData(EventSystem.current));
                                        }
                                    }
                                }

                                StartCoroutine("InputCheckCoolDown");
                            }
                            // B clicks the back button without selecting it first.
                            if (_XCM.GamePadOne.ButtonB.Pressed())
                            {
                                if (_currentBackButton != null)
                                {
                                    StartCoroutine(DifferedClick(_currentBackButton));
                                }

                                StartCoroutine("InputCheckCoolDown");
                            }
                            if (_XCM.GamePadOne.ButtonX.Pressed())
                            {
                                if (_currentOption1Button != null)
                                {
                                    StartCoroutine(DifferedClick(_currentOption1Button));
                                }

                                StartCoroutine("InputCheckCoolDown");

                            }
                            if (_XCM.GamePadOne.ButtonY.Pressed())
                            {
                                if (_currentOption2Button != null)
                                {
                                    StartCoroutine(DifferedClick(_currentOption2Button));
                                }

                                StartCoroutine("InputCheckCoolDown");
                            }
                        }
                        // Gamepad two reads the raw stick with the same 0.1 threshold, but takes
                        // the D-pad only on the frame it is pressed. Unlike gamepad one and the
                        // keyboard, its horizontal moves also select playlist rows.
                        if (_XCM.GamePadTwo != null)
                        {
                            if (_XCM.GamePadTwo.LeftStickY > 0.1f || _XCM.GamePadTwo.ButtonDPadUp.Pressed())
                            {
                                _currentlySelectedObjectAsSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
                                if (_currentlySelectedObjectAsSelectable != null)
                                {
                                    _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnUp();
                                    if (_currentlySelectedObjectAsSelectable != null)
                                    {
                                        if (_currentlySelectedObjectAsSelectable.tag == "InteractableUIElement")
                                        {
                                            StartCoroutine(DifferedClickThenRelease(_currentlySelectedObjectAsSelectable.GetComponent<Button>()));
                                        }
                                        else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIElement")
                                        {
                                            _gameManager.SoundManager.PlayNavigation();
                                            EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                        }
                                        else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIPlaylistScrollElement")
                                        {
                                            _gameManager.SoundManager.PlayNavigation();
                                            EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                            _currentlySelectedObjectAsSelectable.GetComponent<SongUIFieldScript>().LaunchVisibilityCheck();
                                        }
                                    }
                                }

                                StartCoroutine("InputCheckCoolDown");
                            }
                            if (_XCM.GamePadTwo.LeftStickY < -0.1f || _XCM.GamePadTwo.ButtonDPadDown.Pressed())
                            {
                                _currentlySelectedObjectAsSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();

                                if (_currentlySelectedObjectAsSelectable != null)
                                {
                                    _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnDown();
                                    if (_currentlySelectedObjectAsSelectable != null)
                                    {
                                        if (_currentlySelectedObjectAsSelectable.tag == "InteractableUIElement")
                                        {
                                            StartCoroutine(DifferedClickThenRelease(_currentlySelectedObjectAsSelectable.GetComponent<Button>()));
                                        }
                                        else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIElement")
                                        {
                                            _gameManager.SoundManager.PlayNavigation();
                                            EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                        }
                                        else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIPlaylistScrollElement")
                                        {
                                            _gameManager.SoundManager.PlayNavigation();
                                            EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                            _currentlySelectedObjectAsSelectable.GetComponent<SongUIFieldScript>().LaunchVisibilityCheck();
                                        }
                                    }
                                }

                                StartCoroutine("InputCheckCoolDown");
                            }
                            if (_XCM.GamePadTwo.LeftStickX > 0.1f || _XCM.GamePadTwo.ButtonDPadRight.Pressed())
                            {
                                _currentlySelectedObjectAsSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();

                                if (_currentlySelectedObjectAsSelectable != null)
                                {
                                    _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnRight();
                                    if (_currentlySelectedObjectAsSelectable != null)
                                    {
                                        if (_currentlySelectedObjectAsSelectable.tag == "InteractableUIElement")
                                        {
                                            StartCoroutine(DifferedClickThenRelease(_currentlySelectedObjectAsSelectable.GetComponent<Button>()));
                                        }
                                        else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIElement")
                                        {
                                            _gameManager.SoundManager.PlayNavigation();
                                            EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                        }
                                        else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIPlaylistScrollElement")
                                        {
                                            _gameManager.SoundManager.PlayNavigation();
                                            EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                            _currentlySelectedObjectAsSelectable.GetComponent<SongUIFieldScript>().LaunchVisibilityCheck();
                                        }
                                    }
                                }

                                StartCoroutine("InputCheckCoolDown");
                            }
                            if (_XCM.GamePadTwo.LeftStickX < -0.1f || _XCM.GamePadTwo.ButtonDPadLeft.Pressed())
                            {
                                _currentlySelectedObjectAsSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
                                if (_currentlySelectedObjectAsSelectable != null)
                                {
                                    _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnLeft();
                                    if (_currentlySelectedObjectAsSelectable != null)
                                    {
                                        if (_currentlySelectedObjectAsSelectable.tag == "InteractableUIElement")
                                        {
                                            StartCoroutine(DifferedClickThenRelease(_currentlySelectedObjectAsSelectable.GetComponent<Button>()));
                                        }
                                        else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIElement")
                                        {
                                            _gameManager.SoundManager.PlayNavigation();
                                            EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                        }
                                        else if (_currentlySelectedObjectAsSelectable.tag == "NavigableUIPlaylistScrollElement")
                                        {
                                            _gameManager.SoundManager.PlayNavigation();
                                            EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject, null);
                                            _currentlySelectedObjectAsSelectable.GetComponent<SongUIFieldScript>().LaunchVisibilityCheck();
                                        }
                                    }
                                }

                                StartCoroutine("InputCheckCoolDown");
                            }

                            // A on a Toggle clicks it without the sounds that gamepad one plays.
                            if (_XCM.GamePadTwo.ButtonA.Pressed())
                            {
                                _tempButton = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
                                if (_tempButton != null)
                                {
                                    StartCoroutine(DifferedClick(_tempButton));
                                }
                                else
                                {
                                    _tempToggle = EventSystem.current.currentSelectedGameObject.GetComponent<Toggle>();
                                    if (_tempToggle != null)
                                    {
                                        _tempToggle.OnPointerClick(new PointerEventData(EventSystem.current));
                                    }
                                    else
                                    {
                                        _tempInputField = EventSystem.current.currentSelectedGameObject.GetComponent<InputField>();
                                        if (_tempInputField != null)
                                        {
                                            _tempInputField.OnPointerClick(new PointerEventData(EventSystem.current));
                                        }
                                    }
                                }

                                StartCoroutine("InputCheckCoolDown");
                            }
                            if (_XCM.GamePadTwo.ButtonB.Pressed())
                            {
                                if (_currentBackButton != null)
                                {
                                    StartCoroutine(DifferedClick(_currentBackButton));
                                }

                                StartCoroutine("InputCheckCoolDown");
                            }
                            if (_XCM.GamePadTwo.ButtonX.Pressed())
                            {
                                if (_currentOption1Button != null)
                                {
                                    StartCoroutine(DifferedClick(_currentOption1Button));
                                }

                                StartCoroutine("InputCheckCoolDown");

                            }
                            if (_XCM.GamePadTwo.ButtonY.Pressed())
                            {
                                if (_currentOption2Button != null)
                                {
                                    StartCoroutine(DifferedClick(_currentOption2Button));
                                }

                                StartCoroutine("InputCheckCoolDown");
                            }
                        }
                        // Mouse wheel scrolling is checked only while a playlist row is selected,
                        // after all key and pad input of the frame has been handled.
                        if (EventSystem.current.currentSelectedGameObject.tag == "NavigableUIPlaylistScrollElement")
                        {
                            CheckPlaylistScrollWheelNavigation();
                        }
                        #endregion
                    }
                }
            }
            else if (_currentlySelectedObjectAsGO != null)
            {
                // Restores the last known selection, so a mouse click on empty space cannot leave
                // keyboard and gamepad without a focus.
                EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsGO);
            }

            yield return null;
        }
    }
    /// <summary>
    /// Moves one step per frame of wheel motion: a positive axis moves the list up, a negative one
    /// moves it down, and zero does nothing.
    /// </summary>
    private void CheckPlaylistScrollWheelNavigation()
    {
        if (Input.GetAxis("Mouse ScrollWheel") > 0f)
        {
            _songListPanel.MoveUpward();
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0f)
        {
            _songListPanel.MoveDownward();
        }
    }

    /// <summary>
    /// Plays the button's Pressed trigger, waits 0.1 s through
    /// SpecialFunctionsScript.WaitForRealSecondsCoroutine, clicks, then sets the animator to
    /// Highlighted, the look of a selected button. A non-interactable button is neither animated
    /// nor clicked.
    /// </summary>
    public IEnumerator DifferedClick(Button TargetButton)
    {
        if (TargetButton.interactable)
        {
            _tempAnimator = TargetButton.GetComponent<Animator>();
            if (_tempAnimator != null)
            { _tempAnimator.SetTrigger("Pressed"); }
            yield return StartCoroutine(SpecialFunctionsScript.WaitForRealSecondsCoroutine(0.1f));
            TargetButton.OnPointerClick(new PointerEventData(EventSystem.current));
            if (_tempAnimator != null)
            { _tempAnimator.SetTrigger("Highlighted"); }
        }
    }
    /// <summary>
    /// Same as DifferedClick but ends on Normal. Navigation uses it when it clicks a neighbour
    /// without selecting it, so that button does not keep the selected look.
    /// </summary>
    public IEnumerator DifferedClickThenRelease(Button TargetButton)
    {
        if (TargetButton.interactable)
        {
            _tempAnimator = TargetButton.GetComponent<Animator>();
            if (_tempAnimator != null)
            { _tempAnimator.SetTrigger("Pressed"); }
            yield return StartCoroutine(SpecialFunctionsScript.WaitForRealSecondsCoroutine(0.1f));
            TargetButton.OnPointerClick(new PointerEventData(EventSystem.current));
            if (_tempAnimator != null)
            { _tempAnimator.SetTrigger("Normal"); }
        }
    }

    /// <summary>
    /// Closes the navigation gate for 0.2 s. Several inputs in one frame each start their own run,
    /// and the first run to finish reopens the gate.
    /// </summary>
    public IEnumerator InputCheckCoolDown()
    {
        _isWaitingForUIInput = false;
        yield return StartCoroutine(SpecialFunctionsScript.WaitForRealSecondsCoroutine(0.2f));
        _isWaitingForUIInput = true;
    }
    #endregion
    #endregion

    #region MenuRootCanvas Navigation
    /// <summary>
    /// Selects Target and remembers it, so CheckUIInputs and ExecutePanelWait come back to it.
    /// </summary>
    public void SelectUIElement(GameObject Target)
    {
        EventSystem.current.SetSelectedGameObject(Target);
        _currentlySelectedObjectAsGO = Target;
    }
    /// <summary>
    /// Same as ShowTargetAnimator, but also reports whether a target animator was set.
    /// </summary>
    public bool ShowTargetAnimatorHandler(bool PreventInput)
    {
        if (_targetAnimator != null)
        {
            _targetAnimator.SetTrigger("Show");
            if (PreventInput)
            {
                // With PreventInput set, menu input stays off until the panel's own CanvasGroup
                // turns interactable. A panel without a CanvasGroup is shown with input left as it
                // was.
                WaitForPanelToBeInteractable(_targetAnimator.GetComponent<CanvasGroup>());
            }
            return true;
        }
        return false;
    }
    public void ShowTargetAnimator(bool PreventInput)
    {
        if (_targetAnimator != null)
        {
            _targetAnimator.SetTrigger("Show");
            if (PreventInput)
            {
                WaitForPanelToBeInteractable(_targetAnimator.GetComponent<CanvasGroup>());
            }
        }
    }
    /// <summary>
    /// Gives NextTargetButton an immediate pointer click, without the press animation. With Release
    /// set it is cleared, so a later call does nothing and returns false.
    /// </summary>
    public bool ClickOnNextTargetButton(bool Release)
    {
        if (_nextTargetButton != null)
        {
            _nextTargetButton.OnPointerClick(new PointerEventData(EventSystem.current));
            if (Release)
            { NextTargetButton = null; }

            return true;
        }

        return false;
    }
    /// <summary>
    /// Null leaves the current selection alone.
    /// </summary>
    public void SelectNextSlectedObject()
    {
        if (_nextSelectedObject != null)
        {
            EventSystem.current.SetSelectedGameObject(_nextSelectedObject);
            _currentlySelectedObjectAsGO = _nextSelectedObject;
        }
    }
    /// <summary>
    /// Null keeps the current back button.
    /// </summary>
    public void SelectNextSelectedBackButton()
    {
        if (_nextSelectedBackButton != null)
        {
            CurrentBackButton = _nextSelectedBackButton;
        }
    }
    /// <summary>
    /// Turns off navigation and the menu root's interactivity, and ExecutePanelWait restores both
    /// once TargetCanvasGroup becomes interactable. If the group never does, menu input stays off.
    /// A null group changes nothing.
    /// </summary>
    public void WaitForPanelToBeInteractable(CanvasGroup TargetCanvasGroup)
    {
        if (TargetCanvasGroup != null)
        {
            _isWaitingForUIInput = false;
            _MenuRootCanvas.interactable = false;
            StartCoroutine(ExecutePanelWait(TargetCanvasGroup));
        }
    }
    /// <summary>
    /// Checks once per frame. If the group is already interactable, this finishes inside the
    /// StartCoroutine call itself, before the caller's next line runs.
    /// </summary>
    public IEnumerator ExecutePanelWait(CanvasGroup TargetCanvasGroup)
    {
        while (!TargetCanvasGroup.interactable)
        { yield return null; }

        _MenuRootCanvas.interactable = true;
        _isWaitingForUIInput = true;
        // Unity's EventSystem ignores a request to select the object that is already selected, so
        // clearing first makes the remembered object receive its select event again.
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsGO);
    }

    /// <summary>
    /// The panel is shown first, then the staged selection and back button are applied. While the
    /// panel animates, the staged object becomes the remembered one, so ExecutePanelWait selects it
    /// once the panel is ready. If the panel was already interactable, SelectNextSlectedObject
    /// selects it directly.
    /// </summary>
    public void ShowTargetAnimatorAndSelectButtons()
    {
        ShowTargetAnimator(true);
        SelectNextSlectedObject();
        SelectNextSelectedBackButton();
        _gameManager.SoundManager.PlayValidation();
    }

    /// <summary>
    /// Sets Hide and deactivates the object in the same call.
    /// </summary>
    public void HideAndDisablePanel(Animator TargetAnimator)
    {
        TargetAnimator.SetTrigger("Hide");
        TargetAnimator.gameObject.SetActive(false);
    }
    /// <summary>
    /// Activates the object before setting the trigger, so its animator is running when Show is
    /// set.
    /// </summary>
    public void ShowAndEnablePanel(Animator TargetAnimator)
    {
        TargetAnimator.gameObject.SetActive(true);
        TargetAnimator.SetTrigger("Show");
    }

    public void EnableMenuInteraction()
    {
        _MenuRootCanvas.interactable = true;
    }
    public void DisableMenuInteraction()
    {
        _MenuRootCanvas.interactable = false;
    }
    /// <summary>
    /// Closes _canChangeCurrentDisplayed for 0.5 s of the real-seconds wait.
    /// </summary>
    public IEnumerator ChangeCurrentDisplayedCoolDown()
    {
        _canChangeCurrentDisplayed = false;
        yield return StartCoroutine(SpecialFunctionsScript.WaitForRealSecondsCoroutine(0.5f));
        _canChangeCurrentDisplayed = true;
    }
    #endregion

    #region Load Player Colours & Ship

    /// <summary>
    /// Refreshes the customize screen for the displayed mode. It loads ship lock data, hides every
    /// preview, loads the saved colours and ship for solo (0) or coop (1), then updates the
    /// preview, ship materials, labels and lock animator.
    /// </summary>
    public void LoadPlayerColorsAndShip()
    {
        // Loaded first because the lock flag set at the end reads ShipLocksInfoList.
        _gameManager.ProgressionManager.LoadShipLocksInfo();

        // All three preview lists are cleared using the count of the coop player one list.
        for (int i = 0; i < _fakeShipMultiOneGO.Count; i++)
        {
            _fakeShipMultiOneGO[i].SetActive(false);
            _fakeShipMultiTwoGO[i].SetActive(false);
            _fakeShipSoloGO[i].SetActive(false);
        }

        if (_currentDisplayedPlayerColourSelection == 0)
        {
            _gameManager.ParametersManager.LoadPlayerSoloColours();
            _gameManager.ParametersManager.LoadSoloShipParams();
            _fakeShipSoloGO[(int)_gameManager.ParametersManager.CurrentShip].SetActive(true);
        }
        else if (_currentDisplayedPlayerColourSelection == 1)
        {
            _gameManager.ParametersManager.LoadPlayerCoopColours();
            _gameManager.ParametersManager.LoadCoopShipParams();
            _fakeShipMultiOneGO[(int)_gameManager.ParametersManager.CurrentShip].SetActive(true);
            _fakeShipMultiTwoGO[(int)_gameManager.ParametersManager.CurrentShip].SetActive(true);
        }

        // The solo preview animator runs the show animation for both modes.
        _fakeShipSoloAnimator.SetTrigger("Show");

        _gameManager.GameplayManager.ApplyCurrentColorToAllShipsMaterial();

        // The colour ints are shown as BasePlayerColor names through a cast.
        _currentSelectedColor1Text.text = ((ParametersManagerScript.BasePlayerColor)_gameManager.ParametersManager.CurrentColour1Int).ToString();
        _currentSelectedColor2Text.text = ((ParametersManagerScript.BasePlayerColor)_gameManager.ParametersManager.CurrentColour2Int).ToString();
        _currentSelectedShipText.text = _gameManager.ParametersManager.CurrentShip.ToString();

        // REINOH is never locked. Any other ship reads its lock flag at its enum value minus one,
        // so the list is offset by one from the ship values; a ship whose value is 3 reads index
        // 2.
        if (_gameManager.ParametersManager.CurrentShip != PlayerShipControlScript.Ship_Type.REINOH)
        {
            _shipSelectionFieldAnimator.SetBool("IsLocked", _gameManager.ProgressionManager.ShipLocksInfoList[(int)_gameManager.ParametersManager.CurrentShip - 1]);
        }
        else
        {
            _shipSelectionFieldAnimator.SetBool("IsLocked", false);
        }
    }

    #endregion

    #region Change Player Color & Ship
    /// <summary>
    /// Steps one colour forward in the range 0 to 6, wrapping, and skips the other player's colour
    /// so the two never match. Example: colour 1 at 5 with colour 2 at 6 goes to 6, matches, steps
    /// to 7 and wraps to 0. Inside this method the int parameter named PlayerIndex hides the XInput
    /// PlayerIndex type; 0 edits colour 1 and 1 edits colour 2.
    /// </summary>
    public void ChangeColorUp(int PlayerIndex)
    {
        if (PlayerIndex == 0)
        {
            _gameManager.ParametersManager.CurrentColour1Int++;

            if (_gameManager.ParametersManager.CurrentColour1Int > 6)
            { _gameManager.ParametersManager.CurrentColour1Int = 0; }
            if (_gameManager.ParametersManager.CurrentColour1Int == _gameManager.ParametersManager.CurrentColour2Int)
            { _gameManager.ParametersManager.CurrentColour1Int++; }

            if (_gameManager.ParametersManager.CurrentColour1Int > 6)
            { _gameManager.ParametersManager.CurrentColour1Int = 0; }

            _gameManager.GameplayManager.ApplyCurrentColorToAllShipsMaterial();

            _currentSelectedColor1Text.text = ((ParametersManagerScript.BasePlayerColor)_gameManager.ParametersManager.CurrentColour1Int).ToString();
        }
        else if (PlayerIndex == 1)
        {
            _gameManager.ParametersManager.CurrentColour2Int++;

            if (_gameManager.ParametersManager.CurrentColour2Int > 6)
            { _gameManager.ParametersManager.CurrentColour2Int = 0; }
            if (_gameManager.ParametersManager.CurrentColour2Int == _gameManager.ParametersManager.CurrentColour1Int)
            { _gameManager.ParametersManager.CurrentColour2Int++; }

            if (_gameManager.ParametersManager.CurrentColour2Int > 6)
            { _gameManager.ParametersManager.CurrentColour2Int = 0; }

            _gameManager.GameplayManager.ApplyCurrentColorToAllShipsMaterial();

            _currentSelectedColor2Text.text = ((ParametersManagerScript.BasePlayerColor)_gameManager.ParametersManager.CurrentColour2Int).ToString();
        }

        // The colour change is saved to the displayed mode's slot, solo or coop.
        if (_currentDisplayedPlayerColourSelection == 0)
        {
            _gameManager.ParametersManager.SavePlayerSoloColours();
        }
        if (_currentDisplayedPlayerColourSelection == 1)
        {
            _gameManager.ParametersManager.SavePlayerCoopColours();
        }
    }
    /// <summary>
    /// Mirror of ChangeColorUp that steps backwards. Example: colour 1 at 1 with colour 2 at 0 goes
    /// to 0, matches, steps to -1 and wraps to 6.
    /// </summary>
    public void ChangeColorDown(int PlayerIndex)
    {
        if (PlayerIndex == 0)
        {
            _gameManager.ParametersManager.CurrentColour1Int--;

            if (_gameManager.ParametersManager.CurrentColour1Int < 0)
            { _gameManager.ParametersManager.CurrentColour1Int = 6; }
            if (_gameManager.ParametersManager.CurrentColour1Int == _gameManager.ParametersManager.CurrentColour2Int)
            { _gameManager.ParametersManager.CurrentColour1Int--; }

            if (_gameManager.ParametersManager.CurrentColour1Int < 0)
            { _gameManager.ParametersManager.CurrentColour1Int = 6; }

            _gameManager.GameplayManager.ApplyCurrentColorToAllShipsMaterial();

            _currentSelectedColor1Text.text = ((ParametersManagerScript.BasePlayerColor)_gameManager.ParametersManager.CurrentColour1Int).ToString();
        }
        else if (PlayerIndex == 1)
        {
            _gameManager.ParametersManager.CurrentColour2Int--;

            if (_gameManager.ParametersManager.CurrentColour2Int < 0)
            { _gameManager.ParametersManager.CurrentColour2Int = 6; }
            if (_gameManager.ParametersManager.CurrentColour2Int == _gameManager.ParametersManager.CurrentColour1Int)
            { _gameManager.ParametersManager.CurrentColour2Int--; }

            if (_gameManager.ParametersManager.CurrentColour2Int < 0)
            { _gameManager.ParametersManager.CurrentColour2Int = 6; }

            _gameManager.GameplayManager.ApplyCurrentColorToAllShipsMaterial();

            _currentSelectedColor2Text.text = ((ParametersManagerScript.BasePlayerColor)_gameManager.ParametersManager.CurrentColour2Int).ToString();
        }

        if (_currentDisplayedPlayerColourSelection == 0)
        {
            _gameManager.ParametersManager.SavePlayerSoloColours();
        }
        if (_currentDisplayedPlayerColourSelection == 1)
        {
            _gameManager.ParametersManager.SavePlayerCoopColours();
        }
    }

    /// <summary>
    /// Cycles REINOH, PHANTOM, STRYDE, BUSHIN, ARK and back to REINOH. It then swaps the preview,
    /// updates the label and lock display, and saves the choice only when the ship is unlocked. A
    /// locked ship stays current in memory, so it is shown but not written to the saved settings.
    /// </summary>
    public void ChangeShipUp()
    {
        switch (_gameManager.ParametersManager.CurrentShip)
        {
            case PlayerShipControlScript.Ship_Type.REINOH:
                {
                    _gameManager.ParametersManager.CurrentShip = PlayerShipControlScript.Ship_Type.PHANTOM;
                    break;
                }
            case PlayerShipControlScript.Ship_Type.PHANTOM:
                {
                    _gameManager.ParametersManager.CurrentShip = PlayerShipControlScript.Ship_Type.STRYDE;
                    break;
                }
            case PlayerShipControlScript.Ship_Type.STRYDE:
                {
                    _gameManager.ParametersManager.CurrentShip = PlayerShipControlScript.Ship_Type.BUSHIN;
                    break;
                }
            case PlayerShipControlScript.Ship_Type.BUSHIN:
                {
                    _gameManager.ParametersManager.CurrentShip = PlayerShipControlScript.Ship_Type.ARK;
                    break;
                }
            case PlayerShipControlScript.Ship_Type.ARK:
                {
                    _gameManager.ParametersManager.CurrentShip = PlayerShipControlScript.Ship_Type.REINOH;
                    break;
                }
        }

        // The preview swap runs after a wait, while the label, lock display and save below happen
        // at once.
        if (_currentDisplayedPlayerColourSelection == 0)
        {
            StartCoroutine("ExecuteShipChangeSolo");
        }
        else if (_currentDisplayedPlayerColourSelection == 1)
        {
            StartCoroutine("ExecuteShipChangeCoop");
        }

       

        _currentSelectedShipText.text = _gameManager.ParametersManager.CurrentShip.ToString();
        if (_gameManager.ParametersManager.CurrentShip != PlayerShipControlScript.Ship_Type.REINOH)
        {
            // Index is the ship's enum value minus one, as in LoadPlayerColorsAndShip.
            bool tempIsLocked = _gameManager.ProgressionManager.ShipLocksInfoList[(int)_gameManager.ParametersManager.CurrentShip - 1];
            _shipSelectionFieldAnimator.SetBool("IsLocked", tempIsLocked);
            // The unlock hint is visible exactly when the current ship is locked.
            _shipSelectionLockText.gameObject.SetActive(tempIsLocked);

            if (_currentDisplayedPlayerColourSelection == 0 && !tempIsLocked)
            {
                _gameManager.ParametersManager.SaveSoloShipParams();
            }
            else if (_currentDisplayedPlayerColourSelection == 1 && !tempIsLocked)
            {
                _gameManager.ParametersManager.SaveCoopShipParams();
            }
        }
        else
        {    
            _shipSelectionFieldAnimator.SetBool("IsLocked", false);
            _shipSelectionLockText.gameObject.SetActive(false);
            if (_currentDisplayedPlayerColourSelection == 0 )
            {
                _gameManager.ParametersManager.SaveSoloShipParams();
            }
            else if (_currentDisplayedPlayerColourSelection == 1)
            {
                _gameManager.ParametersManager.SaveCoopShipParams();
            }
        }

        // Fills in the unlock condition for the locked ship. REINOH needs no case because its
        // branch above keeps the hint inactive.
        if(_shipSelectionLockText != null)
        {
            if (_shipSelectionLockText.gameObject.activeInHierarchy)
            {
                switch (_gameManager.ParametersManager.CurrentShip)
                {
                    case PlayerShipControlScript.Ship_Type.PHANTOM:
                        {
                            _shipSelectionLockText.text = "150 Sec in Solo Survival Easy to unlock";
                            break;
                        }
                    case PlayerShipControlScript.Ship_Type.STRYDE:
                        {
                            _shipSelectionLockText.text = "700 Pts in Solo Collect Hard to unlock";
                            break;
                        }
                    case PlayerShipControlScript.Ship_Type.BUSHIN:
                        {
                            _shipSelectionLockText.text = "700 Pts in Coop Collect Easy to unlock";
                            break;
                        }
                    case PlayerShipControlScript.Ship_Type.ARK:
                        {
                            _shipSelectionLockText.text = "120 Sec in Coop Survival Hard to unlock";
                            break;
                        }
                }
            }
        }
    }
    /// <summary>
    /// Reverse cycle of ChangeShipUp, with the same lock handling and saving.
    /// </summary>
    public void ChangeShipDown()
    {
        switch (_gameManager.ParametersManager.CurrentShip)
        {
            case PlayerShipControlScript.Ship_Type.REINOH:
                {
                    _gameManager.ParametersManager.CurrentShip = PlayerShipControlScript.Ship_Type.ARK;
                    break;
                }
            case PlayerShipControlScript.Ship_Type.PHANTOM:
                {
                    _gameManager.ParametersManager.CurrentShip = PlayerShipControlScript.Ship_Type.REINOH;
                    break;
                }
            case PlayerShipControlScript.Ship_Type.STRYDE:
                {
                    _gameManager.ParametersManager.CurrentShip = PlayerShipControlScript.Ship_Type.PHANTOM;
                    break;
                }
            case PlayerShipControlScript.Ship_Type.BUSHIN:
                {
                    _gameManager.ParametersManager.CurrentShip = PlayerShipControlScript.Ship_Type.STRYDE;
                    break;
                }
            case PlayerShipControlScript.Ship_Type.ARK:
                {
                    _gameManager.ParametersManager.CurrentShip = PlayerShipControlScript.Ship_Type.BUSHIN;
                    break;
                }
        }

        if (_currentDisplayedPlayerColourSelection == 0)
        {
            StartCoroutine("ExecuteShipChangeSolo");
        }
        else if (_currentDisplayedPlayerColourSelection == 1)
        {
            StartCoroutine("ExecuteShipChangeCoop");
        }

        _currentSelectedShipText.text = _gameManager.ParametersManager.CurrentShip.ToString();

        if (_gameManager.ParametersManager.CurrentShip != PlayerShipControlScript.Ship_Type.REINOH)
        {
            bool tempIsLocked = _gameManager.ProgressionManager.ShipLocksInfoList[(int)_gameManager.ParametersManager.CurrentShip - 1];
            _shipSelectionFieldAnimator.SetBool("IsLocked", tempIsLocked);
            _shipSelectionLockText.gameObject.SetActive(tempIsLocked);

            if (_currentDisplayedPlayerColourSelection == 0 && !tempIsLocked)
            {
                _gameManager.ParametersManager.SaveSoloShipParams();
            }
            else if (_currentDisplayedPlayerColourSelection == 1 && !tempIsLocked)
            {
                _gameManager.ParametersManager.SaveCoopShipParams();
            }
        }
        else
        {
            _shipSelectionFieldAnimator.SetBool("IsLocked", false);
            _shipSelectionLockText.gameObject.SetActive(false);
            if (_currentDisplayedPlayerColourSelection == 0)
            {
                _gameManager.ParametersManager.SaveSoloShipParams();
            }
            else if (_currentDisplayedPlayerColourSelection == 1)
            {
                _gameManager.ParametersManager.SaveCoopShipParams();
            }
        }

        if (_shipSelectionLockText != null)
        {
            if (_shipSelectionLockText.gameObject.activeInHierarchy)
            {
                switch (_gameManager.ParametersManager.CurrentShip)
                {
                    case PlayerShipControlScript.Ship_Type.PHANTOM:
                        {
                            _shipSelectionLockText.text = "150 Sec in Solo Survival Easy to unlock";
                            break;
                        }
                    case PlayerShipControlScript.Ship_Type.STRYDE:
                        {
                            _shipSelectionLockText.text = "700 Pts in Solo Collect Hard to unlock";
                            break;
                        }
                    case PlayerShipControlScript.Ship_Type.BUSHIN:
                        {
                            _shipSelectionLockText.text = "700 Pts in Coop Collect Easy to unlock";
                            break;
                        }
                    case PlayerShipControlScript.Ship_Type.ARK:
                        {
                            _shipSelectionLockText.text = "120 Sec in Coop Survival Hard to unlock";
                            break;
                        }
                }
            }
        }
    }
    /// <summary>
    /// Hides the preview and locks menu input, then waits through WaitForFrameCoroutine with a
    /// count of 40. It then shows the solo model for the current ship, with indices 0 to 4
    /// following the cycle order, and opens input again.
    /// </summary>
    IEnumerator ExecuteShipChangeSolo()
    {
        _fakeShipSoloAnimator.SetTrigger("Hide");
        _isWaitingForUIInput = false;
        _MenuRootCanvas.interactable = false;
        yield return StartCoroutine(SpecialFunctionsScript.WaitForFrameCoroutine(40));
        for (int i = 0; i < _fakeShipMultiOneGO.Count; i++)
        {
            _fakeShipSoloGO[i].SetActive(false);
        }
        switch (_gameManager.ParametersManager.CurrentShip)
        {
            case PlayerShipControlScript.Ship_Type.REINOH:
                {
                    _fakeShipSoloGO[0].SetActive(true);
                    break;
                }
            case PlayerShipControlScript.Ship_Type.PHANTOM:
                {
                    _fakeShipSoloGO[1].SetActive(true);
                    break;
                }
            case PlayerShipControlScript.Ship_Type.STRYDE:
                {
                    _fakeShipSoloGO[2].SetActive(true);
                    break;
                }
            case PlayerShipControlScript.Ship_Type.BUSHIN:
                {
                    _fakeShipSoloGO[3].SetActive(true);
                    break;
                }
            case PlayerShipControlScript.Ship_Type.ARK:
                {
                    _fakeShipSoloGO[4].SetActive(true);
                    break;
                }
        }

        _fakeShipSoloAnimator.SetTrigger("Show");
        _isWaitingForUIInput = true;
        _MenuRootCanvas.interactable = true;
    }
    /// <summary>
    /// Coop version of the ship swap: both coop preview lists change together, while the hide and
    /// show triggers still go to the solo preview animator.
    /// </summary>
    IEnumerator ExecuteShipChangeCoop()
    {
        _fakeShipSoloAnimator.SetTrigger("Hide");
        _isWaitingForUIInput = false;
        _MenuRootCanvas.interactable = false;
        yield return StartCoroutine(SpecialFunctionsScript.WaitForFrameCoroutine(40));
        for (int i = 0; i < _fakeShipMultiOneGO.Count; i++)
        {
            _fakeShipMultiOneGO[i].SetActive(false);
            _fakeShipMultiTwoGO[i].SetActive(false);
        }
        switch (_gameManager.ParametersManager.CurrentShip)
        {
            case PlayerShipControlScript.Ship_Type.REINOH:
                {
                    _fakeShipMultiOneGO[0].SetActive(true);
                    _fakeShipMultiTwoGO[0].SetActive(true);
                    break;
                }
            case PlayerShipControlScript.Ship_Type.PHANTOM:
                {
                    _fakeShipMultiOneGO[1].SetActive(true);
                    _fakeShipMultiTwoGO[1].SetActive(true);
                    break;
                }
            case PlayerShipControlScript.Ship_Type.STRYDE:
                {
                    _fakeShipMultiOneGO[2].SetActive(true);
                    _fakeShipMultiTwoGO[2].SetActive(true);
                    break;
                }
            case PlayerShipControlScript.Ship_Type.BUSHIN:
                {
                    _fakeShipMultiOneGO[3].SetActive(true);
                    _fakeShipMultiTwoGO[3].SetActive(true);
                    break;
                }
            case PlayerShipControlScript.Ship_Type.ARK:
                {
                    _fakeShipMultiOneGO[4].SetActive(true);
                    _fakeShipMultiTwoGO[4].SetActive(true);
                    break;
                }
        }
        _fakeShipSoloAnimator.SetTrigger("Show");
        _isWaitingForUIInput = true;
        _MenuRootCanvas.interactable = true;
    }
    #endregion

    #region Solo & Coop Switch
    /// <summary>
    /// Flips between solo (0) and coop (1) before starting the reload, because
    /// LoadPlayerColorsAndShip inside the coroutine reads the new value. The second hint text names
    /// the mode that the next switch goes to.
    /// </summary>
    public void SwitchDisplayedPlayer()
    {
        if (_currentDisplayedPlayerColourSelection == 0)
        {
            _currentDisplayedPlayerColourSelection = 1;
            StartCoroutine("ExecuteDisplayedPlayerSwitchCoop");

            CurrentDisplayedPlayerHintText1.text = "CUSTOMIZE YOUR SHIP - COOP";
            CurrentDisplayedPlayerHintText2.text = "SOLO";
        }
        else if (_currentDisplayedPlayerColourSelection == 1)
        {
            _currentDisplayedPlayerColourSelection = 0;
            StartCoroutine("ExecuteDisplayedPlayerSwitchSolo");

            CurrentDisplayedPlayerHintText1.text = "CUSTOMIZE YOUR SHIP - SOLO";
            CurrentDisplayedPlayerHintText2.text = "COOP";

        }
    }
    /// <summary>
    /// After the hide wait, the whole customize screen reloads for the new mode with input locked;
    /// the solo and coop versions run the same steps.
    /// </summary>
    IEnumerator ExecuteDisplayedPlayerSwitchSolo()
    {
        _fakeShipSoloAnimator.SetTrigger("Hide");
        _isWaitingForUIInput = false;
        _MenuRootCanvas.interactable = false;
        yield return StartCoroutine(SpecialFunctionsScript.WaitForFrameCoroutine(40));      
        LoadPlayerColorsAndShip();
        _isWaitingForUIInput = true;
        _MenuRootCanvas.interactable = true;
    }
    IEnumerator ExecuteDisplayedPlayerSwitchCoop()
    {
        _fakeShipSoloAnimator.SetTrigger("Hide");
        _isWaitingForUIInput = false;
        _MenuRootCanvas.interactable = false;
        yield return StartCoroutine(SpecialFunctionsScript.WaitForFrameCoroutine(40));
        LoadPlayerColorsAndShip();
        _isWaitingForUIInput = true;
        _MenuRootCanvas.interactable = true;
    }
    #endregion

    #region Controller/Keyboard Option Menu
    /// <summary>
    /// Runs only where all three sensitivity texts exist, and only then sets the vibration toggles.
    /// Sensitivities are shown with plain ToString.
    /// </summary>
    public void InitializeControlsOptions()
    {
        if (_currentSensitivityPlayerSoloText != null && _currentSensitivityPlayerOneText != null && _currentSensitivityPlayerTwoText != null)
        {
            _currentSensitivityPlayerSoloText.text = _gameManager.ParametersManager.SensitivityPlayerSolo.ToString();
            _currentSensitivityPlayerOneText.text = _gameManager.ParametersManager.SensitivityPlayerOne.ToString();
            _currentSensitivityPlayerTwoText.text = _gameManager.ParametersManager.SensitivityPlayerTwo.ToString();

            InitializeToggles();
        }
    }
    /// <summary>
    /// Copies the three saved vibration flags onto their toggles.
    /// </summary>
    public void InitializeToggles()
    {
        if (_gameManager.ParametersManager.EnabledVibrationPlayerSolo)
        {
            _playerSoloVibrationToggle.isOn = true;
        }
        else
        {
            _playerSoloVibrationToggle.isOn = false;
        }
        if (_gameManager.ParametersManager.EnabledVibrationPlayerOne)
        {
            _playerOneVibrationToggle.isOn = true;
        }
        else
        {
            _playerOneVibrationToggle.isOn = false;
        }
        if (_gameManager.ParametersManager.EnabledVibrationPlayerTwo)
        {
            _playerTwoVibrationToggle.isOn = true;
        }
        else
        {
            _playerTwoVibrationToggle.isOn = false;
        }
    }
    /// <summary>
    /// Flips the stored flag, sets the toggle to match and saves. The stored flag, not the toggle's
    /// current state, decides the new value.
    /// </summary>
    public void TogglePlayerSoloVibration()
    {
        if (_gameManager.ParametersManager.EnabledVibrationPlayerSolo)
        {
            _playerSoloVibrationToggle.isOn = false;
            _gameManager.ParametersManager.EnabledVibrationPlayerSolo = false;
            _gameManager.ParametersManager.SaveVibrationParamsPSolo();
        }
        else
        {
            _playerSoloVibrationToggle.isOn = true;
            _gameManager.ParametersManager.EnabledVibrationPlayerSolo = true;
            _gameManager.ParametersManager.SaveVibrationParamsPSolo();
        }
    }
    /// <summary>
    /// Same flip, match and save as TogglePlayerSoloVibration, for player one.
    /// </summary>
    public void TogglePlayerOneVibration()
    {
        if (_gameManager.ParametersManager.EnabledVibrationPlayerOne)
        {
            _playerOneVibrationToggle.isOn = false;
            _gameManager.ParametersManager.EnabledVibrationPlayerOne = false;
            _gameManager.ParametersManager.SaveVibrationParamsPOne();
        }
        else
        {
            _playerOneVibrationToggle.isOn = true;
            _gameManager.ParametersManager.EnabledVibrationPlayerOne = true;
            _gameManager.ParametersManager.SaveVibrationParamsPOne();
        }
    }
    /// <summary>
    /// Same flip, match and save as TogglePlayerSoloVibration, for player two.
    /// </summary>
    public void TogglePlayerTwoVibration()
    {
        if (_gameManager.ParametersManager.EnabledVibrationPlayerTwo)
        {
            _playerTwoVibrationToggle.isOn = false;
            _gameManager.ParametersManager.EnabledVibrationPlayerTwo = false;
            _gameManager.ParametersManager.SaveVibrationParamsPTwo();
        }
        else
        {
            _playerTwoVibrationToggle.isOn = true;
            _gameManager.ParametersManager.EnabledVibrationPlayerTwo = true;
            _gameManager.ParametersManager.SaveVibrationParamsPTwo();
        }
    }

    /// <summary>
    /// Starts capturing a new key for a bind field. A gamepad key needs at least one gamepad
    /// connected; otherwise only the no-gamepad hint shows. In both capture paths the field shows
    /// three dots, the prompt appears, navigation and menu input switch off, and the key-binding
    /// manager runs the matching capture coroutine.
    /// </summary>
    public void DisplayWaitForInput(InputBindFieldScript IPFScript)
    {
        if (_gameManager.KeyBindingManager.CheckIfIsGamePad(IPFScript.Key))
        {
            Debug.Log(IPFScript.Key.ToString());
            if (_XCM.GamePadOne != null || _XCM.GamePadTwo != null)
            {
                IPFScript._linkedText.text = "...";
                WaitForInputText.text = "PRESS ANY BUTTON";
                _waitForInputAnimator.gameObject.SetActive(true);
                _waitForInputAnimator.SetTrigger("Show");
                _isWaitingForUIInput = false;
                // A running cooldown would reopen the gate after 0.2 s and let navigation read the
                // very key being captured, so it is stopped here.
                StopCoroutine("InputCheckCoolDown");
                // Started on the key-binding manager, so the capture coroutine belongs to that
                // component rather than to this one.
                _gameManager.KeyBindingManager.StartCoroutine(_gameManager.KeyBindingManager.WaitForKeyOnGamePad(IPFScript));
                _MenuRootCanvas.interactable = false;
            }
            else
            {
                ShowNoGamePadConnectedHint();
            }
        }
        else
        {
            Debug.Log(IPFScript.Key.ToString());
            IPFScript._linkedText.text = "...";
            WaitForInputText.text = "PRESS ANY KEY";
            _waitForInputAnimator.gameObject.SetActive(true);
            _waitForInputAnimator.SetTrigger("Show");
            _isWaitingForUIInput = false;
            StopCoroutine("InputCheckCoolDown");
            _gameManager.KeyBindingManager.StartCoroutine(_gameManager.KeyBindingManager.WaitForKeyOnKeyboard(IPFScript));
            _MenuRootCanvas.interactable = false;
        }
    }
    /// <summary>
    /// Reverses DisplayWaitForInput: hides the prompt, reopens navigation and menu input, and
    /// reloads the field's text from its binding so the dots disappear.
    /// </summary>
    public void HideWaitForInput(InputBindFieldScript IPFScript)
    {
        _waitForInputAnimator.SetTrigger("Hide");
        _isWaitingForUIInput = true;
        _MenuRootCanvas.interactable = true;
        IPFScript.LoadLinkedBindKey();
    }
    #endregion

    /// <summary>
    /// Hides the check mark of the toggle whose index equals the remaining life count, if it is
    /// still active: count 2 hides toggle 2, and count 0 hides toggle 0. Counts above 2 or below 0
    /// change nothing. The two colours are passed to the toggle's HideCheckMark coroutine, which
    /// runs on the toggle.
    /// </summary>
    public void CheckLifeCountToggles(Color Colour1, Color Colour2)
    {
        if (_gameManager.GameplayManager.CurrentLifeCount == 2)
        {
            if (_lifeCountToggle[2].IsActive)
            {
                _lifeCountToggle[2].StartCoroutine(_lifeCountToggle[2].HideCheckMark(Colour1, Colour2));
            }
        }
        else if (_gameManager.GameplayManager.CurrentLifeCount == 1)
        {
            if (_lifeCountToggle[1].IsActive)
            {
                _lifeCountToggle[1].StartCoroutine(_lifeCountToggle[1].HideCheckMark(Colour1, Colour2));
            }
        }
        else if (_gameManager.GameplayManager.CurrentLifeCount == 0)
        {
            if (_lifeCountToggle[0].IsActive)
            {
                _lifeCountToggle[0].StartCoroutine(_lifeCountToggle[0].HideCheckMark(Colour1, Colour2));
            }
        }
    }
    /// <summary>
    /// Text and animator slot 0 is shared by solo and coop player one, slot 1 is player two, and
    /// slot 2 is the fused ship. The score text is refreshed for every id.
    /// </summary>
    public void ShowPointsIncrementHint(int Points, Vector3 Position, PlayerShipControlScript.Player_ID ID)
    {
        if (ID == PlayerShipControlScript.Player_ID.PLAYER_SOLO)
        {
            // The text is a plus sign followed by the amount; 25 points shows +25.
            _pointsIncrementText[0].text = "+" + Points;
            _pointsIncrementAnimator[0].SetTrigger("Show");
        }
        else if (ID == PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE)
        {
            _pointsIncrementText[0].text = "+" + Points;
            _pointsIncrementAnimator[0].SetTrigger("Show");
        }
        else if (ID == PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO)
        {
            _pointsIncrementText[1].text = "+" + Points;
            _pointsIncrementAnimator[1].SetTrigger("Show");
        }
        else if (ID == PlayerShipControlScript.Player_ID.PLAYER_COOP_FUSION)
        {
            _pointsIncrementText[2].text = "+" + Points;
            _pointsIncrementAnimator[2].SetTrigger("Show");
        }
        // The score text is refreshed from GameplayManager.CurrentScore, not from Points, so the
        // score must already include them.
        UpdateHUDScore();
    }
    /// <summary>
    /// Returns the first pooled RectTransform whose object is active in the hierarchy and remembers
    /// its index. When none is active, it returns the index remembered last.
    /// </summary>
    private int DisplayPointsIncrementHintFromPool()
    {
        for (int i = 0; i < _pointsIncrementRectTransformList.Count; i++)
        {
            if (_pointsIncrementRectTransformList[i].gameObject.activeInHierarchy)
            {
                _lastPointsIncrementTextRectTransformIndex = i;
                return i;
            }
        }
        return _lastPointsIncrementTextRectTransformIndex;
    }
    /// <summary>
    /// Sends ResetLevel to the multiplier hint's animator.
    /// </summary>
    public void HidePointsMultiplyerHint()
    {
        _pointsMultiplyerAnimator.SetTrigger("ResetLevel");
    }
    /// <summary>
    /// The trigger name is built from the value, so 3 gives ShowLevel3, and the animator needs a
    /// trigger for every multiplier passed. A pending ResetLevel is cleared first, because Unity
    /// keeps a set trigger until a transition uses it.
    /// </summary>
    public void UpdatePointsMultiplyerHint(int Multiplyer)
    {
        _pointsMultiplyerText.text = "x" + Multiplyer;
        _pointsMultiplyerAnimator.ResetTrigger("ResetLevel");
        _pointsMultiplyerAnimator.SetTrigger("ShowLevel" + Multiplyer);
    }


    /// <summary>
    /// Index is the zero-based highscore position of the run, or -1 when the run made no entry.
    /// Positions 0 to 9 show 1st to 10th, with the new record wording for 0; any other index hides
    /// the place text. The name line shows for every index except -1, so 10 and above get the name
    /// without a place.
    /// </summary>
    public void ExecuteShowRunEndMenu(int Index)
    {
        Screen.showCursor = true;
        MenuRootCanvas.gameObject.SetActive(true);
        // Option 2 on the run end menu leads to the title screen.
        _currentOption2Button = _titleScreenButton;

        if (Index + 1 == 1)
        {
            RunEndPlaceText.text = "<b>NEW RECORD !</b> YOU'VE REACHED THE <b> 1st</b> Place";
        }
        else if (Index + 1 == 2)
        {
            RunEndPlaceText.text = "YOU'VE REACHED THE <b>2nd </b> Place";
        }
        else if (Index + 1 == 3)
        {
            RunEndPlaceText.text = "YOU'VE REACHED THE <b>3rd </b> Place";
        }
        else if (Index + 1 > 3 && Index + 1 < 11)
        {
            // Indices 3 to 9 produce 4th to 10th.
            RunEndPlaceText.text = "YOU'VE REACHED THE <b> " + (Index + 1).ToString() + "th</b> Place";
        }
        else
        {
            RunEndPlaceText.gameObject.SetActive(false);
        }

        // Without a highscore entry there is no name to edit, so the name line is hidden.
        if (Index != -1)
        {
            RunEndPlayerNameText.gameObject.SetActive(true);
            RunEndPlayerNameText.text = "PLAYER NAME : " + _gameManager.ParametersManager.CurrentPlayerName;
            RunEndPlayerNameInputFieldText.text = _gameManager.GameplayManager.LastRunEndPlayerName;
        }
        else
        {
            RunEndPlayerNameText.gameObject.SetActive(false);
        }
        _HUDAnimator.SetTrigger("FadeOut");
        // Puts the HUD canvas behind the menus while the run end menu is up.
        _HUDCanvas.sortingOrder = -2;

        if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
        {
            _collectHUDAnimator.SetTrigger("Hide");
        }
        if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.LIFE_COUNT)
        {
            _lifeCountHUDAnimator.SetTrigger("Hide");
        }
        StartCoroutine(ShowRunEndMenu());
    }

    /// <summary>
    /// Builds the run end panel. It hides the mode HUDs, fills in the death counts and remembers
    /// the first button. The final score then counts up with the mods bonus, and CheckUIInputs
    /// restarts. Without the score text or the run end animator, only the selection and the input
    /// restart happen.
    /// </summary>
    IEnumerator ShowRunEndMenu()
    {
        if (_gameManager.ParametersManager.CurrentMods.TimeBomb && _gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.COOP)
        {
            HideTimeBombHUD();
        }

        if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
        {
            HideCollectHUD();
        }
        else if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.LIFE_COUNT)
        {
            HideLifeCountHUD();
        }

        if (_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.SOLO)
        {
            DisplaySoloCurrentDeathCount();
        }
        if (_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.COOP)
        {
            DisplayCoopCurrentDeathCount();
        }

        // Remembered too, as ExecutePanelWait re-selects the remembered object once the panel is interactable.
        SelectUIElement(_runEndMenuFirstSelectedButton.gameObject);
        // The back button becomes the pause menu's first button.
        _currentBackButton = _pauseMenuFirstSelectedButton; 
        if (_runEndFinalScoreText != null && _runEndMenuAnimator != null)
        {

            // Timed modes show seconds with two decimals and add the bonus in about 15 frames, in
            // steps of TotalModsBonusScore / 15. Example: 42.00 s with a bonus of 3 counts 42.20,
            // 42.40 and so on up to about 45.00. A bonus of 0 or less skips the count.
            if (_gameManager.GameplayManager.CurrentGameMode != GameplayManagerScript.Current_Game_Mode.COLLECT)
            {
                yield return StartCoroutine(SpecialFunctionsScript.WaitForRealSecondsCoroutine(0.2f));
                _gameManager.CameraManager.CameraToPausePosition();
                _runEndFinalScoreText.text = _gameManager.GameplayManager.CurrentTime.ToString("F2") + " Sec";
                _runEndMenuAnimator.gameObject.SetActive(true);
                _runEndMenuAnimator.SetTrigger("Show");
                _backgroundPanelAnimator.SetTrigger("Show");
                WaitForPanelToBeInteractable(_runEndMenuAnimator.GetComponent<CanvasGroup>());
                yield return new WaitForSeconds(0.5f);
                float TempFloat = _gameManager.GameplayManager.CurrentTime;
                while (TempFloat < _gameManager.GameplayManager.CurrentTime + _gameManager.GameplayManager.TotalModsBonusScore)
                {
                    yield return null;
                    TempFloat = TempFloat + _gameManager.GameplayManager.TotalModsBonusScore / 15f;
                    _runEndFinalScoreText.text = TempFloat.ToString("F2") + " Sec";
                }
            }
            else if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
            {
                

                // Collect shows points. It takes TotalBonusAdded steps, one per frame, each adding
                // ModsBonusScore cast to int. Example: 300 points with 4 bonuses of 25 counts 325,
                // 350, 375 and 400.
                yield return new WaitForSeconds(0.7f);
                _gameManager.CameraManager.CameraToPausePosition();
                _runEndFinalScoreText.text = _gameManager.GameplayManager.CurrentScore.ToString() + " Pts";
                _runEndMenuAnimator.gameObject.SetActive(true);
                _runEndMenuAnimator.SetTrigger("Show");
                _backgroundPanelAnimator.SetTrigger("Show");
                WaitForPanelToBeInteractable(_runEndMenuAnimator.GetComponent<CanvasGroup>());
                yield return new WaitForSeconds(0.5f);
                int TempInt = _gameManager.GameplayManager.CurrentScore;
                for (int i = 0; i < _gameManager.GameplayManager.TotalBonusAdded; i++)
                {
                    yield return null;
                    TempInt = TempInt + (int)_gameManager.GameplayManager.ModsBonusScore;
                    _runEndFinalScoreText.text = TempInt.ToString() + " Pts";

                }
            }

           
        }

        // Restarted so navigation runs on the run end panel; the panel wait started above reopens
        // the gate once the panel is interactable.
        StopCoroutine("CheckUIInputs");
        StartCoroutine("CheckUIInputs");
    }
    /// <summary>
    /// Renames the run's highscore entry at GameplayManager.HighscoreIndex for the current type,
    /// mode and difficulty and shows the new name. It also keeps the name in
    /// GameplayManager.LastRunEndPlayerName, which ExecuteShowRunEndMenu puts into the name field,
    /// and stores it in SecurePlayerPrefs under LastRunEndPlayerName.
    /// </summary>
    public void ChangePlayerName(Text NewNameText)
    {
        Debug.Log("yes");
        RunEndPlayerNameText.text = "PLAYER NAME : " + NewNameText.text;
        _gameManager.HighScoresManager.ModifyNameInSpecifichighScore(_gameManager.GameplayManager.HighscoreIndex, NewNameText.text, _gameManager.GameplayManager.CurrentGameType, _gameManager.GameplayManager.CurrentGameMode, _gameManager.GameplayManager.CurrentGameDifficulty);
        _gameManager.GameplayManager.LastRunEndPlayerName = NewNameText.text;
        SecurePlayerPrefs.SetString("LastRunEndPlayerName", _gameManager.GameplayManager.LastRunEndPlayerName, "password");
    }
    /// <summary>
    /// Solo shows one count, entry 0 of CurrentDeathCount, aligned top-left.
    /// </summary>
    private void DisplaySoloCurrentDeathCount()
    {

        _runEndPlayerDeathCountText.alignment = TextAnchor.UpperLeft;
        _runEndPlayerDeathCountText.text = "Player Death Count : " + _gameManager.ParametersManager.CurrentDeathCount[0];
    }

    /// <summary>
    /// Coop shows entries 0 and 1 of CurrentDeathCount on two lines, aligned middle-left.
    /// </summary>
    private void DisplayCoopCurrentDeathCount()
    {
        _runEndPlayerDeathCountText.alignment = TextAnchor.MiddleLeft;
        _runEndPlayerDeathCountText.text = "Player One Death : <b>" + _gameManager.ParametersManager.CurrentDeathCount[0] +
            "</b> \nPlayer Two Death : <b>" + _gameManager.ParametersManager.CurrentDeathCount[1] + "</b>";
    }

    /// <summary>
    /// A non-empty name is saved and reloaded into both texts. An empty one restores the saved name
    /// in the options panel and plays the cancel sound. LoadPlayerName then runs in both cases, so
    /// both texts end on the stored name.
    /// </summary>
    public void SavePlayerName()
    {
        if (!_playerNameInputFieldText.text.Equals(string.Empty))
        {
            _gameManager.ParametersManager.SavePlayerName(_playerNameInputFieldText.text);
            LoadPlayerName();
        }
        else
        {
            _gameManager.ParametersManager.LoadPlayerName();
            _playerNameGameOptionsPanelText.text = _gameManager.ParametersManager.CurrentPlayerName;
            _gameManager.SoundManager.PlayCancel();
        }
        LoadPlayerName();
    }
    /// <summary>
    /// Runs only where both name texts exist, and reloads the name from storage before showing it.
    /// </summary>
    public void LoadPlayerName()
    {
        if (_playerNameGameOptionsPanelText != null && _playerNameInputFieldText != null)
        {
            _gameManager.ParametersManager.LoadPlayerName();
            _playerNameGameOptionsPanelText.text = _gameManager.ParametersManager.CurrentPlayerName;
            _playerNameInputFieldText.text = _gameManager.ParametersManager.CurrentPlayerName;
        }
    }

    /// <summary>
    /// The black panel is activated first, so its animator is running when the trigger is set.
    /// </summary>
    public void FadeInBlackScreen()
    {
        _transitionBlackPanelAnimator.gameObject.SetActive(true);
        _transitionBlackPanelAnimator.SetTrigger("FadeIn");
    }
    public void FadeOutBlackScreen()
    {
        _transitionBlackPanelAnimator.gameObject.SetActive(true);
        _transitionBlackPanelAnimator.SetTrigger("FadeOut");
    }

    /// <summary>
    /// The intro camera animator is turned on only for the intro. DisableIntro turns it off again
    /// and tolerates scenes without the intro pieces.
    /// </summary>
    public void ShowIntro(string NewText)
    {
        _introHUDAnimator.gameObject.SetActive(true);
        _introCameraAnimator.enabled = true;

        _introHUDText.text = NewText;

        _introHUDAnimator.SetTrigger("Show");
        _introCameraAnimator.SetTrigger("Launch");
    }
    public void DisableIntro()
    {
        if (_introHUDAnimator != null)
        {
            _introHUDAnimator.gameObject.SetActive(false);
        }

        if (_introCameraAnimator != null)
        {
            _introCameraAnimator.enabled = false;
        }
    }

    /// <summary>
    /// Needs both the pause animator and its first button; otherwise nothing happens. It hides the
    /// mode HUDs and the HUD and restarts navigation. It resets every menu group to hidden so only
    /// the pause panel fades in, and keeps input off until the pause panel's group is interactable.
    /// </summary>
    public void ShowPauseMenu()
    {
        if (_pauseMenuAnimator != null)
        {
            if (_pauseMenuFirstSelectedButton != null)
            {
                Screen.showCursor = true;
                if (_gameManager.ParametersManager.CurrentMods.TimeBomb && _gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.COOP)
                {
                    HideTimeBombHUD();
                }

                if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
                {
                    HideCollectHUD();
                }
                else if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.LIFE_COUNT)
                {
                    HideLifeCountHUD();
                }
                _HUDAnimator.SetTrigger("FadeOut");
                _HUDCanvas.sortingOrder = -2;
                // Without this, a quick unpause followed by a pause could let the earlier
                // deactivation switch the menu groups off under the new pause menu.
                StopCoroutine("DeactivateMenuRootCanvas");
                StopCoroutine("CheckUIInputs");
                StartCoroutine("CheckUIInputs");
                InitiativeMenuRootCanvasGroup();
                // Registered before the panel is activated; ExecutePanelWait checks once per
                // frame, so the panel has time to animate in.
                WaitForPanelToBeInteractable(_pauseMenuCanvasGroup);
                _pauseMenuAnimator.gameObject.SetActive(true);
                _currentBackButton = _pauseMenuFirstSelectedButton;
                _pauseMenuAnimator.SetTrigger("Show");
                // Started by name so HidePauseMenu can stop it. The selection lands after a wait
                // count of 40 and becomes the remembered selection.
                StartCoroutine("DelayedSelectUPauseFirstButton", _pauseMenuFirstSelectedButton.gameObject);
                if (_backgroundPanelAnimator != null)
                {
                    _backgroundPanelAnimator.SetTrigger("Show");
                }
                _gameManager.CameraManager.CameraToPausePosition();
            }
        }
    }
    /// <summary>
    /// Reverses ShowPauseMenu. It hides the panels, returns the HUD to sorting order 0 and the
    /// camera to its normal position, and stops navigation and the pending first-button selection.
    /// It then schedules the menu groups to switch off and shows the mode HUDs again.
    /// </summary>
    public void HidePauseMenu()
    {
        Screen.showCursor = false;
        if (_pauseMenuAnimator != null)
        {
            _pauseMenuAnimator.SetTrigger("Hide");
        }
        _backgroundPanelAnimator.SetTrigger("Hide");

        _HUDAnimator.SetTrigger("FadeIn");
        _HUDCanvas.sortingOrder = 0;

        _gameManager.CameraManager.CameraToNormalPosition();

        EventSystem.current.SetSelectedGameObject(_pauseMenuFirstSelectedButton.gameObject);

        StopCoroutine("CheckUIInputs");
        StopCoroutine("InputCheckCoolDown");
        StopCoroutine("DelayedSelectUPauseFirstButton");

        // Closed directly, since the loop and cooldown stopped above can no longer reopen it.
        _isWaitingForUIInput = false;

        StopCoroutine("CheckUIInputs");
        StopCoroutine("DeactivateMenuRootCanvas");
        StartCoroutine("DeactivateMenuRootCanvas");

        if (_gameManager.ParametersManager.CurrentMods.TimeBomb && _gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.COOP)
        {
            ShowTimeBombHUD();
        }

        if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
        {
            ShowCollectHUD();
        }
        else if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.LIFE_COUNT)
        {
            ShowLifeCountHUD();
        }
      

        // CheckUIInputs connects gamepad two for menu use, so outside coop it is released again
        // when play resumes.
        if (_XCM.GamePadTwo != null && _gameManager.GameplayManager.CurrentGameType != GameplayManagerScript.Current_Game_Type.COOP)
        {
            _XCM.DisableGamePadTwo();      
        }
    }
    /// <summary>
    /// Selects Target after a wait count of 40 and remembers it as the current selection.
    /// </summary>
    IEnumerator DelayedSelectUPauseFirstButton(GameObject Target)
    {
        yield return StartCoroutine(SpecialFunctionsScript.WaitForFrameCoroutine(40));
        EventSystem.current.SetSelectedGameObject(Target);
        _currentlySelectedObjectAsGO = Target;
    }

    /// <summary>
    /// Copies the three saved video settings onto their toggles.
    /// </summary>
    public void LoadAdvanceVideoSettings()
    {
        if (_gameManager.ParametersManager.GetAASetting())
        {
            _antiAliasingToggle.isOn = true;
        }
        else
        {
            _antiAliasingToggle.isOn = false;
        }
        if (_gameManager.ParametersManager.GetSSAOSetting())
        {
            _SSAOToggle.isOn = true;
        }
        else
        {
            _SSAOToggle.isOn = false;
        }
        if (_gameManager.ParametersManager.GetMotionBlurSetting())
        {
            MotionBlurToggle.isOn = true;
        }
        else
        {
            MotionBlurToggle.isOn = false;
        }
    }
    /// <summary>
    /// The toggle is flipped before the save is called; SaveAASetting receives no value.
    /// </summary>
    public void ToggleAASetting()
    {
        _antiAliasingToggle.isOn = !_antiAliasingToggle.isOn;
        _gameManager.ParametersManager.SaveAASetting();
    }
    public void ToggleSSAOSetting()
    {
        _SSAOToggle.isOn = !_SSAOToggle.isOn;
        _gameManager.ParametersManager.SaveSSAOSetting();
    }
    public void ToggleMotionBlurSetting()
    {
        _motionBlurToggle.isOn = !_motionBlurToggle.isOn;
        _gameManager.ParametersManager.SaveMotionBlurSetting();
    }

    /// <summary>
    /// First half of the reset confirmation: it records the pending kind and shows the question,
    /// and ExecuteSetToDefaultFunction performs the reset.
    /// </summary>
    public void LaunchDefaultScreenAudio()
    {
        _isWaitingForResponse = WaitingResponseType.AUDIO_DEFAULT;
        _setToDefaultScreenText.text = "SET AUDIO SETTINGS TO DEFAULT ?";
    }
    /// <summary>
    /// Reinitialises both volumes and shows the new values.
    /// </summary>
    private void SetAudioParamsToDefault()
    {
        _gameManager.ParametersManager.InitializeFXVolume();
        _gameManager.ParametersManager.InitializeMusicVolume();

        CurrentMusicVolumeText.text = _gameManager.ParametersManager.VolumeMusic.ToString();
        CurrentFXVolumeText.text = _gameManager.ParametersManager.VolumeFX.ToString();
    }


    /// <summary>
    /// Picks the solo or coop reset by the displayed mode. Any other value leaves the previous
    /// pending kind in place.
    /// </summary>
    public void LaunchDefaultScreenCustomizeShip()
    {
        if (CurrentDisplayedPlayerColourSelection == 0)
        {
            _isWaitingForResponse = WaitingResponseType.CUSTOMIZE_SHIP_SOLO_DEFAUT;
            _setToDefaultScreenText.text = "SET SOLO SHIP SETTINGS TO DEFAULT ?";

        }
        else if (CurrentDisplayedPlayerColourSelection == 1)
        {
            _isWaitingForResponse = WaitingResponseType.CUSTOMIZE_SHIP_COOP_DEFAUT;
            _setToDefaultScreenText.text = "SET COOP SHIP SETTINGS TO DEFAULT ?";
        }
    }
    /// <summary>
    /// Restores the solo colours and ship, reapplies the ship materials and updates the labels,
    /// then swaps the preview with the usual wait count of 40.
    /// </summary>
    private void SetShipSoloParamsToDefault()
    {
        _gameManager.ParametersManager.InitializePlayerSoloColours();
        _gameManager.ParametersManager.InitializeSoloShipParams();
        _gameManager.GameplayManager.ApplyCurrentColorToAllShipsMaterial();
        _currentSelectedColor1Text.text = ((ParametersManagerScript.BasePlayerColor)_gameManager.ParametersManager.CurrentColour1Int).ToString();
        _currentSelectedColor2Text.text = ((ParametersManagerScript.BasePlayerColor)_gameManager.ParametersManager.CurrentColour2Int).ToString();
        _currentSelectedShipText.text = _gameManager.ParametersManager.CurrentShip.ToString();

        StartCoroutine("ExecuteShipChangeSolo");
    }
    /// <summary>
    /// Coop version of the ship reset, ending with the coop preview swap.
    /// </summary>
    private void SetShipCoopParamsToDefault()
    {
        _gameManager.ParametersManager.InitializePlayerCoopColours();
        _gameManager.ParametersManager.InitializeCoopShipParams();
        _gameManager.GameplayManager.ApplyCurrentColorToAllShipsMaterial();
        _currentSelectedColor1Text.text = ((ParametersManagerScript.BasePlayerColor)_gameManager.ParametersManager.CurrentColour1Int).ToString();
        _currentSelectedColor2Text.text = ((ParametersManagerScript.BasePlayerColor)_gameManager.ParametersManager.CurrentColour2Int).ToString();
        _currentSelectedShipText.text = _gameManager.ParametersManager.CurrentShip.ToString();
        StartCoroutine("ExecuteShipChangeCoop");
    }

    public void LaunchDefaultScreenPlayerSoloBinding()
    {
        _isWaitingForResponse = WaitingResponseType.PLAYER_SOLO_BINDING_DEFAULT;
        _setToDefaultScreenText.text = "SET PLAYER SOLO KEY BINDING TO DEFAULT ?";
    }
    /// <summary>
    /// Resets both the gamepad and keyboard bindings of the solo player, then reloads every
    /// registered bind field, not only this player's.
    /// </summary>
    private void SetPlayerSoloBindingToDefault()
    {
        _gameManager.KeyBindingManager.InitializePSoloGamePadBinding();
        _gameManager.KeyBindingManager.InitializePSoloKeyboardBinding();

        for (int i = 0; i < InputBindFields.Count; i++)
        {
            InputBindFields[i].LoadLinkedBindKey();
        }
    }

    public void LaunchDefaultScreenPlayerOneBinding()
    {
        _isWaitingForResponse = WaitingResponseType.PLAYER_ONE_BINDING_DEFAULT;
        _setToDefaultScreenText.text = "SET PLAYER ONE KEY BINDING TO DEFAULT ?";
    }
    /// <summary>
    /// Resets player one's gamepad and keyboard bindings and reloads every registered bind field.
    /// </summary>
    private void SetPlayerOneBindingToDefault()
    {
        _gameManager.KeyBindingManager.InitializePOneGamePadBinding();
        _gameManager.KeyBindingManager.InitializePOneKeyboardBinding();

        for (int i = 0; i < InputBindFields.Count; i++)
        {
            InputBindFields[i].LoadLinkedBindKey();
        }
    }


    public void LaunchDefaultScreenPlayerTwoBinding()
    {
        _isWaitingForResponse = WaitingResponseType.PLAYER_TWO_BINDING_DEFAULT;
        _setToDefaultScreenText.text = "SET PLAYER TWO KEY BINDING TO DEFAULT ?";
    }
    /// <summary>
    /// Resets player two's gamepad and keyboard bindings and reloads every registered bind field.
    /// </summary>
    private void SetPlayerTwoBindingToDefault()
    {
        _gameManager.KeyBindingManager.InitializePTwoGamePadBinding();
        _gameManager.KeyBindingManager.InitializePTwoKeyboardBinding();

        for (int i = 0; i < InputBindFields.Count; i++)
        {
            InputBindFields[i].LoadLinkedBindKey();
        }
    }


    public void LaunchDefaultScreenPlayerSoloControls()
    {
        _isWaitingForResponse = WaitingResponseType.PLAYER_SOLO_CONTROLS_DEFAULT;
        _setToDefaultScreenText.text = "SET PLAYER SOLO CONTROL SETTINGS TO DEFAULT ?";
    }
    /// <summary>
    /// Turns vibration back on and saves it, reinitialises sensitivity, and updates both widgets to
    /// match.
    /// </summary>
    private void SetPlayerSoloControlsToDefault()
    {
        _gameManager.ParametersManager.EnabledVibrationPlayerSolo = true;
        _gameManager.ParametersManager.SaveVibrationParamsPSolo();
        _gameManager.ParametersManager.InitializeSensitivityPSolo();


        _playerSoloVibrationToggle.isOn = true;
        CurrentSensitivityPlayerSoloText.text = _gameManager.ParametersManager.SensitivityPlayerSolo.ToString();
    }

    public void LaunchDefaultScreenPlayerOneControls()
    {
        _isWaitingForResponse = WaitingResponseType.PLAYER_ONE_CONTROLS_DEFAULT;
        _setToDefaultScreenText.text = "SET PLAYER ONE CONTROL SETTINGS TO DEFAULT ?";
    }
    private void SetPlayerOneControlsToDefault()
    {
        _gameManager.ParametersManager.EnabledVibrationPlayerOne = true;
        _gameManager.ParametersManager.SaveVibrationParamsPOne();
        _gameManager.ParametersManager.InitializeSensitivityPOne();


        _playerOneVibrationToggle.isOn = true;
        CurrentSensitivityPlayerOneText.text = _gameManager.ParametersManager.SensitivityPlayerOne.ToString();
    }

    public void LaunchDefaultScreenPlayerTwoControls()
    {
        _isWaitingForResponse = WaitingResponseType.PLAYER_TWO_CONTROLS_DEFAULT;
        _setToDefaultScreenText.text = "SET PLAYER TWO CONTROL SETTINGS TO DEFAULT ?";
    }
    private void SetPlayerTwoControlsToDefault()
    {
        _gameManager.ParametersManager.EnabledVibrationPlayerTwo = true;
        _gameManager.ParametersManager.SaveVibrationParamsPTwo();
        _gameManager.ParametersManager.InitializeSensitivityPTwo();


        _playerTwoVibrationToggle.isOn = true;
        CurrentSensitivityPlayerTwoText.text = _gameManager.ParametersManager.SensitivityPlayerTwo.ToString();
    }


    public void LaunchDefaultScreenHighscores()
    {
        _isWaitingForResponse = WaitingResponseType.HIGHSCORES_DEFAULT;
        _setToDefaultScreenText.text = "ARE YOU SURE YOU WANT TO RESET ALL LOCAL HIGHSCORES ?";
    }
    /// <summary>
    /// Clears every local highscore through the highscore manager.
    /// </summary>
    private void SetHighscoresToDefault()
    {
        _gameManager.HighScoresManager.InitializeAllHighScores();
    }

    /// <summary>
    /// Second half of the reset confirmation. The pending kind is not cleared, so calling again
    /// repeats the same reset; NONE does nothing.
    /// </summary>
    public void ExecuteSetToDefaultFunction()
    {
        switch (_isWaitingForResponse)
        {
            case WaitingResponseType.CUSTOMIZE_SHIP_SOLO_DEFAUT:
                SetShipSoloParamsToDefault();
                break;

            case WaitingResponseType.CUSTOMIZE_SHIP_COOP_DEFAUT:
                SetShipCoopParamsToDefault();
                break;

            case WaitingResponseType.AUDIO_DEFAULT:
                SetAudioParamsToDefault();
                break;

            case WaitingResponseType.PLAYER_SOLO_BINDING_DEFAULT:
                SetPlayerSoloBindingToDefault();
                break;

            case WaitingResponseType.PLAYER_ONE_BINDING_DEFAULT:
                SetPlayerOneBindingToDefault();
                break;

            case WaitingResponseType.PLAYER_TWO_BINDING_DEFAULT:
                SetPlayerTwoBindingToDefault();
                break;

            case WaitingResponseType.PLAYER_SOLO_CONTROLS_DEFAULT:
                SetPlayerSoloControlsToDefault();
                break;

            case WaitingResponseType.PLAYER_ONE_CONTROLS_DEFAULT:
                SetPlayerOneControlsToDefault();
                break;

            case WaitingResponseType.PLAYER_TWO_CONTROLS_DEFAULT:
                SetPlayerTwoControlsToDefault();
                break;

            case WaitingResponseType.HIGHSCORES_DEFAULT:
                SetHighscoresToDefault();
                break;
        }
    }

    /// <summary>
    /// The first-launch flag chooses between Welcome and Welcome back. The player name is shortened
    /// through SpecialFunctionsScript.Truncate with a limit of 20.
    /// </summary>
    public void ShowWelcomeUserMessage()
    {
        if(SecurePlayerPrefs.GetString("IsFirstLaunch", "password").Equals("Yes"))
        {  
            _welcomeUserText.text = "Welcome  <b>" + SpecialFunctionsScript.Truncate(_gameManager.ParametersManager.CurrentPlayerName,20) + "</b>";
        }
        else
        {   
            _welcomeUserText.text = "Welcome back  <b>" + SpecialFunctionsScript.Truncate(_gameManager.ParametersManager.CurrentPlayerName, 20) + "</b>";
        }
        _welcomeUserAnimator.SetTrigger("Show");
    }
    /// <summary>
    /// Needs the nexus sign animator, and the background panel is hidden only when the sign is
    /// shown.
    /// </summary>
    public void DisplayLoadScreen()
    {
        if (_nexusSignAnimator != null)
        {
            _nexusSignAnimator.gameObject.SetActive(true);
            _nexusSignAnimator.SetTrigger("Show");
            if (_backgroundPanelAnimator != null)
            {
                _backgroundPanelAnimator.SetTrigger("Hide");
            }
        }
    }
    /// <summary>
    /// Sends Reduce to the sign rather than deactivating its object.
    /// </summary>
    public void HideLoadScreen()
    {
        if (_nexusSignAnimator != null)
        {
            _nexusSignAnimator.SetTrigger("Reduce");
        }
    }

    /// <summary>
    /// Only cancels a pending DeactivateMenuRootCanvas; the menu groups keep whatever state they
    /// are in.
    /// </summary>
    public void ShowMainCanvas()
    {
        StopCoroutine("DeactivateMenuRootCanvas");
    }

    /// <summary>
    /// Restarts the deactivation, so its wait counts from this call.
    /// </summary>
    public void HideMainCanvas()
    {
        StopCoroutine("DeactivateMenuRootCanvas");
        StartCoroutine("DeactivateMenuRootCanvas");
    }

    /// <summary>
    /// Puts every non-null menu group in its hidden state: transparent, not interactable, not
    /// catching raycasts, and governed by its parent groups.
    /// </summary>
    private void InitiativeMenuRootCanvasGroup()
    {
        for (int i = 0; i < _menuCanvasGroups.Count; i++)
        {
            if (_menuCanvasGroups[i] != null)
            {
                _menuCanvasGroups[i].interactable = false;
                _menuCanvasGroups[i].blocksRaycasts = false;
                _menuCanvasGroups[i].ignoreParentGroups = false;
                _menuCanvasGroups[i].alpha = 0;
            }
        }
    }
    /// <summary>
    /// After a wait count of 8, the menu group objects switch off. A frame later they are reset to
    /// hidden, so their next activation starts from that state.
    /// </summary>
    IEnumerator DeactivateMenuRootCanvas()
    {
        yield return StartCoroutine(SpecialFunctionsScript.WaitForFrameCoroutine(8));
        for (int i = 0; i < _menuCanvasGroups.Count; i++)
        {
            _menuCanvasGroups[i].gameObject.SetActive(false);
        }
        yield return null;
        InitiativeMenuRootCanvasGroup();
    }

}
