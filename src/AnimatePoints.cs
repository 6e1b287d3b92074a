/*
 * Shows a floating points label. OnEnable clears the label and starts AnimatePoint, which waits
 * until a caller sets Value to nonzero. It then colours the text and scales in while IncreaseValue
 * counts up, then shrinks, moves the object by AnimTranslation and calls DestroySpawned. Stage
 * restart and exit events also call DestroySpawned, and OnDisable stops all coroutines and removes
 * those handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solmevio.Patterns;

public class AnimatePoints : BasePowerupInterface
{
    [SerializeField]
    PointsToColor m_pPointsToColor;
    tk2dTextMesh m_pTextMesh;
    Dictionary<int, Color> m_dPointsToColor;

    [SerializeField]
    Vector3 m_pEnterScale = Vector3.one;
    [SerializeField]
    Anima.AnimParameters m_pEnterScaleParams = new Anima.AnimParameters(1.0f, EaseType.Linear);

    [SerializeField]
    Anima.AnimParameters m_IncreaseParams = new Anima.AnimParameters(1.0f, EaseType.Linear);

    [SerializeField]
    Vector3 m_vAnimTranslation = new Vector3(0, 150, 0);
    [SerializeField]
    Anima.AnimParameters m_pTranslateParams = new Anima.AnimParameters(1.0f, EaseType.Linear);

    [SerializeField]
    Anima.AnimParameters m_pEndScaleParams = new Anima.AnimParameters(1.0f, EaseType.Linear);

    public Vector3 AnimTranslation
    {
        get { return m_vAnimTranslation; }
        set { m_vAnimTranslation = value; }
    }

    public int Value
    {
        get;
        set;
    }
    public int Multiplier
    {
        get;
        set;
    }

    public virtual void OnEnable()
    {
        PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.RestartStage, DestroySpawned);
        PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.ExitStage, DestroySpawned);

        if (m_pTextMesh == null)
        {
            m_pTextMesh = GetComponentInChildren<tk2dTextMesh>();
        }
        // Value is set back to 0 so a reused object waits for a new Value instead of replaying the
        // old one.
        Value = 0;
        m_pTextMesh.text = string.Empty;
        m_pTextMesh.color = Color.white;

        StartCoroutine(AnimatePoint());
    }

    IEnumerator AnimatePoint()
    {
        while (Value == 0)
        {
            yield return null;
        }

        transform.localScale = Vector3.zero;
        m_pTextMesh.text = Value.ToString();

        // Value must have an entry in the PointsToColor dictionary.
        m_pTextMesh.color = m_pPointsToColor.Dict[Value];

        StartCoroutine(IncreaseValue());
        StartCoroutine(Auto.ScaleTo(transform, m_pEnterScale, m_pEnterScaleParams.Duration, m_pEnterScaleParams.EaseType));

        // Waits for the longer of the scale-in and the count-up, so the exit starts only after
        // both have finished.
        yield return new WaitForSeconds(Mathf.Max(m_pEnterScaleParams.Duration, m_IncreaseParams.Duration));

        StartCoroutine(Auto.ScaleTo(transform, Vector3.zero, m_pEndScaleParams.Duration, m_pEndScaleParams.EaseType));
        Vector3 startPosition = m_pTextMesh.transform.position;
        // TransformVector applies this object's rotation and scale to the offset. With the default
        // (0,150,0), unit scale and no rotation, the label ends 150 units above where it starts.
        Vector3 endPosition = startPosition + transform.TransformVector(m_vAnimTranslation);
        StartCoroutine(Auto.MoveTo(transform, endPosition, m_pTranslateParams.Duration, m_pTranslateParams.EaseType));

        yield return new WaitForSeconds(Mathf.Max(m_pTranslateParams.Duration, m_pEndScaleParams.Duration));

        DestroySpawned(null);
        yield return null;
    }
    
    IEnumerator IncreaseValue()
    {
        Easer ease = Ease.FromType(m_IncreaseParams.EaseType);

        float elapsed = 0;
        while (elapsed < m_IncreaseParams.Duration)
        {
            // MoveTowards stops elapsed at Duration, so the last frame samples the ease at exactly
            // 1. A Duration of 0 skips the loop and leaves the plain Value text.
            elapsed = Mathf.MoveTowards(elapsed, m_IncreaseParams.Duration, Time.deltaTime);
            m_pTextMesh.text = string.Empty;
            if (Multiplier > 1)
            {
                m_pTextMesh.text = Multiplier+"x ";
            }
            // For example, Value 200, Multiplier 3 and linear ease halfway through give "3x 100".
            // A Multiplier of 1 or less shows no prefix.
            m_pTextMesh.text += Mathf.FloorToInt(Mathf.Lerp(0, Value, ease(elapsed / m_IncreaseParams.Duration))).ToString();
            yield return 0;
        }
    }

    public virtual void OnDisable()
    {
        StopAllCoroutines();
        PooksRenrenorTriggerManager.RemoveEvent(PooksGameEvents.RestartStage, DestroySpawned);
        PooksRenrenorTriggerManager.RemoveEvent(PooksGameEvents.ExitStage, DestroySpawned);
    }
}
