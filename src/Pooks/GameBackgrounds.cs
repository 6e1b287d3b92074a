/*
 * Picks a random index into BackgroundType's names.
 */
using System;
using UnityEngine;

namespace Pooks
{
	class GameBackgrounds
	{
		public GameBackgrounds()
		{
		}

		public static int GetRandomBackground()
		{
			float numberOfBackgrounds = Enum.GetNames(typeof(BackgroundType)).Length;					
			// Float Range includes its max, so 4 names can yield 4, which is clamped to 3.
			int numberChoosed = Mathf.FloorToInt(UnityEngine.Random.Range(0,numberOfBackgrounds));
			if (numberChoosed == numberOfBackgrounds)
				numberChoosed--;
			
			return numberChoosed;
		}
	}
}
