/*
 * Removes offensive potions from the board, either picked by the player or all at once. On
 * activation it reads how many potions to take from the pvp data and sets the cooldown to zero. If
 * that count covers every offensive tile, it selects them all; otherwise it listens for potion
 * clicks, marking each pick with a pooled hand, until enough are picked, the picks match the
 * offensive tile count, or the powerup is canceled. Unless canceled, the picks are destroyed, the
 * cooldown is restored and the click listener is removed. Finally, a random tile is spawned when
 * the board has no potion left.
 */
using System;
using System.Collections;
using UnityEngine;
using Solmevio.Trigger;
using Solmevio.Utils;

namespace Pooks
{
	public class UnblockPowerup : Powerup
	{
		[SerializeField]
		GameObject m_pHand;

		[SerializeField]
		GameObject m_pFX;
		
		GameBoard m_pGameboard;

		BetterList<PotionTile> m_lSelectedPotions;

		GameObject[] m_vHands;

		[SerializeField]
		        int          iPotionCount;

		public override void OnEnable()
		{
			base.OnEnable();
			
			m_pGameboard = GameBoard.Instance;
			
			if (m_lSelectedPotions == null)
			{
				m_lSelectedPotions = new BetterList<PotionTile>();
			}
			else
			{
				m_lSelectedPotions.Clear();
			}
			
			if (m_vHands == null)
			{
				// Sized once, from the serialized count at first enable; later activations that
				// change iPotionCount keep this length, and both hand-placing paths check indices
				// against it.
				m_vHands = new GameObject[iPotionCount];
				for (int i = 0; i < m_vHands.Length; i++) 
				{
					m_vHands[i] = ObjectPool.Spawn(m_pHand, Vector3.zero, m_pHand.transform.rotation);
					m_vHands[i].SetActive(false);
				}
				
			}
		}

        protected override IEnumerator OnPowerupActivation()
		{
		  iPotionCount = m_pPvpData.GetPotionCount();
		    // The cooldown stays at zero during selection and is set from the pvp data only after
		    // a completed use.
		    SetCooldown(0);
			
			bool bManualSelect = true;
			
		    // E.g. a count of 3 with 2 offensive tiles skips clicking and removes both.
		    if (iPotionCount >= GameBoard.Instance.GetOffensiveTilesCount())
			{
				bManualSelect = false;
			}

		    if (bManualSelect)
		    {
		        PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.PotionClicked, OnPotionClicked, 0);

		        if (SpriteRenderer.enabled)
		        {
		            m_pFX.gameObject.SetActive(true);
		        }

		        if (GameBoard.Instance.GetOffensiveTilesCount() == 0)
		        {
		            CancelPowerup();
		        }

		        // Polled once per frame; picks arrive through OnPotionClicked.
		        while (IsWaitingClick())
		        {
		            yield return 0;
		        }
		    }
		    else
			{
			    var currentPotions = m_pGameboard.GetPotionsWithState(PooksUtility.GetOffensiveStatus());
			    foreach (var p in currentPotions)
			    {
			        m_lSelectedPotions.Add(p);
			    }
			}

		    if (!Canceled)
		    {
		        HideHands();
		        RemoveTiles(m_lSelectedPotions);
		        m_lSelectedPotions.Clear();
		        m_pFX.gameObject.SetActive(false);
		        
		        SoundManager.PlayCastingUnblock();
		        
		        if (m_pPvpData != null)
		        {
		            SetCooldown(m_pPvpData.GetCoolDown());
		        }
		        
		        PooksRenrenorTriggerManager.RemoveEvent(PooksGameEvents.PotionClicked, OnPotionClicked);
		    }
		
			// Runs even after a cancel, so an empty board gets one random tile either way.
			if (m_pGameboard.HasNoPotionLeft())
			{
				m_pGameboard.SpawnRandomTile(1);	
            }
        }

        public override bool CanUse()
        {
            return (m_pGameboard.GetOffensiveTilesCount() > 0);
        }

