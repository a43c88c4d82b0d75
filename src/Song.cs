using UnityEngine;

/// <summary>
/// One song of the playlist: the clip the music source plays, and the names shown when it starts.
/// </summary>
[System.Serializable]
public class Song
{
    #region Attributes
    [SerializeField]
    private string _songName;
    [SerializeField]
    private string _songArtistName;
    [SerializeField]
    private AudioClip _songClip;
    #endregion

    #region Properties
    public string SongName
    {
        get { return _songName; }
        set { _songName = value; }
    }
    public string SongArtistName
    {
        get { return _songArtistName; }
        set { _songArtistName = value; }
    }
    public AudioClip SongClip
    {
        get { return _songClip; }
        set { _songClip = value; }
    }
    #endregion
}
