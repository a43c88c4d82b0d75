using UnityEngine;
using System.Collections;
using XInputDotNetPure;

/// <summary>
/// Owns the two gamepad slots. It is made on first use and kept across scene loads, so every
/// script reads the same pads. Each frame it refreshes the pads (state, buttons, sticks), makes a
/// pad for a slot when one is plugged in, and reports connections and losses through OnConnection
/// and OnDisconnection. A slot is null while no usable pad is on it.
/// </summary>
public class Xbox360ControllerManagerScript : MonoBehaviour
{
    #region Variables
    private static Xbox360ControllerManagerScript _instance;

    private X360GamePad _gamePadOne;
    private X360GamePad _gamePadTwo;

    // A slot that is not watched is not given a pad, even when one is plugged in. DisableGamePadTwo
    // releases pad two until InitializeConnectionGamePadTwo is called again.
    private bool _gamePadOneIsWatched = true;
    private bool _gamePadTwoIsWatched = true;

    // Vibration setting of the pad last lost on each slot, given back to the pad made when it is
    // plugged in again.
    private bool _gamePadOneEnableVibration;
    private bool _gamePadTwoEnableVibration;

    public delegate void GamePadConnectionDelegate(PlayerIndex Index);
    public event GamePadConnectionDelegate OnConnection;
    public event GamePadConnectionDelegate OnDisconnection;
    #endregion

    #region Accessors
    /// <summary>
    /// The live manager. When none exists yet, a GameObject holding one is made and kept across
    /// scene loads, so it is there for the first script that asks, even in its Awake.
    /// </summary>
    public static Xbox360ControllerManagerScript Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<Xbox360ControllerManagerScript>();

                if (_instance == null)
                {
                    GameObject managerObject = new GameObject("Xbox360ControllerManager");
                    _instance = managerObject.AddComponent<Xbox360ControllerManagerScript>();
                }

                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    public X360GamePad GamePadOne
    {
        get { return _gamePadOne; }
    }

    public X360GamePad GamePadTwo
    {
        get { return _gamePadTwo; }
    }
    #endregion

    #region Initialisation
    void Awake()
    {
        if (_instance == null || _instance == this)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A scene brought a second manager: the kept one stays the only one.
            Destroy(this);
        }
    }

    //Watch slot one and make its pad now if one is plugged in
    public void InitializeConnectionGamePadOne(bool EnableVibration, bool RaiseConnectionEvent)
    {
        _gamePadOneIsWatched = true;
        ConnectGamePad(PlayerIndex.One, EnableVibration, RaiseConnectionEvent);
    }

    //Watch slot two and make its pad now if one is plugged in
    public void InitializeConnectionGamePadTwo(bool EnableVibration, bool RaiseConnectionEvent)
    {
        _gamePadTwoIsWatched = true;
        ConnectGamePad(PlayerIndex.Two, EnableVibration, RaiseConnectionEvent);
    }

    //Make the pad of a slot when the slot is empty and a pad is plugged in. A pad already on the slot is kept as it is.
    private void ConnectGamePad(PlayerIndex Index, bool EnableVibration, bool RaiseConnectionEvent)
    {
        if (GetGamePad(Index) != null)
            return;

        if (!GamePad.GetState(Index).IsConnected)
            return;

        X360GamePad newGamePad = new X360GamePad(this, Index);
        // Once only: each call adds every button handler again.
        newGamePad.InitializeCheckDelegateOnAllButtons();
        newGamePad.EnableVibration = EnableVibration;

        SetGamePad(Index, newGamePad);

        // Raised after the slot is set, so the listeners see the new pad.
        if (RaiseConnectionEvent && OnConnection != null)
            OnConnection(Index);
    }
    #endregion

    #region Methods
    void Update()
    {
        UpdateGamePad(PlayerIndex.One);
        UpdateGamePad(PlayerIndex.Two);
    }

    //Refresh one slot for this frame
    private void UpdateGamePad(PlayerIndex Index)
    {
        // A pad plugged in on a watched, empty slot is made and reported.
        if (GetGamePad(Index) == null && IsWatched(Index))
            ConnectGamePad(Index, GetLastEnableVibration(Index), true);

        X360GamePad currentGamePad = GetGamePad(Index);

        if (currentGamePad == null)
            return;

        // Reads the snapshot every other check uses. On a loss it starts CallOnDisconnection,
        // which empties the slot.
        currentGamePad.CheckGamepadState();

        if (GetGamePad(Index) != currentGamePad)
            return;

        currentGamePad.CheckButtons();
        currentGamePad.CheckLeftStick();
        currentGamePad.CheckRightStick();
    }

    //Started by a pad that loses its connection: empty its slot, then report the loss
    public IEnumerator CallOnDisconnection(PlayerIndex Index)
    {
        X360GamePad lostGamePad = GetGamePad(Index);

        if (lostGamePad != null)
        {
            SetLastEnableVibration(Index, lostGamePad.EnableVibration);
            SetGamePad(Index, null);
        }

        if (OnDisconnection != null)
            OnDisconnection(Index);

        yield break;
    }

    //Release pad two: its motors stop and it is not made again until InitializeConnectionGamePadTwo
    public void DisableGamePadTwo()
    {
        _gamePadTwoIsWatched = false;

        if (_gamePadTwo != null)
        {
            // Clears the continuous flag too, so a timed vibration still waiting ends on zero.
            _gamePadTwo.StopContinousVibration();
            _gamePadTwo = null;
        }

        GamePad.SetVibration(PlayerIndex.Two, 0f, 0f);
    }

    private X360GamePad GetGamePad(PlayerIndex Index)
    {
        if (Index == PlayerIndex.One)
            return _gamePadOne;
        else if (Index == PlayerIndex.Two)
            return _gamePadTwo;

        return null;
    }

    private void SetGamePad(PlayerIndex Index, X360GamePad NewGamePad)
    {
        if (Index == PlayerIndex.One)
            _gamePadOne = NewGamePad;
        else if (Index == PlayerIndex.Two)
            _gamePadTwo = NewGamePad;
    }

    private bool IsWatched(PlayerIndex Index)
    {
        if (Index == PlayerIndex.One)
            return _gamePadOneIsWatched;
        else if (Index == PlayerIndex.Two)
            return _gamePadTwoIsWatched;

        return false;
    }

    private bool GetLastEnableVibration(PlayerIndex Index)
    {
        if (Index == PlayerIndex.One)
            return _gamePadOneEnableVibration;

        return _gamePadTwoEnableVibration;
    }

    private void SetLastEnableVibration(PlayerIndex Index, bool EnableVibration)
    {
        if (Index == PlayerIndex.One)
            _gamePadOneEnableVibration = EnableVibration;
        else if (Index == PlayerIndex.Two)
            _gamePadTwoEnableVibration = EnableVibration;
    }
    #endregion
}
