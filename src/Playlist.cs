using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The songs a scene holds, in playlist order. A song's index in SongsList is its song ID, also
/// used by SoundManagerScript.SongEnableList and the playlist panel rows.
/// </summary>
[System.Serializable]
public class Playlist
{
    #region Attributes
    [SerializeField]
    private List<Song> _songsList = new List<Song>();
    #endregion

    #region Properties
    public List<Song> SongsList
    {
        get { return _songsList; }
        set { _songsList = value; }
    }
    #endregion
}
