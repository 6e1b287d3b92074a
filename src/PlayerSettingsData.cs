/*
 * Supplies player settings such as energy limit, cooldown and starting currency by answering the
 * base class's key lookups from the PlayerDefs section of the config reader.
 */
using UnityEngine;
using Solmevio;

public class PlayerSettingsData : BaseSettingsData
{
    /// <summary>
    /// These keys are what GetKeyValue receives, and each must match an entry name in PlayerDefs.
    /// </summary>
    public const string MAX_ENERGY_KEY = "MaxEnergyAllowed";
    public const string ENERGY_COOLDOWN_KEY = "EnergyCooldown";
    public const string LIVES_PER_PLAY_KEY = "LivesPerPlay";
    public const string RETRY_CONSUME_LIVES_KEY = "RetryConsumeLives";
    public const string CONSUME_ONLY_WHEN_LOSE = "ConsumeOnlyWhenLose";
    public const string INITIAL_CURRENCY = "InitialCurrency";

    public PlayerSettingsData()
    {

    }
    protected override string GetKeyValue(string sKey)
    {
        string sValue = null;
        sValue = RenrenorConfigReaderUtility.GetDefsValue("PlayerDefs", sKey);
        return sValue;
    }

    /// <summary>
    /// Same lookup, limited to a named node inside PlayerDefs.
    /// </summary>
    protected override string GetKeyValue(string sNode, string sKey)
    {
        string sValue = null;
        sValue = RenrenorConfigReaderUtility.GetDefsValueInNode("PlayerDefs", sNode, sKey);
        return sValue;
    }
}
