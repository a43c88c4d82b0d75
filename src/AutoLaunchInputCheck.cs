/*
 * Drives left/right navigation of Unity UI from the keyboard and up to two gamepads, and plays a
 * loading sequence before switching scenes. Awake starts the CheckUIInputs coroutine, which polls
 * every frame. It moves the EventSystem selection among objects tagged NavigableUIElement and
 * hands confirm presses to DifferedClick. Every handled input starts InputCheckCoolDown, which
 * clears the shared _isWaitingForUIInput flag for 0.2 s, so held inputs repeat at that rate
 * instead of every frame. The two public Execute methods start coroutines that load a scene in the
 * background and hold back its activation until the sign and fade animations have played.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class AutoLaunchInputCheck : MonoBehaviour
{

    /// <summary>
    /// Last non-null selection, put back whenever the EventSystem reports no selection, for example
    /// after a mouse click on empty space.
    /// </summary>
    private GameObject _currentlySelectedObjectAsGO;

    /// <summary>
    /// Gamepad manager singleton; GamePadOne and GamePadTwo are read from it each frame and either
    /// may be null.
    /// </summary>
    private Xbox360ControllerManagerScript _XCM;

    /// <summary>
    /// Gate for all input handling in CheckUIInputs; it is false while the cooldown started after
    /// each handled input is running.
    /// </summary>
    private bool _isWaitingForUIInput = false;

    /// <summary>
    /// Scratch field reused by every navigation branch: it first holds the current selection, then
    /// the neighbour to move to.
    /// </summary>
    private Selectable _currentlySelectedObjectAsSelectable = null;

    /// <summary>
    /// Animator of the button being clicked; DifferedClick reads this field again after its wait to
    /// send the second trigger.
    /// </summary>
    private Animator _tempAnimator = null;

    private Button _tempButton;


    /// <summary>
    /// Both load coroutines activate this object before triggering "Show", so it may start out
    /// inactive.
    /// </summary>
    public Animator _NexusSign;
    /// <summary>
    /// Receives "FadeIn" just before the new scene is activated.
    /// </summary>
    public Animator _blackPanelAnimator;

    void Awake()
    {
        // Its methods are called below without a null check, so the singleton must already exist
        // when this Awake runs.
        _XCM = Xbox360ControllerManagerScript.Instance;

        _XCM.InitializeConnectionGamePadOne(false, false);
        _XCM.InitializeConnectionGamePadTwo(false, false);

        _isWaitingForUIInput = true;

        StartCoroutine(CheckUIInputs());
    }


    public IEnumerator CheckUIInputs()
    {
        // Waits one frame before the first poll.
        yield return null;

        // Runs for the life of the component, one iteration per frame.
        while(true)
        {
            if(EventSystem.current.currentSelectedGameObject != null)
            {
                _currentlySelectedObjectAsGO = EventSystem.current.currentSelectedGameObject;

                // Input is ignored unless the selection carries the tag and no cooldown is
                // running. The flag is read once per frame, so inputs from several devices in the
                // same frame are each handled.
                if(EventSystem.current.currentSelectedGameObject.tag == "NavigableUIElement" && _isWaitingForUIInput == true)
                {

                    // GetKey is true on every frame the key is held; the cooldown turns that into
                    // one step every 0.2 s.
                    if(Input.GetKey(KeyCode.RightArrow))
                    {
                        _currentlySelectedObjectAsSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();

                        // If the right neighbour isn't interactable, the one beyond it is taken
                        // instead, with only one such hop and no interactable check on that second
                        // object. If it is null or untagged, the selection stays put.
                        if(_currentlySelectedObjectAsSelectable != null && _currentlySelectedObjectAsSelectable.FindSelectableOnRight())
                        {
                            if(_currentlySelectedObjectAsSelectable.FindSelectableOnRight().interactable)
                            {
                                _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnRight();
                            }
                            else
                            {
                                _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnRight().FindSelectableOnRight();
                            }

                            if(_currentlySelectedObjectAsSelectable != null && _currentlySelectedObjectAsSelectable.tag == "NavigableUIElement")
                            {
                                EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject);
                            }
                        }
                        // The cooldown starts even when no move happened, for example at the right
                        // edge of a row.
                        StartCoroutine("InputCheckCoolDown");
                    }

                    // Mirrors the right-arrow branch using the left neighbour.
                    if(Input.GetKey(KeyCode.LeftArrow))
                    {
                        _currentlySelectedObjectAsSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();

                        if(_currentlySelectedObjectAsSelectable != null && _currentlySelectedObjectAsSelectable.FindSelectableOnLeft())
                        {
                            if(_currentlySelectedObjectAsSelectable.FindSelectableOnLeft().interactable)
                            {
                                _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnLeft();
                            }
                            else
                            {
                                _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnLeft().FindSelectableOnLeft();
                            }

                            if(_currentlySelectedObjectAsSelectable != null && _currentlySelectedObjectAsSelectable.tag == "NavigableUIElement")
                            {
                                EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject);
                            }
                        }
                        StartCoroutine("InputCheckCoolDown");
                    }

                    // GetKeyDown fires once per press, unlike the held arrow keys above.
                    if(Input.GetKeyDown(KeyCode.Return))
                    {
                        _tempButton = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();

                        if(_tempButton != null)
                        {
                            // The click goes through DifferedClick so the button's press animation
                            // plays before its handlers run.
                            StartCoroutine(DifferedClick (_tempButton));
                        }
                        StartCoroutine("InputCheckCoolDown");
                    }

                    // A combined stick and D-pad value beyond ±0.1 counts as a step: 0.05 is
                    // ignored, while 0.3 moves right. Unlike the keyboard path, a non-interactable
                    // neighbour isn't skipped here.
                    if(_XCM.GamePadOne != null)
                    {
                        if(_XCM.GamePadOne.GetLeftStickXValuePlusDPad() > 0.1f || _XCM.GamePadOne.ButtonDPadRight.Held())
                        {
                            _currentlySelectedObjectAsSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();

                            if(_currentlySelectedObjectAsSelectable != null)
                            {
                                _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnRight();

                                if(_currentlySelectedObjectAsSelectable != null && _currentlySelectedObjectAsSelectable.tag == "NavigableUIElement")
                                {
                                    EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject);
                                }
                            }
                            StartCoroutine("InputCheckCoolDown");
                        }

                        if(_XCM.GamePadOne.GetLeftStickXValuePlusDPad() < -0.1f || _XCM.GamePadOne.ButtonDPadLeft.Held())
                        {
                            _currentlySelectedObjectAsSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();

                            if(_currentlySelectedObjectAsSelectable != null)
                            {
                                _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnLeft();

                                if(_currentlySelectedObjectAsSelectable != null && _currentlySelectedObjectAsSelectable.tag == "NavigableUIElement")
                                {
                                    EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject);
                                }
                            }
                            StartCoroutine("InputCheckCoolDown");
                        }

                        if(_XCM.GamePadOne.ButtonA.Pressed())
                        {
                            _tempButton = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();

                            if(_tempButton != null)
                            {
                                StartCoroutine(DifferedClick (_tempButton));
                            }
                            StartCoroutine("InputCheckCoolDown");
                        }
                    }


                    // Gamepad two reads the raw LeftStickX with the same ±0.1 threshold and uses
                    // Pressed rather than Held for the D-pad.
                    if(_XCM.GamePadTwo != null)
                    {
                        if(_XCM.GamePadTwo.LeftStickX > 0.1f || _XCM.GamePadTwo.ButtonDPadRight.Pressed())
                        {
                            _currentlySelectedObjectAsSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();

                            if(_currentlySelectedObjectAsSelectable != null)
                            {
                                _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnRight();

                                if(_currentlySelectedObjectAsSelectable != null && _currentlySelectedObjectAsSelectable.tag == "NavigableUIElement")
                                {
                                    EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject);
                                }
                            }
                            StartCoroutine("InputCheckCoolDown");
                        }

                        if(_XCM.GamePadTwo.LeftStickX < -0.1f || _XCM.GamePadTwo.ButtonDPadLeft.Pressed())
                        {
                            _currentlySelectedObjectAsSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();

                            if(_currentlySelectedObjectAsSelectable != null)
                            {
                                _currentlySelectedObjectAsSelectable = _currentlySelectedObjectAsSelectable.FindSelectableOnLeft();

                                if(_currentlySelectedObjectAsSelectable != null && _currentlySelectedObjectAsSelectable.tag == "NavigableUIElement")
                                {
                                    EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsSelectable.gameObject);
                                }
                            }
                            StartCoroutine("InputCheckCoolDown");
                        }

                        if(_XCM.GamePadTwo.ButtonA.Pressed())
                        {
                            _tempButton = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();

                            if(_tempButton != null)
                            {
                                StartCoroutine(DifferedClick (_tempButton));
                            }
                            StartCoroutine("InputCheckCoolDown");
                        }
                    }
                }
            }
            else if(_currentlySelectedObjectAsGO != null)
            {
                // Before any selection has been seen, the remembered object is null and this
                // branch isn't reached.
                EventSystem.current.SetSelectedGameObject(_currentlySelectedObjectAsGO);
            }


            yield return null;
        }
    }

    /// <summary>
    /// Plays the button's "Pressed" trigger and waits 0.1 s. It then calls OnPointerClick with a
    /// fresh PointerEventData so the button's click handlers run, and finally sets "Highlighted".
    /// Buttons that are not interactable are ignored entirely, with no animation and no click.
    /// </summary>
    public IEnumerator DifferedClick (Button TargetButton)
    {
        if(TargetButton.interactable)
        {
            _tempAnimator = TargetButton.GetComponent<Animator>();

            if(_tempAnimator != null)
            {
                _tempAnimator.SetTrigger("Pressed");
            }

            yield return StartCoroutine(SpecialFunctionsScript.WaitForRealSecondsCoroutine(0.1f));
            TargetButton.OnPointerClick(new PointerEventData(EventSystem.current));

            if(_tempAnimator != null)
            {
                _tempAnimator.SetTrigger("Highlighted");
            }
        }
    }

    /// <summary>
    /// Started by name through StartCoroutine(string). Each call blocks input handling for 0.2 s
    /// before re-enabling it.
    /// </summary>
    public IEnumerator InputCheckCoolDown()
    {
        _isWaitingForUIInput = false;
        yield return StartCoroutine(SpecialFunctionsScript.WaitForRealSecondsCoroutine(0.2f));
        _isWaitingForUIInput = true;
    }

    /// <summary>
    /// Returns at once; the load runs as a coroutine on this component, so deactivating or
    /// destroying its GameObject stops the sequence.
    /// </summary>
    public void ExecuteLoadSceneLevelAsync(string SceneName)
    {
        StartCoroutine(LoadSceneLevelAsync(SceneName));
    }

    IEnumerator LoadSceneLevelAsync(string SceneName)
    {
        _NexusSign.gameObject.SetActive(true);
        _NexusSign.SetTrigger("Show");

        // WaitForSeconds follows Time.timeScale, which carries over between scenes, so it is reset
        // in case the game was paused. Once loading finishes, the switch takes at least
        // 4 + 2 + 1.5 = 7.5 s more.
        Time.timeScale = 1;
        yield return new WaitForSeconds(1);

        // Loading starts only after the one-second wait, giving the sign time to start showing.
        AsyncOperation async = Application.LoadLevelAsync(SceneName);

        // Holding activation keeps the current scene running so the animations below can finish
        // first.
        async.allowSceneActivation = false;

        print("Level is Loading !");


        // While activation is held, progress stops at 0.9, so this loop waits for loading only;
        // yield return 0 waits one frame.
        while (async.progress < 0.9f)
        {
            yield return 0;
        }

        yield return new WaitForSeconds(4);


        _NexusSign.SetTrigger("Hide");

        yield return new WaitForSeconds(2);


        _blackPanelAnimator.SetTrigger("FadeIn");

        yield return new WaitForSeconds(1.5f);


        // Only now does the new scene replace the current one.
        async.allowSceneActivation = true;


    }


    /// <summary>
    /// Runs the same sequence as ExecuteLoadSceneLevelAsync, but for the scene at build index 1.
    /// </summary>
    public void ExecuteLoadMainMenuSceneLevelAsync()
    {
        StartCoroutine(LoadSceneMainMenuLevelAsync());
    }


    IEnumerator LoadSceneMainMenuLevelAsync()
    {
        _NexusSign.gameObject.SetActive(true);
        _NexusSign.SetTrigger("Show");

        Time.timeScale = 1;
        yield return new WaitForSeconds(1);

        // Loads by build index instead of by name; all timings match LoadSceneLevelAsync.
        AsyncOperation async = Application.LoadLevelAsync(1);

        async.allowSceneActivation = false;

        print("Level is Loading !");


        while (async.progress < 0.9f)
        {
            yield return 0;
        }

        yield return new WaitForSeconds(4);


        _NexusSign.SetTrigger("Hide");

        yield return new WaitForSeconds(2);


        _blackPanelAnimator.SetTrigger("FadeIn");

        yield return new WaitForSeconds(1.5f);


        async.allowSceneActivation = true;
    }
}
