// Stand-in for UnityEngine.Renderer (Unity engine): holds its materials and settings; draws nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _sharedMaterials = new Material[0];
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;

        // A copy of the array, like Unity: changing an element does nothing until the array is set back.
        public Material[] sharedMaterials
        {
            get { return (Material[])_sharedMaterials.Clone(); }
            set { _sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        public Material sharedMaterial
        {
            get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set
            {
                if (_sharedMaterials.Length == 0)
                {
                    _sharedMaterials = new Material[1];
                }
                _sharedMaterials[0] = value;
            }
        }

        // The renderer's own instances: shared materials are copied the first time they are asked for.
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _sharedMaterials.Length; i++)
                {
                    _sharedMaterials[i] = OwnInstance(_sharedMaterials[i]);
                }
                return (Material[])_sharedMaterials.Clone();
            }
            set { sharedMaterials = value; }
        }

        public Material material
        {
            get
            {
                if (_sharedMaterials.Length == 0)
                {
                    return null;
                }
                _sharedMaterials[0] = OwnInstance(_sharedMaterials[0]);
                return _sharedMaterials[0];
            }
            set { sharedMaterial = value; }
        }

        // The world box around the mesh's vertices (a unit cube when there is no mesh, like Unity's default cube).
        public Bounds bounds
        {
            get
            {
                Mesh mesh = RenderedMesh;
                Vector3 min = new Vector3(-0.5f, -0.5f, -0.5f);
                Vector3 max = new Vector3(0.5f, 0.5f, 0.5f);
                if (mesh != null && mesh.vertexCount > 0)
                {
                    Vector3[] vertices = mesh.vertices;
                    min = vertices[0];
                    max = vertices[0];
                    foreach (Vector3 v in vertices)
                    {
                        min = new Vector3(System.Math.Min(min.x, v.x), System.Math.Min(min.y, v.y), System.Math.Min(min.z, v.z));
                        max = new Vector3(System.Math.Max(max.x, v.x), System.Math.Max(max.y, v.y), System.Math.Max(max.z, v.z));
                    }
                }
                return ShapeMath.TransformBox(transform, min, max);
            }
        }

        /// <summary>
        /// Unity's Renderer has no such member; bounds measures the mesh reported here, which
        /// MeshRenderer takes from its MeshFilter and the particle and skinned renderers override
        /// with their own mesh.
        /// </summary>
        internal virtual Mesh RenderedMesh
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter != null ? filter.sharedMesh : null;
            }
        }

        private Material OwnInstance(Material shared)
        {
            if (shared == null || shared.InstanceOwner == this)
            {
                return shared;
            }
            Material instance = new Material(shared);
            instance.name = shared.name + " (Instance)";
            instance.InstanceOwner = this;
            return instance;
        }
    }
}
