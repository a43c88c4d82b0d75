// Stands for Steamworks.NET's SteamManager: the kept-alive component that starts the Steam API and runs its callbacks every frame.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;

    private bool m_bInitialized;
    private bool m_bInitTried;

    // Made on first use, as Steamworks.NET does.
    private static SteamManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new GameObject("SteamManager").AddComponent<SteamManager>();
            }
            return s_instance;
        }
    }

    public static bool Initialized
    {
        get
        {
            SteamManager instance = Instance;
            instance.TryInit();
            return instance.m_bInitialized;
        }
    }

    private void TryInit()
    {
        if (!m_bInitTried)
        {
            m_bInitTried = true;
            // Only SteamAPI.Init runs here, while Steamworks.NET's SteamManager first checks the
            // packsize and the DLL and calls RestartAppIfNecessary.
            m_bInitialized = SteamAPI.Init();
        }
    }

    private void Awake()
    {
        if (s_instance != null && s_instance != this)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        TryInit();
    }

    private void OnDestroy()
    {
        if (s_instance != this)
        {
            return;
        }
        s_instance = null;
        if (m_bInitialized)
        {
            SteamAPI.Shutdown();
        }
    }

    private void Update()
    {
        if (m_bInitialized)
        {
            SteamAPI.RunCallbacks();
        }
    }
}
