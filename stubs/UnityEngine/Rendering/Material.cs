// Stand-in for UnityEngine.Material (Unity engine): a shader and its property values, held in dictionaries.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private const string ColorProperty = "_Color";
        private const string MainTextureProperty = "_MainTex";

        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
        private readonly HashSet<string> _keywords = new HashSet<string>();

        // For copies made by Instantiate.
        private Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            _colors = new Dictionary<string, Color>(source._colors);
            _floats = new Dictionary<string, float>(source._floats);
            _textures = new Dictionary<string, Texture>(source._textures);
            _vectors = new Dictionary<string, Vector4>(source._vectors);
            _keywords = new HashSet<string>(source._keywords);
        }

        // The renderer that made this material as its own instance (Renderer.material).
        internal Renderer InstanceOwner { get; set; }

        public Shader shader { get; set; }

        /// <summary>
        /// Unlike Unity, where the getter reports the shader's queue unless it has been overridden,
        /// this stub starts at a fixed 2000 whatever the shader is.
        /// </summary>
        public int renderQueue { get; set; } = 2000;

        public Color color
        {
            get { return GetColor(ColorProperty); }
            set { SetColor(ColorProperty, value); }
        }

        public void SetColor(string name, Color value)
        {
            _colors[name] = value;
        }

        public Color GetColor(string name)
        {
            Color value;
            return _colors.TryGetValue(name, out value) ? value : new Color(0f, 0f, 0f, 0f);
        }

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return _floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetTexture(string name, Texture value)
        {
            _textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture value;
            return _textures.TryGetValue(name, out value) ? value : null;
        }

        public void SetVector(string name, Vector4 value)
        {
            _vectors[name] = value;
        }

        public Vector4 GetVector(string name)
        {
            Vector4 value;
            return _vectors.TryGetValue(name, out value) ? value : new Vector4(0f, 0f, 0f, 0f);
        }

        // Unity looks in the shader's property list; here a property exists once a value was set for it.
        public bool HasProperty(string name)
        {
            return _colors.ContainsKey(name) || _floats.ContainsKey(name) || _textures.ContainsKey(name) || _vectors.ContainsKey(name);
        }

        // Sets every colour, float and vector of the two materials to its value t of the way from start to end.
        public void Lerp(Material start, Material end, float t)
        {
            t = t < 0f ? 0f : (t > 1f ? 1f : t);
            foreach (string name in Names(start._colors.Keys, end._colors.Keys))
            {
                _colors[name] = Color.Lerp(start.GetColor(name), end.GetColor(name), t);
            }
            foreach (string name in Names(start._floats.Keys, end._floats.Keys))
            {
                float a = start.GetFloat(name);
                _floats[name] = a + (end.GetFloat(name) - a) * t;
            }
            foreach (string name in Names(start._vectors.Keys, end._vectors.Keys))
            {
                Vector4 a = start.GetVector(name);
                Vector4 b = end.GetVector(name);
                _vectors[name] = new Vector4(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
            }
        }

        private static HashSet<string> Names(IEnumerable<string> first, IEnumerable<string> second)
        {
            HashSet<string> names = new HashSet<string>(first);
            names.UnionWith(second);
            return names;
        }

        public void EnableKeyword(string keyword)
        {
            _keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            _keywords.Remove(keyword);
        }

        public bool IsKeywordEnabled(string keyword)
        {
            return _keywords.Contains(keyword);
        }
    }
}
