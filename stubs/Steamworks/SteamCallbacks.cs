// Stands for Steamworks.NET's Callback<T>, CallResult<T> and their dispatcher: results wait in a queue until SteamAPI.RunCallbacks delivers them.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    internal static class CallbackDispatcher
    {
        // A finished asynchronous call (CallResult) or a broadcast event (Callback).
        private class Pending
        {
            public ulong Call;
            public object Payload;
        }

        private static ulong _lastCall;
        private static List<Pending> _queue = new List<Pending>();
        private static Dictionary<ulong, Action<object>> _waitingResults = new Dictionary<ulong, Action<object>>();
        private static Dictionary<Type, List<Action<object>>> _listeners = new Dictionary<Type, List<Action<object>>>();

        // Registers a finished call whose result is delivered on the next RunCallbacks.
        public static SteamAPICall_t CompleteCall(object result)
        {
            // A call's result is ready as soon as the call is made, whereas Steam answers later
            // from its servers; the result still reaches its CallResult only through a later
            // SteamAPI.RunCallbacks.
            _lastCall++;
            Pending pending = new Pending();
            pending.Call = _lastCall;
            pending.Payload = result;
            _queue.Add(pending);
            return new SteamAPICall_t(_lastCall);
        }

        // Queues an event for every Callback<T> of its type.
        public static void Post(object callback)
        {
            Pending pending = new Pending();
            pending.Call = 0;
            pending.Payload = callback;
            _queue.Add(pending);
        }

        public static void WaitFor(ulong call, Action<object> deliver)
        {
            _waitingResults[call] = deliver;
        }

        public static void StopWaiting(ulong call)
        {
            _waitingResults.Remove(call);
        }

        public static void Listen(Type type, Action<object> deliver)
        {
            List<Action<object>> list;
            if (!_listeners.TryGetValue(type, out list))
            {
                list = new List<Action<object>>();
                _listeners[type] = list;
            }
            list.Add(deliver);
        }

        // Delivers what was queued before this call; anything queued by the handlers waits for the next one.
        public static void Run()
        {
            List<Pending> batch = _queue;
            _queue = new List<Pending>();
            for (int i = 0; i < batch.Count; i++)
            {
                Pending pending = batch[i];
                if (pending.Call != 0)
                {
                    Action<object> deliver;
                    if (_waitingResults.TryGetValue(pending.Call, out deliver))
                    {
                        _waitingResults.Remove(pending.Call);
                        deliver(pending.Payload);
                    }
                }
                else
                {
                    List<Action<object>> list;
                    if (_listeners.TryGetValue(pending.Payload.GetType(), out list))
                    {
                        Action<object>[] copy = list.ToArray();
                        for (int j = 0; j < copy.Length; j++)
                        {
                            copy[j](pending.Payload);
                        }
                    }
                }
            }
        }

        // Forgets every queued result, waiting call result and listener.
        public static void Clear()
        {
            _queue = new List<Pending>();
            _waitingResults.Clear();
            _listeners.Clear();
        }

        // A handler whose object has been destroyed (Unity null) is not called any more.
        public static bool IsDead(Delegate handler)
        {
            if (handler == null)
            {
                return true;
            }
            UnityEngine.Object owner = handler.Target as UnityEngine.Object;
            return !ReferenceEquals(owner, null) && owner == null;
        }
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private DispatchDelegate _func;

        private Callback(DispatchDelegate func)
        {
            _func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>(func);
            CallbackDispatcher.Listen(typeof(T), callback.Deliver);
            return callback;
        }

        private void Deliver(object payload)
        {
            if (!CallbackDispatcher.IsDead(_func))
            {
                _func((T)payload);
            }
        }
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate _func;
        private ulong _call;

        private CallResult(APIDispatchDelegate func)
        {
            _func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T>(func);
        }

        // Waits for hAPICall's result, replacing the call this object waited for before (as Steamworks.NET does).
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
            {
                _func = func;
            }
            if (_call != 0)
            {
                CallbackDispatcher.StopWaiting(_call);
            }
            _call = hAPICall.m_SteamAPICall;
            if (_call != 0)
            {
                CallbackDispatcher.WaitFor(_call, Deliver);
            }
        }

        private void Deliver(object payload)
        {
            _call = 0;
            if (!CallbackDispatcher.IsDead(_func))
            {
                // bIOFailure is always false in this stub, whereas Steamworks.NET passes true when
                // the call could not reach Steam.
                _func((T)payload, false);
            }
        }
    }
}
