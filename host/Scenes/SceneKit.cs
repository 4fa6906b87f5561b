// What the scene builders share: making an object with its component, and setting the serialized
// references a scene file would hold.
using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class SceneKit
{
    /// A new object named after its component, under the parent when one is given.
    public static T Make<T>(string name = null, Component parent = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// Sets a serialized field (public or private, declared on the type or a base) by name.
    public static T Set<T>(this T target, string field, object value) where T : class
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                f.SetValue(target, value);
                return target;
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    public static T Get<T>(this object target, string field)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return (T)f.GetValue(target);
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