        public override string HelpText
        {
            get 
            {
                var helpText = string.Empty;

                // With more than one potion to pick, the text counts down the picks left, e.g. 3
                // to pick with 1 selected puts 2 in place of <Amount>; with no help id it is
                // empty.
                if (iPotionCount > 1)
                {
                    if (string.IsNullOrEmpty(m_sHelpTextId))
                    {
                        return helpText;
                    }

                    int amount = iPotionCount - m_lSelectedPotions.size;
                    var  id    = m_sHelpTextId + "_MULTIPLE";
                    helpText = StringTable.GetText(id).Replace("<Amount>", RenrenorGeneralUtility.ThousandFormat((long)amount, false));
                }
                else
                {
                    helpText = base.HelpText;
                }

                return helpText;
            }
        }

        private void HideHands()
		{
			for (int i = 0; i < m_vHands.Length; i++) 
			{
				if (m_vHands[i] != null)
				{
					m_vHands[i].SetActive(false);
				}
			}
		}

		private void PlaceHands()
		{
			for (int i = 0; i < m_vHands.Length; i++)
			{
				if (m_vHands[i] == null)
				{
					continue;
				}
				if (i < m_lSelectedPotions.size && m_lSelectedPotions[i] != null)
				{
					Vector3 pos = m_lSelectedPotions[i].transform.position;
					pos.z = m_pHand.transform.position.z;
					m_vHands[i].transform.position = pos;
					m_vHands[i].SetActive(true);
				}
				else
				{
					m_vHands[i].SetActive(false);
				}
			}
		}

		private void RemoveTiles(BetterList<PotionTile> lPotions)
		{
			for (int i = 0; i < lPotions.size; i++)
			{
				GameBoard.Instance.DestroyPotion(lPotions[i], 0.5f);
			}
		}

		public override void CancelPowerup()
		{
			// Guarded so repeated cancels do nothing; a cancelled use leaves the cooldown at the
			// zero set on activation.
			if (!Canceled)
			{
				PooksRenrenorTriggerManager.RemoveEvent(PooksGameEvents.PotionClicked, OnPotionClicked);
				m_lSelectedPotions.Clear();
				Canceled = true;
				
				
				m_pFX.gameObject.SetActive(false);
				
				HideHands();
			}
		}

		private void OnPotionClicked(RenrenorTriggerEvent renrenorTriggerEvent)
		{
			if (!renrenorTriggerEvent.HasParam<PotionTile>(0))
			{
				return;
			}
			
			PotionTile pPotionTile = renrenorTriggerEvent.GetParam<PotionTile>(0);
			if (MayRemovePotion(pPotionTile))
			{
				// Clicks beyond the target count are ignored silently.
				if (m_lSelectedPotions.size < iPotionCount)
				{
					int index = 0;
					// Clicking an already selected potion deselects it and repositions the hands;
					// otherwise the loop leaves index equal to the list size, which becomes the
					// hand slot for the new pick.
					foreach (PotionTile p in m_lSelectedPotions)
					{
						if (p == pPotionTile)
						{
							m_lSelectedPotions.Remove(pPotionTile);
							PlaceHands();
							
							PowerupsManager.Instance.UpdateHelpText(HelpText);
							SoundManager.PlayBtnB();
							return; 
						}
						index++;
					}
					
					Vector3 pos = pPotionTile.transform.position;
					pos.z = m_pHand.transform.position.z;
					
					if (index >= 0 && index < m_vHands.Length)
					{
						GameObject hand = m_vHands[index];
						if (hand != null)
						{
							hand.transform.position = pos;
							hand.SetActive(true);
						}
					}

					m_lSelectedPotions.Add(pPotionTile);
					
					PowerupsManager.Instance.UpdateHelpText(HelpText);
				}
			}
			else
			{
				SoundManager.PlayOptionCancel();
			}
		}
		
		public bool IsWaitingClick()
		{
			// Waiting ends when the picks reach the target, reach the offensive tile count, or the
			// powerup is canceled; e.g. target 3 with 2 offensive tiles ends after 2 picks.
			return m_lSelectedPotions.size != iPotionCount && m_lSelectedPotions.size < GameBoard.Instance.GetOffensiveTilesCount() && !Canceled;
		}

		protected bool MayRemovePotion(PotionTile pPotionTile)
		{
			bool bCan = false;
			
			if (pPotionTile != null)
			{
				PotionTile.Status potionStatus = pPotionTile.GetPotionTileStatus();
				
				// Any status other than COMMON can be picked.
				if (potionStatus != PotionTile.Status.COMMON) 
				{
					bCan = true;	
				}			
			}
			
			return bCan;
		}
	}
}
