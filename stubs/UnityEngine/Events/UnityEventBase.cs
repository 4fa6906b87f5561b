// Stand-in for the Unity engine API (UnityEngine.Events.UnityEventBase), headless; see README.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// Runtime listeners only (serialized persistent calls are not part of the stand-in).
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        private readonly List<Delegate> listeners = new List<Delegate>();

        internal void AddDelegate(Delegate call)
        {
            if (call != null)
            {
                listeners.Add(call);
            }
        }

        internal void RemoveDelegate(Delegate call)
        {
            listeners.RemoveAll(d => d.Equals(call));
        }

        /// A copy, so listeners added or removed while the event runs take effect next time.
        internal Delegate[] Snapshot()
        {
            return listeners.ToArray();
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public int GetPersistentEventCount()
        {
            return 0;
        }
    }
}
