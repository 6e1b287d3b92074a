/*
 * Plays the end-of-level star reveal. InitStars counts the thresholds the score meets, decides
 * whether the result is aced, and starts EnableStars. The aced path lights the aced star and
 * staggers shine animations for newly earned entries; otherwise stars light one by one at
 * configured times with sounds. Every wait goes through WaitForDelay, where a click sets
 * m_bSkipAnimations: the remaining waits end at once and later sounds stay silent until the next
 * InitStars.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarsManager : Singleton<StarsManager> 
{
    [SerializeField] Star					acedStar			= null;
    [SerializeField] GameObject				newAcedStar			= null;
    [SerializeField] GameObject				emptyStarsMark		= null;
    [SerializeField] List<Star>				starList			= new List<Star>();
    [SerializeField] List<GameObject>		newStarList			= new List<GameObject>();
    /// <summary>
    /// Times at which each star appears, measured from the start of the sequence; EnableStars waits
    /// only the gap since the previous star.
    /// </summary>
    [SerializeField] List<float>            delayToPlayEachStar = null;
    [SerializeField] float                  delayToPlayAcedStar = 0.0f;
    [SerializeField] float                  delayToPlayShinyStar = 0.0f;
    [SerializeField] float                  delayBetweenShinyStars = 0.0f;

    [HideInInspector] public List<int> parameters = new List<int>(); 

    /// <summary>
    /// Set by a click inside WaitForDelay and cleared only by InitStars, so a skip lasts for the
    /// rest of that reveal.
    /// </summary>
    bool m_bSkipAnimations = false;

    int numberOfStarsGained = 0;

    System.Action starNumberAnimationCallback;

    /// <summary>
    /// Hides every new-star marker so each enable starts from a clean state.
    /// </summary>
    public void OnEnable()
    {
        for (int i = 0; i < newStarList.Count; ++i)
        {
            newStarList[i].SetActive(false);
        }

        newAcedStar.SetActive(false);
    }

    /// <summary>
    /// The callback runs once per shine animation, so it must not be null whenever any star is
    /// flagged as new.
    /// </summary>
    public void InitStars(List<int> parameters, int score, bool isStarOneNew, bool isStarTwoNew, bool isStarThreeNew, bool isStarAcedNew, System.Action starNumberAnimationCallback)
    {
        m_bSkipAnimations = false;

        this.numberOfStarsGained = 0; 
        this.parameters = parameters;

        this.starNumberAnimationCallback = starNumberAnimationCallback;

        // Example: thresholds 100, 200, 300, 400 and score 320 count three stars; score 400 counts
        // four, which equals the count and makes the result aced. An empty list counts zero of
        // zero and is also aced.
        for (int i = 0; i < parameters.Count; i++)
        {
            if (score >= this.parameters[i])
            {
                this.numberOfStarsGained++;
            }
        }

        bool bAced = (numberOfStarsGained == parameters.Count);

        StartCoroutine(EnableStars(bAced, isStarOneNew, isStarTwoNew, isStarThreeNew, isStarAcedNew));
    }

    System.Collections.IEnumerator EnableStars(bool bAced, bool isStarOneNew, bool isStarTwoNew, bool isStarThreeNew, bool isStarAcedNew)
    {
        // Indices 0 to 2 are stars one to three and index 3 is the aced flag, the same order the
        // shine methods use.
        bool[] bStarsObtained = { isStarOneNew, isStarTwoNew, isStarThreeNew, isStarAcedNew };

        // Disable the stars placeholder is case the user gains aced. 
        emptyStarsMark.SetActive(!bAced);

        if (bAced == true)
        {
            yield return StartCoroutine(WaitForDelay(delayToPlayAcedStar));

            acedStar.EnableStar();
            if (m_bSkipAnimations == false)
            {
                SoundManager.PlayStarSuper();
            }

            float fDelay = 0.7f;

            // Walks from the aced flag down to star one, staggering by 0.2s: 0.7, 0.9, 1.1, 1.3.
            // Every new entry starts its own shiny animation, so the callback may fire several
            // times.
            for (int i = bStarsObtained.Length - 1; i >= 0; i--)
            {
                // Play shiny star animation when the emblem is new
                if (bStarsObtained[i] == true)
                {
                    // Index 3 maps to the aced shine, 0 to 2 to the star shines; each marker
                    // appears at once and its callback fires after fDelay.
                    StartCoroutine(i == 0 ? StartShinyStarAnimation1(0.0f, fDelay) : i == 1 ? StartShinyStarAnimation2(0.0f, fDelay) : i == 2 ? StartShinyStarAnimation3(0.0f, fDelay) : StartShinyStarAnimationAced(0.0f, fDelay));
                }

                fDelay += 0.2f;
            }
        }
        else
        {
            // Creating these iterators runs none of their code; only the entries started below
            // execute. This branch indexes them, starList and the delays by star, so it supports
            // up to three gained stars.
            System.Collections.IEnumerator[] lMethods = { StartShinyStarAnimation1(0.0f, 0.5f), StartShinyStarAnimation2(0.0f, 0.5f), StartShinyStarAnimation3(0.0f, 0.5f) };

            float fDelay = 0.0f;

            for (int i = 0; i < numberOfStarsGained; i++)
            {
                // Example: times 0.5, 1.0 and 1.6 give waits of 0.5, 0.5 and 0.6 seconds; Abs
                // keeps a wait positive if a later time is smaller.
                fDelay = Mathf.Abs(delayToPlayEachStar[i] - fDelay);

                yield return StartCoroutine(WaitForDelay(fDelay));

                starList[i].EnableStar();

                // Play shiny star animation when the emblem is new
                if (bStarsObtained[i] == true)
                {
                    StartCoroutine(lMethods[i]);
                }

                // Sounds play only while no click has skipped the reveal; the star itself still
                // lights.
                if (m_bSkipAnimations == false)
                {
                    if (i == 0)
                    {
                        SoundManager.PlayStar1();
                    }
                    else if (i == 1)
                    {
                        SoundManager.PlayStar2();
                    }
                    else if (i == 2)
                    {
                        SoundManager.PlayStar3();
                    }
                }

                // Holds this star's absolute time so the next pass can subtract it.
                fDelay = delayToPlayEachStar[i];
            }
        }
    }

    /// <summary>
    /// Invokes the callback given to InitStars; each shine coroutine calls this once, after its
    /// second wait.
    /// </summary>
    void AnimationCallback()
    {
        starNumberAnimationCallback();
    }

    /// <summary>
    /// Shows the first new-star marker after fDelay1, then calls back after fDelay2; the two
    /// methods below do the same for markers 1 and 2, and the aced one for the aced marker.
    /// </summary>
    System.Collections.IEnumerator StartShinyStarAnimation1(float fDelay1, float fDelay2)
    {
        yield return StartCoroutine(WaitForDelay(fDelay1));

        newStarList[0].SetActive(true);

        yield return StartCoroutine(WaitForDelay(fDelay2));

        AnimationCallback();
    }

    System.Collections.IEnumerator StartShinyStarAnimation2(float fDelay1, float fDelay2)
    {
        yield return StartCoroutine(WaitForDelay(fDelay1));

        newStarList[1].SetActive(true);

        yield return StartCoroutine(WaitForDelay(fDelay2));

        AnimationCallback();
    }

    System.Collections.IEnumerator StartShinyStarAnimation3(float fDelay1, float fDelay2)
    {
        yield return StartCoroutine(WaitForDelay(fDelay1));

        newStarList[2].SetActive(true);

        yield return StartCoroutine(WaitForDelay(fDelay2));
        AnimationCallback();
    }

    System.Collections.IEnumerator StartShinyStarAnimationAced(float fDelay1, float fDelay2)
    {
        yield return StartCoroutine(WaitForDelay(fDelay1));
        newAcedStar.SetActive(true);

        yield return StartCoroutine(WaitForDelay(fDelay2));
        AnimationCallback();
    }

    /// <summary>
    /// Waits fDelay seconds of frame time unless a skip is set, in which case it returns at once. A
    /// zero or negative delay ends without waiting a frame.
    /// </summary>
    System.Collections.IEnumerator WaitForDelay(float fDelay)
    {
        float fTime = 0.0f;

        while (fTime < fDelay && m_bSkipAnimations == false)
        {
            // A click raises the shared skip flag, ending this wait and every later one in the
            // reveal.
            if (this.CanSkip())
            {
                m_bSkipAnimations = true;
            }

            // MoveTowards stops at fDelay, so the loop ends exactly when the target is reached
            // instead of overshooting.
            fTime = Mathf.MoveTowards(fTime, fDelay, Time.deltaTime);

            yield return null;
        }
    }

    /// <summary>
    /// True on the frame the left mouse button goes down while the pointer is not over the UI;
    /// protected virtual so a subclass can change it.
    /// </summary>
    protected virtual bool CanSkip()
    {
        return !UICamera.isOverUI && Input.GetMouseButtonDown(0);
    }
}
