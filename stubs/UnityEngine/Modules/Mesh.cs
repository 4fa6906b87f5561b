// Stand-in for the Unity engine API (UnityEngine.Mesh), headless; see README.
using System.Collections.Generic;

namespace UnityEngine
{
    // Plain: holds its vertex data; arrays are handed out and taken in as copies, as in Unity.
    public sealed class Mesh : Object
    {
        private Vector3[] meshVertices = new Vector3[0];
        private Vector3[] meshNormals = new Vector3[0];
        private Vector4[] meshTangents = new Vector4[0];
        private Vector2[] meshUv = new Vector2[0];
        private Vector2[] meshUv2 = new Vector2[0];
        private Color[] meshColors = new Color[0];
        private List<int[]> subMeshes = new List<int[]> { new int[0] };

        public Mesh()
        {
        }

        public Bounds bounds { get; set; }
        /// <summary>
        /// Settable here, while in Unity it is read-only and counts the blend shapes the mesh
        /// holds.
        /// </summary>
        public int blendShapeCount { get; set; }

        public int vertexCount
        {
            get { return meshVertices.Length; }
        }

        public Vector3[] vertices
        {
            get { return Copy(meshVertices); }
            set { meshVertices = Copy(value); }
        }

        public Vector3[] normals
        {
            get { return Copy(meshNormals); }
            set { meshNormals = Copy(value); }
        }

        public Vector4[] tangents
        {
            get { return Copy(meshTangents); }
            set { meshTangents = Copy(value); }
        }

        public Vector2[] uv
        {
            get { return Copy(meshUv); }
            set { meshUv = Copy(value); }
        }

        public Vector2[] uv2
        {
            get { return Copy(meshUv2); }
            set { meshUv2 = Copy(value); }
        }

        public Color[] colors
        {
            get { return Copy(meshColors); }
            set { meshColors = Copy(value); }
        }

        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] sub in subMeshes)
                {
                    all.AddRange(sub);
                }
                return all.ToArray();
            }
            set
            {
                // Replaces every submesh with one copy of the array; unlike Unity, this does not
                // recalculate bounds, so call RecalculateBounds after setting vertices and
                // triangles.
                subMeshes = new List<int[]> { Copy(value) };
            }
        }

        public void Clear()
        {
            meshVertices = new Vector3[0];
            meshNormals = new Vector3[0];
            meshTangents = new Vector4[0];
            meshUv = new Vector2[0];
            meshUv2 = new Vector2[0];
            meshColors = new Color[0];
            subMeshes = new List<int[]> { new int[0] };
            bounds = default(Bounds);
        }

        public void RecalculateBounds()
        {
            if (meshVertices.Length == 0)
            {
                bounds = default(Bounds);
                return;
            }
            Bounds b = new Bounds(meshVertices[0], Vector3.zero);
            for (int i = 1; i < meshVertices.Length; i++)
            {
                b.Encapsulate(meshVertices[i]);
            }
            bounds = b;
        }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> v = new List<Vector3>();
            List<Vector3> n = new List<Vector3>();
            List<Vector4> t = new List<Vector4>();
            List<Vector2> u = new List<Vector2>();
            List<Vector2> u2 = new List<Vector2>();
            List<Color> c = new List<Color>();
            bool hasN = false, hasT = false, hasU = false, hasU2 = false, hasC = false;
            List<int[]> subs = new List<int[]>();
            List<int> merged = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null)
                {
                    continue;
                }
                int offset = v.Count;
                int count = m.meshVertices.Length;
                Matrix4x4 mat = useMatrices ? ci.transform : Matrix4x4.identity;
                for (int i = 0; i < count; i++)
                {
                    v.Add(mat.MultiplyPoint3x4(m.meshVertices[i]));
                    n.Add(i < m.meshNormals.Length ? mat.MultiplyVector(m.meshNormals[i]).normalized : Vector3.zero);
                    if (i < m.meshTangents.Length)
                    {
                        Vector4 tan = m.meshTangents[i];
                        Vector3 dir = mat.MultiplyVector(new Vector3(tan.x, tan.y, tan.z)).normalized;
                        t.Add(new Vector4(dir.x, dir.y, dir.z, tan.w));
                    }
                    else
                    {
                        t.Add(Vector4.zero);
                    }
                    u.Add(i < m.meshUv.Length ? m.meshUv[i] : Vector2.zero);
                    u2.Add(i < m.meshUv2.Length ? m.meshUv2[i] : Vector2.zero);
                    c.Add(i < m.meshColors.Length ? m.meshColors[i] : Color.white);
                }
                hasN |= m.meshNormals.Length > 0;
                hasT |= m.meshTangents.Length > 0;
                hasU |= m.meshUv.Length > 0;
                hasU2 |= m.meshUv2.Length > 0;
                hasC |= m.meshColors.Length > 0;
                int subIndex = ci.subMeshIndex < m.subMeshes.Count ? ci.subMeshIndex : 0;
                int[] src = m.subMeshes[subIndex];
                int[] tri = new int[src.Length];
                for (int i = 0; i < src.Length; i++)
                {
                    tri[i] = src[i] + offset;
                }
                if (mergeSubMeshes)
                {
                    merged.AddRange(tri);
                }
                else
                {
                    subs.Add(tri);
                }
            }
            meshVertices = v.ToArray();
            meshNormals = hasN ? n.ToArray() : new Vector3[0];
            meshTangents = hasT ? t.ToArray() : new Vector4[0];
            meshUv = hasU ? u.ToArray() : new Vector2[0];
            meshUv2 = hasU2 ? u2.ToArray() : new Vector2[0];
            meshColors = hasC ? c.ToArray() : new Color[0];
            if (mergeSubMeshes || subs.Count == 0)
            {
                subs = new List<int[]> { merged.ToArray() };
            }
            subMeshes = subs;
            RecalculateBounds();
        }

        private static T[] Copy<T>(T[] source)
        {
            if (source == null)
            {
                return new T[0];
            }
            return (T[])source.Clone();
        }
    }
}
