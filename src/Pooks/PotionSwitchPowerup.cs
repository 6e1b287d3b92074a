/*
 * Lets the player pick two movable potion tiles and swaps them on the board. Activation subscribes
 * to potion clicks, and each click fills the first or second selection and spawns a hand marker on
 * that tile. The coroutine polls until both selections are set, then animates and performs the
 * swap, and clears the selections, markers and subscription. Cancelling unsubscribes, clears the
 * selections and markers, and sets Canceled, which ends the polling loop.
 */
using System.Collections;
using Solmevio.Trigger;
using UnityEngine;

namespace Pooks
{
	public class PotionSwitchPowerup : Powerup
	{
		#region members

		[SerializeField]
		private GameObject m_pHand;

		[SerializeField]
		private GameObject m_pFX;

		private GameBoard m_pGameboard;

		private PotionTile m_pFirstSelected;

		private PotionTile m_pSecondSelected;

		private GameObject m_pFirstHand;

		#endregion members

		public override void OnEnable()
		{
			base.OnEnable();

			// Selections are reset each time the component is enabled, so an unfinished pick does
			// not carry over.
			this.m_pGameboard = GameBoard.Instance;
			this.m_pFirstSelected = null;
			this.m_pSecondSelected = null;
			this.m_pFirstHand = null;
		}

		protected override IEnumerator OnPowerupActivation()
		{
			PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.PotionClicked, this.OnPotionClicked);

			// The effect object is shown only while the powerup's sprite is visible.
			if (SpriteRenderer.enabled) {
				this.m_pFX.gameObject.SetActive(true);
			}

			// This loop is polled once per frame; only the click handler sets the two fields.
			while (this.m_pFirstSelected == null || this.m_pSecondSelected == null) {
				if (Canceled) {
					// On this path, cleanup is left to CancelPowerup, which has already removed
					// the listener and the hand markers.
					yield break;
				}
				yield return null;
			}

			this.m_pFX.gameObject.SetActive(false);

			SoundManager.PlaySpecialMove();
			yield return StartCoroutine(this.SwapTiles(this.m_pFirstSelected, this.m_pSecondSelected));

			this.m_pFirstSelected = null;
			this.m_pSecondSelected = null;

			ObjectPool.RecycleAll(this.m_pHand);
			PooksRenrenorTriggerManager.RemoveEvent(PooksGameEvents.PotionClicked, this.OnPotionClicked);

			yield return null;
		}

		private void OnPotionClicked(RenrenorTriggerEvent renrenorTriggerEvent)
		{
			if (!renrenorTriggerEvent.HasParam<PotionTile>(0)) {
				return;
			}

			PotionTile pPotionTile = renrenorTriggerEvent.GetParam<PotionTile>(0);
			if (pPotionTile.IsMovable()) {
				Vector3 position = pPotionTile.transform.position;
				// The marker keeps the hand prefab's z, so it draws at the hand's depth and not at
				// the tile's.
				position.z = this.m_pHand.transform.position.z;
				if (this.m_pFirstSelected == null) {
					this.m_pFirstSelected = pPotionTile;
					this.m_pFirstHand = ObjectPool.Spawn(this.m_pHand, position, this.m_pHand.transform.rotation);
					SoundManager.PlayBtnB();
				} else if (pPotionTile != this.m_pFirstSelected) {
					this.m_pSecondSelected = pPotionTile;
					ObjectPool.Spawn(this.m_pHand, position, this.m_pHand.transform.rotation);
					SoundManager.PlayBtnB();
				} else {
					this.m_pFirstSelected = null;
					ObjectPool.Recycle(this.m_pFirstHand);
					SoundManager.PlayBtnB();
				}
			}
		}

		private IEnumerator SwapTiles(PotionTile pPotionTile1, PotionTile pPotionTile2)
		{
			pPotionTile1.PlaySpawnAnimation(true);
			pPotionTile2.PlaySpawnAnimation(true);

			// Both tiles play the animation with true, then wait a quarter second. They swap board
			// positions, play the animation with false and wait another quarter second, half a
			// second in all.
			yield return new WaitForSeconds(0.25f);

			this.m_pGameboard.Swap(pPotionTile1.Coordinates, pPotionTile2.Coordinates);

			pPotionTile1.PlaySpawnAnimation(false);
			pPotionTile2.PlaySpawnAnimation(false);

			yield return new WaitForSeconds(0.25f);
		}

		public override void CancelPowerup()
		{
			// The guard makes repeated cancels do nothing until the base activation coroutine
			// clears Canceled.
			if (!Canceled) {
				PooksRenrenorTriggerManager.RemoveEvent(PooksGameEvents.PotionClicked, this.OnPotionClicked);
				m_pFirstSelected = null;
				m_pSecondSelected = null;
				m_pFirstHand = null;
				ObjectPool.RecycleAll(this.m_pHand);
				Canceled = true;

				m_pFX.gameObject.SetActive(false);
			}
		}

		public override bool GrantsAnotherChance(string loseReason, GameModeId eGameModeId)
		{
			// Another chance is granted only for the "LOSE_BY_NO_MORE_ROOM" reason, and only in a
			// mode other than DECOMPOSITION.
			return loseReason == "LOSE_BY_NO_MORE_ROOM" && !(eGameModeId == GameModeId.DECOMPOSITION);
		}

		public override bool GrantsHighscoreRush(string loseReason, GameModeId eGameModeId)
		{
			return GrantsAnotherChance(loseReason, eGameModeId);
		}
	}
}
