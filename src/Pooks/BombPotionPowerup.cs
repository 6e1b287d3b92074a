/*
 * For each of m_iPotionCount potions, a coin flip decides whether to try spawning a new potion on
 * a free cell; if that is skipped or fails, an existing potion on the board is taken instead. The
 * chosen potion gets the BOMB_B status for the pvp lifetime in turns, and a BombPotionCondition is
 * added to the game mode. Potions taken from the board also raise OnGameBoardChanged with their
 * coordinates.
 */
using System;
using System.Collections;

using UnityEngine;
using Gartetec;


namespace Pooks
{
    public class BombPotionPowerup : PowerupPotionSpawner 
    {
        protected override IEnumerator SpawnCustomPotions()
        {
            // The lifetime is truncated to whole turns, e.g. 3.7 becomes 3.
            int iTurns = (int) m_pPvpData.GetLifeTime();
            bool bWasTransformed = false;
            for (int i = 0; i < m_iPotionCount; ++i)
            {
                PotionTile pPotion = null;
                int iRand1 = UnityEngine.Random.Range(0, 2);
                if (iRand1 == 0)
                {
                    pPotion = SpawnPotionOnRandomPosition(m_pGameboard);
                }
                if (pPotion == null)
                {
                    // Randomize a tile on offensive
                    pPotion = GetRandomPotionOnBoard(m_pGameboard);
                    // Stays true for the rest of the loop, so every later potion also raises the
                    // board-changed event.
                    bWasTransformed = true;
                }
                
                if (pPotion != null)
                {
                    PotionTile.Status eBombType = PotionTile.Status.BOMB_B;
                    m_pGameboard.ApplyStatus(ref pPotion, eBombType, iTurns);
                    
                    GameModeManager.Instance.AddAdditionalCondition(new BombPotionCondition());
                    if (bWasTransformed)
                    {
                        Coordinate pPos = pPotion.GetTileCoordinatesFromPosition();
                        Solmevio.Trigger.RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnGameBoardChanged, false, pPos.Line, pPos.Column, 0, pPotion.PotionValue, eBombType);
                    }
                }
                else
                {
                    // Set when neither path yields a potion; the loop still goes on to the next
                    // one.
                    Canceled = true;
                }
            }
            yield return 0;
        }
    }
}
