/*
 * Keeps one Animator bool true while either gamepad slot of the controller manager is filled, and
 * false otherwise. OnEnable checks the slots before subscribing, so a change made while the object
 * was disabled still shows. A connection sets the bool directly, and a disconnection checks both
 * slots again.
 */
using UnityEngine;
using XInputDotNetPure;

public class UIInputSpriteSwitchScript : MonoBehaviour {

    private Animator _linkedAnimator;
    private Xbox360ControllerManagerScript _XCM;

	// Use this for initialization
    void Awake()
    {
        _XCM = Xbox360ControllerManagerScript.Instance;
        _linkedAnimator = GetComponent<Animator>();
    }

    private void CheckGamePadState()
    {
        if (_XCM.GamePadOne != null || _XCM.GamePadTwo != null)
            _linkedAnimator.SetBool("GamePadIsConnected", true);
        else
            _linkedAnimator.SetBool("GamePadIsConnected", false);
    }

    void OnEnable()
    {
        CheckGamePadState();
        _XCM.OnConnection += SwitchToGamePad;
        _XCM.OnDisconnection += SwitchToKeyboard;
    }

    void OnDisable()
    {
        _XCM.OnConnection -= SwitchToGamePad;
        _XCM.OnDisconnection -= SwitchToKeyboard;
    }

    /// <summary>
    /// A connection means at least one pad is present, so no slot check is needed.
    /// </summary>
    public void SwitchToGamePad(PlayerIndex Index)
    {
        _linkedAnimator.SetBool("GamePadIsConnected", true);
    }

    public void SwitchToKeyboard(PlayerIndex Index)
    {
        // The lost pad's slot is already empty: keyboard hints only when no pad is left.
        CheckGamePadState();
    }

}
