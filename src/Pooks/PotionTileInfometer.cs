/*
 * Game entity exposing a PotionValue, serialized for the Unity inspector, through a read-only
 * property.
 */
using LanteNo;

using UnityEngine;

namespace Pooks
{
    public class PotionTileInfometer : BaseGameEntity
    {
        [SerializeField]
        public PotionValue potionValue;

        public PotionValue PotionValue
        {
            get
            {
                return potionValue;
            }
        }
    }
}
