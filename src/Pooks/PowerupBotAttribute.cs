/*
 * Defines the rule types a PowerupBot checks: each holds a validation string and the board,
 * IsInValidation hands the string to the inherited IsInSegment, and each subclass overrides
 * GetValue to report one game figure. PowerupBotData carries the four JSON fields from which those
 * rules are built.
 */
using LanteNo;
using Solmevio.SegmentSystem;
using Solmevio.JSON;
using Pooks.Networking;
using Solmevio.Patterns;

namespace Pooks
{
    public abstract class PowerupBotAttribute : BaseValidator
    {
        #region Attributes
            public GameBoard m_pGameBoard;
            public string m_sValidation;
        #endregion


        #region Behaviour
            public bool IsInValidation()
            {
                return IsInSegment(m_sValidation);
            }
        #endregion
    }

    public class PowerupBotAttributeMoves : PowerupBotAttribute
    {
        public override object GetValue()
        {
            // Falls back to 0 moves when no board is set.
            int iMoves = 0;
            if (m_pGameBoard != null)
            {
                iMoves = m_pGameBoard.CurrentMoves;
            }

            return iMoves;
        }
    }

    public class PowerupBotAttributePotionState : PowerupBotAttribute
    {
        public override object GetValue()
        {
            // Unlike the numeric rules, the two potion rules return null rather than a default
            // when no board is set.
            PotionTile.Status[] lStatus = null;
            if (m_pGameBoard != null)
            {
                lStatus = m_pGameBoard.GetPotionUniqueState();
            }

            return lStatus;
        }
    }

    public class PowerupBotAttributePotionValue : PowerupBotAttribute
    {
        public override object GetValue()
        {
            int[] lValues = null;
            if (m_pGameBoard != null)
            {
                lValues = m_pGameBoard.GetPotionUniqueValues();
            }

            return lValues;
        }
    }

    public class PowerupBotAttributeTime : PowerupBotAttribute
    {
        public override object GetValue()
        {
            // Connection time from the network controller singleton, or 0 when no instance exists.
            float dTime = 0;
            if (Solmevio.Patterns.SingletonComponent<Pooks.Networking.GameNetworkController>.GetInstance() != null)
            {
                dTime = Solmevio.Patterns.SingletonComponent<Pooks.Networking.GameNetworkController>.GetInstance().GetConnectionTime();
            }

            return dTime;
        }
    }

    public class PowerupBotData : ReflectedJsonObjectData
    {
        /// <summary>
        /// Each JSON key fills the string of one rule; PowerupBot skips a rule whose string is null
        /// or empty.
        /// </summary>
        [JsonField("time")]
        public string m_sTime;
        [JsonField("moves")]
        public string m_sMoves;
        [JsonField("potion_value")]
        public string m_sPotionValues;
        [JsonField("potion_state")]
        public string m_sPotionState;
    }

}
