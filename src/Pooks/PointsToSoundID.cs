/*
 * Asset that pairs potion values with sound id strings and exposes them as a dictionary keyed by
 * potion value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pooks
{
	public class PointsToSoundID : ScriptableObject
	{
		[Serializable]
		public struct SoundValues
		{
			[SerializeField]
			private Pooks.PotionValue m_pValue;
			[SerializeField]
			private string m_pSoundId;
			
			public SoundValues(Pooks.PotionValue potionValue, string sSoundId )
			{
				m_pValue = potionValue;
				m_pSoundId = sSoundId;
			}
			
			public Pooks.PotionValue Value
			{
				get{ return m_pValue; }
			}
			
			public string SoundId
			{
				get{ return m_pSoundId;}
			}
		}
		
		[SerializeField]
		private SoundValues[] m_lPointsSound = new SoundValues[6];

		private Dictionary<Pooks.PotionValue, string> m_dDict;
		/// <summary>
		/// Built once on first access and then reused, so edits to the array afterwards have no
		/// effect. A repeated potion value makes Add throw.
		/// </summary>
		public Dictionary<Pooks.PotionValue, string> Dict
		{
			get
			{
				if( m_dDict == null )
				{
					m_dDict = new Dictionary<Pooks.PotionValue, string>();
					for(int a = 0; a < m_lPointsSound.Length; a++)
					{
						m_dDict.Add( m_lPointsSound[a].Value, m_lPointsSound[a].SoundId );
					}
				}
				return m_dDict;
			}
		}
	}
}
