/*
 * Component that, on enable, opens the chosen chapter's tutorial if the chapter has one and the
 * player has not completed it. It pauses the board, instantiates the prefab found by lower-cased
 * name as its own child, and sets a static open flag. Tutorials report back through OnTutorialOpen
 * and TutorialEnded, which toggle screen input and the flag, and a finished tutorial is recorded
 * as completed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pooks
{
	public class TutorialManager : MonoBehaviour
	{
		//--------------------------------------------------------------
		// Member Fields
		private static bool isStaticTutorialOpen = false;

		//--------------------------------------------------------------
		// Member Fields
		[SerializeField]
		private List<Tutorial> tutorialPrefabs;
		private GameBoard gameBoard;
		/// <summary>
		/// Prefabs keyed by lower-cased name; each CreateDictionary call rebuilds it.
		/// </summary>
		private Dictionary<string, Tutorial> tutorialPrefabsDictionary;
		[SerializeField]
		private bool isTutorialOpen;
		Tutorial currentTutorial = null;
		//--------------------------------------------------------------
		// Properties

		public static bool IsTutorialOpen
		{
			get { return isStaticTutorialOpen; }
		}

		public bool IsTutorialFinished
		{
			get
			{
				// With no tutorial created, the tutorial counts as finished.
				if (currentTutorial == null)
					return true;

				return currentTutorial.Finished;
			}
		}

		//--------------------------------------------------------------
		// Methods
		protected virtual void OnEnable()
		{
			gameBoard = GameBoard.Instance;

			var chapterChoosed = Singleton<Screens>.Instance.ChapterSelectionScreen.ChapterChosed;

			// Network mode never shows a tutorial.
			if (PooksUtility.IsNetworkMode())
				return;

			if (chapterChoosed != null &&
				!string.IsNullOrEmpty(chapterChoosed.TutorialPrefabName) &&
				!PlayerStatus.Instance.IsTutorialCompleted(chapterChoosed.TutorialPrefabName))
			{
				isStaticTutorialOpen = true;
				CreateDictionary();
				gameBoard.SetPause(true);

				if (currentTutorial == null)
				{
					// Throws KeyNotFoundException if no prefab's lower-cased name matches the
					// chapter's tutorial name. A later enable reuses the existing instance and
					// resets it instead.
					currentTutorial = Instantiate(tutorialPrefabsDictionary[chapterChoosed.TutorialPrefabName.ToLower()]) as Tutorial;
					currentTutorial.TutorialManager = this;
					currentTutorial.transform.parent = transform;

				}
				else
				{
					currentTutorial.ResetTutorial();
				}
			}
		}

		public void OnTutorialOpen(bool enabled)
		{
			isStaticTutorialOpen = enabled;
			// An open tutorial disables screen input, and closing it re-enables input.
			Singleton<Screens>.Instance.EnableInput(!enabled, string.Empty);
			gameBoard.OnTutorialUpdateState();
		}

		public void TutorialEnded(Tutorial tutorial)
		{
			isStaticTutorialOpen = false;
			Singleton<Screens>.Instance.EnableInput(true, string.Empty);
			gameBoard.OnTutorialUpdateState();

			if (tutorial.Finished)
			{
				// Instantiate appends "(Clone)" to the copy's name, so removing it records
				// completion under the prefab name, e.g. "Intro(Clone)" becomes "Intro".
				PlayerStatus.Instance.CompleteTutorial(tutorial.name.Replace("(Clone)", string.Empty));
				PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnTutorialFinished, tutorial);
			}
		}

		/// <summary>
		/// Two prefabs whose names differ only in case make Add throw.
		/// </summary>
		private void CreateDictionary()
		{
			tutorialPrefabsDictionary = new Dictionary<string, Tutorial>();

			foreach (var tutorial in tutorialPrefabs)
			{
				tutorialPrefabsDictionary.Add(tutorial.name.ToLower(), tutorial);
			}
		}

		/// <summary>
		/// Case-insensitive lookup that returns null when no prefab matches.
		/// </summary>
		public Tutorial GetTutorial(string sName)
		{
			Tutorial retVal = null;

			CreateDictionary();

			if (tutorialPrefabsDictionary != null)
				tutorialPrefabsDictionary.TryGetValue(sName.ToLower(), out retVal);

			return retVal;
		}

	} // class TutorialManager
} // namespace Pooks
