/*
 * Looks up a powerup's sprite by matching the enum value's name against entry Ids in the shared
 * SpriteResources instance's list, and returns null when no instance exists or the entry Find
 * yields has a null or empty Id.
 */
using UnityEngine;
using System;
using SimpleJSON;
using Pooks;
namespace Gartetec
{
    public class GameSpriteResources : Gartetec.SpriteResources
    {

        public GameSpriteResources()
            : base() { }

        public static Sprite GetSprite(PowerupType ePowerupType)
        {
            string sId = ePowerupType.ToString();
            Sprite rSprite = null;
            if (Gartetec.SpriteResources.Instance != null)
            {
                Gartetec.SpriteResources.SpriteSource rSpriteObject = Gartetec.SpriteResources.Instance.SpriteResoruces.Find(obj => obj.Id == sId);
                if (!String.IsNullOrEmpty(rSpriteObject.Id))
                {
                    rSprite = rSpriteObject.Source;
                }
            }
            return rSprite;
        }
    }
}
