/*
 * Energy holder with a current amount, a maximum and a cooldown. Only LastEnergyGainDate is
 * settable; amounts change through ConsumeEnergy, AddEnergy and SetEnergy.
 */
using System;

namespace Solmevio.GameHelper
{
    public interface IEnergyUser
    {
        int Energy
        {
            get;
        }

        int MaxEnergy
        {
            get;
        }

        int EnergyCooldown
        {
            get;
        }

        DateTime LastEnergyGainDate
        {
            get;
            set;
        }

        bool IsEnergyFull();

        bool HasEnergy();

        void ConsumeEnergy(int quantity);

        void AddEnergy(int quantity);

        void SetEnergy(int quantity);
    }
}
