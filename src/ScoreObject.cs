using System.Globalization;
using UnityEngine;


/// <summary>
/// Singleton that shows the score in a GUIText with German digit grouping, so 1234567 becomes
/// "1.234.567"; it resets to 0 on enable.
/// </summary>
public class ScoreObject : Singleton<ScoreObject>
{
    private int score;

    void OnEnable()
    {
        score = 0;
        gameObject.GetComponent<GUIText>().text = score.ToString("N0", CultureInfo.GetCultureInfo("de-DE"));
    }

    public void UpdateScore(int score)
    {
        this.score = score;
        gameObject.GetComponent<GUIText>().text = this.score.ToString("N0", CultureInfo.GetCultureInfo("de-DE"));
    }
}
