using UnityEngine;
using Hive;
using Solmevio.Analytics;
using Solmevio.Patterns;
using Pooks;

public class QuitButton : Button
{
    [SerializeField]
    private OptionsPopUp pausePopUp;
    [SerializeField]
    protected GameObject gameBoard;
    [SerializeField]
    private FinalScreen finalScreen;

    /// <summary>
    /// Input is ignored unless MayContinueInput allows it, and target is set to the screen
    /// manager's object before the base handling runs, so the callback only follows an accepted
    /// click.
    /// </summary>
    protected void OnMouseUpAsButton()
    {
        if (!MayContinueInput())
            return;
        target = Singleton<ScreenManager>.Instance.gameObject;
        base.OnMouseUpAsButton();

        ButtonCallback();
    }


    private void ButtonCallback()
    {
        bool retryConsumeLives = GameManager.GetInstance().PlayerDefs.GetBool("RetryConsumeLives",  false);
        int consumeEnergy = GameManager.GetInstance().PlayerDefs.GetInt("LivesPerPlay", 1);

        // The restart goes ahead when retries don't cost lives, or when they do and the player has
        // enough energy; with RetryConsumeLives true, LivesPerPlay 1 and too little energy, the
        // player is sent to the get-more-lives screen instead.
        if ((PlayerStatus.Instance.HasEnoughEnergy(consumeEnergy, true) && retryConsumeLives) || retryConsumeLives == false)
        {
            ChapterSelectionScreen chapterSelectionScreen = Singleton<Screens>.Instance.ChapterSelectionScreen;

            // With the default of true, quitting here consumes no energy; energy is only spent
            // when this setting is false.
            bool consumeOnlyWhenLose = GameManager.GetInstance().PlayerDefs.GetBool("ConsumeOnlyWhenLose", true);
            if (!consumeOnlyWhenLose)
            {
                PlayerStatus.Instance.ConsumeEnergy(consumeEnergy);
                string levelname = chapterSelectionScreen.ChapterChosed.name.toTitleCase();
                PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnEnergyConsumed, consumeEnergy, levelname);
            }
            // Energy is read after any consumption, so zero or less raises the out-of-energy
            // events, but the level still restarts.
            int currentEnergy = PlayerStatus.Instance.GetEnergy();
            if (currentEnergy <= 0)
            {
                string currentscreen = Singleton<Screens>.Instance.ActualScreen.ToString().toTitleCase();
                PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnNoMoreEnergy, currentscreen);
                PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnNoMoreEnergy, 1);
            }

            if (pausePopUp)
            {
                pausePopUp.ClosePopUp();
            }
			if (finalScreen != null)
			{
				finalScreen.CloseScreen ();
			}
            ResetGame();
        }
        else
        {
            Singleton<Menu>.Instance.HideOtherLabels(true);
            Singleton<Screens>.Instance.OpenGetMoreLives(true);
        }
    }

    /// <summary>
    /// The restart event fires first, then the board is reset and the chosen level is retried;
    /// gameBoard must carry a GameBoard component.
    /// </summary>
    private void ResetGame()
    {
        PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.RestartStage);
        gameBoard.GetComponent<GameBoard>().ResetGameBoard();
        Singleton<Screens>.Instance.ChapterSelectionScreen.RetryLevel();
    }
}
