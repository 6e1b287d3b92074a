/*
 * Adds momentum drag-scrolling to a scrollable area. Drag gestures on this object's collider set a
 * drag speed from the finger's vertical movement in world space, and Update adds that speed to the
 * scroll value and eases it to zero. Enabling subscribes to the recognizer and remeasures the
 * content after a short delay; disabling unsubscribes, zeroes the scroll value and cancels that
 * measurement.
 */
using UnityEngine;
using System.Collections;

public class SwipeTk2DUIScrollableArea : MonoBehaviour
{
    private DragRecognizer m_pDragRecognizer = null;
    private tk2dUIScrollableArea m_pScrollableArea = null;

    private float m_fDrag = 0.0f;

    [SerializeField]
    private float m_fDecceleration = 15.0f;
    [SerializeField]
    private float m_fDragSpeed = 0.25f;
    [SerializeField]
    private float m_fMaxDragSpeed = 15.0f;

    private void OnEnable()
    {
        if (m_pDragRecognizer == null)
        {
            m_pDragRecognizer = GetComponent<DragRecognizer>();
        }

        m_pDragRecognizer.enabled = true;
        m_pDragRecognizer.OnGesture += OnGesture;

        if (m_pScrollableArea == null)
        {
            m_pScrollableArea = GetComponent<tk2dUIScrollableArea>();
        }

        StartCoroutine(MeasureLength());
    }

    IEnumerator MeasureLength()
    {
        yield return new WaitForSeconds(0.1f);
        m_pScrollableArea.ContentLength = m_pScrollableArea.MeasureContentLength();
    }

    private void OnDisable()
    {
        m_pScrollableArea.Value = 0.0f;
        m_fDrag = 0.0f;

        if (m_pDragRecognizer == null)
        {
            m_pDragRecognizer = GetComponent<DragRecognizer>();
        }

        m_pDragRecognizer.enabled = false;
        m_pDragRecognizer.OnGesture -= OnGesture;

        StopAllCoroutines();
    }

    private void Update()
    {
        if (m_fDrag != 0.0f)
        {
            // Dividing by the visible length scales the drag into scroll-value units, so a longer
            // view scrolls less per unit.
            m_pScrollableArea.Value = m_pScrollableArea.Value + (m_fDrag / m_pScrollableArea.VisibleAreaLength);
        }

        // At 15 units per second, a drag of 3 fades to zero in 0.2 seconds.
        m_fDrag = Mathf.MoveTowards(m_fDrag, 0.0f, m_fDecceleration * Time.deltaTime);
    }

    private void OnGesture(DragGesture gesture)
    {
        GameObject pSelection = gesture.Selection;

        if (pSelection != null && pSelection.GetComponent<Collider>() == GetComponent<Collider>())
        {
            Vector3 vTarget = (Vector3)gesture.Position;
            Vector3 vOrigin = (Vector3)(gesture.Position - gesture.DeltaMove);

            vTarget = Camera.main.ScreenToWorldPoint(vTarget);
            vOrigin = Camera.main.ScreenToWorldPoint(vOrigin);

            m_fDrag = (vTarget - vOrigin).y * m_fDragSpeed;
            // Clamps the magnitude to m_fMaxDragSpeed and keeps the direction.
            m_fDrag = Mathf.Min(m_fMaxDragSpeed, Mathf.Abs(m_fDrag)) * Mathf.Sign(m_fDrag);
        }
    }
}
