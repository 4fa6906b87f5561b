// Stand-in helper (internal): finds a class by simple or full name in the loaded assemblies; see README.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class TypeLookup
    {
        private static readonly Dictionary<string, Type> cache = new Dictionary<string, Type>();

        internal static Type Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            lock (cache)
            {
                Type found;
                if (cache.TryGetValue(name, out found))
                {
                    return found;
                }
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    foreach (Type t in types)
                    {
                        if (t != null && (t.FullName == name || t.Name == name) && !t.IsGenericTypeDefinition)
                        {
                            if (found == null || t.Assembly != typeof(Object).Assembly)
                            {
                                found = t;
                            }
                        }
                    }
                }
                if (found != null)
                {
                    cache[name] = found;
                }
                return found;
            }
        }
    }
}
