/*
 * A ship component that turns its player's saved keyboard and pad bindings into movement, dashes
 * and actions, then keeps the ship inside the scrolling band. Awake loads bindings for a default
 * pad index, but nothing is read until one of the InitializeControls methods calls SetControls,
 * which picks the index, reloads the bindings, decides which actions are allowed and enables
 * reading. Each Update reads the controls, ticks the dash cooldown, moves the ship by the dash or
 * the stick, runs PlayerSpecificMoves, then clamps the ship to the limits held by the gameplay
 * manager. The colour fields are shared by the colour switches and ApplyNewColour, and KillPlayer
 * and RespawnPlayer flip _isDead together with the object's active state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using XInputDotNetPure;

/// <summary>
/// A ship: read from the saved bindings of its player (keyboard and pad), it moves inside the
/// scrolling band, dashes, switches colour (solo), calls for the fusion or splits (coop), and is
/// destroyed by obstacles.
/// </summary>
[System.Serializable]
public class PlayerShipControlScript : MonoBehaviour
{
    #region Enums
    /// <summary>
    /// The coop two ship and the fused ship start on PlayerIndex.Two; the solo ship always reads
    /// the "PlayerSolo" bindings, whatever index it is given.
    /// </summary>
    public enum Player_ID
    {
        PLAYER_SOLO,
        PLAYER_COOP_ONE,
        PLAYER_COOP_TWO,
        PLAYER_COOP_FUSION
    }

    /// <summary>
    /// COLOUR_FUSION tints the ship with the even mix of the two player colours and selects
    /// CurrentGradientFusion in GetGradient.
    /// </summary>
    public enum Player_Color
    {
        COLOUR1,
        COLOUR2,
        COLOUR_FUSION
    }

    /// <summary>
    /// NONE is refused by TryDash and ends ExecuteDashByTime; GetDashVector turns it into a zero
    /// vector.
    /// </summary>
    public enum Dash_Direction
    {
        NONE,
        UP,
        DOWN,
        LEFT,
        RIGHT
    }

    /// <summary>
    /// Saved by value and used as an index (ship lock n is at value n - 1), so the order must not
    /// change.
    /// </summary>
    public enum Ship_Type
    {
        REINOH,
        PHANTOM,
        STRYDE,
        BUSHIN,
        ARK
    }
    #endregion

    #region Delegates
    /// <summary>
    /// Both events below use this signature, so handlers take no arguments and read the ship's
    /// state through its properties.
    /// </summary>
    public delegate void PlayerDelegate();

    // Raised once for each dash.
    public PlayerDelegate OnPlayerDash;
    // Extra moves run at every step of the ship (the vortex pull, for instance).
    public PlayerDelegate PlayerSpecificMoves;
    #endregion

    #region Attributes
    // Binding slots: up, down, left, right, dash, second action, third action.
    private const int BINDING_COUNT = 7;
    /// <summary>
    /// Indexes into the seven-entry arrays LoadBindings builds, in the same slot order as the
    /// arrays KeyBindingManagerScript saves: up, down, left, right, then three actions.
    /// </summary>
    private const int SLOT_UP = 0;
    private const int SLOT_DOWN = 1;
    private const int SLOT_LEFT = 2;
    private const int SLOT_RIGHT = 3;
    private const int SLOT_DASH = 4;
    private const int SLOT_ACTION2 = 5;
    private const int SLOT_ACTION3 = 6;

    [SerializeField]
    private Player_ID _playerID;
    [SerializeField]
    private Player_Color _currentPlayerColor;
    // Renderers whose "_GlowColor" shows the ship's colour.
    [SerializeField]
    private List<Renderer> _shipRenderers;

    /// <summary>
    /// Units per second at a sensitivity factor of 1; with sensitivity 4 the factor is 1.4, so a
    /// full stick moves the ship 14 units per second.
    /// </summary>
    [SerializeField]
    private float _moveSpeed = 10f;
    /// <summary>
    /// A dash ignores the stick and sensitivity: 40 units per second for 0.15 s covers 6 units.
    /// </summary>
    [SerializeField]
    private float _dashSpeed = 40f;
    [SerializeField]
    private float _dashDuration = 0.15f;
    /// <summary>
    /// Added to the dash duration when a dash starts, so with the defaults the next dash is allowed
    /// 0.45 s after the previous one began.
    /// </summary>
    [SerializeField]
    private float _dashCoolDown = 0.3f;
    /// <summary>
    /// Pad axes below this magnitude read as 0, and GetDirectionFromStick needs at least this much
    /// deflection to aim a dash anywhere other than up.
    /// </summary>
    [SerializeField]
    private float _stickDeadZone = 0.2f;
    // Half the width of the play band (the band spans 18.8 units).
    [SerializeField]
    private float _horizontalLimit = 9.4f;
    [SerializeField]
    private float _centerMoveDuration = 1f;
    // Distance of each coop ship from the centre when sent there.
    [SerializeField]
    private float _coopCenterGap = 2f;

    /// <summary>
    /// Filled in Awake and again lazily by the properties below if still empty.
    /// </summary>
    private GameManagerScript _gameManager;
    private Transform _shipTransform;

    private bool _isDashing;
    /// <summary>
    /// _dashDirection is the public request that ExecuteDashByTime follows; _currentDashDirection
    /// is the one Update moves along and only TryDash changes it, so setting DashDirection does not
    /// turn a dash already under way.
    /// </summary>
    private Dash_Direction _dashDirection;
    private Dash_Direction _currentDashDirection;
    private float _dashTimer;
    private float _dashCoolDownTimer;

    private bool _isFusionned;
    private bool _isDead;
    /// <summary>
    /// While false, KillPlayer ignores every hit.
    /// </summary>
    private bool _canDie = true;

    private float _leftStickX;
    private float _leftStickY;
    /// <summary>
    /// While set, ReadControls leaves the stick values alone so ForceStickValue's values stand;
    /// ResetStickValue and OnDisable clear it.
    /// </summary>
    private bool _isStickForced;

    /// <summary>
    /// False until SetControls runs, and Update skips ReadControls while it is false, so the ship
    /// then moves only by stick values set from outside.
    /// </summary>
    private bool _areControlsEnabled;
    private bool _canMove;
    private bool _canDash;
    private bool _canUseAction2;
    private bool _canUseAction3;
    /// <summary>
    /// Chooses the pad to read and vibrate, the coop binding set, and for the fused ship which
    /// player's sensitivity applies.
    /// </summary>
    private PlayerIndex _controlIndex;
    private KeyCode[] _keyboardKeys;
    private X360GamePad.XC_Buttons_Name[] _gamePadButtons;
    // SharedFusionControls mod: the fused ship also answers the other player's bindings.
    private bool _useSharedControls;
    private PlayerIndex _sharedControlIndex;
    private KeyCode[] _sharedKeyboardKeys;
    private X360GamePad.XC_Buttons_Name[] _sharedGamePadButtons;

    /// <summary>
    /// False until the first ApplyNewColour, so the first tint never counts as a change and shows
    /// no colour particle.
    /// </summary>
    private bool _hasAppliedColour;
    private Player_Color _appliedColour;
    /// <summary>
    /// The last colour other than fusion taken by the ship, used when it leaves the fusion colour.
    /// </summary>
    private Player_Color _lastBaseColour = Player_Color.COLOUR1;
    #endregion

    #region Getters / Setters
    public Vector3 GetPosition
    {
        get { return ShipTransform.position; }
    }

    /// <summary>
    /// Falls back to this component's own transform when nothing has been assigned.
    /// </summary>
    public Transform ShipTransform
    {
        get
        {
            if (_shipTransform == null)
            {
                _shipTransform = transform;
            }
            return _shipTransform;
        }
        set { _shipTransform = value; }
    }

    public Player_Color CurrentPlayerColor
    {
        get { return _currentPlayerColor; }
        set { _currentPlayerColor = value; }
    }

    public bool IsDashing
    {
        get { return _isDashing; }
        set { _isDashing = value; }
    }

    public Dash_Direction DashDirection
    {
        get { return _dashDirection; }
        set { _dashDirection = value; }
    }

    public bool IsFusionned
    {
        get { return _isFusionned; }
        set { _isFusionned = value; }
    }

    public bool IsDead
    {
        get { return _isDead; }
        set { _isDead = value; }
    }

    public bool CanDie
    {
        get { return _canDie; }
        set { _canDie = value; }
    }

    public float LeftStickX
    {
        get { return _leftStickX; }
        set { _leftStickX = value; }
    }

    public float LeftStickY
    {
        get { return _leftStickY; }
        set { _leftStickY = value; }
    }

    /// <summary>
    /// Fetched lazily, so a ship created before GameManagerScript.Instance is available picks it up
    /// on first use.
    /// </summary>
    private GameManagerScript GameManager
    {
        get
        {
            if (_gameManager == null)
            {
                _gameManager = GameManagerScript.Instance;
            }
            return _gameManager;
        }
    }

    /// <summary>
    /// Null when the game manager is missing; Update then returns at once, so the ship stays still.
    /// </summary>
    private GameplayManagerScript GameplayManager
    {
        get
        {
            if (GameManager == null)
            {
                return null;
            }
            return GameManager.GameplayManager;
        }
    }
    #endregion

    #region Initialisation
    /// <summary>
    /// Bindings are loaded here so the arrays exist before SetControls, but they are not read until
    /// _areControlsEnabled is set.
    /// </summary>
    void Awake()
    {
        _shipTransform = transform;
        _gameManager = GameManagerScript.Instance;
        _controlIndex = GetDefaultIndex();
        LoadBindings(_controlIndex, out _keyboardKeys, out _gamePadButtons);
    }

    /// <summary>
    /// A ship deactivated mid-dash or while its stick was forced comes back without either.
    /// </summary>
    void OnDisable()
    {
        _isDashing = false;
        _isStickForced = false;
    }

    private PlayerIndex GetDefaultIndex()
    {
        if (_playerID == Player_ID.PLAYER_COOP_TWO || _playerID == Player_ID.PLAYER_COOP_FUSION)
        {
            return PlayerIndex.Two;
        }
        return PlayerIndex.One;
    }
    #endregion

    #region Controls
    /// <summary>
    /// All four full initializers enable every action; they differ only in name, and the ship's
    /// Player_ID decides what the actions do.
    /// </summary>
    public void InitializeControlsPlayerSolo(PlayerIndex Index)
    {
        SetControls(Index, true, true, true, true);
    }

    public void InitializeControlsPlayerOne(PlayerIndex Index)
    {
        SetControls(Index, true, true, true, true);
    }

    public void InitializeControlsPlayerTwo(PlayerIndex Index)
    {
        SetControls(Index, true, true, true, true);
    }

    public void InitializeControlsPlayerFusion(PlayerIndex Index)
    {
        SetControls(Index, true, true, true, true);
    }

    // Tutorial steps: 1 moves, 2 adds the dash, 3 adds the colour switch (solo) or the fusion
    // call (coop), 4 adds the fusion colour (solo) or the split (fused ship).
    public void InitializeControlsPlayerSoloForTutorialStep1(PlayerIndex Index)
    {
        SetControls(Index, true, false, false, false);
    }

    public void InitializeControlsPlayerSoloForTutorialStep2(PlayerIndex Index)
    {
        SetControls(Index, true, true, false, false);
    }

    public void InitializeControlsPlayerSoloForTutorialStep3(PlayerIndex Index)
    {
        SetControls(Index, true, true, true, false);
    }

    public void InitializeControlsPlayerSoloForTutorialStep4(PlayerIndex Index)
    {
        SetControls(Index, true, true, true, true);
    }

    public void InitializeControlsPlayerOneForTutorialStep1(PlayerIndex Index)
    {
        SetControls(Index, true, false, false, false);
    }

    public void InitializeControlsPlayerOneForTutorialStep2(PlayerIndex Index)
    {
        SetControls(Index, true, true, false, false);
    }

    /// <summary>
    /// A coop player's fusion call is gated by _canUseAction3, so this step turns on both actions
    /// at once.
    /// </summary>
    public void InitializeControlsPlayerOneForTutorialStep3(PlayerIndex Index)
    {
        SetControls(Index, true, true, true, true);
    }

    public void InitializeControlsPlayerTwoForTutorialStep1(PlayerIndex Index)
    {
        SetControls(Index, true, false, false, false);
    }

    public void InitializeControlsPlayerTwoForTutorialStep2(PlayerIndex Index)
    {
        SetControls(Index, true, true, false, false);
    }

    public void InitializeControlsPlayerTwoForTutorialStep3(PlayerIndex Index)
    {
        SetControls(Index, true, true, true, true);
    }

    public void InitializeControlsPlayerFusionForTutorialStep4(PlayerIndex Index)
    {
        SetControls(Index, true, true, true, true);
    }

    /// <summary>
    /// Only stops reading input; _leftStickX and _leftStickY keep their last values and Update
    /// still moves by them until ResetStickValue clears them.
    /// </summary>
    public void DisableControlsPlayerForTutorial()
    {
        _areControlsEnabled = false;
        _canMove = false;
        _canDash = false;
        _canUseAction2 = false;
        _canUseAction3 = false;
    }

    /// <summary>
    /// Bindings are reloaded on every call, so keys changed in the options take effect the next
    /// time controls are initialized.
    /// </summary>
    private void SetControls(PlayerIndex Index, bool CanMove, bool CanDash, bool CanUseAction2, bool CanUseAction3)
    {
        _controlIndex = Index;
        LoadBindings(Index, out _keyboardKeys, out _gamePadButtons);

        _useSharedControls = false;
        // With the SharedFusionControls mod, the fused ship also reads the other index: given
        // PlayerIndex.One, it loads the Player2 bindings and reads pad two as well.
        if (_playerID == Player_ID.PLAYER_COOP_FUSION && GameManager != null && GameManager.ParametersManager != null
            && GameManager.ParametersManager.CurrentMods != null && GameManager.ParametersManager.CurrentMods.SharedFusionControls)
        {
            _useSharedControls = true;
            _sharedControlIndex = Index == PlayerIndex.One ? PlayerIndex.Two : PlayerIndex.One;
            LoadBindings(_sharedControlIndex, out _sharedKeyboardKeys, out _sharedGamePadButtons);
        }

        _areControlsEnabled = true;
        _canMove = CanMove;
        _canDash = CanDash;
        _canUseAction2 = CanUseAction2;
        _canUseAction3 = CanUseAction3;
    }

    /// <summary>
    /// Reads the saved bindings of the player the index stands for (the solo ship uses the solo
    /// ones). Missing or unknown entries fall back to the defaults.
    /// </summary>
    private void LoadBindings(PlayerIndex Index, out KeyCode[] Keys, out X360GamePad.XC_Buttons_Name[] Buttons)
    {
        string PlayerName;
        string[] DefaultKeys;

        // The name completes the PlayerPrefs keys, giving for instance "KeyBindingKeyboardPlayer1"
        // and "KeyBindingGamePadPlayer2", the same keys KeyBindingManagerScript writes.
        if (_playerID == Player_ID.PLAYER_SOLO)
        {
            PlayerName = "PlayerSolo";
            DefaultKeys = new string[BINDING_COUNT] { "Z", "S", "Q", "D", "G", "J", "K" };
        }
        else if (Index == PlayerIndex.One)
        {
            PlayerName = "Player1";
            DefaultKeys = new string[BINDING_COUNT] { "Up", "Down", "Left", "Right", "G", "J", "K" };
        }
        else
        {
            PlayerName = "Player2";
            DefaultKeys = new string[BINDING_COUNT] { "Z", "S", "Q", "D", "G", "J", "K" };
        }

        // Used for any slot whose saved gamepad name is missing, names no XC_Buttons_Name member,
        // or names NONE.
        X360GamePad.XC_Buttons_Name[] DefaultButtons = new X360GamePad.XC_Buttons_Name[BINDING_COUNT]
        {
            X360GamePad.XC_Buttons_Name.DPAD_UP, X360GamePad.XC_Buttons_Name.DPAD_DOWN,
            X360GamePad.XC_Buttons_Name.DPAD_LEFT, X360GamePad.XC_Buttons_Name.DPAD_RIGHT,
            X360GamePad.XC_Buttons_Name.A, X360GamePad.XC_Buttons_Name.X, X360GamePad.XC_Buttons_Name.B
        };

        string[] SavedKeys = PlayerPrefsX.GetStringArray("KeyBindingKeyboard" + PlayerName);
        string[] SavedButtons = PlayerPrefsX.GetStringArray("KeyBindingGamePad" + PlayerName);

        Keys = new KeyCode[BINDING_COUNT];
        Buttons = new X360GamePad.XC_Buttons_Name[BINDING_COUNT];

        for (int i = 0; i < BINDING_COUNT; i++)
        {
            // Fallback is per slot: a saved array of three entries keeps slots 0 to 2 and takes
            // the defaults for slots 3 to 6, and an unreadable entry gets only its own slot's
            // default.
            KeyCode DefaultKey = ParseKeyboardKey(DefaultKeys[i], KeyCode.None);
            if (SavedKeys != null && i < SavedKeys.Length)
            {
                Keys[i] = ParseKeyboardKey(SavedKeys[i], DefaultKey);
            }
            else
            {
                Keys[i] = DefaultKey;
            }

            if (SavedButtons != null && i < SavedButtons.Length)
            {
                Buttons[i] = ParseGamePadButton(SavedButtons[i], DefaultButtons[i]);
            }
            else
            {
                Buttons[i] = DefaultButtons[i];
            }
        }
    }

    /// <summary>
    /// Accepts KeyCode names ("Z", "UpArrow", "Space") and Unity's key names ("up", "left shift",
    /// "1").
    /// </summary>
    private KeyCode ParseKeyboardKey(string KeyName, KeyCode Default)
    {
        if (string.IsNullOrEmpty(KeyName))
        {
            return Default;
        }

        // Tries in order: the name as is ("Z"), with "Arrow" added ("Up" gives UpArrow), "Alpha"
        // plus a single digit ("1" gives Alpha1), then spaces removed and lower-case "ctrl"
        // replaced ("left shift" gives LeftShift, "left ctrl" gives LeftControl); parsing ignores
        // case.
        string Name = KeyName.Trim();
        KeyCode Result;

        if (TryParseKeyCode(Name, out Result))
        {
            return Result;
        }
        if (TryParseKeyCode(Name + "Arrow", out Result))
        {
            return Result;
        }
        if (Name.Length == 1 && char.IsDigit(Name[0]) && TryParseKeyCode("Alpha" + Name, out Result))
        {
            return Result;
        }
        if (TryParseKeyCode(Name.Replace(" ", string.Empty).Replace("ctrl", "Control"), out Result))
        {
            return Result;
        }
        return Default;
    }

    private bool TryParseKeyCode(string Name, out KeyCode Result)
    {
        Result = KeyCode.None;
        // Enum.Parse also accepts numeric strings, so names starting with a digit or minus are
        // refused here and "1" reaches the Alpha attempt instead of becoming a raw enum number.
        if (Name.Length == 0 || char.IsDigit(Name[0]) || Name[0] == '-')
        {
            return false;
        }
        try
        {
            Result = (KeyCode)System.Enum.Parse(typeof(KeyCode), Name, true);
        }
        catch (System.ArgumentException)
        {
            return false;
        }
        // Rejects any parsed value that is not a named KeyCode member.
        return System.Enum.IsDefined(typeof(KeyCode), Result);
    }

    private X360GamePad.XC_Buttons_Name ParseGamePadButton(string ButtonName, X360GamePad.XC_Buttons_Name Default)
    {
        if (string.IsNullOrEmpty(ButtonName))
        {
            return Default;
        }
        string Name = ButtonName.Trim();
        // Same guards as TryParseKeyCode; an unknown name throws ArgumentException, which is
        // swallowed so the default is returned.
        if (Name.Length == 0 || char.IsDigit(Name[0]) || Name[0] == '-')
        {
            return Default;
        }
        try
        {
            X360GamePad.XC_Buttons_Name Result = (X360GamePad.XC_Buttons_Name)System.Enum.Parse(typeof(X360GamePad.XC_Buttons_Name), Name, true);
            // NONE is refused as well, so a slot always ends up bound to a real button.
            if (System.Enum.IsDefined(typeof(X360GamePad.XC_Buttons_Name), Result) && Result != X360GamePad.XC_Buttons_Name.NONE)
            {
                return Result;
            }
        }
        catch (System.ArgumentException)
        {
        }
        return Default;
    }

    /// <summary>
    /// Null for any index other than One and Two or when the controller manager is missing; callers
    /// then skip pad reading and vibration.
    /// </summary>
    private X360GamePad GetGamePad(PlayerIndex Index)
    {
        Xbox360ControllerManagerScript XCM = Xbox360ControllerManagerScript.Instance;
        if (XCM == null)
        {
            return null;
        }
        if (Index == PlayerIndex.One)
        {
            return XCM.GamePadOne;
        }
        if (Index == PlayerIndex.Two)
        {
            return XCM.GamePadTwo;
        }
        return null;
    }

    /// <summary>
    /// Reads one set of bindings into the stick and the action presses. The larger deflection of
    /// keyboard and pad wins.
    /// </summary>
    private void ReadBindings(KeyCode[] Keys, X360GamePad.XC_Buttons_Name[] Buttons, X360GamePad Pad, ref float StickX, ref float StickY, ref bool Dash, ref bool Action2, ref bool Action3)
    {
        // Opposite keyboard keys cancel: up and down held together give Y = 0.
        float X = 0f;
        float Y = 0f;

        if (Keys != null)
        {
            if (Input.GetKey(Keys[SLOT_UP]))
            {
                Y += 1f;
            }
            if (Input.GetKey(Keys[SLOT_DOWN]))
            {
                Y -= 1f;
            }
            if (Input.GetKey(Keys[SLOT_RIGHT]))
            {
                X += 1f;
            }
            if (Input.GetKey(Keys[SLOT_LEFT]))
            {
                X -= 1f;
            }
            if (Input.GetKeyDown(Keys[SLOT_DASH]))
            {
                Dash = true;
            }
            if (Input.GetKeyDown(Keys[SLOT_ACTION2]))
            {
                Action2 = true;
            }
            if (Input.GetKeyDown(Keys[SLOT_ACTION3]))
            {
                Action3 = true;
            }
        }

        if (Pad != null && Buttons != null)
        {
            // The pad's stick-plus-d-pad value is used first, zeroed inside the dead zone, then a
            // held direction binding overrides it to full; down is tested after up and left after
            // right, so with both held Y is -1 and X is -1.
            float PadX = Pad.GetLeftStickXValuePlusDPad();
            float PadY = Pad.GetLeftStickYValuePlusDPad();
            if (Mathf.Abs(PadX) < _stickDeadZone)
            {
                PadX = 0f;
            }
            if (Mathf.Abs(PadY) < _stickDeadZone)
            {
                PadY = 0f;
            }
            if (IsPadButtonDown(Pad, Buttons[SLOT_UP]))
            {
                PadY = 1f;
            }
            if (IsPadButtonDown(Pad, Buttons[SLOT_DOWN]))
            {
                PadY = -1f;
            }
            if (IsPadButtonDown(Pad, Buttons[SLOT_RIGHT]))
            {
                PadX = 1f;
            }
            if (IsPadButtonDown(Pad, Buttons[SLOT_LEFT]))
            {
                PadX = -1f;
            }
            // Keyboard and pad are merged by magnitude: keyboard right (1) against a pad stick of
            // -0.6 keeps 1; an equal magnitude keeps the keyboard value.
            if (Mathf.Abs(PadX) > Mathf.Abs(X))
            {
                X = PadX;
            }
            if (Mathf.Abs(PadY) > Mathf.Abs(Y))
            {
                Y = PadY;
            }

            if (IsPadButtonPressed(Pad, Buttons[SLOT_DASH]))
            {
                Dash = true;
            }
            if (IsPadButtonPressed(Pad, Buttons[SLOT_ACTION2]))
            {
                Action2 = true;
            }
            if (IsPadButtonPressed(Pad, Buttons[SLOT_ACTION3]))
            {
                Action3 = true;
            }
        }

        // The same rule merges this set into the running result, so with shared controls the
        // second player's input wins only where it is strictly larger; action presses are simply
        // combined by OR.
        if (Mathf.Abs(X) > Mathf.Abs(StickX))
        {
            StickX = X;
        }
        if (Mathf.Abs(Y) > Mathf.Abs(StickY))
        {
            StickY = Y;
        }
    }

    private bool IsPadButtonPressed(X360GamePad Pad, X360GamePad.XC_Buttons_Name ButtonName)
    {
        X360Button Button = Pad.GetButtonByName(ButtonName);
        return Button != null && Button.Pressed();
    }

    /// <summary>
    /// Directions also count Held so a bound direction button keeps steering while held; actions
    /// use Pressed alone.
    /// </summary>
    private bool IsPadButtonDown(X360GamePad Pad, X360GamePad.XC_Buttons_Name ButtonName)
    {
        X360Button Button = Pad.GetButtonByName(ButtonName);
        return Button != null && (Button.Pressed() || Button.Held());
    }

    private void ReadControls()
    {
        float StickX = 0f;
        float StickY = 0f;
        bool Dash = false;
        bool Action2 = false;
        bool Action3 = false;

        ReadBindings(_keyboardKeys, _gamePadButtons, GetGamePad(_controlIndex), ref StickX, ref StickY, ref Dash, ref Action2, ref Action3);
        if (_useSharedControls)
        {
            ReadBindings(_sharedKeyboardKeys, _sharedGamePadButtons, GetGamePad(_sharedControlIndex), ref StickX, ref StickY, ref Dash, ref Action2, ref Action3);
        }

        // The stick is set before the dash is tried, so a dash aims with this frame's input, or
        // with the forced values when the stick is held.
        if (!_isStickForced)
        {
            if (_canMove)
            {
                _leftStickX = Mathf.Clamp(StickX, -1f, 1f);
                _leftStickY = Mathf.Clamp(StickY, -1f, 1f);
            }
            else
            {
                _leftStickX = 0f;
                _leftStickY = 0f;
            }
        }

        if (Dash && _canDash)
        {
            TryDash(GetDirectionFromStick());
        }

        // Solo: the second action swaps colours and the third toggles the fusion colour.
        if (_playerID == Player_ID.PLAYER_SOLO)
        {
            if (Action2 && _canUseAction2)
            {
                SwitchColour();
            }
            if (Action3 && _canUseAction3)
            {
                ToggleFusionColour();
            }
        }
        else if (_playerID == Player_ID.PLAYER_COOP_ONE || _playerID == Player_ID.PLAYER_COOP_TWO)
        {
            // Coop: either action press calls the fusion, but only once _canUseAction3 is on; the
            // fused ship uses the same gate to break the fusion.
            if ((Action2 || Action3) && _canUseAction3 && GameplayManager != null)
            {
                GameplayManager.CallFusion(_playerID);
            }
        }
        else if (_playerID == Player_ID.PLAYER_COOP_FUSION)
        {
            if ((Action2 || Action3) && _canUseAction3 && GameplayManager != null)
            {
                GameplayManager.BreakFusion();
            }
        }
    }

    /// <summary>
    /// Clears forced mode, but a still running ForceStickValue coroutine writes its values again
    /// each frame until it is stopped.
    /// </summary>
    public void ResetStickValue()
    {
        _isStickForced = false;
        _leftStickX = 0f;
        _leftStickY = 0f;
    }

    /// <summary>
    /// Holds the stick at xy[0], xy[1] until the coroutine is stopped (then ResetStickValue frees
    /// it).
    /// </summary>
    public IEnumerator ForceStickValue(float[] xy)
    {
        // xy is read each frame, so changing its two entries changes the held stick without
        // restarting the coroutine; it needs at least two entries.
        _isStickForced = true;
        while (true)
        {
            _leftStickX = xy[0];
            _leftStickY = xy[1];
            yield return null;
        }
    }
    #endregion

    #region Movement
    void Update()
    {
        // A dead ship, a paused game or a finished run does nothing here, so the dash and cooldown
        // timers freeze too.
        if (_isDead || GameplayManager == null)
        {
            return;
        }
        if (GameplayManager.IsPaused || GameplayManager.GameIsOver)
        {
            return;
        }

        if (_areControlsEnabled)
        {
            ReadControls();
        }

        float DeltaTime = Time.deltaTime;
        if (_dashCoolDownTimer > 0f)
        {
            _dashCoolDownTimer -= DeltaTime;
        }

        Vector3 Position = ShipTransform.position;
        // At 60 frames per second a dash moves about 0.67 units per frame and lasts about nine
        // frames; the stick is ignored until it ends.
        if (_isDashing)
        {
            Position = Position + GetDashVector(_currentDashDirection) * _dashSpeed * DeltaTime;
            _dashTimer -= DeltaTime;
            if (_dashTimer <= 0f)
            {
                _isDashing = false;
            }
        }
        else
        {
            Position = Position + new Vector3(_leftStickX, _leftStickY, 0f) * _moveSpeed * GetSensitivityFactor() * DeltaTime;
        }
        ShipTransform.position = Position;

        // Extra moves run after the ship's own step and before the clamp, so a pull such as the
        // vortex cannot leave the ship outside the band.
        if (PlayerSpecificMoves != null)
        {
            PlayerSpecificMoves();
        }

        ClampInBand();
    }

    /// <summary>
    /// The sensitivity setting (0 to 8, 2 by default) scales the ship's speed: 0 gives 0.6, 2
    /// gives 1 and 8 gives 2.2.
    /// </summary>
    private float GetSensitivityFactor()
    {
        if (GameManager == null || GameManager.ParametersManager == null)
        {
            return 1f;
        }

        int Sensitivity;
        if (_playerID == Player_ID.PLAYER_SOLO)
        {
            Sensitivity = GameManager.ParametersManager.SensitivityPlayerSolo;
        }
        else if (_playerID == Player_ID.PLAYER_COOP_ONE || (_playerID == Player_ID.PLAYER_COOP_FUSION && _controlIndex == PlayerIndex.One))
        {
            Sensitivity = GameManager.ParametersManager.SensitivityPlayerOne;
        }
        else
        {
            Sensitivity = GameManager.ParametersManager.SensitivityPlayerTwo;
        }
        return 0.6f + 0.2f * Sensitivity;
    }

    private void ClampInBand()
    {
        GameplayManagerScript GM = GameplayManager;
        if (GM == null || GM.LimitUp == null || GM.LimitDown == null)
        {
            return;
        }

        Vector3 Position = ShipTransform.position;
        // The horizontal centre comes from LimitUp's x: with it at 0, x stays within -9.4 to 9.4,
        // and y stays between LimitDown and LimitUp.
        float CenterX = GM.LimitUp.position.x;
        Position.x = Mathf.Clamp(Position.x, CenterX - _horizontalLimit, CenterX + _horizontalLimit);
        Position.y = Mathf.Clamp(Position.y, GM.LimitDown.position.y, GM.LimitUp.position.y);
        ShipTransform.position = Position;
    }

    private Vector3 GetBandCenter()
    {
        GameplayManagerScript GM = GameplayManager;
        // Without the limits the ship's own position is returned, so the vortex pull sees no
        // distance and stops.
        if (GM == null || GM.LimitUp == null || GM.LimitDown == null)
        {
            return ShipTransform.position;
        }
        return new Vector3(GM.LimitUp.position.x, (GM.LimitUp.position.y + GM.LimitDown.position.y) * 0.5f, ShipTransform.position.z);
    }

    /// <summary>
    /// Moves the ship to the centre (the tutorial's centre mark when there is one, else the middle
    /// of the band) in about _centerMoveDuration seconds, following the band as it scrolls.
    /// </summary>
    public IEnumerator ForceMovementToCenter()
    {
        float Elapsed = 0f;
        while (true)
        {
            Vector3 Target = GetCenterTarget();
            Vector3 Position = ShipTransform.position;
            float Distance = Vector3.Distance(Position, Target);
            // Each frame the step is the remaining distance spread over the remaining time: 4
            // units left with 0.5 s left and a 0.02 s frame gives a 0.16 unit step. The target is
            // recomputed every frame, and the last frame snaps onto it.
            float Remaining = _centerMoveDuration - Elapsed;

            if (Distance < 0.001f || Remaining <= Time.deltaTime)
            {
                ShipTransform.position = Target;
                yield break;
            }

            ShipTransform.position = Vector3.MoveTowards(Position, Target, Distance * Time.deltaTime / Remaining);
            Elapsed += Time.deltaTime;
            yield return null;
        }
    }

    private Vector3 GetCenterTarget()
    {
        Vector3 Center = GetBandCenter();
        if (GameManager != null && GameManager.TutorialManager != null && GameManager.TutorialManager.CenterPosition != null)
        {
            Center = GameManager.TutorialManager.CenterPosition.position;
        }

        // Coop ships stop either side of the centre: with centre x 0 and a gap of 2, ship one goes
        // to -2 and ship two to 2; solo and fused ships go to the centre itself.
        float Offset = 0f;
        if (_playerID == Player_ID.PLAYER_COOP_ONE)
        {
            Offset = -_coopCenterGap;
        }
        else if (_playerID == Player_ID.PLAYER_COOP_TWO)
        {
            Offset = _coopCenterGap;
        }
        return new Vector3(Center.x + Offset, Center.y, ShipTransform.position.z);
    }

    /// <summary>
    /// Pulls the ship toward the vortex at the middle of the band, at NexusEventsManager's
    /// VortexAttractionStrength units per second.
    /// </summary>
    public void ApplyVortexAttraction()
    {
        if (GameManager == null || GameManager.NexusEventManager == null)
        {
            return;
        }

        Vector3 Position = ShipTransform.position;
        Vector3 Center = GetBandCenter();
        // Only x and y are pulled; z is kept.
        Vector3 ToCenter = new Vector3(Center.x - Position.x, Center.y - Position.y, 0f);
        float Distance = ToCenter.magnitude;
        if (Distance < 0.01f)
        {
            return;
        }

        float Step = GameManager.NexusEventManager.VortexAttractionStrength * Time.deltaTime;
        // The step is capped at the distance so the ship never overshoots the centre: a strength
        // of 3 at 0.02 s per frame moves 0.06 units.
        if (Step > Distance)
        {
            Step = Distance;
        }
        ShipTransform.position = Position + ToCenter / Distance * Step;
    }
    #endregion

    #region Dash
    private Dash_Direction GetDirectionFromStick()
    {
        // Horizontal wins only when strictly larger, so (-0.8, 0.5) dashes left, an equal diagonal
        // dashes up or down, and (0.1, -0.15), below the dead zone, falls through to the default.
        if (Mathf.Abs(_leftStickX) > Mathf.Abs(_leftStickY) && Mathf.Abs(_leftStickX) >= _stickDeadZone)
        {
            return _leftStickX > 0f ? Dash_Direction.RIGHT : Dash_Direction.LEFT;
        }
        if (Mathf.Abs(_leftStickY) >= _stickDeadZone)
        {
            return _leftStickY > 0f ? Dash_Direction.UP : Dash_Direction.DOWN;
        }
        // A dash with the stick at rest goes forward, up the band.
        return Dash_Direction.UP;
    }

    private Vector3 GetDashVector(Dash_Direction Direction)
    {
        switch (Direction)
        {
            case Dash_Direction.UP:
                return new Vector3(0f, 1f, 0f);
            case Dash_Direction.DOWN:
                return new Vector3(0f, -1f, 0f);
            case Dash_Direction.LEFT:
                return new Vector3(-1f, 0f, 0f);
            case Dash_Direction.RIGHT:
                return new Vector3(1f, 0f, 0f);
        }
        return Vector3.zero;
    }

    private bool TryDash(Dash_Direction Direction)
    {
        // The cooldown ticks from the dash's start; a dead ship or a NONE direction never dashes.
        if (_isDashing || _dashCoolDownTimer > 0f || _isDead || Direction == Dash_Direction.NONE)
        {
            return false;
        }

        _dashDirection = Direction;
        _currentDashDirection = Direction;
        _isDashing = true;
        _dashTimer = _dashDuration;
        _dashCoolDownTimer = _dashDuration + _dashCoolDown;

        // Order of effects: particles, pad vibration, then the OnPlayerDash event.
        if (GameManager != null && GameManager.ParticleManager != null)
        {
            GameManager.ParticleManager.LaunchDashParticle(_playerID, Direction);
            GameManager.ParticleManager.LaunchDashStreakParticle(_playerID, Direction);
        }

        Vibrate(0.1f, 0.3f, 0.3f);

        if (OnPlayerDash != null)
        {
            OnPlayerDash();
        }
        return true;
    }

    /// <summary>
    /// Dashes in DashDirection, again each time the cooldown allows, until DashDirection is set
    /// back to NONE.
    /// </summary>
    public IEnumerator ExecuteDashByTime()
    {
        // Waits instead of calling TryDash while a dash or its cooldown runs; while paused, Update
        // freezes the cooldown, so no new dash starts until play resumes.
        while (_dashDirection != Dash_Direction.NONE)
        {
            if (!_isDashing && _dashCoolDownTimer <= 0f)
            {
                TryDash(_dashDirection);
            }
            yield return null;
        }
    }
    #endregion

    #region Colours
    public Gradient GetGradient()
    {
        // Null when the parameters manager is missing.
        if (GameManager == null || GameManager.ParametersManager == null)
        {
            return null;
        }
        if (_currentPlayerColor == Player_Color.COLOUR1)
        {
            return GameManager.ParametersManager.CurrentGradient1;
        }
        if (_currentPlayerColor == Player_Color.COLOUR2)
        {
            return GameManager.ParametersManager.CurrentGradient2;
        }
        return GameManager.ParametersManager.CurrentGradientFusion;
    }

    /// <summary>
    /// The fusion colour is the mix of the two player colours.
    /// </summary>
    public Color GetCurrentColour()
    {
        if (GameManager == null || GameManager.ParametersManager == null)
        {
            return Color.white;
        }
        if (_currentPlayerColor == Player_Color.COLOUR1)
        {
            return GameManager.ParametersManager.CurrentColour1;
        }
        if (_currentPlayerColor == Player_Color.COLOUR2)
        {
            return GameManager.ParametersManager.CurrentColour2;
        }
        // For instance, pure red and pure blue give (0.5, 0, 0.5).
        return Color.Lerp(GameManager.ParametersManager.CurrentColour1, GameManager.ParametersManager.CurrentColour2, 0.5f);
    }

    /// <summary>
    /// Takes the colour and tints the ship with it; a real change of colour also shows the colour
    /// particle.
    /// </summary>
    public void ApplyNewColour(Player_Color NewColour)
    {
        // Computed before the fields change, so it compares with the colour applied before this
        // call; re-applying the same colour, as RespawnPlayer does, shows no particle.
        bool HasChanged = _hasAppliedColour && _appliedColour != NewColour;

        _currentPlayerColor = NewColour;
        _appliedColour = NewColour;
        _hasAppliedColour = true;
        if (NewColour != Player_Color.COLOUR_FUSION)
        {
            _lastBaseColour = NewColour;
        }

        // The colour state above is updated even when no parameters manager exists; only the tint
        // and particle are skipped.
        if (GameManager == null || GameManager.ParametersManager == null)
        {
            return;
        }

        Color Colour = GetCurrentColour();
        if (_shipRenderers != null && _shipRenderers.Count > 0)
        {
            for (int i = 0; i < _shipRenderers.Count; i++)
            {
                if (_shipRenderers[i] != null)
                {
                    // Renderer.material gives each renderer its own material instance, so tinting
                    // one ship does not affect other objects sharing the material; with no
                    // renderers listed, the ship's own renderer is tinted instead.
                    _shipRenderers[i].material.SetColor("_GlowColor", Colour);
                }
            }
        }
        else
        {
            Renderer OwnRenderer = GetComponent<Renderer>();
            if (OwnRenderer != null)
            {
                OwnRenderer.material.SetColor("_GlowColor", Colour);
            }
        }

        // The particle is skipped while the ship is inactive in the hierarchy.
        if (HasChanged && gameObject.activeInHierarchy && GameManager.ParticleManager != null)
        {
            GameManager.ParticleManager.LaunchColourChangeParticle(_playerID);
        }
    }

    // Solo: colour 1 and colour 2 swap; from the fusion colour it goes to the colour other than
    // the last one used.
    private void SwitchColour()
    {
        Player_Color NewColour;
        if (_currentPlayerColor == Player_Color.COLOUR1)
        {
            NewColour = Player_Color.COLOUR2;
        }
        else if (_currentPlayerColor == Player_Color.COLOUR2)
        {
            NewColour = Player_Color.COLOUR1;
        }
        else
        {
            // From the fusion colour with _lastBaseColour COLOUR1, the ship goes to COLOUR2.
            NewColour = _lastBaseColour == Player_Color.COLOUR1 ? Player_Color.COLOUR2 : Player_Color.COLOUR1;
        }
        ApplyNewColour(NewColour);
        Vibrate(0.05f, 0.2f, 0.2f);
    }

    // Solo: takes the fusion colour, or leaves it for the last base colour.
    private void ToggleFusionColour()
    {
        if (_currentPlayerColor == Player_Color.COLOUR_FUSION)
        {
            ApplyNewColour(_lastBaseColour);
        }
        else
        {
            ApplyNewColour(Player_Color.COLOUR_FUSION);
        }
        Vibrate(0.05f, 0.2f, 0.2f);
    }
    #endregion

    #region Life
    /// <summary>
    /// Destroys the ship. Nothing happens while it cannot die, once the run is over, or when the
    /// ship is already dead or out of play.
    /// </summary>
    public void KillPlayer()
    {
        // Checks the ship's own state first, then the run's state, so a ship that cannot die or is
        // already gone never reaches the gameplay manager.
        if (!_canDie || _isDead || !gameObject.activeInHierarchy)
        {
            return;
        }
        if (GameplayManager != null && GameplayManager.GameIsOver)
        {
            return;
        }

        // State is cleared before deactivation; OnDisable then clears the dash and forced stick
        // again.
        _isDead = true;
        _isDashing = false;
        ResetStickValue();

        if (GameManager != null && GameManager.ParticleManager != null)
        {
            GameManager.ParticleManager.LaunchShipDestructionParticle(_playerID);
        }

        Vibrate(0.4f, 1f, 1f);

        gameObject.SetActive(false);

        // Called last, so the gameplay manager sees a dead, inactive ship.
        if (GameplayManager != null)
        {
            GameplayManager.PlayerDestroyed(this);
        }
    }

    /// <summary>
    /// Brings the ship back into play at Position.
    /// </summary>
    public void RespawnPlayer(Vector3 Position)
    {
        // Position is set before reactivation, so the ship appears already in place; the zero
        // cooldown lets it dash at once, and the fusion flag is cleared.
        ShipTransform.position = Position;
        _isDead = false;
        _isDashing = false;
        _isFusionned = false;
        _dashCoolDownTimer = 0f;
        ResetStickValue();
        gameObject.SetActive(true);
        ApplyNewColour(_currentPlayerColor);
        Vibrate(0.2f, 0.3f, 0.3f);
    }

    void OnTriggerEnter(Collider col)
    {
        // Only objects tagged "Obstacle" kill; KillPlayer's own checks decide whether it happens.
        if (col != null && col.tag == "Obstacle")
        {
            KillPlayer();
        }
    }
    #endregion

    #region Vibration
    private void Vibrate(float Duration, float ForceLeftRotor, float ForceRightRotor)
    {
        // Only the pad at the control index vibrates, so with shared controls the other player's
        // pad stays still.
        X360GamePad Pad = GetGamePad(_controlIndex);
        if (Pad == null || !IsVibrationEnabled())
        {
            return;
        }
        Pad.Vibrate(Duration, ForceLeftRotor, ForceRightRotor);
    }

    private bool IsVibrationEnabled()
    {
        // Defaults to on when the parameters manager is missing; the solo ship uses the solo
        // setting, any other ship the setting of its control index, whatever its Player_ID.
        if (GameManager == null || GameManager.ParametersManager == null)
        {
            return true;
        }
        if (_playerID == Player_ID.PLAYER_SOLO)
        {
            return GameManager.ParametersManager.EnabledVibrationPlayerSolo;
        }
        if (_controlIndex == PlayerIndex.One)
        {
            return GameManager.ParametersManager.EnabledVibrationPlayerOne;
        }
        return GameManager.ParametersManager.EnabledVibrationPlayerTwo;
    }
    #endregion
}
