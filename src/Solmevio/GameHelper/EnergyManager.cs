/*
 * Wraps an IEnergyUser to check, spend, add and refill its energy over time. After each change it
 * raises OnEnergyChanged, but only when a target was given. While PlayerStatus reports unlimited
 * lives, HasEnoughEnergy passes and CanAddEnergy refuses. CheckEnergyRefill turns server time
 * elapsed since LastEnergyGainDate into whole energy units and keeps the leftover fraction by
 * backdating that date. With no target, every member except GetLatestRefill does nothing or
 * returns false.
 */
using UnityEngine;
using System;
using Solmevio.GameHelper;

namespace Solmevio.GameHelper
{
  public class EnergyManager
  {
    private IEnergyUser m_pManaged;

    /// <summary>
    /// Arguments are energy before the change, energy after it, and a timestamp.
    /// </summary>
    public event Action<int, int, DateTime> OnEnergyChanged;

    public EnergyManager(IEnergyUser target)
    {
      m_pManaged = target;
    }

    public bool CanAddEnergy()
    {
      if(m_pManaged != null)
      {
        if(PlayerStatus.Instance.IsUnlimitedLivesActive() == true)
        {
          return false;
        }
        return !m_pManaged.IsEnergyFull();
      }
      return false;    
    }

    public virtual bool HasEnoughEnergy(int quantity = 1)
    {
      if(m_pManaged != null )
      {
        if(PlayerStatus.Instance.IsUnlimitedLivesActive() == true)
        {
          return true;
        }

        return m_pManaged.Energy >= quantity;
      }
      return false;
    }

    public virtual void AddEnergy(int quantity)
    {
      if(m_pManaged != null)
      {
        int iDelta = m_pManaged.Energy;  

        m_pManaged.AddEnergy(quantity);

        if(OnEnergyChanged != null)
          OnEnergyChanged(iDelta, m_pManaged.Energy, RenrenorTimerUtility.GetServerTimeDate());
      }
    }

    public virtual void ConsumeEnergy(int quantity) 
    {
      if(m_pManaged != null)
      {
        int iDelta = m_pManaged.Energy;  

        // Energy regenerates only below the maximum, so spending from full restarts the timer at
        // now. An unset date (zero ticks) is set, and so is one not later than now; a stored
        // future date is kept.
        if(m_pManaged.IsEnergyFull())
        {
          DateTime dtNow = RenrenorTimerUtility.GetServerTimeDate();
          if(m_pManaged.LastEnergyGainDate.Ticks == 0)
            m_pManaged.LastEnergyGainDate = dtNow;
          else if(dtNow >= m_pManaged.LastEnergyGainDate)
            m_pManaged.LastEnergyGainDate = dtNow;
        }

        m_pManaged.ConsumeEnergy(quantity);

        if(OnEnergyChanged != null)
          OnEnergyChanged(iDelta, m_pManaged.Energy, m_pManaged.LastEnergyGainDate);
      }
    }

    public virtual void SetEnergy(int newValue) 
    {
      if(m_pManaged != null)
      {
        int iDelta = m_pManaged.Energy;

        m_pManaged.SetEnergy(newValue);

        if(OnEnergyChanged != null)
          OnEnergyChanged(iDelta, m_pManaged.Energy, RenrenorTimerUtility.GetServerTimeDate());
      }
    }

    public virtual void FillEnergy() 
    {
      if(m_pManaged != null)
      {
        int iDelta = m_pManaged.Energy;

        m_pManaged.SetEnergy(m_pManaged.MaxEnergy);

        if(OnEnergyChanged != null)
          OnEnergyChanged(iDelta, m_pManaged.Energy, RenrenorTimerUtility.GetServerTimeDate());
      }
    }

    public virtual void CheckEnergyRefill()
    {
      if(m_pManaged != null)
      {
        DateTime stNow = RenrenorTimerUtility.GetServerTimeDate();
        float fGain = CalculateRewardGain(m_pManaged.LastEnergyGainDate, stNow, m_pManaged.EnergyCooldown);
        if(fGain >= 1)
        {
          int iQuantity = Mathf.FloorToInt(fGain);
          // The fractional part of the gain is the progress made toward the next unit.
          float fMulti = fGain - iQuantity;

          AddEnergy(iQuantity);

          DateTime stNewDate;
          // Example: cooldown 300 s, 750 s elapsed gives a gain of 2.5, so 2 units are added and
          // the date becomes now minus 150 s. At full energy the date is simply set to now, which
          // drops the leftover progress.
          if(m_pManaged.Energy >= m_pManaged.MaxEnergy)
            stNewDate = stNow;
          else
            stNewDate = stNow.Subtract(TimeSpan.FromSeconds(fMulti * m_pManaged.EnergyCooldown));

          SetLatestRefill(stNewDate);
        }
      }

    }

    public DateTime GetLatestRefill()
    {
      // An unset date is filled in with the current server time.
      if(m_pManaged.LastEnergyGainDate.Ticks == 0)
        m_pManaged.LastEnergyGainDate = RenrenorTimerUtility.GetServerTimeDate();

      return m_pManaged.LastEnergyGainDate;  
    }

    private void SetLatestRefill(DateTime date)
    {
      m_pManaged.LastEnergyGainDate = date;
    }

     /// <summary>
     /// Returns elapsed seconds divided by the cooldown. It gives 0 when now is not after the last
     /// fill or the cooldown is not positive.
     /// </summary>
     protected static float CalculateRewardGain(DateTime stLatestFill, DateTime stNow, int iCooldown)
    {
      float fResult = 0;
      
      if(stNow <= stLatestFill)
      {
        fResult = 0;
      }
      else if (iCooldown <= 0)
      {
        fResult = 0;
      }
      else
      {
        TimeSpan stTimeGap = stNow - stLatestFill;
        float fTimeGap = (float)stTimeGap.TotalSeconds;      
        fResult = (fTimeGap / iCooldown);
      }
      
      return fResult;
    }
  }
}
