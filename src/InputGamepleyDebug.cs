/*
 * Holds scene references and counters for a gameplay input debug view, and switches its own
 * GameObject off when the scene starts.
 */
using UnityEngine;
using Pooks;

public class InputGamepleyDebug : MonoBehaviour {

    public Camera m_Camera;
    public LineRenderer m_LineRenderer;
    public LineRenderer m_LineRenderer2;
    public InputGameplayController m_InputGameplayController;
    public DragRecognizer m_Draw;
    public Transform[] Touches;

	private int m_iPositionCount = 0;
    private int m_iPositionCount2 = 0;
    private int m_iSwipeCount = 0;
    private int m_iDragCount = 0;
    private MovementDirection m_eLastDragDir = MovementDirection.NONE;
    private MovementDirection m_eLastSwipeDir = MovementDirection.NONE;
	/// <summary>
	/// Five-entry palette, so valid indexes run from 0 to 4.
	/// </summary>
	private Color[] colors = new Color[] { Color.green, Color.blue, Color.red, Color.yellow, Color.white };


	// Use this for initialization
	public void Start () {
        // Deactivating hides this object and its children until other code calls SetActive(true).
        gameObject.SetActive(false);
	}
}
