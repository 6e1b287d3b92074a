/*
 * Asset that pairs potion values with colors. It exposes them as a dictionary keyed by the tile
 * score of each value, not by the value itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PointsToColor : ScriptableObject
{
	[Serializable]
	public struct Hashes
	{
		[SerializeField]
		private Pooks.PotionValue m_pValue;
		[SerializeField]
		private Color m_cColor;
		
		public Hashes(Pooks.PotionValue potionValue, Color color )
		{
			m_pValue = potionValue;
			m_cColor = color;
		}

		public Pooks.PotionValue Value
		{
			get{ return m_pValue; }
		}

		public Color Color
		{
			get{ return m_cColor;}
		}
	}

	[SerializeField]
	private Hashes[] m_lPointsColor = new Hashes[14];

	private Dictionary<int, Color> m_dDict;
	/// <summary>
	/// Built once on first access and cached, so later edits to the array are not reflected. Two
	/// entries whose values give the same tile score make Add throw.
	/// </summary>
	public Dictionary<int, Color> Dict
	{
		get
		{
			if( m_dDict == null )
			{
				m_dDict = new Dictionary<int, Color>();
				for(int a = 0; a < m_lPointsColor.Length; a++)
				{
					m_dDict.Add( Pooks.PotionTile.GetTileScore( m_lPointsColor[a].Value ), m_lPointsColor[a].Color );
				}
			}
			return m_dDict;
		}
	}
}
