/*
 * Decides whether a powerup may be used automatically and triggers it. SetUsingRules parses a JSON
 * object into up to four attribute rules bound to the game board. IsUsable then demands that the
 * powerup is available, is not already being cast, and, when rules exist, that at least one rule
 * passes; DoAction presses the powerup's button by message.
 */
using System.Collections.Generic;
using UnityEngine;
using Solmevio.SegmentSystem;
using Solmevio.JSON;

namespace Pooks
{
    public class PowerupBot
    {
        #region Attributes
            public GameBoard m_pGameboard;
            public PowerupType m_ePowerupToUse;
            protected List<PowerupBotAttribute> m_lAttributes;
        #endregion

        #region Behaviour
            public bool IsUsable()
            {
                bool bIsUsable = true;

                /*Check if the powerup in still available*/
                if (bIsUsable && !IsPowerupAvailable())
                {
                    bIsUsable = false;
                }

                /*Check if the powerup is being cast*/
                if (PowerupsManager.Instance.CastingPowerupType == m_ePowerupToUse)
                {
                    bIsUsable = false;
                }

                /*Check validation rules*/
                if(bIsUsable && m_lAttributes != null && m_lAttributes.Count > 0)
                {
                    bIsUsable = false;
                    for(int i = 0; i < m_lAttributes.Count; i++)
                    {
                        PowerupBotAttribute pAttribute = m_lAttributes[i];
                        if (pAttribute.IsInValidation())
                        {
                            bIsUsable = true;
                            break;
                        }
                    }
                }


                return bIsUsable;
            }

            protected bool IsPowerupAvailable()
            {
                bool bIsUsable = false;

                // A null powerup counts as unavailable.
                Powerup powerup = PowerupsManager.Instance.GetPowerup(m_ePowerupToUse, true);
                if (powerup != null && powerup.FinalCanUse())
                {
                    bIsUsable = true;
                }

                return bIsUsable;
            }
        #endregion


        #region Setup
            /// <summary>
            /// Each call replaces any earlier rules. Rules are added in the order time, moves,
            /// potion value, potion state, and a field left null or empty adds none.
            /// </summary>
            public void SetUsingRules(string sJson)
            {
                PowerupBotData data = new PowerupBotData();
                data.FromJson(sJson);

                m_lAttributes = new List<PowerupBotAttribute>();
                this.TryAddRule<PowerupBotAttributeTime>(data.m_sTime);
                this.TryAddRule<PowerupBotAttributeMoves>(data.m_sMoves);
                this.TryAddRule<PowerupBotAttributePotionValue>(data.m_sPotionValues);
                this.TryAddRule<PowerupBotAttributePotionState>(data.m_sPotionState);
            }

            public void TryAddRule<T>(string sValidation) where T : PowerupBotAttribute
            {
                if (!string.IsNullOrEmpty(sValidation))
                {
                    AddRule<T>(sValidation);  
                }
            }

            protected void AddRule<T>(string sValidation) where T : PowerupBotAttribute
            {
                T rule = System.Activator.CreateInstance<T>();
                // The board reference is copied when the rule is built, so m_pGameboard must be
                // set before SetUsingRules; assigning it afterwards does not reach existing rules.
                rule.m_pGameBoard = this.m_pGameboard;
                rule.m_sValidation = sValidation;
                rule.SetCooldown(1f);

                m_lAttributes.Add(rule);
            }
        #endregion

        #region Actions
            public virtual void DoAction()
            {
                Powerup powerup = PowerupsManager.Instance.GetPowerup(m_ePowerupToUse, true);
                if (powerup != null)
                {
                    // DontRequireReceiver means nothing is reported if no component on the powerup
                    // handles OnButtonPressed.
                    powerup.SendMessage("OnButtonPressed", SendMessageOptions.DontRequireReceiver);
                }
            }
        #endregion
    }
}
