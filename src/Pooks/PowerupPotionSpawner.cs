/*
 * Gives powerups a shared way to mark potions with a status, either by spawning new potions on
 * free cells or by converting existing plain ones. OnEnable caches the board and reads the count
 * from the PvP data, so it must run before activation. Activation then waits on the subclass's
 * SpawnCustomPotions, which can use TryToSpawnOrTransform and the helpers below.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Gartetec;

namespace Pooks
{
    public abstract class PowerupPotionSpawner : Powerup
    {
        protected GameBoard m_pGameboard; 
        /// <summary>
        /// Read once at enable, so later PvP data changes are not seen until the component is
        /// re-enabled.
        /// </summary>
        protected int m_iPotionCount = 0;

        public override void OnEnable()
        {
            base.OnEnable();

            m_pGameboard = GameBoard.Instance;
            m_iPotionCount = m_pPvpData.GetPotionCount();
        }

        protected override IEnumerator OnPowerupActivation()
        {
            yield return StartCoroutine(SpawnCustomPotions());
        }

        protected abstract IEnumerator SpawnCustomPotions();

        /// <summary>
        /// Runs m_iPotionCount rounds. In each round, a roll below fCreateRatio tries a spawn, and
        /// if no spawn is tried or it fails, a random plain potion is converted instead. With
        /// bSameValue, the first potion chosen fixes the value for all later ones. Example with
        /// ratio 0.5: a roll of 0.7 converts a potion, and if none remain, the round repeats with
        /// spawning forced.
        /// </summary>
        protected IEnumerator TryToSpawnOrTransform(PotionTile.Status eStatusType, float fCreateRatio = 0.5f, bool bSameValue = false)
        {
            // Taken once up front; each converted potion is removed so none is picked twice.
            BetterList<PotionTile> lAvailablePotions = GetNormalPotionsOnBoard(m_pGameboard);

            PotionValue? ePotionValue = null;
            // Cleared only by a successful spawn, so after a forced round ends in a conversion,
            // later rounds keep trying to spawn first whatever the roll.
            bool bForceSpawn = false;
            for (int i = 0; i < m_iPotionCount; i++)
            {
                PotionTile pPotion = null;
                bool bWasTransformed = false;
                float fRand1 = Random.Range(0.0f, 1.0f);
                if (fRand1 < fCreateRatio || bForceSpawn)
                {
                    if (bSameValue)
                    {
                        if (ePotionValue == null)
                        {
                            pPotion = SpawnPotionOnRandomPosition(m_pGameboard);
                            if (pPotion != null)
                            {
                                // The first spawned value becomes the shared one, and the
                                // candidates are cut to that value so conversions match it.
                                ePotionValue = pPotion.PotionValue;
                                lAvailablePotions = RemoveOtherValues(lAvailablePotions, ePotionValue.Value);
                            }
                        }
                        else
                        {
                            pPotion = SpawnPotionOnRandomPosition(m_pGameboard, ePotionValue.Value);
                        }
                    }
                    else
                    {
                        pPotion = SpawnPotionOnRandomPosition(m_pGameboard);
                    }

                    if (pPotion != null)
                    {
                        bForceSpawn = false;
                    }
                }
                if (pPotion == null && lAvailablePotions.size > 0)
                {
                    int iRandIdx = Random.Range(0, lAvailablePotions.size);
                    pPotion = lAvailablePotions[iRandIdx];
                    lAvailablePotions.RemoveAt(iRandIdx);
                    bWasTransformed = true;
                    if (bSameValue)
                    {
                        if (ePotionValue == null && pPotion != null)
                        {
                            ePotionValue = pPotion.PotionValue;
                            lAvailablePotions = RemoveOtherValues(lAvailablePotions, ePotionValue.Value);
                        }
                    }
                }

                // On the first empty round, the counter steps back and the round retries with a
                // forced spawn. If the retry is empty too, the else below logs and sets Canceled
                // while the loop continues.
                if (pPotion == null && !bForceSpawn)
                {
                    bForceSpawn = true;
                    i--; //Repeat iteration
                }
                else if (pPotion != null)
                {
                    m_pGameboard.ApplyStatus(ref pPotion, eStatusType, 0);
                    // One DarkPotionCondition is registered per placed potion.
                    GameModeManager.Instance.AddAdditionalCondition(new DarkPotionCondition());
                    // Only converted potions raise OnGameBoardChanged with row, column, value and
                    // status; spawned ones do not.
                    if (bWasTransformed)
                    {
                        Coordinate pPos = pPotion.GetTileCoordinatesFromPosition();
                        Solmevio.Trigger.RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnGameBoardChanged, new object[]
                        {
                            false,
                            pPos.Line,
                            pPos.Column,
                            0,
                            pPotion.PotionValue,
                            eStatusType
                        });
                    }
                }
                else
                {
                    Debug.LogError("error creating potion");
                    Canceled = true;
                }
            }

            yield return new WaitForSeconds(0.5f);

        }

        /// <summary>
        /// Builds a new list; the input list is not modified.
        /// </summary>
        private BetterList<PotionTile> RemoveOtherValues(BetterList<PotionTile> lPotionList, PotionValue eValue)
        {
            BetterList<PotionTile> lTemp = new BetterList<PotionTile>();
            foreach (PotionTile pPotion in lPotionList)
            {
                if (pPotion.PotionValue == eValue)
                {
                    lTemp.Add(pPotion);
                }
            }

            return lTemp;
        }

        protected BetterList<PotionTile> GetNormalPotionsOnBoard(GameBoard pGameBoard)
        {
            BetterList<PotionTile> lTemp = new BetterList<PotionTile>();

            for (int i =0; i < pGameBoard.NumberOfLines; i++)
            {
                for (int j = 0; j < pGameBoard.NumberOfColumns; j++)
                {
                    PotionTile pPotion = pGameBoard.LogicalTilesPosition[i, j];
                    // Keeps plain potions only, meaning those with no PotionTileStatus and no
                    // ImmovablePotionTile component.
                    if (pPotion != null && pPotion.GetComponent<PotionTileStatus>() == null && pPotion.GetComponent<ImmovablePotionTile>() == null)
                    {
                        lTemp.Add(pPotion);
                    }
                }
            }

            return lTemp;
        }

        /// <summary>
        /// Returns null when the board has no free position; otherwise the board's
        /// SpawnRandomTile(1) chooses the tile. The parameter shadows the cached field, so the
        /// passed board is used.
        /// </summary>
        protected PotionTile SpawnPotionOnRandomPosition(GameBoard m_pGameboard)
        {
            PotionTile pPotion = null;
            List<Coordinate> availablePositions = m_pGameboard.GetAvailablePositions();
            if (availablePositions.Count > 0)
            {
                pPotion = m_pGameboard.SpawnRandomTile(1);
            }

            return pPotion;
        }

        protected PotionTile SpawnPotionOnRandomPosition(GameBoard m_pGameboard, PotionValue ePotionValue)
        {
            PotionTile pPotion = null;
            List<Coordinate> availablePositions = m_pGameboard.GetAvailablePositions();
            if (availablePositions.Count > 0)
            {
                // Integer Random.Range excludes Count, so the index is always valid.
                pPotion = m_pGameboard.InstantiateTile(ePotionValue, availablePositions[Random.Range(0, availablePositions.Count)]);
                pPotion.AddHistoryEvent(PotionTileHistoryEvent.SPAWNED_RANDOMLY);
            }

            return pPotion;
        }
    }
}
