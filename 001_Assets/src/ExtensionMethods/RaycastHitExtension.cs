/*
 * The track frame at a raycast hit, in the column layout MatrixExtension reads: tangent (the
 * direction along the track, the world x axis laid into the hit surface), normal, binormal and
 * the hit point. Frame keeps no data per mesh, so ClearMeshCache, which the level code calls
 * before it builds a track, has nothing to drop.
 */
using UnityEngine;

namespace ExtensionMethods
{
    public static class RaycastHitExtension
    {
        public static void ClearMeshCache()
        {
        }

        public static Matrix4x4 Frame(this RaycastHit hit)
        {
            Vector3 normal = hit.normal.normalized;
            if (normal == Vector3.zero)
            {
                normal = Vector3.up;
            }

            Vector3 tangent = Vector3.right - normal * Vector3.Dot(Vector3.right, normal);
            if (tangent.sqrMagnitude < 1e-6f)
            {
                // The surface faces along x; the track direction then lies in the x-y plane.
                tangent = Vector3.Cross(normal, Vector3.forward);
            }
            tangent.Normalize();
            Vector3 binormal = Vector3.Cross(tangent, normal);

            Matrix4x4 frame = Matrix4x4.identity;
            frame.SetColumn(0, tangent);
            frame.SetColumn(1, normal);
            frame.SetColumn(2, binormal);
            frame.SetColumn(3, new Vector4(hit.point.x, hit.point.y, hit.point.z, 1f));
            return frame;
        }
    }
}
