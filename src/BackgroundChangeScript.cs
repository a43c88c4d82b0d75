/*
 * Cross-fades a skybox material between two six-face texture sets when the A key is pressed. Start
 * loads the Easy faces into the material's first texture slots and the Normal faces into the
 * second, with _Blend at 0. Update starts SwitchSkybox only while blend is 0. The coroutine raises
 * _Blend to 1, then moves the Normal faces into the first slots and the Hard faces into the second
 * and sets blend back to 0, which lets the key check fire again.
 */
using UnityEngine;
using System.Collections;

public class BackgroundChangeScript : MonoBehaviour
{
    /// <summary>
    /// Each group of six fields holds the faces of one sky, set in the inspector; the shown code
    /// reads only the Easy, Normal and Hard groups.
    /// </summary>
    public Texture2D  _skyboxEasyFront;
    public Texture2D  _skyboxEasyBack;
    public Texture2D  _skyboxEasyUp;
    public Texture2D  _skyboxEasyDown;
    public Texture2D  _skyboxEasyRight;
    public Texture2D  _skyboxEasyLeft;

    public Texture2D  _skyboxNormalFront;
    public Texture2D  _skyboxNormalBack;
    public Texture2D  _skyboxNormalUp;
    public Texture2D  _skyboxNormalDown;
    public Texture2D  _skyboxNormalRight;
    public Texture2D  _skyboxNormalLeft;

    public Texture2D  _skyboxHardFront;
    public Texture2D  _skyboxHardBack;
    public Texture2D  _skyboxHardUp;
    public Texture2D  _skyboxHardDown;
    public Texture2D  _skyboxHardRight;
    public Texture2D  _skyboxHardLeft;

    public Texture2D  _skyboxNightmareFront;
    public Texture2D  _skyboxNightmareBack;
    public Texture2D  _skyboxNightmareUp;
    public Texture2D  _skyboxNightmareDown;
    public Texture2D  _skyboxNightmareRight;
    public Texture2D  _skyboxNightmareLeft;

    public Texture2D  _skyboxNexusFront;
    public Texture2D  _skyboxNexusBack;
    public Texture2D  _skyboxNexusUp;
    public Texture2D  _skyboxNexusDown;
    public Texture2D  _skyboxNexusRight;
    public Texture2D  _skyboxNexusLeft;

    public Texture2D  _skyboxMenuFront;
    public Texture2D  _skyboxMenuBack;
    public Texture2D  _skyboxMenuUp;
    public Texture2D  _skyboxMenuDown;
    public Texture2D  _skyboxMenuRight;
    public Texture2D  _skyboxMenuLeft;

    /// <summary>
    /// Material whose _Blend value mixes the first texture set (_FrontTex and the others) with the
    /// second (_FrontTex2 and the others).
    /// </summary>
    public Material _mySkybox;
    public string _currentSkybox;

    /// <summary>
    /// Zero means no transition is running; Update tests this value before starting another
    /// coroutine.
    /// </summary>
    private float blend = 0;
    
    // Use this for initialization
    void Start()
    {
        // With _Blend at 0 only the first texture set is visible.
        _mySkybox.SetFloat("_Blend", 0);

        _mySkybox.SetTexture("_FrontTex", _skyboxEasyFront);
        _mySkybox.SetTexture("_BackTex", _skyboxEasyBack);
        _mySkybox.SetTexture("_UpTex", _skyboxEasyUp);
        _mySkybox.SetTexture("_DownTex", _skyboxEasyDown);
        _mySkybox.SetTexture("_RightTex", _skyboxEasyRight);
        _mySkybox.SetTexture("_LeftTex", _skyboxEasyLeft);

        _mySkybox.SetTexture("_FrontTex2", _skyboxNormalFront);
        _mySkybox.SetTexture("_BackTex2", _skyboxNormalBack);
        _mySkybox.SetTexture("_UpTex2", _skyboxNormalUp);
        _mySkybox.SetTexture("_DownTex2", _skyboxNormalDown);
        _mySkybox.SetTexture("_RightTex2", _skyboxNormalRight);
        _mySkybox.SetTexture("_LeftTex2", _skyboxNormalLeft);
    }

    // Update is called once per frame
    void Update()
    {
        // A press starts the blend to the next sky; a press while one is running is ignored.
        if (Input.GetKeyDown(KeyCode.A) && blend == 0)
        {
            StartCoroutine(SwitchSkybox());
        }
    }

    IEnumerator SwitchSkybox()
    {
        while (true)
        {
            // The step is the last frame's duration, but steps are about 0.05 s apart; at 60 fps
            // each step adds about 0.017, so reaching 1 takes about 60 steps, roughly 3 s.
            blend += 1 * Time.deltaTime;
            
            // The value is written before the check, so the last value sent can pass 1, for
            // example 0.99 + 0.017 = 1.007.
            _mySkybox.SetFloat("_Blend", blend);				//on ajuste la valeur
    
            if (blend >= 1)
            {
                break;
            }
            yield return new WaitForSeconds (0.05f);
        }

        // Once the blend is complete the second set is showing, so copying it into the first slots
        // lets _Blend drop to 0 without a visible change.
        _mySkybox.SetTexture("_FrontTex", _skyboxNormalFront);
        _mySkybox.SetTexture("_BackTex", _skyboxNormalBack);
        _mySkybox.SetTexture("_UpTex", _skyboxNormalUp);
        _mySkybox.SetTexture("_DownTex", _skyboxNormalDown);
        _mySkybox.SetTexture("_RightTex", _skyboxNormalRight);
        _mySkybox.SetTexture("_LeftTex", _skyboxNormalLeft);

        _mySkybox.SetTexture("_FrontTex2", _skyboxHardFront);
        _mySkybox.SetTexture("_BackTex2", _skyboxHardBack);
        _mySkybox.SetTexture("_UpTex2", _skyboxHardUp);
        _mySkybox.SetTexture("_DownTex2", _skyboxHardDown);
        _mySkybox.SetTexture("_RightTex2", _skyboxHardRight);
        _mySkybox.SetTexture("_LeftTex2", _skyboxHardLeft);

        // The first slots now hold the sky reached, so the blend starts again from them.
        blend = 0;
        _mySkybox.SetFloat("_Blend", blend);
    }
}
