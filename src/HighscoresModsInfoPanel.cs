using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the ten mods a highscore was made with, one toggle per mod, beside the highscore list.
/// </summary>
public class HighscoresModsInfoPanel : MonoBehaviour
{
    #region Attributes
    [SerializeField]
    private Toggle _smallHitBoxToggle;
    [SerializeField]
    private Toggle _bigHitBoxToggle;
    [SerializeField]
    private Toggle _decreasedSpeedToggle;
    [SerializeField]
    private Toggle _smallFusionDistanceToggle;
    [SerializeField]
    private Toggle _friendlyExplosionToggle;
    [SerializeField]
    private Toggle _increasedSpeedToggle;
    [SerializeField]
    private Toggle _closerCameraToggle;
    [SerializeField]
    private Toggle _noRespawnToggle;
    [SerializeField]
    private Toggle _sharedFusionControlsToggle;
    [SerializeField]
    private Toggle _timeBombToggle;

    private HighscoresListUIScript _linkedHSList;
    #endregion

    #region Properties
    public HighscoresListUIScript LinkedHSList
    {
        get { return _linkedHSList; }
        set { _linkedHSList = value; }
    }
    #endregion

    #region ModsInfo
    /// <summary>
    /// Shows the panel with each toggle on for a mod the score was made with. A score without mods
    /// shows them all off.
    /// </summary>
    public void ShowModsInfo(Mods SelectedMods)
    {
        if (SelectedMods == null)
            SelectedMods = new Mods();

        gameObject.SetActive(true);

        _smallHitBoxToggle.isOn = SelectedMods.SmallHitBox;
        _bigHitBoxToggle.isOn = SelectedMods.BigHitBox;
        _decreasedSpeedToggle.isOn = SelectedMods.DecreasedSpeed;
        _smallFusionDistanceToggle.isOn = SelectedMods.SmallFusionDistance;
        _friendlyExplosionToggle.isOn = SelectedMods.FriendlyExplosion;
        _increasedSpeedToggle.isOn = SelectedMods.IncreasedSpeed;
        _closerCameraToggle.isOn = SelectedMods.CloserCamera;
        _noRespawnToggle.isOn = SelectedMods.NoRespawn;
        _sharedFusionControlsToggle.isOn = SelectedMods.SharedFusionControls;
        _timeBombToggle.isOn = SelectedMods.TimeBomb;
    }

    /// <summary>
    /// Hides the panel and gives the list its rows back.
    /// </summary>
    public void HideModsInfo()
    {
        gameObject.SetActive(false);

        if (_linkedHSList != null)
            _linkedHSList.HideModsinfo();
    }
    #endregion
}
