// Stand-in for the Unity engine's by-name message dispatch (internal), headless; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        /// All methods of that name, most derived first, public or not, up the class chain.
        private static MethodInfo[] Find(Type type, string name)
        {
            (Type, string) key = (type, name);
            lock (cache)
            {
                MethodInfo[] result;
                if (cache.TryGetValue(key, out result))
                {
                    return result;
                }
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition)
                        {
                            bool overridden = false;
                            foreach (MethodInfo seen in list)
                            {
                                if (seen.GetBaseDefinition() == m.GetBaseDefinition() || SameSignature(seen, m))
                                {
                                    overridden = true;
                                }
                            }
                            if (!overridden)
                            {
                                list.Add(m);
                            }
                        }
                    }
                }
                result = list.ToArray();
                cache[key] = result;
                return result;
            }
        }

        private static bool SameSignature(MethodInfo a, MethodInfo b)
        {
            ParameterInfo[] pa = a.GetParameters();
            ParameterInfo[] pb = b.GetParameters();
            if (pa.Length != pb.Length)
            {
                return false;
            }
            for (int i = 0; i < pa.Length; i++)
            {
                if (pa[i].ParameterType != pb[i].ParameterType)
                {
                    return false;
                }
            }
            return true;
        }

        internal static bool HasMethod(Type type, string name)
        {
            return Find(type, name).Length > 0;
        }

        private static MethodInfo Pick(MonoBehaviour target, string name, object value, bool hasValue, out object[] args)
        {
            args = null;
            MethodInfo best = null;
            foreach (MethodInfo m in Find(target.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && hasValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                {
                    args = new object[] { value };
                    return m;
                }
                if (ps.Length == 0 && best == null)
                {
                    best = m;
                }
            }
            if (best != null)
            {
                args = Array.Empty<object>();
                return best;
            }
            foreach (MethodInfo m in Find(target.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && value != null)
                {
                    try
                    {
                        args = new object[] { Convert.ChangeType(value, ps[0].ParameterType) };
                        return m;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return null;
        }

        /// Calls a message by name; an exception is logged as Unity does. Returns whether a receiver existed.
        internal static bool Invoke(MonoBehaviour target, string name)
        {
            return Call(target, name, null, false);
        }

        internal static bool Invoke(MonoBehaviour target, string name, object value)
        {
            return Call(target, name, value, true);
        }

        private static bool Call(MonoBehaviour target, string name, object value, bool hasValue)
        {
            object[] args;
            MethodInfo m = Pick(target, name, value, hasValue, out args);
            if (m == null)
            {
                return false;
            }
            object result = null;
            try
            {
                result = m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return true;
            }
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !target.destroyed)
            {
                Coroutines.Start(target, routine);
            }
            return true;
        }

        /// A message to an object that is not a behaviour (ScriptableObject Awake/OnEnable).
        internal static void InvokeOnAsset(object target, string name)
        {
            foreach (MethodInfo m in Find(target.GetType(), name))
            {
                if (m.GetParameters().Length == 0)
                {
                    try
                    {
                        m.Invoke(target, Array.Empty<object>());
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException ?? e);
                    }
                    return;
                }
            }
        }

        internal static IEnumerator InvokeForCoroutine(MonoBehaviour target, string name, object value)
        {
            object[] args;
            MethodInfo m = Pick(target, name, value, value != null, out args);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                return null;
            }
            try
            {
                return (IEnumerator)m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
        }

        /// SendMessage: every MonoBehaviour of the object that has the method.
        internal static bool Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool any = false;
            if (go != null && !go.destroyed && go.activeInHierarchy)
            {
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed)
                    {
                        any |= Call(mb, name, value, hasValue);
                    }
                }
            }
            if (!any && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
            return any;
        }

        /// Calls a message on every live behaviour (OnApplicationFocus and the like).
        internal static void Broadcast(string name, object value, bool hasValue)
        {
            foreach (MonoBehaviour mb in Lifecycle.behaviours.ToArray())
            {
                if (!mb.destroyed && mb.owner != null && mb.owner.activeInHierarchy)
                {
                    if (hasValue)
                    {
                        Invoke(mb, name, value);
                    }
                    else
                    {
                        Invoke(mb, name);
                    }
                }
            }
        }
    }
}
