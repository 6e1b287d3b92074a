/*
 * Tracks a player's energy count together with the time of the last energy gain. Consume, add and
 * set all go through SetEnergy, so every change is clamped between zero and MaxEnergy. MaxEnergy
 * and EnergyCooldown come from the settings data, or fall back to 5 and 300 when no settings
 * object was given.
 */
using System;
using Solmevio.GameHelper;

public class PlayerEnergy : IEnergyUser
{
  private BaseSettingsData m_pSettingsData;

  private DateTime m_dateLastEnergyGain;
  private DateTime m_dateLastPlayerLogout;

  private int m_iEnergy;

  /// <summary>
  /// This constructor leaves the settings null, so MaxEnergy is 5 and EnergyCooldown is 300.
  /// </summary>
  public PlayerEnergy()
  {
    m_iEnergy = 0;
    m_dateLastEnergyGain = RenrenorTimerUtility.GetServerTimeDate();
  }

  public PlayerEnergy( int energy, DateTime last_fill, BaseSettingsData pData )
  {
    m_iEnergy = energy;
    m_dateLastEnergyGain = last_fill;
    m_pSettingsData = pData;
  }

  public int Energy { get { return m_iEnergy; } }

  public int MaxEnergy { get { return m_pSettingsData != null ? m_pSettingsData.GetInt( "MaxEnergyAllowed", 5 ) : 5; } }
  public int EnergyCooldown { get { return m_pSettingsData != null ? m_pSettingsData.GetInt("EnergyCooldown", 300): 300; } }

  public DateTime LastEnergyGainDate { get { return m_dateLastEnergyGain; } set { m_dateLastEnergyGain = value; } }

  public DateTime LastPlayerLogout { set { m_dateLastPlayerLogout = value; } }

  public bool IsEnergyFull()
  {
    return Energy >= MaxEnergy;
  }

  public bool HasEnergy()
  {
      return Energy > 0;
  }

  public void ConsumeEnergy(int quantity = 1)
  {
    SetEnergy( m_iEnergy - quantity );
  }

  public void AddEnergy(int quantity = 1)
  {
      SetEnergy( m_iEnergy + quantity );
  }

  public void SetEnergy( int quantity )
  {
      // MaxEnergy is read again on each call. For example, with energy 4 and max 5, AddEnergy(3)
      // gives Clamp(7, 0, 5) = 5; from 2, ConsumeEnergy(10) gives 0.
      m_iEnergy = UnityEngine.Mathf.Clamp( quantity, 0, MaxEnergy );
  }
}
