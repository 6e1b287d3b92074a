// Stand-in for the engine's Renderer (engine not available here): holds its materials and draw settings; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials;
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingOrder { get; set; }

        public Material[] sharedMaterials
        {
            get
            {
                if (m_Materials == null)
                    m_Materials = new Material[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } };
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material sharedMaterial
        {
            get
            {
                Material[] vMaterials = sharedMaterials;
                return vMaterials.Length > 0 ? vMaterials[0] : null;
            }
            set
            {
                Material[] vMaterials = sharedMaterials;
                if (vMaterials.Length == 0) vMaterials = new Material[1];
                vMaterials[0] = value;
                m_Materials = vMaterials;
            }
        }

        // Reading the materials gives this renderer its own copies, as the engine does.
        public Material[] materials
        {
            get
            {
                Material[] vMaterials = sharedMaterials;
                for (int i = 0; i < vMaterials.Length; i++)
                {
                    if (vMaterials[i] != null && vMaterials[i].m_Owner != this)
                    {
                        vMaterials[i] = new Material(vMaterials[i]) { name = vMaterials[i].name + " (Instance)" };
                        vMaterials[i].m_Owner = this;
                    }
                }
                m_Materials = vMaterials;
                return (Material[])vMaterials.Clone();
            }
            set { sharedMaterials = value; }
        }

        public Material material
        {
            get
            {
                Material[] vMaterials = materials;
                return vMaterials.Length > 0 ? vMaterials[0] : null;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// Has only the Renderer members here; Unity's LineRenderer also keeps positions and widths
    /// (positionCount, SetPosition, startWidth), none of which this stub has.
    /// </summary>
    public class LineRenderer : Renderer
    {
    }

    /// <summary>
    /// Only sprite and color are kept; Unity's SpriteRenderer also has flipX, flipY and drawMode,
    /// which this stub lacks.
    /// </summary>
    public sealed class SpriteRenderer : Renderer
    {
        Color m_Color = Color.white;

        public Sprite sprite { get; set; }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }
}
