// Stand-in for tk2d's tk2dTextMesh (2D Toolkit, outside library, not available here): a text on screen, holding its
// text, colour, scale, anchor and wrap width. Nothing is drawn; no font is loaded, so sizes are estimated with every
// glyph taken as a GLYPH_WIDTH by LINE_HEIGHT cell.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    const float GLYPH_WIDTH = 20f;
    const float LINE_HEIGHT = 40f;

    [SerializeField] string _text = "";
    [SerializeField] Color _color = Color.white;
    [SerializeField] Vector3 _scale = Vector3.one;
    [SerializeField] TextAnchor _anchor = TextAnchor.LowerLeft;
    [SerializeField] int _wordWrapWidth = 0;

    public string text { get { return _text; } set { _text = value ?? ""; } }
    public Color color { get { return _color; } set { _color = value; } }
    public Vector3 scale { get { return _scale; } set { _scale = value; } }
    public TextAnchor anchor { get { return _anchor; } set { _anchor = value; } }

    /// <summary>The width lines wrap at, in the mesh's units; 0 does not wrap.</summary>
    public int wordWrapWidth { get { return _wordWrapWidth; } set { _wordWrapWidth = value; } }

    /// <summary>Builds the mesh of the text set so far; nothing is drawn here, so there is no mesh to build.</summary>
    public void Commit()
    {
    }

    /// <summary>The estimated size the string takes (centred on the origin).</summary>
    public Bounds GetEstimatedMeshBoundsForString(string str)
    {
        float fWidth = 0f;
        int iLines = 0;
        string[] vLines = (str ?? "").Split('\n');
        for (int i = 0; i < vLines.Length; i++)
        {
            float fLine = vLines[i].Length * GLYPH_WIDTH;
            if (_wordWrapWidth > 0 && fLine > _wordWrapWidth)
            {
                iLines += Mathf.CeilToInt(fLine / _wordWrapWidth);
                fLine = _wordWrapWidth;
            }
            else
            {
                iLines++;
            }
            fWidth = Mathf.Max(fWidth, fLine);
        }
        Vector3 vSize = new Vector3(fWidth * _scale.x, iLines * LINE_HEIGHT * _scale.y, 0f);
        return new Bounds(Vector3.zero, vSize);
    }
}
