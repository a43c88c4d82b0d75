/*
 * Handles clicks on a song row's toggle. A click flips the song's enabled flag in the SoundManager
 * and updates the playlist entry. It then refreshes the row and saves the enable flags. Both
 * CheckIfIsPlaying overloads do the same refresh; the one taking a Song fits the OnNewSongPlayed
 * event and ignores its argument. The parent row and game manager are set by the parent row's
 * Awake and are needed by every method here.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class SongUIToggleScript : MonoBehaviour, IPointerClickHandler{
    [SerializeField]
    private Toggle _linkedToggle;

    public SongUIFieldScript _parentSongUIField;
    private GameManagerScript _gameManager;


    public Toggle LinkedToggle
    {
        get { return this._linkedToggle; }
        set { this._linkedToggle = value; }
    }
    public SongUIFieldScript ParentSongUIField
    {
        get { return this._parentSongUIField; }
        set { this._parentSongUIField = value; }
    }
    public GameManagerScript GameManager
    {
        get { return this._gameManager; }
        set { this._gameManager = value; }
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        ToggleSong();
    }

    public void ToggleSong()
    {
        // The flag is flipped before the refresh, so the isOn read back at the end shows the new
        // state, and saving comes after the change.
        _gameManager.SoundManager.ToggleSong(ParentSongUIField.SongID);
        _gameManager.SoundManager.UpdatePlaylistSong(ParentSongUIField.SongID);
        CheckIfIsPlaying();
        _gameManager.SoundManager.SaveSongEnableInfo();
    }

    public void CheckIfIsPlaying(Song PlayingSong)
    {
        if (ParentSongUIField.PlayHint != null)
            ParentSongUIField.PlayHint.enabled = _gameManager.SoundManager.CheckIfIsPlaying(ParentSongUIField.SongID);
        // isOn is set from the stored flag rather than left to the click, so the toggle's display
        // follows SongEnableList.
        LinkedToggle.isOn = _gameManager.SoundManager.SongEnableList[ParentSongUIField.SongID];
        
    }
    public void CheckIfIsPlaying()
    {
        if (ParentSongUIField.PlayHint != null)
            ParentSongUIField.PlayHint.enabled = _gameManager.SoundManager.CheckIfIsPlaying(ParentSongUIField.SongID);
        LinkedToggle.isOn = _gameManager.SoundManager.SongEnableList[ParentSongUIField.SongID];
    }

    void OnDisable()
    {
        // Removes the handler that the parent row's OnEnable added.
        _gameManager.SoundManager.OnNewSongPlayed -= CheckIfIsPlaying;
    }
}
