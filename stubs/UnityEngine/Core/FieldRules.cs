// Stand-in for the Unity engine's serializer field rules (internal), headless; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class FieldRules
    {
        private static readonly Dictionary<Type, FieldInfo[]> serializedCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> copyCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Assembly stubsAssembly = typeof(Object).Assembly;

        internal static bool IsStubType(Type t)
        {
            return t.Assembly == stubsAssembly;
        }

        private static bool IsBaseEngineType(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform)
                || t == typeof(GameObject) || t == typeof(ScriptableObject) || t == typeof(ValueType);
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface)
            {
                return false;
            }
            if (t.IsArray)
            {
                Type e = t.GetElementType();
                return t.GetArrayRank() == 1 && !e.IsArray && !IsList(e) && IsSerializableType(e);
            }
            if (IsList(t))
            {
                Type e = t.GetGenericArguments()[0];
                return !e.IsArray && !IsList(e) && IsSerializableType(e);
            }
            if (t.Assembly == typeof(object).Assembly)
            {
                return false;
            }
            if (t.IsValueType)
            {
                return IsStubType(t) || t.IsDefined(typeof(SerializableAttribute), false);
            }
            return !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsUnitySerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
            {
                return false;
            }
            return IsSerializableType(f.FieldType);
        }

        /// Unity's rule: public or [SerializeField] instance fields, up the class chain.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (serializedCache)
            {
                FieldInfo[] result;
                if (serializedCache.TryGetValue(type, out result))
                {
                    return result;
                }
                List<FieldInfo> list = new List<FieldInfo>();
                List<Type> chain = new List<Type>();
                for (Type t = type; t != null && !IsBaseEngineType(t); t = t.BaseType)
                {
                    chain.Insert(0, t);
                }
                foreach (Type t in chain)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (IsUnitySerialized(f))
                        {
                            list.Add(f);
                        }
                    }
                }
                result = list.ToArray();
                serializedCache[type] = result;
                return result;
            }
        }

        /// Fields copied by Instantiate: Unity's rule for the game's types; every plain field for the stand-ins' own types.
        internal static FieldInfo[] CopiedFields(Type type)
        {
            lock (copyCache)
            {
                FieldInfo[] result;
                if (copyCache.TryGetValue(type, out result))
                {
                    return result;
                }
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && !IsBaseEngineType(t); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (IsStubType(t))
                        {
                            if (!f.IsStatic && !f.IsLiteral && IsSerializableType(f.FieldType))
                            {
                                list.Add(f);
                            }
                        }
                        else if (IsUnitySerialized(f))
                        {
                            list.Add(f);
                        }
                    }
                }
                result = list.ToArray();
                copyCache[type] = result;
                return result;
            }
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType)
            {
                return Activator.CreateInstance(t);
            }
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            object blank = RuntimeHelpers.GetUninitializedObject(t);
            Object o = blank as Object;
            if (o != null)
            {
                o.EnsureId();
            }
            return blank;
        }

        /// What Unity's serializer leaves in a serialized field that holds nothing: empty arrays and lists, "", a blank object.
        internal static object BlankValue(Type t, int depth)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            if (IsList(t))
            {
                return Activator.CreateInstance(t);
            }
            if (t.IsValueType || typeof(Object).IsAssignableFrom(t) || depth >= 4 || !IsSerializableType(t))
            {
                return null;
            }
            object o;
            try
            {
                o = NewInstance(t);
            }
            catch (Exception)
            {
                return null;
            }
            FillBlanks(o, depth + 1);
            return o;
        }

        internal static void FillBlanks(object o, int depth)
        {
            foreach (FieldInfo f in SerializedFields(o.GetType()))
            {
                if (f.GetValue(o) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    object blank = BlankValue(f.FieldType, depth);
                    if (blank != null)
                    {
                        f.SetValue(o, blank);
                    }
                }
            }
        }

        /// Copies a serialized value as Unity's Instantiate does: references to objects of the copied tree are remapped.
        internal static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Object uo = value as Object;
            if (uo != null || value is Object)
            {
                Object mapped;
                if (!ReferenceEquals(uo, null) && map != null && map.TryGetValue(uo, out mapped))
                {
                    return mapped;
                }
                return value;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string)
            {
                return value;
            }
            if (depth > 10)
            {
                return null;
            }
            if (t.IsArray)
            {
                Array src = (Array)value;
                Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    dst.SetValue(CopyValue(src.GetValue(i), map, depth + 1), i);
                }
                return dst;
            }
            if (IsList(t))
            {
                IList src = (IList)value;
                IList dst = (IList)Activator.CreateInstance(t);
                foreach (object item in src)
                {
                    dst.Add(CopyValue(item, map, depth + 1));
                }
                return dst;
            }
            if (t.IsValueType)
            {
                return value;
            }
            object copy;
            try
            {
                copy = NewInstance(t);
            }
            catch (Exception)
            {
                return value;
            }
            CopyFields(value, copy, SerializedFields(t), map, depth + 1);
            return copy;
        }

        internal static void CopyFields(object src, object dst, FieldInfo[] fields, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in fields)
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
            }
        }
    }
}
