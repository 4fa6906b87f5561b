// Stand-in for the Unity engine API (UnityEngine.SkinnedMeshRenderer), headless; see README.
using System.Collections.Generic;

namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        private readonly Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();

        public Mesh sharedMesh { get; set; }

        /// <summary>
        /// Any index is stored, with no check against the mesh's blend shape count, unlike Unity,
        /// which reports an out-of-range index.
        /// </summary>
        public void SetBlendShapeWeight(int index, float value)
        {
            blendShapeWeights[index] = value;
        }

        public float GetBlendShapeWeight(int index)
        {
            float value;
            return blendShapeWeights.TryGetValue(index, out value) ? value : 0f;
        }

        internal override Mesh BoundsMesh()
        {
            return sharedMesh;
        }
    }
}
