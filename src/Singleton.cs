using UnityEngine;

/// <summary>
/// Base for a component that lives once in a scene. Instance returns the live one, and searches
/// the scene for it while none is known yet (null when the scene has none).
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    #region Variables
    private static T _instance;
    #endregion

    #region Accessors
    public static T Instance
    {
        get
        {
            // A destroyed instance compares equal to null, so a stale one is replaced too.
            if (_instance == null)
                _instance = FindObjectOfType<T>();

            return _instance;
        }
    }
    #endregion
}
