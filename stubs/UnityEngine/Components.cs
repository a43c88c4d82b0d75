// Stand-in for the Unity engine: Color, Gradient and the components and assets that only hold state for
// the scripts (Renderer, Material, Light, Camera, Animator, AudioSource, AudioClip, LineRenderer,
// ParticleSystem, Collider, Rigidbody, Sprite, Texture2D, Gizmos).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0, 1); } }
        public static Color red { get { return new Color(1, 0, 0, 1); } }
        public static Color green { get { return new Color(0, 1, 0, 1); } }
        public static Color blue { get { return new Color(0, 0, 1, 1); } }
        public static Color yellow { get { return new Color(1, 0.92156863f, 0.015686275f, 1); } }
        public static Color cyan { get { return new Color(0, 1, 1, 1); } }
        public static Color magenta { get { return new Color(1, 0, 1, 1); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
        public static Color gray { get { return grey; } }
        public static Color clear { get { return new Color(0, 0, 0, 0); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static Color operator *(Color c, float f) { return new Color(c.r * f, c.g * f, c.b * f, c.a * f); }
        public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
        public static bool operator ==(Color x, Color y)
        {
            // Each channel is compared on its own within 1e-5, while Unity compares the colours as
            // 4-vectors whose difference must have a squared length under 1e-10.
            return Math.Abs(x.r - y.r) < 1e-5f && Math.Abs(x.g - y.g) < 1e-5f && Math.Abs(x.b - y.b) < 1e-5f && Math.Abs(x.a - y.a) < 1e-5f;
        }
        public static bool operator !=(Color x, Color y) { return !(x == y); }
        public override bool Equals(object o) { return o is Color && this == (Color)o; }
        public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode() ^ a.GetHashCode(); }
        public override string ToString() { return "RGBA(" + r.ToString("F3") + ", " + g.ToString("F3") + ", " + b.ToString("F3") + ", " + a.ToString("F3") + ")"; }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])_colorKeys.Clone(); }
            set { _colorKeys = (GradientColorKey[])value.Clone(); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])_alphaKeys.Clone(); }
            set { _alphaKeys = (GradientAlphaKey[])value.Clone(); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = EvaluateColor(time);
            float a = _alphaKeys[0].alpha;
            for (int i = 0; i < _alphaKeys.Length; i++)
            {
                if (time <= _alphaKeys[i].time)
                {
                    if (i == 0) { a = _alphaKeys[0].alpha; break; }
                    GradientAlphaKey p = _alphaKeys[i - 1], n = _alphaKeys[i];
                    a = Mathf.Lerp(p.alpha, n.alpha, (time - p.time) / Math.Max(1e-6f, n.time - p.time));
                    break;
                }
                a = _alphaKeys[i].alpha;
            }
            c.a = a;
            return c;
        }

        private Color EvaluateColor(float time)
        {
            Color c = _colorKeys[0].color;
            for (int i = 0; i < _colorKeys.Length; i++)
            {
                if (time <= _colorKeys[i].time)
                {
                    if (i == 0) return _colorKeys[0].color;
                    GradientColorKey p = _colorKeys[i - 1], n = _colorKeys[i];
                    return Color.Lerp(p.color, n.color, (time - p.time) / Math.Max(1e-6f, n.time - p.time));
                }
                c = _colorKeys[i].color;
            }
            return c;
        }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Cubemap : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // Only the texture is kept and rect and pivot are dropped, while Unity's sprite keeps
            // both.
            Sprite s = new Sprite();
            s.texture = texture;
            return s;
        }
    }

    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Always gives a new shader with the asked name, even for a name no shader has, where
            // Unity returns null.
            Shader s = new Shader();
            s.name = name;
            return s;
        }
    }

    [Serializable]
    public class Material : Object
    {
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private Dictionary<string, float> _floats = new Dictionary<string, float>();
        private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            _colors = new Dictionary<string, Color>(source._colors);
            _floats = new Dictionary<string, float>(source._floats);
            _textures = new Dictionary<string, Texture>(source._textures);
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetColor(string name, Color value) { _colors[name] = value; }
        public Color GetColor(string name) { Color c; return _colors.TryGetValue(name, out c) ? c : Color.white; }
        /// <summary>
        /// True only for names set on this material, while Unity answers from the properties its
        /// shader declares.
        /// </summary>
        public bool HasProperty(string name) { return _colors.ContainsKey(name) || _floats.ContainsKey(name) || _textures.ContainsKey(name); }
        public void SetFloat(string name, float value) { _floats[name] = value; }
        public float GetFloat(string name) { float f; return _floats.TryGetValue(name, out f) ? f : 0f; }
        public void SetTexture(string name, Texture value) { _textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return _textures.TryGetValue(name, out t) ? t : null; }
    }

    public class Renderer : Component
    {
        private Material[] _sharedMaterials = new Material[] { new Material() };
        private bool _instanced;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set { _sharedMaterials = new Material[] { value }; _instanced = false; }
        }

        public Material[] sharedMaterials
        {
            get { return _sharedMaterials; }
            set { _sharedMaterials = value; _instanced = false; }
        }

        // Reading material(s) gives this renderer its own copies, as in Unity.
        public Material material
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set { _sharedMaterials = new Material[] { value }; _instanced = true; }
        }

        public Material[] materials
        {
            get
            {
                if (!_instanced)
                {
                    Material[] copies = new Material[_sharedMaterials.Length];
                    for (int i = 0; i < copies.Length; i++) copies[i] = _sharedMaterials[i] == null ? null : new Material(_sharedMaterials[i]);
                    _sharedMaterials = copies;
                    _instanced = true;
                }
                return _sharedMaterials;
            }
            set { _sharedMaterials = value; _instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[2];

        public Color startColor { get; set; }
        public Color endColor { get; set; }

        public void SetVertexCount(int count) { Array.Resize(ref _positions, count); }
        public void SetPosition(int index, Vector3 position) { _positions[index] = position; }
        public Vector3 GetPosition(int index) { return _positions[index]; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        /// <summary>
        /// Empty here, while Unity's SetWidth sets the line's start and end widths.
        /// </summary>
        public void SetWidth(float start, float end) { }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }
        public Color backgroundColor { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Velocity is only stored: the frame loop moves no object by it, unlike Unity's physics.
        /// </summary>
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public class Animation : Behaviour { }

    public class RuntimeAnimatorController : Object { }

    // Records what the scripts ask of it: triggers, bools, floats, ints, layer weights and the controller.
    public class Animator : Behaviour
    {
        public readonly List<string> Triggers = new List<string>();
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        private readonly Dictionary<int, float> _layerWeights = new Dictionary<int, float>();
        private readonly HashSet<string> _pendingTriggers = new HashSet<string>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        public void SetTrigger(string name) { Triggers.Add(name); _pendingTriggers.Add(name); }
        public void ResetTrigger(string name) { _pendingTriggers.Remove(name); }
        public bool IsTriggerSet(string name) { return _pendingTriggers.Contains(name); }
        public string LastTrigger { get { return Triggers.Count > 0 ? Triggers[Triggers.Count - 1] : null; } }
        public void SetBool(string name, bool value) { _bools[name] = value; }
        /// <summary>
        /// Any parameter name is accepted and an unknown one reads false, where Unity logs a
        /// warning that the parameter does not exist.
        /// </summary>
        public bool GetBool(string name) { bool b; return _bools.TryGetValue(name, out b) && b; }
        public void SetFloat(string name, float value) { _floats[name] = value; }
        public float GetFloat(string name) { float f; return _floats.TryGetValue(name, out f) ? f : 0f; }
        public void SetInteger(string name, int value) { _ints[name] = value; }
        public int GetInteger(string name) { int i; return _ints.TryGetValue(name, out i) ? i : 0; }
        public void SetLayerWeight(int layer, float weight) { _layerWeights[layer] = weight; }
        /// <summary>
        /// An unset layer reads 0, layer 0 included, whose weight Unity always reports as 1.
        /// </summary>
        public float GetLayerWeight(int layer) { float w; return _layerWeights.TryGetValue(layer, out w) ? w : 0f; }
        /// <summary>
        /// Nothing plays: the state name is only appended to Triggers, so LastTrigger returns it,
        /// while Unity switches to that state.
        /// </summary>
        public void Play(string stateName) { Triggers.Add(stateName); }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = (float)lengthSamples / frequency;
            return clip;
        }
    }

    // A playing source stops after its clip's length in unscaled time (Unity's audio does not follow
    // Time.timeScale), unless it loops.
    public class AudioSource : Behaviour
    {
        private bool _playing;
        private float _startTime;
        private float _pausedAt = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; }
        public AudioClip LastOneShot { get; private set; }

        public bool isPlaying
        {
            get
            {
                // The end time ignores pitch, so a clip stops after its length at any pitch, while
                // Unity at pitch 2 ends it in half that time.
                if (_playing && !loop && (clip == null || Time.unscaledTime - _startTime >= clip.length)) _playing = false;
                return _playing;
            }
        }

        public float time
        {
            get { return _pausedAt >= 0f ? _pausedAt : (_playing ? Time.unscaledTime - _startTime : 0f); }
            set { _startTime = Time.unscaledTime - value; }
        }

        public void Play()
        {
            _playing = true;
            _pausedAt = -1f;
            _startTime = Time.unscaledTime;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            LastOneShot = oneShot;
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            // Only records the clip: volumeScale is ignored and nothing plays, while Unity plays
            // the clip over whatever the source is already playing.
            LastOneShot = oneShot;
        }

        public void Stop()
        {
            _playing = false;
            _pausedAt = -1f;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            _pausedAt = Time.unscaledTime - _startTime;
            _playing = false;
        }

        public void UnPause()
        {
            if (_pausedAt < 0f) return;
            _startTime = Time.unscaledTime - _pausedAt;
            _pausedAt = -1f;
            _playing = true;
        }
    }

    public class ParticleSystem : Component
    {
        private bool _playing;

        public int EmittedCount { get; private set; }
        public bool isPlaying { get { return _playing; } }
        public bool loop { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float startLifetime { get; set; } = 1f;
        public float emissionRate { get; set; }
        public bool enableEmission { get; set; } = true;

        public void Play() { _playing = true; }
        public void Stop() { _playing = false; }
        public void Pause() { _playing = false; }
        public void Clear() { EmittedCount = 0; }
        /// <summary>
        /// Only counts; no particles are made, unlike Unity's Emit.
        /// </summary>
        public void Emit(int count) { EmittedCount += count; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// The draw methods are empty here, while Unity draws these shapes in the editor's views.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public class Skybox : Behaviour
    {
        public Material material { get; set; }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }
}
