// Stand-in for the Unity engine's Instantiate (internal): deep copy of a GameObject tree, headless; see README.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool placed, Vector3 position, Quaternion rotation)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcRoot = original as GameObject;
            if (srcRoot == null && original is Component)
            {
                srcRoot = ((Component)original).gameObject;
            }
            if (srcRoot == null)
            {
                Object copy = original.CloneShallow();
                FieldRules.CopyFields(original, copy, FieldRules.CopiedFields(original.GetType()), null, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            Lifecycle.Suspend();
            GameObject copyRoot;
            try
            {
                copyRoot = CopyTree(srcRoot, null, map, sources);
                copyRoot.name = srcRoot.name + "(Clone)";
                foreach (Component src in sources)
                {
                    Component dst = (Component)map[src];
                    FieldRules.CopyFields(src, dst, FieldRules.CopiedFields(src.GetType()), map, 0);
                }
                Transform t = copyRoot.transformComponent;
                if (parent != null)
                {
                    if (worldStays)
                    {
                        Transform s = srcRoot.transformComponent;
                        Vector3 p = s.position;
                        Quaternion r = s.rotation;
                        Lifecycle.Reparent(t, parent);
                        t.position = p;
                        t.rotation = r;
                    }
                    else
                    {
                        Lifecycle.Reparent(t, parent);
                    }
                }
                if (placed)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
                Lifecycle.Refresh(copyRoot);
            }
            finally
            {
                Lifecycle.Resume();
            }
            return map[original];
        }

        private static GameObject CopyTree(GameObject src, GameObject parentCopy, Dictionary<Object, Object> map, List<Component> sources)
        {
            Transform st = src.transformComponent;
            GameObject g = st is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            g.activeSelfValue = src.activeSelfValue;
            g.layer = src.layer;
            g.tag = src.tag;
            g.isStatic = src.isStatic;
            map[src] = g;
            Transform gt = g.transformComponent;
            map[st] = gt;
            gt.localPositionValue = st.localPositionValue;
            gt.localRotationValue = st.localRotationValue;
            gt.localScaleValue = st.localScaleValue;
            if (st is RectTransform)
            {
                ((RectTransform)gt).CopyFrom((RectTransform)st);
            }
            if (parentCopy != null)
            {
                Lifecycle.Reparent(gt, parentCopy.transformComponent);
            }
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component cc;
                try
                {
                    cc = (Component)Activator.CreateInstance(c.GetType(), true);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                    continue;
                }
                cc.owner = g;
                g.components.Add(cc);
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    ((Behaviour)cc).enabledValue = b.enabledValue;
                }
                map[c] = cc;
                sources.Add(c);
            }
            foreach (Transform child in st.children)
            {
                CopyTree(child.owner, g, map, sources);
            }
            return g;
        }
    }
}
