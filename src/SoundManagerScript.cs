using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Music and sounds. The music plays the enabled songs of the playlist on BGMSource, one after
/// the other, starting with a random one; the sounds play their clip on a free FX source.
/// </summary>
public class SoundManagerScript : MonoBehaviour
{
    #region Attributes
    private static SoundManagerScript _instance;

    #region Music
    [SerializeField]
    private AudioSource _BGMSource;
    [SerializeField]
    private Playlist _songsPlaylist = new Playlist();

    // One flag per song of the playlist, by song ID. Saved in PlayerPrefs "SongEnableInfo".
    private List<bool> _songEnableList;
    // ID of the song last started on BGMSource, or -1.
    private int _currentSongID = -1;
    // True while the music must go on with the next song when the current one ends.
    private bool _playlistIsRunning;
    #endregion

    #region FX
    // Sources the sounds play on. A source is added when all of them are busy.
    [SerializeField]
    private List<AudioSource> _FXSources = new List<AudioSource>();

    [SerializeField]
    private AudioClip _navigationClip;
    [SerializeField]
    private AudioClip _validationClip;
    [SerializeField]
    private AudioClip _cancelClip;
    [SerializeField]
    private AudioClip _showNotificationClip;
    [SerializeField]
    private AudioClip _dashingBlockDestructionClip;
    [SerializeField]
    private AudioClip _octahedronTakenClip;
    [SerializeField]
    private AudioClip _nexusWarningClip;
    [SerializeField]
    private AudioClip _vortexClip;
    [SerializeField]
    private AudioClip _meteoroidMoveClip;
    [SerializeField]
    private AudioClip _meteoroidImpactClip;

    private float _FXVolume = 1f;
    #endregion

    private GameManagerScript _gameManager;

    public delegate void OnSongPlayedDelegate(Song PlayedSong);
    // Raised each time a new song starts on BGMSource.
    public OnSongPlayedDelegate OnNewSongPlayed;
    #endregion

    #region Properties
    /// <summary>
    /// The live sound manager; one kept by DontDestroyOnLoad stays the instance after a reload.
    /// </summary>
    public static SoundManagerScript Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<SoundManagerScript>();

