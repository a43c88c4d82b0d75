// Stand-in for the Unity engine: the player loop (lifecycle messages, coroutines, Invoke, deferred
// Destroy, Instantiate's cloning, scene loads and trigger contacts) that the host drives frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        private static readonly List<Object> _objects = new List<Object>();
        private static readonly List<Component> _pending = new List<Component>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        private static HashSet<KeyValuePair<Collider, Collider>> _contacts = new HashSet<KeyValuePair<Collider, Collider>>();
        private static int _seq;
        internal static int _deferDepth;

        private class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Repeat;
        }

        internal static List<Object> All
        {
            get { return _objects; }
        }

        internal static void Clear()
        {
            foreach (Object o in _objects) o._destroyed = true;
            _objects.Clear();
            _pending.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _destroyQueue.Clear();
            _contacts.Clear();
            _deferDepth = 0;
        }

        #region Objects

        internal static int Register(GameObject go)
        {
            _objects.Add(go);
            return ++_seq;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c._gameObject = go;
            go._components.Add(c);
            _objects.Add(c);
        }

        internal static IEnumerable<Object> LiveObjects(Type type)
        {
            foreach (Object o in _objects.ToArray())
            {
                if (o._destroyed || !type.IsInstanceOfType(o)) continue;
                Component c = o as Component;
                if (c != null && !c.gameObject.activeInHierarchy) continue;
                GameObject go = o as GameObject;
                if (go != null && !go.activeInHierarchy) continue;
                yield return o;
            }
        }

        // A new component is woken at once, or, while a scene or a host build is made, after every object is made.
        internal static void Woken(Component c)
        {
            if (_deferDepth > 0) _pending.Add(c);
            else Wake(c);
        }

        internal static void Build(Action build)
        {
            _deferDepth++;
            try
            {
                build();
            }
            finally
            {
                _deferDepth--;
            }
            if (_deferDepth > 0) return;
            List<Component> woken = new List<Component>(_pending);
            _pending.Clear();
            List<Type> order = Host.ExecutionOrder;
            woken.Sort(delegate (Component a, Component b)
            {
                int oa = Rank(order, a), ob = Rank(order, b);
                if (oa != ob) return oa.CompareTo(ob);
                return a.GetInstanceID().CompareTo(b.GetInstanceID());
            });
            foreach (Component c in woken) Wake(c);
        }

        private static int Rank(List<Type> order, Component c)
        {
            for (int i = 0; i < order.Count; i++)
                if (order[i].IsInstanceOfType(c)) return i;
            return order.Count;
        }

        private static bool IsEnabled(Component c)
        {
            Behaviour b = c as Behaviour;
            return b == null || b._enabled;
        }

        private static void Wake(Component c)
        {
            if (c._destroyed || c._awakened || !c.gameObject.activeInHierarchy || _pending.Contains(c)) return;
            c._awakened = true;
            CallMessage(c, "Awake", null, false);
            if (!c._destroyed && IsEnabled(c) && c.gameObject.activeInHierarchy) Enable(c);
        }

        private static void Enable(Component c)
        {
            if (c._enabledCalled) return;
            c._enabledCalled = true;
            CallMessage(c, "OnEnable", null, false);
        }

        private static void Disable(Component c)
        {
            if (!c._enabledCalled) return;
            c._enabledCalled = false;
            CallMessage(c, "OnDisable", null, false);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b._awakened || !b.gameObject.activeInHierarchy) return;
            if (b._enabled) Enable(b);
            else Disable(b);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            List<Component> all = new List<Component>();
            CollectComponents(go, all);
            foreach (Component c in all)
            {
                if (c._destroyed) continue;
                if (nowActive)
                {
                    if (!c.gameObject.activeInHierarchy) continue;
                    if (!c._awakened) Wake(c);
                    else if (IsEnabled(c)) Enable(c);
                }
                else
                {
                    Disable(c);
                    StopCoroutines(c as MonoBehaviour, null, null);
                }
            }
        }

        private static void CollectComponents(GameObject go, List<Component> list)
        {
            list.AddRange(go._components);
            foreach (Transform child in go.transform._children.ToArray())
                CollectComponents(child.gameObject, list);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform._children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component c in go._components.ToArray())
                    DestroyComponent(c);
                if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
                go._destroyed = true;
                _objects.Remove(go);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                DestroyComponent(comp);
                comp.gameObject._components.Remove(comp);
                return;
            }
            obj._destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            Disable(c);
            StopCoroutines(c as MonoBehaviour, null, null);
            CancelInvoke(c as MonoBehaviour, null);
            if (c._awakened) CallMessage(c, "OnDestroy", null, false);
            c._destroyed = true;
            _objects.Remove(c);
        }

        #endregion

        #region Messages

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (_methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (candidate.Name == name && candidate.GetParameters().Length <= 1) { m = candidate; break; }
            }
            _methods[key] = m;
            return m;
        }

        // Calls a message by name, as Unity does; an exception is logged and the frame goes on.
        internal static bool CallMessage(Component c, string name, object arg, bool passArg)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 1 ? new object[] { arg } : new object[0];
            try
            {
                object result = m.Invoke(c, args);
                IEnumerator routine = result as IEnumerator;
                MonoBehaviour mb = c as MonoBehaviour;
                if (routine != null && mb != null) StartCoroutine(mb, routine, null);
            }
            catch (TargetInvocationException e)
            {
                Host.ReportException(e.InnerException);
            }
            return true;
        }

        internal static IEnumerator CallCoroutineMethod(MonoBehaviour owner, string name, object arg)
        {
            MethodInfo m = FindMethod(owner.GetType(), name);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            try
            {
                return m.Invoke(owner, m.GetParameters().Length == 1 ? new object[] { arg } : new object[0]) as IEnumerator;
            }
            catch (TargetInvocationException e)
            {
                Host.ReportException(e.InnerException);
                return null;
            }
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName, IEnumerator routine)
        {
            if (owner == null) return;
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co._owner != owner) continue;
                if (methodName != null && co._methodName != methodName) continue;
                if (routine != null && co._routine != routine) continue;
                co._finished = true;
                _coroutines.Remove(co);
            }
        }

        internal static void Step(Coroutine co)
        {
            if (co._finished) return;
            bool more;
            try
            {
                more = co._routine.MoveNext();
            }
            catch (Exception e)
            {
                Host.ReportException(e);
                more = false;
            }
            if (co._finished) return;
            if (!more)
            {
                Finish(co);
                return;
            }
            object y = co._routine.Current;
            // Any value not matched below, WaitForFixedUpdate included, resumes on the next frame,
            // while Unity resumes WaitForFixedUpdate after the next FixedUpdate.
            co._kind = Coroutine.Wait.FRAME;
            co._resumeFrame = Time.frameCount + 1;
            if (y is WaitForSeconds)
            {
                co._kind = Coroutine.Wait.TIME;
                co._resumeTime = Time.time + ((WaitForSeconds)y)._seconds;
            }
            else if (y is WaitForEndOfFrame) co._kind = Coroutine.Wait.END_OF_FRAME;
            else if (y is AsyncOperation)
            {
                co._kind = Coroutine.Wait.ASYNC;
                co._async = (AsyncOperation)y;
            }
            else if (y is IEnumerator || y is Coroutine)
            {
                Coroutine child = y as Coroutine ?? StartCoroutine(co._owner, (IEnumerator)y, null);
                if (child != null && !child._finished)
                {
                    co._kind = Coroutine.Wait.CHILD;
                    child._waiter = co;
                }
            }
        }

        private static void Finish(Coroutine co)
        {
            co._finished = true;
            _coroutines.Remove(co);
            if (co._waiter != null && !co._waiter._finished && co._waiter._kind == Coroutine.Wait.CHILD) Step(co._waiter);
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co._finished) continue;
                bool ready;
                switch (co._kind)
                {
                    case Coroutine.Wait.FRAME: ready = !endOfFrame && Time.frameCount >= co._resumeFrame; break;
                    case Coroutine.Wait.TIME: ready = !endOfFrame && Time.time >= co._resumeTime; break;
                    case Coroutine.Wait.END_OF_FRAME: ready = endOfFrame; break;
                    case Coroutine.Wait.ASYNC: ready = !endOfFrame && co._async.isDone; break;
                    default: ready = false; break;
                }
                if (ready) Step(co);
            }
        }

        #endregion

        #region Invoke

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            _invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.time + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            if (owner == null) return;
            _invokes.RemoveAll(delegate (InvokeEntry e) { return e.Owner == owner && (method == null || e.Method == method); });
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return _invokes.Exists(delegate (InvokeEntry e) { return e.Owner == owner && e.Method == method; });
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in _invokes.ToArray())
            {
                if (Time.time < e.Time || !_invokes.Contains(e)) continue;
                if (e.Repeat > 0f) e.Time += e.Repeat;
                else _invokes.Remove(e);
                // A name with no matching method is skipped silently, while Unity logs an error
                // that the Invoke couldn't be called.
                if (e.Owner != null && e.Owner.isActiveAndEnabled) CallMessage(e.Owner, e.Method, null, false);
            }
        }

        #endregion

        #region Frame

        // The behaviours in the host's script execution order, then in the order made.
        private static List<MonoBehaviour> Ordered()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (Object o in _objects)
            {
                MonoBehaviour mb = o as MonoBehaviour;
                if (mb != null) list.Add(mb);
            }
            List<Type> order = Host.ExecutionOrder;
            if (order.Count == 0) return list;
            List<MonoBehaviour> sorted = new List<MonoBehaviour>();
            for (int rank = 0; rank <= order.Count; rank++)
                foreach (MonoBehaviour mb in list)
                    if (Rank(order, mb) == rank) sorted.Add(mb);
            return sorted;
        }

        private static void Broadcast(List<MonoBehaviour> behaviours, string message)
        {
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb._destroyed || !mb._started || !mb.isActiveAndEnabled) continue;
                CallMessage(mb, message, null, false);
            }
        }

        internal static void Frame(float dt)
        {
            Time.Advance(dt);
            Input.BeginFrame();
            List<MonoBehaviour> behaviours = Ordered();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb._destroyed || mb._started || !mb._awakened || !mb.isActiveAndEnabled) continue;
                mb._started = true;
                CallMessage(mb, "Start", null, false);
            }
            // FixedUpdate runs once per frame whatever dt is, where Unity runs it zero or more
            // times a frame at its fixed timestep.
            Broadcast(behaviours, "FixedUpdate");
            RaiseTriggers();
            Broadcast(behaviours, "Update");
            ResumeCoroutines(false);
            RunInvokes();
            Broadcast(Ordered(), "LateUpdate");
            ResumeCoroutines(true);
            foreach (KeyValuePair<Object, float> d in _destroyQueue.ToArray())
            {
                if (d.Value > Time.time) continue;
                _destroyQueue.Remove(d);
                DestroyNow(d.Key);
            }
            SceneLoader.EndOfFrame();
        }

        #endregion

        #region Triggers

        // The physics step, triggers only: two active colliders that come to overlap raise OnTriggerEnter on the
        // scripts of both objects, then OnTriggerStay each step while they still overlap.
        private static void RaiseTriggers()
        {
            List<Collider> colliders = new List<Collider>();
            foreach (Object o in _objects)
            {
                Collider c = o as Collider;
                if (c != null && c.enabled && c.gameObject.activeInHierarchy) colliders.Add(c);
            }
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Any two overlapping colliders count here, triggers or not and with no
                    // Rigidbody, while Unity sends trigger messages only when at least one
                    // collider is a trigger and at least one has a Rigidbody.
                    if (a.gameObject == b.gameObject || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy || !Overlap(a, b)) continue;
                    KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(a, b);
                    string message = _contacts.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
                    now.Add(pair);
                    SendTrigger(a, message, b);
                    SendTrigger(b, message, a);
                }
            }
            // A pair that stops overlapping just drops out of the contacts: no OnTriggerExit is
            // sent, unlike Unity.
            _contacts = now;
        }

        private static void SendTrigger(Collider target, string message, Collider other)
        {
            foreach (Component c in target.gameObject._components.ToArray())
                if (c is MonoBehaviour && !c._destroyed && c.gameObject.activeInHierarchy) CallMessage(c, message, other, true);
        }

        private static bool Overlap(Collider a, Collider b)
        {
            Vector3 ca, ea, cb, eb;
            WorldBox(a, out ca, out ea);
            WorldBox(b, out cb, out eb);
            return Mathf.Abs(ca.x - cb.x) < ea.x + eb.x && Mathf.Abs(ca.y - cb.y) < ea.y + eb.y && Mathf.Abs(ca.z - cb.z) < ea.z + eb.z;
        }

        // The collider's box in the world from its object's position and scale and its size or radius (rotation aside).
        private static void WorldBox(Collider c, out Vector3 centre, out Vector3 extents)
        {
            Vector3 scale = c.transform.lossyScale;
            scale = new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));
            BoxCollider box = c as BoxCollider;
            SphereCollider sphere = c as SphereCollider;
            centre = box != null ? c.transform.TransformPoint(box.center) : c.transform.position;
            // A sphere tests as an axis-aligned cube whose half-size is its radius times the
            // largest scale, while Unity tests a true sphere.
            if (box != null) extents = Vector3.Scale(box.size, scale) * 0.5f;
            else if (sphere != null) extents = Vector3.one * (sphere.radius * Mathf.Max(scale.x, Mathf.Max(scale.y, scale.z)));
            else extents = scale * 0.5f;
        }

        #endregion

        #region Instantiate

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Component comp = original as Component;
            GameObject source = comp != null ? comp.gameObject : original as GameObject;
            // Any Object other than a GameObject, Component or Material comes back as the same
            // instance, while Unity's Instantiate makes a copy.
            if (source == null) return (Object)CloneValue(original, new Dictionary<object, object>());
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject clone = null;
            // The clone's components are woken once all of it is made, as after a scene load.
            Build(delegate
            {
                clone = CloneHierarchy(source, map);
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
                clone.name = source.name + "(Clone)";
                clone.transform._localPosition = position.HasValue ? position.Value : source.transform.position;
                clone.transform._localRotation = rotation.HasValue ? rotation.Value : source.transform.rotation;
            });
            return comp != null ? (Object)map[comp] : clone;
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go._activeSelf = source._activeSelf;
            map[source] = go;
            Transform st = source.transform, t = go.transform;
            map[st] = t;
            t._localPosition = st._localPosition;
            t._localRotation = st._localRotation;
            t._localScale = st._localScale;
            for (int i = 1; i < source._components.Count; i++)
            {
                Component sc = source._components[i];
                Component c = (Component)Activator.CreateInstance(sc.GetType(), true);
                Behaviour sb = sc as Behaviour;
                if (sb != null) ((Behaviour)c)._enabled = sb._enabled;
                Attach(go, c);
                map[sc] = c;
            }
            foreach (Transform child in st._children)
            {
                GameObject cc = CloneHierarchy(child.gameObject, map);
                cc.transform._parent = t;
                t._children.Add(cc.transform);
            }
            foreach (Component c in go._components)
                if (!(c is Transform)) _pending.Add(c);
            return go;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && f.FieldType.IsValueType) continue;
                    // Every instance field is copied, private fields without SerializeField and
                    // NonSerialized fields included, while Unity's Instantiate copies only
                    // serialized fields.
                    f.SetValue(target, CloneValue(f.GetValue(source), map));
                }
            }
        }

        // References inside the cloned hierarchy point at the clones; lists, arrays and plain
        // serializable objects are copied; other objects are shared, as Unity's serializer does.
        private static object CloneValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            object mapped;
            if (map.TryGetValue(value, out mapped)) return mapped;
            Type type = value.GetType();
            // A listener wired to an object inside the cloned hierarchy calls the clone, as Unity's persistent calls do.
            Delegate call = value as Delegate;
            if (call != null && call.Target != null && map.TryGetValue(call.Target, out mapped))
                return Delegate.CreateDelegate(type, mapped, call.Method);
            if (type.IsPrimitive || value is string || type.IsEnum || value is Delegate) return value;
            if (value is Object && !(value is Material)) return value;
            if (type.IsValueType) return value;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                foreach (object item in (IList)value) list.Add(CloneValue(item, map));
                return list;
            }
            if ((type.Attributes & TypeAttributes.Serializable) == 0 && !(value is Material) && !(value is Events.UnityEventBase)) return value;
            object obj = Activator.CreateInstance(type, true);
            map[value] = obj;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((!f.IsInitOnly || !f.FieldType.IsValueType) && !f.IsNotSerialized)
                        f.SetValue(obj, CloneValue(f.GetValue(value), map));
            return obj;
        }

        #endregion
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { FRAME, TIME, END_OF_FRAME, ASYNC, CHILD }

        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        internal readonly string _methodName;
        internal bool _finished;
        internal Wait _kind;
        internal int _resumeFrame;
        internal float _resumeTime;
        internal AsyncOperation _async;
        internal Coroutine _waiter;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            _owner = owner;
            _routine = routine;
            _methodName = methodName;
        }

        internal void Stop()
        {
            Engine.StopCoroutines(_owner, null, _routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool _done;
        internal float _progress;

        public bool isDone
        {
            get { return _done; }
        }

        public float progress
        {
            get { return _progress; }
        }

        /// <summary>
        /// Defaults to false here, while Unity's AsyncOperation starts with it true.
        /// </summary>
        public bool allowSceneActivation { get; set; }

        public int priority { get; set; }
    }
}
