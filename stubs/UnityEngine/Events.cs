// Stand-in for UnityEngine.Events: UnityAction and UnityEvent with persistent (scene-wired) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> persistent = new List<Delegate>();
        [NonSerialized] internal List<Delegate> runtime = new List<Delegate>();

        public void RemoveAllListeners() => runtime.Clear();
        protected IEnumerable<Delegate> Calls() => persistent.Concat(runtime).ToList();

        internal UnityEventBase CloneFor(Dictionary<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var d in persistent)
                copy.persistent.Add(d.Target is Object o && map.TryGetValue(o, out var t) ? Delegate.CreateDelegate(d.GetType(), t, d.Method) : d);
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => runtime.Add(call);
        /// <summary>
        /// Drops only the first matching entry in this stub; Unity removes every runtime listener
        /// with the same target and method.
        /// </summary>
        public void RemoveListener(UnityAction call) { runtime.Remove(call); }
        public void Invoke()
        {
            foreach (UnityAction call in Calls()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => runtime.Add(call);
        public void RemoveListener(UnityAction<T0> call) { runtime.Remove(call); }
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls()) call(arg0);
        }
    }
}
