using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// A life mark of the life-count HUD. When its life is lost, its check mark blinks between the two
/// colours given, then disappears.
/// </summary>
public class LifeCountToggleUIScript : MonoBehaviour
{
    #region Attributes
    [SerializeField]
    private Image _checkMark;
    // Colour changes before the check mark disappears, and the time each colour stays.
    [SerializeField]
    private int _blinkCount = 6;
    [SerializeField]
    private float _blinkDelay = 0.1f;

    private bool _isActive = true;
    #endregion

    #region Properties
    /// <summary>
    /// True while the check mark stands for a life not lost yet.
    /// </summary>
    public bool IsActive
    {
        get { return _isActive; }
        set { _isActive = value; }
    }
    #endregion

    #region CheckMark
    /// <summary>
    /// Inactive at once, so a second call does not start again; the blink runs in real time so it
    /// ends even when the run stops time.
    /// </summary>
    public IEnumerator HideCheckMark(Color Colour1, Color Colour2)
    {
        _isActive = false;

        for (int i = 0; i < _blinkCount; i++)
        {
            if (i % 2 == 0)
                _checkMark.color = Colour1;
            else
                _checkMark.color = Colour2;

            yield return StartCoroutine(SpecialFunctionsScript.WaitForRealSecondsCoroutine(_blinkDelay));
        }

        _checkMark.enabled = false;
    }
    #endregion
}
