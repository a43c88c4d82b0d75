// Stands for GoKit (the Go tween engine): Go.to with GoTweenConfig.floatProp, tweening a float property or field by name, run each frame by a Go component made on demand.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// This stub config only records float properties. GoKit's config can also set easing, delay and
/// loops, so every tween here runs once, linearly, with no delay.
/// </summary>
public class GoTweenConfig
{
    internal class FloatProperty
    {
        public string Name;
        public float EndValue;
        public bool IsRelative;
    }

    internal List<FloatProperty> FloatProperties = new List<FloatProperty>();

    // Tweens the float property (or field) called propertyName to endValue, or by endValue when relative.
    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
    {
        FloatProperty property = new FloatProperty();
        property.Name = propertyName;
        property.EndValue = endValue;
        property.IsRelative = isRelative;
        FloatProperties.Add(property);
        return this;
    }
}

/// <summary>
/// Unlike GoKit's GoTween, which the caller can pause, play again or complete, this stub's tween
/// has no public controls. Once started, it runs until it finishes or its target is destroyed.
/// </summary>
public class GoTween
{
    private class Track
    {
        public PropertyInfo Property;
        public FieldInfo Field;
        public float Start;
        public float End;
    }

    private object _target;
    private float _duration;
    private float _elapsed;
    private List<Track> _tracks = new List<Track>();

    internal GoTween(object target, float duration, GoTweenConfig config)
    {
        _target = target;
        _duration = duration;

        Type type = target.GetType();
        BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        for (int i = 0; i < config.FloatProperties.Count; i++)
        {
            GoTweenConfig.FloatProperty wanted = config.FloatProperties[i];
            Track track = new Track();
            track.Property = type.GetProperty(wanted.Name, flags);
            if (track.Property == null || track.Property.PropertyType != typeof(float) || !track.Property.CanRead || !track.Property.CanWrite)
            {
                track.Property = null;
                track.Field = type.GetField(wanted.Name, flags);
                if (track.Field == null || track.Field.FieldType != typeof(float))
                {
                    throw new ArgumentException("GoKit: " + type.Name + " has no float property named " + wanted.Name);
                }
            }
            track.Start = Read(track);
            track.End = wanted.IsRelative ? track.Start + wanted.EndValue : wanted.EndValue;
            _tracks.Add(track);
        }
    }

    // Linear progress (GoKit's default ease); returns false once finished or its target is destroyed.
    internal bool Advance(float deltaTime)
    {
        UnityEngine.Object unityTarget = _target as UnityEngine.Object;
        if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
        {
            return false;
        }

        _elapsed += deltaTime;
        float t = _duration > 0f ? Math.Min(_elapsed / _duration, 1f) : 1f;
        for (int i = 0; i < _tracks.Count; i++)
        {
            Track track = _tracks[i];
            Write(track, t >= 1f ? track.End : track.Start + (track.End - track.Start) * t);
        }
        return t < 1f;
    }

    private float Read(Track track)
    {
        if (track.Property != null)
        {
            return (float)track.Property.GetValue(_target, null);
        }
        return (float)track.Field.GetValue(_target);
    }

    private void Write(Track track, float value)
    {
        if (track.Property != null)
        {
            track.Property.SetValue(_target, value, null);
        }
        else
        {
            track.Field.SetValue(_target, value);
        }
    }
}

public class Go : MonoBehaviour
{
    private static Go _instance;
    private List<GoTween> _tweens = new List<GoTween>();

    // Starts a tween of target's properties over duration seconds of game time.
    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        GoTween tween = new GoTween(target, duration, config);
        Instance._tweens.Add(tween);
        return tween;
    }

    private static Go Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject driver = new GameObject("GoKit");
                DontDestroyOnLoad(driver);
                _instance = driver.AddComponent<Go>();
            }
            return _instance;
        }
    }

    private void Update()
    {
        GoTween[] running = _tweens.ToArray();
        for (int i = 0; i < running.Length; i++)
        {
            if (!running[i].Advance(Time.deltaTime))
            {
                _tweens.Remove(running[i]);
            }
        }
    }
}
