using UnityEngine;
using System;
using System.Collections.Generic;

namespace Gartetec
{
    /// <summary>
    /// Scene component holding the game's sprites by id. The last one to wake becomes Instance.
    /// </summary>
    public class SpriteResources : MonoBehaviour
    {
        [Serializable]
        public struct SpriteSource
        {
            public string Id;
            public Sprite Source;
        }

        public List<SpriteSource> SpriteResoruces = new List<SpriteSource>();

        public static SpriteResources Instance { get; private set; }

        public SpriteResources() { }

        protected virtual void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Returns null when there is no instance or no entry has that id.
        /// </summary>
        public static Sprite GetSprite(string sId)
        {
            Sprite rSprite = null;
            if (Instance != null)
            {
                SpriteSource rSpriteObject = Instance.SpriteResoruces.Find(obj => obj.Id == sId);
                if (!String.IsNullOrEmpty(rSpriteObject.Id))
                {
                    rSprite = rSpriteObject.Source;
                }
            }
            return rSprite;
        }
    }
}