            return _instance;
        }
    }
    public GameManagerScript GameManager
    {
        get { return _gameManager; }
        set { _gameManager = value; }
    }
    public AudioSource BGMSource
    {
        get { return _BGMSource; }
        set { _BGMSource = value; }
    }
    public Playlist SongsPlaylist
    {
        get { return _songsPlaylist; }
        set { _songsPlaylist = value; }
    }
    public List<bool> SongEnableList
    {
        get { return _songEnableList; }
        set { _songEnableList = value; }
    }
    public bool BGMIsPlaying
    {
        get { return _BGMSource != null && _BGMSource.isPlaying; }
    }
    #endregion

    #region Basic
    void Awake()
    {
        if (_instance == null)
            _instance = this;

        if (_songsPlaylist == null)
            _songsPlaylist = new Playlist();
        if (_FXSources == null)
            _FXSources = new List<AudioSource>();

        LoadSongEnableInfo();
    }

    void Start()
    {
        // After a reload that kept the sound manager (GameManagerScript.ReloadLevel), the kept one
        // goes on with its music and this scene's own one gives way to it.
        if (_instance != null && _instance != this)
        {
            GiveWayToKeptSoundManager();
            return;
        }

        // A music source adopted after a reload is still playing: the playlist goes on from its
        // song instead of starting a new one.
        if (BGMIsPlaying)
        {
            _currentSongID = FindSongID(_BGMSource.clip);
            _playlistIsRunning = true;
        }
        else
        {
            PlayRandomSong();
        }
    }

    void Update()
    {
        // The current song has ended: the next enabled one starts. A song without a clip plays
        // nothing and is not skipped every frame.
        if (_playlistIsRunning && _BGMSource != null && _BGMSource.clip != null && !_BGMSource.isPlaying)
        {
            PlayNextSong();
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    /// <summary>
    /// The kept sound manager takes the listeners this scene gave to this one (the previous
    /// scene's are gone with it), joins this scene's GameManager, and this one is removed.
    /// </summary>
    void GiveWayToKeptSoundManager()
    {
        SoundManagerScript keptSoundManager = _instance;

        keptSoundManager.OnNewSongPlayed = OnNewSongPlayed;
        OnNewSongPlayed = null;

        if (_gameManager != null)
        {
            keptSoundManager.GameManager = _gameManager;
            _gameManager.LoadSavedSoundManager();

            // The playlist rows asked this silent one when they woke: they now mark the kept song.
            if (_gameManager.InterfaceManager != null)
                _gameManager.InterfaceManager.CheckIfSongIsPlayingForSongUIFields();
        }

        keptSoundManager.ApplyVolume();
        Destroy(gameObject);
    }
    #endregion

    #region SongEnableInfo
    /// <summary>
    /// Reads one flag per song from "SongEnableInfo" ('1' enabled, '0' disabled). Songs the save
    /// does not hold yet are enabled.
    /// </summary>
    public void LoadSongEnableInfo()
    {
        string savedInfo = string.Empty;

        if (PlayerPrefs.HasKey("SongEnableInfo"))
            savedInfo = PlayerPrefs.GetString("SongEnableInfo");

        _songEnableList = new List<bool>();

        for (int i = 0; i < _songsPlaylist.SongsList.Count; i++)
        {
            if (i < savedInfo.Length)
                _songEnableList.Add(savedInfo[i] != '0');
            else
                _songEnableList.Add(true);
        }
    }

    public void SaveSongEnableInfo()
    {
        string savedInfo = string.Empty;

        for (int i = 0; i < _songEnableList.Count; i++)
        {
            if (_songEnableList[i])
                savedInfo += "1";
            else
                savedInfo += "0";
        }

        PlayerPrefs.SetString("SongEnableInfo", savedInfo);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Every song enabled, and saved.
    /// </summary>
    public void SetSongEnableInfoParamsToDefault()
    {
        SetAllSongs(true);
        SaveSongEnableInfo();
    }

    /// <summary>
    /// Every song disabled, and saved. The playing song is not stopped here.
    /// </summary>
    public void DisableAllSongs()
    {
        SetAllSongs(false);
        SaveSongEnableInfo();
    }

    public void ToggleSong(int SongID)
    {
        _songEnableList[SongID] = !_songEnableList[SongID];
    }

    /// <summary>
    /// Follows a change of a song's flag: a disabled song that is playing gives way to the next
    /// enabled one (or silence), an enabled song starts when no music plays.
    /// </summary>
    public void UpdatePlaylistSong(int SongID)
    {
        if (!_songEnableList[SongID])
        {
            if (SongID == _currentSongID && BGMIsPlaying)
                PlayNextSong();
        }
        else if (!BGMIsPlaying)
        {
            PlaySong(SongID);
        }
    }

    void SetAllSongs(bool Enabled)
    {
        if (_songEnableList == null || _songEnableList.Count != _songsPlaylist.SongsList.Count)
        {
            _songEnableList = new List<bool>();
            for (int i = 0; i < _songsPlaylist.SongsList.Count; i++)
                _songEnableList.Add(Enabled);
        }
        else
        {
            for (int i = 0; i < _songEnableList.Count; i++)
                _songEnableList[i] = Enabled;
        }
    }
    #endregion

    #region Music
    public bool CheckIfIsPlaying(int SongID)
    {
        return BGMIsPlaying && SongID == _currentSongID;
    }

    public void StopPlayingSong()
    {
        _playlistIsRunning = false;
        _currentSongID = -1;

        if (_BGMSource != null)
            _BGMSource.Stop();
    }

    /// <summary>
    /// Starts a random enabled song; with none enabled, the music stops.
    /// </summary>
    public void PlayRandomSong()
    {
        List<int> enabledSongs = new List<int>();

        for (int i = 0; i < _songEnableList.Count && i < _songsPlaylist.SongsList.Count; i++)
        {
            if (_songEnableList[i])
                enabledSongs.Add(i);
        }

        if (enabledSongs.Count == 0)
        {
            StopPlayingSong();
            return;
        }

        PlaySong(enabledSongs[Random.Range(0, enabledSongs.Count)]);
    }

    /// <summary>
    /// Starts the song asked for (a row of the playlist panel), then the playlist goes on from it.
    /// </summary>
    public void PlaySpecificSong(int SongID)
    {
        if (SongID >= 0 && SongID < _songsPlaylist.SongsList.Count)
            PlaySong(SongID);
    }

    /// <summary>
    /// The first enabled song after the current one, going round the list (the current one comes
    /// last); with none enabled, the music stops.
    /// </summary>
    void PlayNextSong()
    {
        int count = _songsPlaylist.SongsList.Count;

        for (int i = 1; i <= count; i++)
        {
            int songID = (_currentSongID + i) % count;

            if (songID < 0)
                songID += count;

            if (songID < _songEnableList.Count && _songEnableList[songID])
            {
                PlaySong(songID);
                return;
            }
        }

        StopPlayingSong();
    }

    void PlaySong(int SongID)
    {
        if (_BGMSource == null)
            return;

        Song newSong = _songsPlaylist.SongsList[SongID];

        _currentSongID = SongID;
        _BGMSource.Stop();
        _BGMSource.clip = newSong.SongClip;
        _BGMSource.loop = false;
        _BGMSource.Play();
        _playlistIsRunning = true;

        if (OnNewSongPlayed != null)
            OnNewSongPlayed(newSong);
    }

    int FindSongID(AudioClip Clip)
    {
        for (int i = 0; i < _songsPlaylist.SongsList.Count; i++)
        {
            if (_songsPlaylist.SongsList[i] != null && _songsPlaylist.SongsList[i].SongClip == Clip)
                return i;
        }

        return -1;
    }
    #endregion

    #region Volume
    /// <summary>
    /// Music and FX volumes from ParametersManager, 0 to 10 for 0 to 1.
    /// </summary>
    public void ApplyVolume()
    {
        GameManagerScript gameManager = _gameManager;

        if (gameManager == null)
            gameManager = GameManagerScript.Instance;
        if (gameManager == null || gameManager.ParametersManager == null)
            return;

        float musicVolume = Mathf.Clamp(gameManager.ParametersManager.VolumeMusic, 0, 10) / 10f;
        _FXVolume = Mathf.Clamp(gameManager.ParametersManager.VolumeFX, 0, 10) / 10f;

        if (_BGMSource != null)
            _BGMSource.volume = musicVolume;

        for (int i = 0; i < _FXSources.Count; i++)
        {
            if (_FXSources[i] != null && _FXSources[i] != _BGMSource)
                _FXSources[i].volume = _FXVolume;
        }
    }
    #endregion

    #region FX
    public void PlayNavigation()
    {
        PlayFX(_navigationClip, false);
    }

    public void PlayValidation()
    {
        PlayFX(_validationClip, false);
    }

    public void PlayCancel()
    {
        PlayFX(_cancelClip, false);
    }

    public void PlayShowNotification()
    {
        PlayFX(_showNotificationClip, false);
    }

    public void PlayDashingBlockDestruction()
    {
        PlayFX(_dashingBlockDestructionClip, false);
    }

    public void PlayOctahedronTaken()
    {
        PlayFX(_octahedronTakenClip, false);
    }

    public void PlayNexusWarning()
    {
        PlayFX(_nexusWarningClip, false);
    }

    /// <summary>
    /// The vortex sound loops until StopVortex is given the source returned here.
    /// </summary>
    public AudioSource PlayVortex()
    {
        return PlayFX(_vortexClip, true);
    }

    public void StopVortex(AudioSource VortexSource)
    {
        StopFX(VortexSource);
    }

    /// <summary>
    /// The meteoroid move sound loops until StopMeteoroidMove is given the source returned here.
    /// </summary>
    public AudioSource PlayMeteoroidMove()
    {
        return PlayFX(_meteoroidMoveClip, true);
    }

    public void StopMeteoroidMove(AudioSource MeteoroidSource)
    {
        StopFX(MeteoroidSource);
    }

    public void PlayMeteoroidImpact()
    {
        PlayFX(_meteoroidImpactClip, false);
    }

    AudioSource PlayFX(AudioClip Clip, bool Loop)
    {
        AudioSource source = GetFreeFXSource();

        source.clip = Clip;
        source.loop = Loop;
        source.volume = _FXVolume;

        if (Clip != null)
            source.Play();

        return source;
    }

    void StopFX(AudioSource Source)
    {
        if (Source != null)
        {
            Source.Stop();
            Source.loop = false;
        }
    }

    /// <summary>
    /// The first FX source playing nothing; a new one on this object when all are busy.
    /// </summary>
    AudioSource GetFreeFXSource()
    {
        for (int i = 0; i < _FXSources.Count; i++)
        {
            if (_FXSources[i] != null && _FXSources[i] != _BGMSource && !_FXSources[i].isPlaying)
                return _FXSources[i];
        }

        AudioSource newSource = gameObject.AddComponent<AudioSource>();
        _FXSources.Add(newSource);

        return newSource;
    }
    #endregion
}
