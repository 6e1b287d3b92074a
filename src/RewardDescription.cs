/*
 * Displays one daily bonus in a reward slot. OnEnable and LoadBonus both call Initialize, which
 * blanks the sprite and texts only the first time. LoadBonus then fills the slot from the bonus's
 * first reward and its day number. The description text mesh is optional and null-checked, while
 * the renderer, amount and day meshes must be assigned.
 */
using UnityEngine;
using Solmevio.NGUI;
using Pooks;
using Gartetec;

#region RewardDescription
public class RewardDescription : MonoBehaviour
{

    #region members
    [SerializeField]
    private SpriteRenderer m_pRewardRenderer;
    [SerializeField]
    private tk2dTextMesh m_pRewardAmount;
    [SerializeField]
    private tk2dTextMesh m_pRewardDescription;
    [SerializeField]
    private tk2dTextMesh m_pNumberOfDays;
    [SerializeField]
    private DailyRewardType[] m_lRewardNames = new DailyRewardType[0];

    private bool m_bInitialized = false;
    #endregion

    #region properties
    public Bonus Bonus { get; private set; }
    #endregion

    //--------------------------------------------------------------------------------------------

    #region general
    protected virtual void OnEnable()
    {
        Initialize();
    }

    private void Initialize()
    {
        // The guard lets LoadBonus run before or after OnEnable without a later enable wiping the
        // loaded bonus.
        if (!m_bInitialized)
        {
            m_pRewardRenderer.enabled = false;
            m_pRewardAmount.text = string.Empty;

            m_pNumberOfDays.text = string.Empty;

            if (m_pRewardDescription != null)
                m_pRewardDescription.text = string.Empty;

            m_bInitialized = true;
        }
    }

    public void LoadBonus(Bonus pBonus)
    {
        Initialize();

        // A null bonus or one with no rewards changes nothing, not even the Bonus property.
        if (pBonus != null && pBonus.Rewards.Length > 0)
        {
            this.Bonus = pBonus;

            // Only the first reward decides the sprite, amount and description.
            DailyRewardInfo pFirstReward = this.Bonus.Rewards[0];
            if (pFirstReward.Type == DailyRewardType.LIFE)
            {
                m_pRewardRenderer.sprite = SpriteResources.GetSprite("Daily_Life");
            }
            else if (pFirstReward.Type == DailyRewardType.CRYSTAL)
            {
                m_pRewardRenderer.sprite = SpriteResources.GetSprite("Daily_Crystal");
            }
            else if (pFirstReward.Type.GetPowerupType().HasValue)
            {
                // The nullable's ToString yields the powerup name, which is parsed back into the
                // enum for the sprite lookup. A type with no sprite case keeps whatever sprite the
                // renderer already had.
                var ePowerup = (Pooks.PowerupType)System.Enum.Parse(typeof(Pooks.PowerupType), pFirstReward.Type.GetPowerupType().ToString());
                m_pRewardRenderer.sprite = GameSpriteResources.GetSprite(ePowerup);
            }

            m_pRewardRenderer.enabled = true;

            m_pRewardAmount.text = pFirstReward.Amount.ToString();

            if (m_pRewardDescription != null)
            {
                m_pRewardDescription.text = pFirstReward.Description;
                m_pRewardDescription.enabled = true;
            }

            int iDay = this.Bonus.Day;

            // The localized DAY text carries a "<number>" placeholder: day 3 replaces it with "3".
            m_pNumberOfDays.text = StringTable.GetText("DAY").Replace("<number>", iDay.ToString());
        }
    }
    #endregion
}
#endregion
