/*
 * Shows a quantity as "x" plus the number, so 3 gives "x3", and leaves active only the potion
 * tiles whose PotionValue equals the given one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pooks
{
	public class CombinationInfo : MonoBehaviour
	{
		[SerializeField]
		private tk2dTextMesh label;

		[SerializeField]
		private List<PotionTileInfometer> potions;

		public void Setup(PotionValue potionValue, int qtt)
		{
			label.text = "x" + qtt;
			foreach (PotionTileInfometer potion in this.potions)
			{
				potion.gameObject.SetActive(potion.PotionValue == potionValue);
			}
		}
	}
}
