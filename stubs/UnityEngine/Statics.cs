// Stand-in for the Unity engine: Time, Debug, Application (scene loads), Screen, QualitySettings and Resources.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        private static float _timeScale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This returns the raw deltaTime of the last frame, unlike Unity, which smooths
        /// smoothDeltaTime over several recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float time { get; private set; }
        public static float unscaledTime { get { return realtimeSinceStartup; } }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value; }
        }

        internal static void Reset()
        {
            _timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * _timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Host.WriteLog(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            Host.WriteLog("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Host.WriteLog("Error: " + message);
        }

        public static void LogException(Exception e)
        {
            Host.WriteLog("Exception: " + e);
        }
    }

    public static class Application
    {
        private static int _targetFrameRate = -1;

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static int targetFrameRate
        {
            get { return _targetFrameRate; }
            set { _targetFrameRate = value; }
        }

        public static int loadedLevel
        {
            get { return SceneLoader.LoadedIndex; }
        }

        public static string loadedLevelName
        {
            get { return SceneLoader.LoadedName; }
        }

        public static void LoadLevel(int index)
        {
            SceneLoader.Request(index, null, null);
        }

        public static void LoadLevel(string name)
        {
            SceneLoader.Request(-1, name, null);
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            AsyncOperation op = new AsyncOperation();
            op.allowSceneActivation = true;
            SceneLoader.Request(index, null, op);
            return op;
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            op.allowSceneActivation = true;
            SceneLoader.Request(-1, name, op);
            return op;
        }

        public static void Quit()
        {
            Host.QuitRequested = true;
        }
    }

    // Scenes are builder functions registered by the host under a build index and a name.
    internal static class SceneLoader
    {
        private class Scene
        {
            public int Index;
            public string Name;
            public Action Build;
        }

        private static readonly List<Scene> _scenes = new List<Scene>();
        private static readonly List<KeyValuePair<Scene, AsyncOperation>> _requests = new List<KeyValuePair<Scene, AsyncOperation>>();
        internal static int LoadedIndex = -1;
        internal static string LoadedName = "";

        internal static void Clear()
        {
            _scenes.Clear();
            _requests.Clear();
            LoadedIndex = -1;
            LoadedName = "";
        }

        internal static void Register(int index, string name, Action build)
        {
            _scenes.RemoveAll(delegate (Scene s) { return s.Index == index || s.Name == name; });
            _scenes.Add(new Scene { Index = index, Name = name, Build = build });
        }

        internal static void Request(int index, string name, AsyncOperation op)
        {
            Scene scene = _scenes.Find(delegate (Scene s) { return name == null ? s.Index == index : s.Name == name; });
            if (scene == null)
            {
                Debug.LogError("Level '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            _requests.Add(new KeyValuePair<Scene, AsyncOperation>(scene, op));
        }

        // A plain load happens at the end of the frame; an async one reaches 0.9, then waits for allowSceneActivation.
        internal static void EndOfFrame()
        {
            foreach (KeyValuePair<Scene, AsyncOperation> request in _requests.ToArray())
            {
                AsyncOperation op = request.Value;
                if (op != null)
                {
                    if (op._progress < 0.9f)
                    {
                        op._progress = Math.Min(0.9f, op._progress + 0.3f);
                        continue;
                    }
                    if (!op.allowSceneActivation) continue;
                }
                _requests.Remove(request);
                Load(request.Key);
                if (op != null)
                {
                    op._progress = 1f;
                    op._done = true;
                }
            }
        }

        private static void Load(Scene scene)
        {
            foreach (GameObject go in Roots())
                if (!go._keepOnLoad) Engine.DestroyNow(go);
            LoadedIndex = scene.Index;
            LoadedName = scene.Name;
            Engine.Build(scene.Build);
        }

        private static List<GameObject> Roots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (Transform t in Host.AllTransforms())
                if (t._parent == null) roots.Add(t.gameObject);
            return roots;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public static class Screen
    {
        private static Resolution[] _resolutions;
        private static Resolution _current;

        internal static void Reset()
        {
            // These four 60 Hz resolutions are a fixed list in this stub, whereas Unity asks the
            // display for the modes the monitor supports.
            _resolutions = new Resolution[]
            {
                new Resolution { width = 1024, height = 768, refreshRate = 60 },
                new Resolution { width = 1280, height = 720, refreshRate = 60 },
                new Resolution { width = 1600, height = 900, refreshRate = 60 },
                new Resolution { width = 1920, height = 1080, refreshRate = 60 }
            };
            _current = _resolutions[_resolutions.Length - 1];
            showCursor = true;
            // As Unity's player does, the resolution and full-screen state last set are kept in PlayerPrefs
            // and used at the next start.
            if (PlayerPrefs.HasKey(WidthKey) && PlayerPrefs.HasKey(HeightKey))
                _current = new Resolution { width = PlayerPrefs.GetInt(WidthKey), height = PlayerPrefs.GetInt(HeightKey), refreshRate = _current.refreshRate };
            _fullScreen = PlayerPrefs.GetInt(FullScreenKey, 1) == 1;
        }

        private const string WidthKey = "Screenmanager Resolution Width";
        private const string HeightKey = "Screenmanager Resolution Height";
        private const string FullScreenKey = "Screenmanager Is Fullscreen mode";
        private static bool _fullScreen;

        public static Resolution[] resolutions
        {
            get { return (Resolution[])_resolutions.Clone(); }
        }

        public static Resolution currentResolution
        {
            // This gives the size last set, even when fullScreen is false, unlike Unity, which in
            // windowed mode returns the desktop resolution rather than the window's size.
            get { return _current; }
        }

        public static int width
        {
            get { return _current.width; }
        }

        public static int height
        {
            get { return _current.height; }
        }

        public static bool fullScreen
        {
            get { return _fullScreen; }
            set
            {
                _fullScreen = value;
                PlayerPrefs.SetInt(FullScreenKey, value ? 1 : 0);
            }
        }

        public static bool showCursor { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            _current = new Resolution { width = width, height = height, refreshRate = _current.refreshRate };
            PlayerPrefs.SetInt(WidthKey, width);
            PlayerPrefs.SetInt(HeightKey, height);
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        private static int _level = 3;

        // As Unity's player does, the level last set is kept in PlayerPrefs and used at the next start.
        internal static void Reset()
        {
            _level = PlayerPrefs.GetInt("UnityGraphicsQuality", 3);
        }

        public static string[] names
        {
            // The four names are fixed here, whereas Unity takes the list of levels from the
            // project's quality settings, so its count and names can differ.
            get { return new string[] { "Low", "Medium", "High", "Very High" }; }
        }

        public static int GetQualityLevel()
        {
            return _level;
        }

        public static void SetQualityLevel(int index)
        {
            _level = Mathf.Clamp(index, 0, names.Length - 1);
            PlayerPrefs.SetInt("UnityGraphicsQuality", _level);
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            // applyExpensiveChanges is ignored in this stub, while Unity uses it to decide whether
            // costly changes such as anti-aliasing take effect at once.
            SetQualityLevel(index);
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object o;
            return _assets.TryGetValue(path, out o) ? o : null;
        }

        public static Object Load(string path, Type type)
        {
            Object o = Load(path);
            return o != null && type.IsInstanceOfType(o) ? o : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }
    }
}
