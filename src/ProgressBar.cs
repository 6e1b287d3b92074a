using UnityEngine;

/// <summary>
/// Singleton that stretches its own x scale to show progress toward an objective as a percentage.
/// </summary>
public class ProgressBar : Singleton<ProgressBar>
{
    private int objectiveGoal;
    private int actualProgress;
    private int percentage;

    private float sizeX;

    public int ObjectiveGoal
    {
        get { return objectiveGoal; }
        set { objectiveGoal = value; }
    }

    public int ActualProgress
    {
        get { return actualProgress; }
        set { actualProgress = value; }
    }

    public int Percentage
    {
        get { return percentage; }
    }

    void OnEnable()
    {
        actualProgress = 0;
    }
    
    /// <summary>
    /// With a goal of zero or less the call is ignored and progress is not stored. Integer division
    /// truncates: 7 of 20 gives 35%; 30 of 20 gives 150%, capped at 100.
    /// </summary>
    public void UpdateActualProgress(int actualProgress)
    {
        if (objectiveGoal > 0)
        {
            this.actualProgress = actualProgress;
            percentage = (100 * this.actualProgress) / objectiveGoal;
            percentage = percentage > 100 ? 100 : percentage;

            sizeX = GameConstants.PROGRESS_BAR_SCALEX * percentage / 100;
            transform.localScale = new Vector3(sizeX, transform.localScale.y, transform.localScale.z);
        }
    }
}
