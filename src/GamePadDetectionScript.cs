using UnityEngine;
using System.Collections;
using XInputDotNetPure;

/// <summary>
/// Fades in a notice when gamepad 1 or 2 goes from disconnected to connected.
/// </summary>
public class GamePadDetectionScript : MonoBehaviour {

    public GameObject _ScreenGP01Connected;
    public GameObject _ScreenGP02Connected;
    public GameObject _ScreenKeyboardUseAlert;

    public GamePadState _previousStateGamePad01;
    public GamePadState _previousStateGamePad02;
    public GamePadState _currentStateGamePad01;
    public GamePadState _currentStateGamePad02;

    private bool _isDisplaying;

	// Use this for initialization
	void Start () 
    {
        //Update current state of GamePads
        _currentStateGamePad01 = CheckGamepadState(PlayerIndex.One);
        _currentStateGamePad02 = CheckGamepadState(PlayerIndex.Two);
        // Previous state is seeded from current so that pads already plugged in at start do not
        // trigger a notice.
        _previousStateGamePad01 = _currentStateGamePad01;
        _previousStateGamePad02 = _currentStateGamePad02;
	}
	
	// Update is called once per frame
	void Update () 
    {
        //Update current state of GamePads
        _currentStateGamePad01 = CheckGamepadState(PlayerIndex.One);
        _currentStateGamePad02 = CheckGamepadState(PlayerIndex.Two);

        //Check if GamePad01 has been connect since last update
        if (!_previousStateGamePad01.Equals(_currentStateGamePad01)
            && !_isDisplaying
            && _currentStateGamePad01.IsConnected
            && !_previousStateGamePad01.IsConnected)
        {
            StartCoroutine(DisplayMessage(_ScreenGP01Connected));
        }

        //Check if GamePad02 has been connect since last update
        if (!_previousStateGamePad02.Equals(_currentStateGamePad02)
            && !_previousStateGamePad02.IsConnected 
            && !_isDisplaying
            && _currentStateGamePad02.IsConnected)
        {
            StartCoroutine(DisplayMessage(_ScreenGP02Connected));
        }

        //Save current state of GamePads for next update
        _previousStateGamePad01 = _currentStateGamePad01;
        _previousStateGamePad02 = _currentStateGamePad02;
	}

    /// <summary>
    /// Fades in over 0.5 s and holds until 1 s. The flag clears as the fade-out starts, so a new
    /// notice can begin while this one is still fading.
    /// </summary>
    IEnumerator DisplayMessage(GameObject myGameObject)
    {
        _isDisplaying = true;
        iTween.FadeTo(myGameObject, 1, 0.5f);
        yield return new WaitForSeconds(1);
        iTween.FadeTo(myGameObject, 0, 0.5f);
        _isDisplaying = false;
    }

    GamePadState CheckGamepadState(PlayerIndex myIndex)
    {
        return GamePad.GetState(myIndex);
    }
}
