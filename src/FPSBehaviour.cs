/*
 * Shows a smoothed frame time and frame rate in the top-left corner. Start sizes the label strip
 * and font at 2% of the screen height, Update keeps a running average of the frame delta, and
 * OnGUI calls updateFPS, which colours and draws the text.
 */
using UnityEngine;

public class FPSBehaviour : MonoBehaviour
{
    private GUIStyle style;

    private Rect rect;

    private float m_fdeltaTime = 0.0f;

    [System.Diagnostics.Conditional ("RENRENOR_DEBUG")]
    void OnGUI()
    {
        int height = 6;

        updateFPS();
    }

    [System.Diagnostics.Conditional ("RENRENOR_DEBUG")]
    void Start()
    {
        int w = Screen.width;
        int h = Screen.height;

        // Cria Style
        style = new GUIStyle();

        // Cria retangulo
        rect = new Rect(0, 0, w, h * 2 / 100);

        style.alignment = TextAnchor.UpperLeft;
        // Seta tamanho da fonte
        style.fontSize = h * 2 / 100;
        // Seta cor azul escura
        style.normal.textColor = new Color(0.0f, 0.0f, .50f, 1.0f);
    }

    [System.Diagnostics.Conditional ("RENRENOR_DEBUG")]
    void Update()
    {
        // Each frame moves the average 10% toward the new delta: from 0.020 with a 0.030 frame it
        // becomes 0.021.
        m_fdeltaTime += (Time.deltaTime - m_fdeltaTime) * 0.1f;
    }

    void updateFPS()
    {
        float msec = m_fdeltaTime * 1000.0f;
        float fps = 1.0f / m_fdeltaTime;

        // Above 30 fps is green and above 15 is yellow; anything lower, or the value on the first
        // frame, is red.
        if(fps > 30)
        {
            style.normal.textColor = Color.green;
        }
        else if(fps > 15)
        {
            style.normal.textColor = Color.yellow;
        }
        else 
        {
            style.normal.textColor = Color.red;
        }

        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
