/*
 * Binds one row of the song list to a playlist entry by index, filling its artist and title text
 * and its toggle from the SoundManager reached through the GameManagerScript singleton. Awake
 * links the toggle to this row and the game manager. OnEnable then hooks the toggle's refresh to
 * the song-change event and runs it once. ApplySongValue fills the row from the playlist. The row
 * can also report itself to its panel for a visibility check, or start its song playing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

[Serializable]
public class SongUIFieldScript : MonoBehaviour{
    /// <summary>
    /// Index into the SoundManager's SongsList and SongEnableList, also passed to PlaySpecificSong
    /// and, through the toggle, to ToggleSong; it must be in range for both lists.
    /// </summary>
    [SerializeField]
    private int _songID;
    [SerializeField]
    private SongUIToggleScript _linkedToggleScript;
    [SerializeField]
    private SongListUIPanelScript _linkedSongListPanel;
    [SerializeField]
    private Text _artistText;
    [SerializeField]
    private Text _songText;

    [SerializeField]
    private Image _separator;
    [SerializeField]
    private Image _selectionField;
    [SerializeField]
    private Image _selectionHint;
    /// <summary>
    /// May be left unassigned: the toggle checks it for null before showing or hiding it.
    /// </summary>
    [SerializeField]
    private Image _playHint;

    

    private GameManagerScript _gameManager;



    public int SongID
    {
        get { return this._songID; }
        set { this._songID = value; }
    }
    public SongUIToggleScript LinkedToggleScript
    {
        get { return this._linkedToggleScript; }
        set { this._linkedToggleScript = value; }
    }
    public SongListUIPanelScript LinkedSongListPanel
    {
        get { return this._linkedSongListPanel; }
        set { this._linkedSongListPanel = value; }
    }
    public Text ArtistText
    {
        get { return this._artistText; }
        set { this._artistText = value; }
    }
    public Text SongText
    {
        get { return this._songText; }
        set { this._songText = value; }
    }
    public Image Separator
    {
        get { return this._separator; }
        set { this._separator = value; }
    }
    public Image SelectionField
    {
        get { return this._selectionField; }
        set { this._selectionField = value; }
    }
    public Image SelectionHint
    {
        get { return this._selectionHint; }
        set { this._selectionHint = value; }
    }
    public Image PlayHint
    {
        get { return this._playHint; }
        set { this._playHint = value; }
    }
    public GameManagerScript GameManager
    {
        get { return this._gameManager; }
        set { this._gameManager = value; }
    }

    /// <summary>
    /// Unity runs Awake before OnEnable, so the toggle already has its parent row and game manager
    /// when OnEnable calls its CheckIfIsPlaying.
    /// </summary>
    void Awake()
    {
        _gameManager = GameManagerScript.Instance;
        _linkedToggleScript.ParentSongUIField = this;
        _linkedToggleScript.GameManager = _gameManager;
    }

    /// <summary>
    /// The toggle's OnDisable removes the handler, so it is added again on each enable.
    /// </summary>
    void OnEnable()
    {
        _gameManager.SoundManager.OnNewSongPlayed += _linkedToggleScript.CheckIfIsPlaying;
        // Runs on each enable so the row is correct before any song-change event arrives, songs
        // played while it was disabled included. The null song is never read.
        _linkedToggleScript.CheckIfIsPlaying(null);
    }

    public void ApplySongValue()
    {
        // The singleton is fetched again here, so filling the row does not rest on Awake having
        // set the field.
        _gameManager = GameManagerScript.Instance;
        // With _songID 2, both texts come from the third entry of SongsList and the toggle from
        // the third flag of SongEnableList.
        _artistText.text = _gameManager.SoundManager.SongsPlaylist.SongsList[_songID].SongArtistName;
        _songText.text = _gameManager.SoundManager.SongsPlaylist.SongsList[_songID].SongName;
        _linkedToggleScript.LinkedToggle.isOn = _gameManager.SoundManager.SongEnableList[_songID];
    }

    public void LaunchVisibilityCheck()
    {
        // The panel gets this row's GameObject before it is asked to check the visibility of this
        // song index.
        _linkedSongListPanel.LastSelectedSong = this.gameObject;
        LinkedSongListPanel.CheckIfFieldIsVIsible(_songID);
    }

    public void PlayLinkedSong()
    {
        _gameManager.SoundManager.PlaySpecificSong(_songID);
    }
}
