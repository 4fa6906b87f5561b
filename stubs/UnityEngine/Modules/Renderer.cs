// Stand-in for the Unity engine API (UnityEngine.Renderer), headless; see README.
namespace UnityEngine
{
    // Plain: holds its materials and flags; draws nothing.
    public class Renderer : Component
    {
        private Material[] rendererMaterials = new Material[0];
        private bool instanced;

        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials
        {
            get { return (Material[])rendererMaterials.Clone(); }
            set
            {
                rendererMaterials = value == null ? new Material[0] : (Material[])value.Clone();
                instanced = false;
            }
        }

        public Material sharedMaterial
        {
            get { return rendererMaterials.Length > 0 ? rendererMaterials[0] : null; }
            set
            {
                if (rendererMaterials.Length == 0)
                {
                    rendererMaterials = new Material[1];
                }
                rendererMaterials[0] = value;
                instanced = false;
            }
        }

        // As in Unity, the first read makes this renderer's own copies of its materials.
        public Material[] materials
        {
            get
            {
                MakeInstances();
                return (Material[])rendererMaterials.Clone();
            }
            set { sharedMaterials = value; }
        }

        public Material material
        {
            get
            {
                MakeInstances();
                return rendererMaterials.Length > 0 ? rendererMaterials[0] : null;
            }
            set { sharedMaterial = value; }
        }

        public Bounds bounds
        {
            get { return WorldBounds(); }
        }

        internal virtual Mesh BoundsMesh()
        {
            return null;
        }

        private Bounds WorldBounds()
        {
            Mesh mesh = BoundsMesh();
            if (mesh == null)
            {
                return new Bounds(transform.position, Vector3.zero);
            }
            Bounds local = mesh.bounds;
            Vector3 min = local.min;
            Vector3 max = local.max;
            Bounds result = new Bounds(transform.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                result.Encapsulate(transform.TransformPoint(corner));
            }
            return result;
        }

        private void MakeInstances()
        {
            if (instanced)
            {
                return;
            }
            for (int i = 0; i < rendererMaterials.Length; i++)
            {
                if (rendererMaterials[i] != null)
                {
                    // The copy keeps its source's name, whereas Unity appends " (Instance)" to the
                    // name of each material it copies for a renderer.
                    rendererMaterials[i] = new Material(rendererMaterials[i]);
                }
            }
            instanced = true;
        }
    }
}
