// Stands for iTween (the tweening library): MoveTo, PutOnPath, RotateBy, ValueTo, FadeTo, Stop, run by an iTween component on the target that the engine's frames update.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private const float DefaultTime = 1f;

    private string _type;            // "move", "rotate", "value", "color"
    private string _method;          // "to", "by"
    private Hashtable _args;
    private float _time;
    private float _delay;
    private string _easeType;
    private bool _isLocal;

    private bool _hasStarted;
    private bool _isRunning;
    private bool _disposed;
    private float _runningTime;
    private float _eased;

    // Start and end of what is tweened (position, rotation amount in degrees, value), taken when the tween starts.
    private Vector3 _from;
    private Vector3 _to;
    private Vector3 _lastRotation;
    private float _fromValue;
    private float _toValue;
    private List<Renderer> _renderers;
    private List<float> _fromAlphas;

    #region Public API
    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        Hashtable hashTable = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2)
        {
            hashTable.Add(args[i], args[i + 1]);
        }
        return hashTable;
    }

    // Keys: position (Vector3), time or speed (units per second), delay, islocal, easetype, oncomplete, oncompletetarget.
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "move", "to");
    }

    // Keys: x, y, z (turns: 1 = 360 degrees, in the object's own space), time, delay, easetype, oncomplete, oncompletetarget.
    public static void RotateBy(GameObject target, Hashtable args)
    {
        Launch(target, args, "rotate", "by");
    }

    // Keys: from, to (floats), time, delay, easetype, onupdate (receives the value), onupdatetarget, oncomplete, oncompletetarget.
    public static void ValueTo(GameObject target, Hashtable args)
    {
        args = Clean(args);
        if (!args.Contains("onupdate") || !args.Contains("from") || !args.Contains("to"))
        {
            Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
            return;
        }
        Launch(target, args, "value", "to");
    }

    // Fades the alpha of the material colour of the target's renderers and its children's.
    public static void FadeTo(GameObject target, float alpha, float time)
    {
        Launch(target, Hash("alpha", alpha, "time", time), "color", "to");
    }

    // Places the target at percent (0..1) of the curve through path, in world space.
    public static void PutOnPath(GameObject target, Vector3[] path, float percent)
    {
        target.transform.position = PointOnPath(path, percent);
    }

    // Stops every tween on the target.
    public static void Stop(GameObject target)
    {
        iTween[] tweens = target.GetComponents<iTween>();
        for (int i = 0; i < tweens.Length; i++)
        {
            tweens[i].Dispose();
        }
    }
    #endregion

    #region Tween
    private static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        if (target == null)
        {
            return;
        }
        args = Clean(args);

        iTween tween = target.AddComponent<iTween>();
        tween._type = type;
        tween._method = method;
        tween._args = args;
        tween._time = args.Contains("time") ? ToFloat(args["time"]) : DefaultTime;
        tween._delay = args.Contains("delay") ? ToFloat(args["delay"]) : 0f;
        tween._isLocal = args.Contains("islocal") && (bool)args["islocal"];
        tween._easeType = args.Contains("easetype") ? args["easetype"].ToString() : "easeOutExpo";
    }

    // Keys in lower case, numbers as floats, as iTween reads them.
    private static Hashtable Clean(Hashtable args)
    {
        Hashtable clean = new Hashtable(args.Count);
        foreach (DictionaryEntry item in args)
        {
            object value = item.Value;
            if (value is int || value is double || value is long)
            {
                value = Convert.ToSingle(value);
            }
            clean[item.Key.ToString().ToLowerInvariant()] = value;
        }
        return clean;
    }

    private static float ToFloat(object value)
    {
        return Convert.ToSingle(value);
    }

    private void Update()
    {
        if (_disposed)
        {
            return;
        }

        // Always scaled time. iTween can run on unscaled time when the ignoretimescale key is set,
        // but this stub never reads it, so here a tween halts while Time.timeScale is 0.
        float deltaTime = Time.deltaTime;
        if (!_hasStarted)
        {
            if (_delay > 0f)
            {
                _delay -= deltaTime;
                if (_delay > 0f)
                {
                    return;
                }
            }
            TweenStart();
            if (_disposed)
            {
                return;
            }
        }

        _runningTime += deltaTime;
        float percentage = _time > 0f ? Math.Min(_runningTime / _time, 1f) : 1f;
        if (percentage < 1f)
        {
            _eased = Ease(percentage);
            Apply(_eased);
            CallBack("onupdate");
        }
        else
        {
            TweenComplete();
        }
    }

    private void TweenStart()
    {
        _hasStarted = true;
        if (ConflictCheck())
        {
            return;
        }
        GenerateTargets();
        _isRunning = true;
    }

    // As iTween: a running tween of the same kind on this object gives way to the newer one, unless both
    // have the same arguments, in which case the newer one is dropped. Value tweens never conflict.
    private bool ConflictCheck()
    {
        iTween[] tweens = GetComponents<iTween>();
        for (int i = 0; i < tweens.Length; i++)
        {
            iTween item = tweens[i];
            if (item == this || item._disposed)
            {
                continue;
            }
            if (item._type == "value")
            {
                return false;
            }
            if (item._isRunning && item._type == _type && item._method == _method)
            {
                if (SameArguments(item._args, _args))
                {
                    Dispose();
                    return true;
                }
                item.Dispose();
                return false;
            }
        }
        return false;
    }

    private static bool SameArguments(Hashtable a, Hashtable b)
    {
        if (a.Count != b.Count)
        {
            return false;
        }
        foreach (DictionaryEntry entry in b)
        {
            if (!a.Contains(entry.Key))
            {
                return false;
            }
            object value = a[entry.Key];
            if (value == null ? entry.Value != null : !value.Equals(entry.Value))
            {
                return false;
            }
        }
        return true;
    }

    private void GenerateTargets()
    {
        if (_type == "move")
        {
            _from = _isLocal ? transform.localPosition : transform.position;
            _to = _args.Contains("position") ? (Vector3)_args["position"] : _from;
            if (_args.Contains("speed"))
            {
                float distance = Vector3.Distance(_from, _to);
                _time = distance > 0f ? distance / ToFloat(_args["speed"]) : 0f;
            }
        }
        else if (_type == "rotate")
        {
            _from = Vector3.zero;
            _to = new Vector3(AxisArg("x"), AxisArg("y"), AxisArg("z")) * 360f;
            _lastRotation = Vector3.zero;
            if (_args.Contains("speed"))
            {
                float degrees = _to.magnitude;
                _time = degrees > 0f ? degrees / ToFloat(_args["speed"]) : 0f;
            }
        }
        else if (_type == "value")
        {
            _fromValue = ToFloat(_args["from"]);
            _toValue = ToFloat(_args["to"]);
        }
        else if (_type == "color")
        {
            _renderers = new List<Renderer>();
            _fromAlphas = new List<float>();
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                _renderers.Add(renderers[i]);
                // Only a renderer's first material is read and faded. iTween fades every material
                // of each renderer.
                _fromAlphas.Add(renderers[i].material.color.a);
            }
            _toValue = _args.Contains("alpha") ? ToFloat(_args["alpha"]) : 0f;
        }
    }

    private float AxisArg(string axis)
    {
        return _args.Contains(axis) ? ToFloat(_args[axis]) : 0f;
    }

    // t is the eased progress (1 at the end).
    private void Apply(float t)
    {
        if (_type == "move")
        {
            Vector3 position = _from + (_to - _from) * t;
            if (_isLocal)
            {
                transform.localPosition = position;
            }
            else
            {
                transform.position = position;
            }
        }
        else if (_type == "rotate")
        {
            Vector3 rotation = _from + (_to - _from) * t;
            transform.Rotate(rotation - _lastRotation);
            _lastRotation = rotation;
        }
        else if (_type == "color")
        {
            for (int i = 0; i < _renderers.Count; i++)
            {
                if (_renderers[i] == null)
                {
                    continue;
                }
                Color color = _renderers[i].material.color;
                color.a = _fromAlphas[i] + (_toValue - _fromAlphas[i]) * t;
                _renderers[i].material.color = color;
            }
        }
    }

    private void TweenComplete()
    {
        _isRunning = false;
        _eased = 1f;
        Apply(1f);
        if (_type == "value")
        {
            CallBack("onupdate");
        }
        // Always disposed at the end. iTween restarts the tween instead when looptype is loop or
        // pingPong, a key this stub never reads.
        Dispose();
        CallBack("oncomplete");
    }

    // onupdate of a value tween receives the current value; other callbacks receive their "...params" if given.
    private void CallBack(string callbackType)
    {
        if (!_args.Contains(callbackType))
        {
            return;
        }
        string methodName = _args[callbackType] as string;
        if (methodName == null)
        {
            return;
        }

        GameObject target = gameObject;
        if (_args.Contains(callbackType + "target"))
        {
            target = _args[callbackType + "target"] as GameObject;
        }
        if (target == null)
        {
            return;
        }

        if (callbackType == "onupdate" && _type == "value")
        {
            float value = _eased >= 1f ? _toValue : _fromValue + (_toValue - _fromValue) * _eased;
            target.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
        else if (_args.Contains(callbackType + "params"))
        {
            target.SendMessage(methodName, _args[callbackType + "params"], SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            target.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void Dispose()
    {
        _disposed = true;
        _isRunning = false;
        Destroy(this);
    }
    #endregion

    #region Easing and paths
    /// <summary>
    /// Only "linear" and "easeOutExpo" are recognised, and any other ease type logs a warning and
    /// runs as easeOutExpo. iTween has its full set of curves, such as easeInOutSine, spring and
    /// bounce.
    /// </summary>
    private float Ease(float t)
    {
        switch (_easeType.ToLowerInvariant())
        {
            case "linear":
                return t;
            case "easeoutexpo":
                return 1f - (float)Math.Pow(2.0, -10.0 * t);
        }
        Debug.LogWarning("iTween: unsupported easetype " + _easeType + ", using easeOutExpo.");
        _easeType = "easeOutExpo";
        return 1f - (float)Math.Pow(2.0, -10.0 * t);
    }

    // Catmull-Rom curve through the points, with a mirrored point added at each end (a closed path wraps).
    private static Vector3 PointOnPath(Vector3[] path, float t)
    {
        if (path.Length == 1)
        {
            return path[0];
        }

        Vector3[] points = new Vector3[path.Length + 2];
        Array.Copy(path, 0, points, 1, path.Length);
        points[0] = points[1] + (points[1] - points[2]);
        points[points.Length - 1] = points[points.Length - 2] + (points[points.Length - 2] - points[points.Length - 3]);
        if (points[1] == points[points.Length - 2])
        {
            points[0] = points[points.Length - 3];
            points[points.Length - 1] = points[2];
        }

        int sections = points.Length - 3;
        int current = Math.Min((int)Math.Floor(t * sections), sections - 1);
        if (current < 0)
        {
            current = 0;
        }
        float u = t * sections - current;
        Vector3 a = points[current];
        Vector3 b = points[current + 1];
        Vector3 c = points[current + 2];
        Vector3 d = points[current + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
            + (2f * a - 5f * b + 4f * c - d) * (u * u)
            + (-a + c) * u
            + 2f * b);
    }
    #endregion
}
