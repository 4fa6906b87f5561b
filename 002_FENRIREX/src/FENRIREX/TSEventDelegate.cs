/*
 * A call set up in the inspector: a target component and the name of a method on it without
 * parameters, run by Execute through reflection (an exception thrown by the method arrives wrapped,
 * with the method's own exception as InnerException). An empty name means the target's default
 * action, which for a view controller is Back. oneShot asks the owner to drop the delegate after
 * it has run once.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace FENRIREX
{
    [Serializable]
    public class TSEventDelegate
    {
        [SerializeField]
        private MonoBehaviour target;

        [SerializeField]
        private string methodName;

        public bool oneShot;

        public TSEventDelegate()
        {
        }

        public TSEventDelegate(MonoBehaviour target, string methodName)
        {
            this.target = target;
            this.methodName = methodName;
        }

        public void Execute()
        {
            if (target == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(methodName))
            {
                TSBaseViewController viewController = target as TSBaseViewController;
                if (viewController != null)
                {
                    viewController.Back();
                }
                return;
            }

            MethodInfo method = FindMethod(target.GetType(), methodName);
            if (method == null)
            {
                FENRIREXDebug.LogWarning("TSEventDelegate: " + target.GetType().Name + " has no method " + methodName + "()", target);
                return;
            }
            method.Invoke(target, null);
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type current = type; current != null; current = current.BaseType)
            {
                MethodInfo method = current.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }
    }
}
