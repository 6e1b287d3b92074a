/*
 * Counts a tk2d text from 0 up to a final score: SetScore sets the target, then
 * StartCountAnimation starts the clock, and Update moves the value until it is reached. When the
 * target is reached and it beats the previous high score, the high-score label is updated, popped
 * in with an elastic tween and the callback fires once. SetCurrentValue shows a value immediately
 * without animating. OnDisable resets the display to "0".
 */
using UnityEngine;
using System.Collections;
using Pooks;

public class ScoreCountAnimation : MonoBehaviour {

    private tk2dTextMesh score;
    private int scoreCurrentValue;
    private int scoreFinalValue;
    private bool animationTrigger;
    private int jumpValue;

    [SerializeField] private float animationSpeed;

    [SerializeField] private float m_fDuration = 3.0f;
    private float m_fStartTime = 0;

    private float lastAnimationUpdate = 0.0f;

    private tk2dTextMesh textHighScore;
    private System.Action highScoreCallback;
    private int oldScore;
    private bool isHighScore;

    private bool finished = false;

    private bool m_bSkipAnimation;

    private void Awake()
    {
        // -1 means no target; Update needs a target above zero, so a final score of 0 never
        // animates.
        scoreFinalValue = -1;
        animationTrigger = false;
        lastAnimationUpdate = 0.0f;
        score = gameObject.GetComponent<tk2dTextMesh>();
        scoreCurrentValue = PlayerStatus.Instance.GetPlayerCurrency();
    }

    void OnDisable()
    {
        scoreCurrentValue = 0;
        scoreFinalValue = -1;
        animationTrigger = false;
        m_bSkipAnimation = false;
        lastAnimationUpdate = 0.0f;
        score = gameObject.GetComponent<tk2dTextMesh>();
        score.text = ("0");
    }

    public void SetCurrentValue(int currentValue)
    {
        scoreCurrentValue = currentValue;
        if (score != null) {
            score.text = scoreCurrentValue.ToString();
        }
    }

    public void SetScore(int score, tk2dTextMesh textHighScore, System.Action highScoreCallback)
    {
        scoreFinalValue = score;
        this.highScoreCallback = highScoreCallback;

        this.textHighScore = textHighScore;
        isHighScore = false;
        if (textHighScore)
        {
            // The high-score text must hold a plain integer, or int.Parse throws.
            oldScore = int.Parse(textHighScore.text);
            isHighScore = score > oldScore;
        }

        finished = false;

        // With no earlier high score the label stays hidden until the pop-in tween.
        if (textHighScore && oldScore == 0)
        {
            textHighScore.transform.localScale = Vector3.zero;
        }
    }

    void Update()
    {
        if (scoreFinalValue > 0 && animationTrigger)
        {
            if (Mathf.Abs(scoreFinalValue - scoreCurrentValue) > 0)
            {
                // Runs every frame until the shown value equals the target; after that the
                // finished flag lets the high-score step run only once.
                UpdateScoreText(scoreFinalValue);
            }
            else if (!finished)
            {
                finished = true;

                if (isHighScore)
                {
                    textHighScore.text = scoreFinalValue.ToString();
                    textHighScore.transform.localScale = Vector3.zero;

                    Hashtable h = new Hashtable();
                    h.Add("time", 0.8f);
                    h.Add("scale", Vector3.one * 1.8f);
                    h.Add("islocal", true);
                    h.Add("easetype", iTween.EaseType.easeOutElastic);
                    iTween.ScaleTo(textHighScore.gameObject, h);

                    if (highScoreCallback != null)
                    {
                        highScoreCallback();
                        highScoreCallback = null;
                    }
                }
            }
        }
    }

    protected virtual bool CanSkip()
    {
        return !UICamera.isOverUI && Input.GetMouseButtonDown(0);
    }

    private void UpdateScoreText(int targetValue)
    {
        // Jumps straight to the target when skipping was asked for at start, or on a click that is
        // not over UI.
        if (m_bSkipAnimation || CanSkip())
        {
            scoreCurrentValue = targetValue;
        }
        else
        {
            // InverseLerp clamps to 0..1 and the count always starts from 0: with a 3 s duration
            // and a target of 900, 1.5 s in shows 450, and 3 s shows exactly 900.
            float fNormalizedTime = Mathf.InverseLerp(m_fStartTime, m_fStartTime + m_fDuration, Time.timeSinceLevelLoad);

            scoreCurrentValue = Mathf.RoundToInt(Mathf.Lerp(0, targetValue, fNormalizedTime));
        }

        score.text = scoreCurrentValue.ToString();
    }

    /// <summary>
    /// Call after SetScore; the start time anchors the count's duration.
    /// </summary>
    public void StartCountAnimation(bool bSkipAnimation)
    {
        m_bSkipAnimation = bSkipAnimation;
        animationTrigger = true; 
        m_fStartTime = Time.timeSinceLevelLoad;
    }
}
