/*
 * The volume a collider encloses, in world units: exact for box, sphere and capsule colliders
 * (scaled by the object's lossy scale), the volume of its bounds for any other collider.
 */
using UnityEngine;

namespace ExtensionMethods
{
    public static class ColliderExtension
    {
        public static float Volume(this Collider collider)
        {
            Vector3 scale = collider.transform.lossyScale;
            float scaleVolume = Mathf.Abs(scale.x * scale.y * scale.z);

            BoxCollider box = collider as BoxCollider;
            if (box != null)
            {
                return Mathf.Abs(box.size.x * box.size.y * box.size.z) * scaleVolume;
            }

            SphereCollider sphere = collider as SphereCollider;
            if (sphere != null)
            {
                return 4f / 3f * Mathf.PI * Mathf.Pow(sphere.radius, 3f) * scaleVolume;
            }

            CapsuleCollider capsule = collider as CapsuleCollider;
            if (capsule != null)
            {
                float radius = capsule.radius;
                float cylinderHeight = Mathf.Max(0f, capsule.height - 2f * radius);
                return (Mathf.PI * radius * radius * cylinderHeight + 4f / 3f * Mathf.PI * radius * radius * radius) * scaleVolume;
            }

            Vector3 size = collider.bounds.size;
            return Mathf.Abs(size.x * size.y * size.z);
        }
    }
}
