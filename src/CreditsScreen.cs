/*
 * Runs a credits panel that hides itself in its first Start. When opened it scales and fades in;
 * when closed it scales and fades out, then deactivates. OnEnable registers Close with the
 * back-button singleton only once Start has set Initialized, so the first enable does not register
 * it. Disable removes that callback again.
 */
using System.Collections;
using UnityEngine;

public class CreditsScreen : MonoBehaviour
{
    public bool Initialized { get; set; }

    private void Start()
    {
        gameObject.SetActive(false);
        Initialized = true;
    }

    private void OnEnable()
    {
        if (Initialized)
        {
            PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnCreditsOpened);
            Singleton<RenrenorBackButton>.Instance.AddCallback(Close);
        }
    }

    internal void Open()
    {
        gameObject.SetActive(true);
        StartCoroutine(EnterAnimation());
    }

    // Inspector
    void ButtonClosePressed()
    {
        Close();
    }

    internal void Close()
    {
        StartCoroutine(EndAnimation());
    }

    protected IEnumerator EnterAnimation()
    {
        var vTarget = transform.localScale * 1.2f;
        StartCoroutine(Auto.ScaleFrom(transform, vTarget, 0.25f));

        Fade pFade = GetComponent<Fade>();
        yield return StartCoroutine(pFade.FadeTo(0.0f, 1.0f, 0.25f));
    }

    protected IEnumerator EndAnimation()
    {
        var vTarget = transform.localScale * 1.2f;
        StartCoroutine(Auto.ScaleTo(transform, vTarget, 0.25f));

        Fade pFade = GetComponent<Fade>();
        yield return StartCoroutine(pFade.FadeTo(1.0f, 0.0f, 0.25f));

        // Runs only after the fade coroutine has finished, so the panel stays visible for the
        // whole exit animation.
        Disable();
    }

    internal void Disable()
    {
        transform.localScale = Vector3.one;
        gameObject.SetActive(false);
        Singleton<RenrenorBackButton>.Instance.RemoveCallback(Close);
    }
}
