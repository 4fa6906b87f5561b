/*
 * Extension helpers for GameObjects: two ways of setting a layer on a whole hierarchy, a
 * depth-first child search by name, and a comparison of dotted version strings. The public
 * FindChildWithName overloads forward to private Transform-based recursions.
 */
using UnityEngine;

public static class Extensions
{
    public static void SetLayer(this GameObject go, int layerNumber)
    {
        if (go == null)
        {
            return;
        }
        // The true argument includes inactive objects, and the result includes go itself.
        foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
        {
			trans.gameObject.layer = layerNumber;
        }
    }

    public static void SetLayerRecursively(this GameObject targetObject, int layer)
    {
        if (targetObject == null)
        {
            return;
        }

        targetObject.gameObject.layer = layer;
        foreach (Transform ttransform in targetObject.transform)
        {
            ttransform.gameObject.SetLayerRecursively(layer);
        }
    }

    /// <summary>
    /// Reads go.transform, so go must not be null; the root itself is never matched.
    /// </summary>
    public static GameObject FindChildWithName(this GameObject go, string childName)
    {
        return FindChildWithName(go.transform, childName);
    }

    public static T FindChildWithName<T>(this GameObject go, string childName)
        where T : Component
    {
        return FindChildWithName<T>(go.transform, childName);
    }

    private static GameObject FindChildWithName(Transform parent, string childName)
    {
        if (parent == null) return null;
        // Pre-order search: each child's name is checked before its subtree, so a match in an
        // earlier branch wins over one in a later sibling.
        foreach (Transform t in parent)
        {
            if (t.name == childName)
            {
                return t.gameObject;
            }

            GameObject g = FindChildWithName(t, childName);
            if (g != null)
            {
                return g;
            }
        }
        return null;
    }

    private static T FindChildWithName<T>(Transform parent, string childName)
        where T : Component
    {
        if (parent == null) return null;
        foreach (Transform transform in parent)
        {
            // A child with the right name but no T component is skipped, and the search continues
            // into its subtree and later siblings.
            if (transform.name == childName)
            {
                T item = transform.GetComponent<T>();
                if (item != null)
                {
                    return transform.GetComponent<T>();
                }
            }

            T child = FindChildWithName<T>(transform, childName);
            if (child != null)
            {
                return child;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns true when either string is null, or when at the first position i where the numbers
    /// differ the number in primary is larger than the one in secondary. Missing and non-numeric
    /// parts count as 0. "1.3" vs "1.2" gives true at i = 1, "1.5" vs "2.0" gives false at i = 0,
    /// and equal strings give false. An empty secondary gives false because
    /// the inner loop never runs.
    /// </summary>
    public static bool VersionCheck(string primary, string secondary)
    {
        if (primary == null || secondary == null)
        {
            return true;
        }

        string[] primaryData = primary.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries);
        string[] secondaryData = secondary.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < primaryData.Length; i++)
        {
            for (int j = 0; j < secondaryData.Length; j++)
            {
                int nPrimary = 0;
                int nSecondary = 0;
                int.TryParse(primaryData[i], out nPrimary);
                if (i < secondaryData.Length)
                {
                    int.TryParse(secondaryData[i], out nSecondary);
                }
                if (nPrimary > nSecondary)
                {
                    return true;
                }
                if (nPrimary < nSecondary)
                {
                    return false;
                }
            }
        }

        return false;
    }
}
