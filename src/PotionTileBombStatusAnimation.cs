/*
 * Keeps a text label in step with the bomb status on a parent object: it writes the countdown on
 * enable and again each time OnCountdownUpdated fires, and unsubscribes on disable.
 */
using UnityEngine;

public class PotionTileBombStatusAnimation : MonoBehaviour
{
    [SerializeField]
    protected tk2dTextMesh m_pCountdownText;

    PotionTileBombStatus m_pStatus;

    protected virtual void OnEnable()
    {
        m_pStatus = GetComponentInParent<PotionTileBombStatus>();
        UpdateCountdown();

        m_pStatus.OnCountdownUpdated += UpdateCountdown;
    }

    void UpdateCountdown()
    {
        if(m_pCountdownText != null)
        {
            m_pCountdownText.text = m_pStatus.Countdown.ToString();
        }
    }
    
    protected virtual void OnDisable()
    {
        if(m_pStatus != null)
        {
            m_pStatus.OnCountdownUpdated -= UpdateCountdown;
        }
    }
}
