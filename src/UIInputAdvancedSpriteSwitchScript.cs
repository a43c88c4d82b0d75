/*
 * Drives two Animator bools, one per gamepad slot of the controller manager singleton. Awake sets
 * both from the current slots. While the object is enabled, connection and disconnection events
 * update them. The handlers ignore the passed index and check both slots. A connection only sets
 * filled slots to true, and a disconnection only sets empty slots to false. An Animator is needed
 * on the same GameObject.
 */
using UnityEngine;
using XInputDotNetPure;

public class UIInputAdvancedSpriteSwitchScript : MonoBehaviour {

    private Animator _linkedAnimator;
    private Xbox360ControllerManagerScript _XCM;

	// Use this for initialization
    void Awake()
    {
        _XCM = Xbox360ControllerManagerScript.Instance;
        _linkedAnimator = GetComponent<Animator>();
        if (_XCM.GamePadOne != null)
            _linkedAnimator.SetBool("GamePad1IsConnected", true);
        else
            _linkedAnimator.SetBool("GamePad1IsConnected", false);

        if (_XCM.GamePadTwo != null)
            _linkedAnimator.SetBool("GamePad2IsConnected", true);
        else
            _linkedAnimator.SetBool("GamePad2IsConnected", false);
    }

    void OnEnable()
    {
        _XCM.OnConnection += SwitchToGamePad;
        _XCM.OnDisconnection += SwitchToKeyboard;
    }

    void OnDisable()
    {
        _XCM.OnConnection -= SwitchToGamePad;
        _XCM.OnDisconnection -= SwitchToKeyboard;
    }

    /// <summary>
    /// Only sets bools to true, so a slot that is still empty keeps whatever value it already had.
    /// </summary>
    public void SwitchToGamePad(PlayerIndex Index)
    {
        if(_XCM.GamePadOne!= null)
            _linkedAnimator.SetBool("GamePad1IsConnected", true);
        if (_XCM.GamePadTwo != null)
            _linkedAnimator.SetBool("GamePad2IsConnected", true);
    }

    public void SwitchToKeyboard(PlayerIndex Index)
    {
        if (_XCM.GamePadOne == null)
            _linkedAnimator.SetBool("GamePad1IsConnected", false);
        if(_XCM.GamePadTwo == null )
            _linkedAnimator.SetBool("GamePad2IsConnected", false);
    }

}
