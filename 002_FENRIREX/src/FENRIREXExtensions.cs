/*
 * Scene-tree search and rectangle helpers. The name searches walk descendants depth-first, testing
 * each child and then its subtree before its next sibling, and return the first hit.
 * FindChildrenWithComponent collects every descendant holding a component. IsChildOf climbs parent
 * links, and Rect.Contains classifies overlap by counting the other rect's edges that fall within
 * bounds.
 */
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;

public static class FENRIREXExtensions 
{
    public static GameObject FindChildWithName(Transform transform, string childName)
    {
        return FindChildWithNameInternal(transform, childName);
    }

    public static T FindChildWithName<T>(Transform transform, string childName) where T : Component
    {
        return FindChildWithNameInternal<T>(transform, childName);
    }

    /// <summary>
    /// The starting transform is never tested itself. A match deep under an earlier child wins over
    /// a later, shallower sibling. A null parent gives null.
    /// </summary>
    private static GameObject FindChildWithNameInternal(Transform parent, string childName)
    {
        if (parent == null) return null;

        foreach (Transform child in parent)
        {
            if (child.name == childName)
            {
                return child.gameObject;
            }
            GameObject found = FindChildWithNameInternal(child, childName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// A name match counts only if that object also has a T. A same-named object without T is
    /// passed over, but its subtree is still searched. == on the Component-bound T is Unity's
    /// destroyed-object check.
    /// </summary>
    private static T FindChildWithNameInternal<T>(Transform parent, string childName) where T : Component
    {
        if (parent == null) return null;

        foreach (Transform child in parent)
        {
            if (child.name == childName && child.GetComponent<T>() != null)
            {
                return child.GetComponent<T>();
            }
            T found = FindChildWithNameInternal<T>(child, childName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static List<T> FindChildrenWithComponent<T>(this GameObject go) where T : Component
    {
        return FindChildrenWithComponent<T>(go.transform);
    }

    /// <summary>
    /// The result excludes the starting object's own component and lists matches in depth-first
    /// order. An object with no matches gives an empty list, not null.
    /// </summary>
    private static List<T> FindChildrenWithComponent<T>(Transform parent) where T : Component
    {
        List<T> children = new List<T>();
        foreach (Transform child in parent)
        {
            T c = child.GetComponent<T>();
            if (c != null) children.Add(c);

            List<T> newChildren = FindChildrenWithComponent<T>(child);
            children.AddRange(newChildren);
        }
        return children;
    }

    /// <summary>
    /// A null transform gives false, and a null parent gives true, so null acts as a root above
    /// everything. An object is not its own child. Otherwise every ancestor is checked, so any
    /// depth counts.
    /// </summary>
    public static bool IsChildOf(this Transform transform, Transform parent)
    {
        if (transform == null)
        {
            return false;
        }
        if (parent == null)
        {
            return true;
        }
        if (transform == parent)
        {
            return false;
        }
        Transform loopTransform = transform.parent;
        while (loopTransform != null)
        {
            if (loopTransform == parent)
            {
                return true;
            }
            loopTransform = loopTransform.parent;
        }
        return false;
    }

    public static bool IsChildOf(this GameObject gameObject, Transform parent)
    {
        if (gameObject == null) return false;
        return IsChildOf(gameObject.transform, parent);
    }

    /// <summary>
    /// Each of otherRect's four edges scores 1 when it lies within rect's span on its axis, borders
    /// included. A score of 4 means Inside; otherRect sharing no point with rect, borders included,
    /// is Outside, and anything else, an enclosing otherRect too, is Partial. For
    /// example, rect (0,0,10,10) and other (5,5,10,10) give left 5 and bottom 5 inside and right 15
    /// and top 15 outside, a score of 2, so Partial.
    /// </summary>
    public static RectContainResult Contains(this Rect rect, Rect otherRect)
    {
        int contains = 0;
        float left = otherRect.x;
        float right = otherRect.x + otherRect.width;
        float bottom = otherRect.y;
        float top = otherRect.y + otherRect.height;

        // Check horizontal placements
        if (left >= rect.x && left <= rect.x + rect.width)
        {
            contains += 1;
        }
        if (right >= rect.x && right <= rect.x + rect.width)
        {
            contains += 1;
        }
        // Check vertical placements
        if (bottom >= rect.y && bottom <= rect.y + rect.height)
        {
            contains += 1;
        }
        if (top >= rect.y && top <= rect.y + rect.height)
        {
            contains += 1;
        }

        if (right < rect.x || left > rect.x + rect.width || top < rect.y || bottom > rect.y + rect.height)
        {
            return RectContainResult.Outside;
        }
        else if (contains == 4)
        {
            return RectContainResult.Inside;
        }
        return RectContainResult.Partial;
    }
}
