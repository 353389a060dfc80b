// Stand-in for UnityEngine's Renderer, MeshRenderer, LineRenderer, Material and Shader: nothing is
// drawn; renderers and materials keep the state the game sets and reads.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Found = new Dictionary<string, Shader>();

        internal Shader()
        {
        }

        // Any name is found: the same name gives the same shader.
        public static Shader Find(string name)
        {
            // Unity's Shader.Find returns null for a name with no shader; this stub always gives a
            // shader, so code that checks for null never takes that branch here.
            if (!Found.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                Found[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        private const string MainTextureName = "_MainTex";

        private Shader _shader;
        private Color _color = Color.white;
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            _shader = shader;
        }

        // Copies the shader, colour and textures (and the name, as Unity does).
        public Material(Material source)
        {
            name = source.name;
            _shader = source._shader;
            _color = source._color;
            foreach (KeyValuePair<string, Texture> pair in source._textures)
            {
                _textures[pair.Key] = pair.Value;
            }
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public Texture mainTexture
        {
            get { return GetTexture(MainTextureName); }
            set { SetTexture(MainTextureName, value); }
        }

        public void SetTexture(string name, Texture value)
        {
            _textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return _textures.TryGetValue(name, out Texture texture) ? texture : null;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>
        /// Unity's Renderer also has material, which hands out a per-renderer copy, and materials;
        /// this stub keeps only the shared one.
        /// </summary>
        public Material sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };
        [SerializeField] private Gradient m_ColorGradient = new Gradient();
        [SerializeField] private bool m_UseWorldSpace = true;

        // As Unity, the gradient is handed out and taken as a copy.
        public Gradient colorGradient
        {
            get { return CopyOf(m_ColorGradient); }
            set { m_ColorGradient = value != null ? CopyOf(value) : new Gradient(); }
        }

        // A new count keeps the first positions; added ones are zero.
        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, Mathf.Max(0, value)); }
        }

        public bool useWorldSpace
        {
            get { return m_UseWorldSpace; }
            set { m_UseWorldSpace = value; }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.GetPosition index out of bounds!");
                return Vector3.zero;
            }
            return m_Positions[index];
        }

        private static Gradient CopyOf(Gradient source)
        {
            Gradient copy = new Gradient();
            copy.mode = source.mode;
            copy.SetKeys(source.colorKeys, source.alphaKeys);
            return copy;
        }
    }
}
