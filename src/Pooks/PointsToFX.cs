/*
 * Asset holding particle effects for potion scoring. It has fixed slots for the combine-mode
 * effect and its delay, two bomb combine effects and a dark potion effect. It also has a list that
 * pairs potion values with effects, exposed as a dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pooks
{
	public class PointsToFX : ScriptableObject
	{
		[Serializable]
		public struct FXValues
		{
			[SerializeField]
			private Pooks.PotionValue m_pValue;
			[SerializeField]
			private ParticleSystem m_pFX;
			
			public FXValues(Pooks.PotionValue potionValue, ParticleSystem fx )
			{
				m_pValue = potionValue;
				m_pFX = fx;
			}
			
			public Pooks.PotionValue Value
			{
				get{ return m_pValue; }
			}
			
			public ParticleSystem FX
			{
				get{ return m_pFX;}
			}
		}

		[Tooltip( "FX to play on Combine Mode when an objective's potion is created." )]
		[SerializeField]
		[Header("Combine Mode")]
		public ParticleSystem m_pCombineMode;

		public float m_fCombineModeDelay;

		[Header("Bomb")]
		[Tooltip( "FX to play sometime" )]
		public ParticleSystem m_pCombineBombA;
		public ParticleSystem m_pCombineBombB;
		public ParticleSystem m_pCombineDarkPotion;

		[SerializeField]
		private FXValues[] m_lPointsFX = new FXValues[6];

		private Dictionary<Pooks.PotionValue, ParticleSystem> m_dDict;
		/// <summary>
		/// Built lazily on first read from the serialized array and cached afterwards. Two entries
		/// with the same potion value make Add throw, and later changes to the array are ignored.
		/// </summary>
		public Dictionary<Pooks.PotionValue, ParticleSystem> Dict
		{
			get
			{
				if( m_dDict == null )
				{
					m_dDict = new Dictionary<Pooks.PotionValue, ParticleSystem>();
					for(int a = 0; a < m_lPointsFX.Length; a++)
					{
						m_dDict.Add( m_lPointsFX[a].Value, m_lPointsFX[a].FX );
					}
				}
				return m_dDict;
			}
		}
	}
}
