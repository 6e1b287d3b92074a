// Stand-in for the engine's Material and Shader (engine not available here): a material keeps its shader and the property values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        // The renderer that made this copy for itself (see Renderer.materials).
        internal Renderer m_Owner;

        readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        // Blank materials (placeholder art) are made by the stand-in itself.
        internal Material() : this(Shader.Find("Standard"))
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            m_Properties["_Color"] = Color.white;
            m_Properties["_MainTex"] = null;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Properties = new Dictionary<string, object>(source.m_Properties);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public bool HasProperty(string name) { return m_Properties.ContainsKey(name); }

        public void SetColor(string name, Color value) { m_Properties[name] = value; }

        public Color GetColor(string name)
        {
            object value;
            return m_Properties.TryGetValue(name, out value) && value is Color ? (Color)value : default(Color);
        }

        public void SetFloat(string name, float value) { m_Properties[name] = value; }

        public void SetTexture(string name, Texture value) { m_Properties[name] = value; }

        public Texture GetTexture(string name)
        {
            object value;
            return m_Properties.TryGetValue(name, out value) ? value as Texture : null;
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        Shader() { }

        // No shader assets are built here: every name stands for a shader of that name, one object per name.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader pShader;
            if (!s_Shaders.TryGetValue(name, out pShader))
            {
                pShader = new Shader();
                pShader.name = name;
                s_Shaders[name] = pShader;
            }
            return pShader;
        }
    }
}
