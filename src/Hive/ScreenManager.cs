/*
 * Keeps a singleton registry of screen objects that other code edits by reference or hides by
 * name. Init rebuilds the list from a parent's direct children, and AddScene and RemoveScene let
 * Screens swap in rebuilt screens. Start also stops the device from sleeping while the app runs.
 */
using UnityEngine;
using System.Collections.Generic;
using Pooks;

namespace Hive
{
	public class ScreenManager : Singleton<ScreenManager>
	{
		private GameObject screensParent;
		private GameObject gameScreen;
		private GameObject gameOverScreen;
		private GameObject screenToShow;
		private Book book;
		private bool startFromChapterSelection;
		private string bookName;

		public List<GameObject> screenList = new List<GameObject>();
		private List<GameObject> screensToDestroy = new List<GameObject>();

		public bool StartFromChapterSelection 
		{
			get { return startFromChapterSelection; }
			set { startFromChapterSelection = value; }
		}

		public Book Book 
		{
			get { return book; }
			set { book = value; }
		}

		public string BookName
		{
			get { return bookName; }
			set	{ bookName = value;	}
		}

		void Start ()
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
	    }

		public void Init(GameObject screensParent, List<GameObject> screensToDestroy)
		{
			screenList.Clear();
			screensToDestroy.Clear();
			this.screensParent = screensParent;
			this.screensToDestroy = screensToDestroy;

			// Only direct children are collected, in hierarchy order; deeper descendants are not.
			for (int i = 0; i < screensParent.transform.childCount; i++)
			{
				screenList.Add(screensParent.transform.GetChild(i).gameObject);
			}
		}

		public void DesactiveScreen (string screenName)
		{
			// Every entry whose name matches is deactivated, not just the first, and the match is
			// exact, so a "(Clone)" suffix prevents it.
			for (int i = 0; i < screenList.Count; i++) {
				if (screenList[i].name == screenName)
				{
					screenList[i].SetActive(false);
				}
			}
		}

		public void RemoveScene (GameObject sceneToRemove)
		{
			screenList.Remove(sceneToRemove);
		}

		public void AddScene (GameObject sceneToAdd)
		{
			screenList.Add(sceneToAdd);
		}
	}
}
