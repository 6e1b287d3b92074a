/*
 * Loads tutorial settings and, while any tutorial is still incomplete, preloads the tutorial popup
 * and creates one persistent TutorialTriggerer fed with trigger data. Start runs Init and then
 * subscribes to three events, and OnDestroy removes this component's subscriptions. When a
 * tutorial trigger or settings file finishes downloading, Init runs again after a one-second
 * delay. Tutorial start and completion pause and resume gameplay.
 */
using UnityEngine;
using Solmevio.Trigger;
using Solmevio.NGUI;
using Solmevio.Utils;
using Solmevio.Patterns;

public class InitTutorialNode : MonoBehaviour
{
	protected void Start()
	{
		Init();

        RenrenorTriggerManager.AddEvent(GameDataDownloader.GameDataDownloaderEvents.OnFileDownloaded.ToString(), OnFileDownloaded);
        RenrenorTriggerManager.AddEvent(PooksGameEvents.OnTutorialStarted, OnTutorialStarted);
        RenrenorTriggerManager.AddEvent(PooksGameEvents.OnTutorialCompleted, OnTutorialCompleted);
	}

	protected void OnDestroy()
	{
		RenrenorTriggerManager.RemoveEvent(this);
	}

	#region Init
	public static void Init()
	{
		// Init is static and reachable outside play mode, where it does nothing.
		if (!Application.isPlaying)
		{
			return;
		}
		
		TutorialSettings[] tutorialAll = GamedataReaderUtility.GetTutorialAll();
		TutorialSettingsFactory.SetTutorias(tutorialAll);

		// Settings are loaded even when every tutorial is complete; only the popup preload and
		// triggerer creation are skipped.
		if (Profile.IsTutorialCompletedAll() )
		{
			return;
		}

		UIPopupManager.Preload<TutorialPopup>();

		// Inicializamos el TutorialTriggerer, si todavia no ha sido creado.
		if (!SingletonComponent<TutorialTriggerer>.HasInstance())
		{
			GameObject tutorialTriggerer = new GameObject("TutorialTriggerer");
			DontDestroyOnLoad(tutorialTriggerer);
			
			TutorialTriggerer triggerer = tutorialTriggerer.AddComponent<TutorialTriggerer>();

			TutorialTriggerData[] triggers = GamedataReaderUtility.GetTutorialTriggerData();
			triggerer.InitTriggers(triggers);
		}
	}
	#endregion

    #region Events Listeners
    protected void OnFileDownloaded(RenrenorTriggerEvent pEvent)
    {
        DynamicFile pFile = pEvent.GetParam<DynamicFile>(0);
        if (pFile != null)
        {
            GameDataDownloader.FILES eFile = pFile.eFile;
            // Downloads of any other file are ignored.
            if (eFile == GameDataDownloader.FILES.TutorialTriggers || eFile == GameDataDownloader.FILES.TutorialSettings)
            {
                Scheduler.Execute(Init, 1.0f);
            }
        }
    }

	protected void OnTutorialStarted(RenrenorTriggerEvent pEvent)
	{
		// Pausing is deferred through the scheduler, while resuming on completion runs at once.
		Scheduler.Execute(() => {
			TutorialHelper.SetPauseGameplay(true);
		});
	}
	protected void OnTutorialCompleted(RenrenorTriggerEvent pEvent)
	{
		TutorialHelper.SetPauseGameplay(false);
	}

    #endregion
}
