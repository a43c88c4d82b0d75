/*
 * Drives the main camera: a radial blur pulse, pause and shake poses on Animator layers, and
 * switches for three post-process effects. DisplayRadialBlur starts a coroutine that uses iTween
 * to raise the blur amount to a peak and then lower it back to 0, writing each tweened value
 * through TweenRadialBlurAmount. The pause and shake methods set a layer weight to 1, fire a
 * trigger, and leave a named coroutine to zero that weight after a frame delay. Those coroutines
 * are started and stopped by string name, so a new call cancels the one still pending. The
 * post-process methods look up the component on the camera transform at every call.
 */
using System;
using UnityEngine;
using System.Collections;
using XInputDotNetPure;

[Serializable]
public class CameraManagerScript : MonoBehaviour
{
    [SerializeField] private Transform _scrollingHandlerTransform;
    [SerializeField] private Transform _mainCameraTransform;
    [SerializeField] private Animator _mainCameraAnimator;
    [SerializeField] private CC_RadialBlur _CCRadialBlurScript;
    private GameManagerScript _gameManager;

    public Transform MainCameraTransform { get { return _mainCameraTransform; } set { _mainCameraTransform = value; } }
    public Transform ScrollingHandlerTransform { get { return _scrollingHandlerTransform; } set { _scrollingHandlerTransform = value; } }
    public CC_RadialBlur CCRadialBlurScript { get { return _CCRadialBlurScript; } set { _CCRadialBlurScript = value; } }
    public GameManagerScript GameManager { get { return _gameManager; } set { _gameManager = value; } }
    public Animator MainCameraAnimator { get { return _mainCameraAnimator; } set { _mainCameraAnimator = value; } }

    void Awake() 
    {
    }

    public void DisplayRadialBlur(float Duration, float Max, Vector3 Position)
    {
        // The z part of Position is dropped because the blur center is a Vector2.
        StartCoroutine(ExecuteRadialBlur(Duration, Max, new Vector2(Position.x, Position.y)));
    }

    public IEnumerator ExecuteRadialBlur(float Duration, float Max, Vector2 Position)
    {
        CCRadialBlurScript.enabled = true;
        CCRadialBlurScript.center = Position;
        // Starting from the current amount means a new pulse rises from wherever an earlier one
        // left the blur. iTween calls the onupdate method by name on this GameObject, so the
        // string must match TweenRadialBlurAmount.
        iTween.ValueTo(gameObject, iTween.Hash("from", CCRadialBlurScript.amount, "to", Max, "time", Duration / 2, "onupdate", "TweenRadialBlurAmount"));

        // Each tween lasts Duration/2, one after the other. With Duration 1, the rise runs 0–0.5 s
        // and the fall runs 0.5–1 s, when the blur is disabled.
        yield return new WaitForSeconds(Duration / 2);
        iTween.ValueTo(gameObject, iTween.Hash("from", CCRadialBlurScript.amount, "to", 0.0f, "time", Duration / 2, "onupdate", "TweenRadialBlurAmount"));

        yield return new WaitForSeconds(Duration / 2);
        CCRadialBlurScript.enabled = false;
    }

    void TweenRadialBlurAmount(float val)
    {
        CCRadialBlurScript.amount = val;
    }

    public void CameraToPausePosition()
    {
        if(MainCameraAnimator != null)
        {
            // Cancels a disable still pending from CameraToNormalPosition so it cannot set layer 2
            // back to 0 while the camera is paused.
            StopCoroutine("DelayedDisablePauseCameraLayer");
            MainCameraAnimator.SetLayerWeight(2, 1f);
            MainCameraAnimator.SetTrigger("ToPause");
        }
    }

    public void CameraToNormalPosition()
    {
        if(MainCameraAnimator != null)
        { 
            MainCameraAnimator.SetTrigger("ToNormal");
            // Restarting keeps a single pending disable, timed from the latest call, so layer 2 is
            // still weighted while the ToNormal transition plays.
            StopCoroutine("DelayedDisablePauseCameraLayer");
            StartCoroutine("DelayedDisablePauseCameraLayer");
        }
    }

    IEnumerator DelayedDisablePauseCameraLayer()
    {
        yield return StartCoroutine(SpecialFunctionsScript.WaitForFrameCoroutine(5));
        MainCameraAnimator.SetLayerWeight(2, 0f);
    }

    public void ShakeLow()
    {
        if(MainCameraAnimator != null)
        {
            // Cancelling and restarting the disable means rapid shakes keep layer 3 active until
            // the wait after the last shake ends.
            StopCoroutine("DelayedDisableShakeCameraLayer");
            MainCameraAnimator.SetLayerWeight(3, 1f);
            MainCameraAnimator.SetTrigger("ShakeLow");
            StartCoroutine("DelayedDisableShakeCameraLayer");
        }
    }

    public void ShakeMedium()
    {
        if(MainCameraAnimator != null)
        {
            StopCoroutine("DelayedDisableShakeCameraLayer");
            MainCameraAnimator.SetLayerWeight(3, 1f);
            MainCameraAnimator.SetTrigger("ShakeMedium");
            StartCoroutine("DelayedDisableShakeCameraLayer");
        }
    }

    public void ShakeHigh()
    {
        if(MainCameraAnimator != null)
        {
            StopCoroutine("DelayedDisableShakeCameraLayer");
            MainCameraAnimator.SetLayerWeight(3, 1f);
            MainCameraAnimator.SetTrigger("ShakeHigh");
            StartCoroutine("DelayedDisableShakeCameraLayer");
        }
    }

    IEnumerator DelayedDisableShakeCameraLayer()
    {
        yield return StartCoroutine(SpecialFunctionsScript.WaitForFrameCoroutine(24));
        MainCameraAnimator.SetLayerWeight(3, 0f);
    }

    //PostProcess Effect Methods
    public void DisableSSAO()
    {
        MainCameraTransform.GetComponent<SSAOPro>().enabled = false;
    }

    public void EnableSSAO()
    {
        MainCameraTransform.GetComponent<SSAOPro>().enabled = true;
    }

    public void DisableAA()
    {
        MainCameraTransform.GetComponent<AntialiasingAsPostEffect>().enabled = false;
    }

    public void EnableAA()
    {
        MainCameraTransform.GetComponent<AntialiasingAsPostEffect>().enabled = true;
    }
    
    public void DisableAmplifyMotion()
    {
        MainCameraTransform.GetComponent<AmplifyMotionEffect>().enabled = false; 
    }

    public void EnableAmplifyMotion()
    {   
        MainCameraTransform.GetComponent<AmplifyMotionEffect>().enabled = true;
    }
}
