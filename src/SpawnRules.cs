/*
 * Builds a per-move plan of which potion tile spawns, from a JSON object mapping tile codes to
 * lists such as ["40%", "3-5", "8"]. Reset parses each entry into a PotionCandidate and places the
 * candidate into one random free slot inside each of its intervals. It then fills every remaining
 * slot by a weighted random draw. GetNextPotion reads and consumes the slot for a one-based move
 * number, or draws freshly for negative moves. Calling Reset again rebuilds the plan from the
 * stored JSON with new random picks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using Pooks;
using Solmevio.JSON;

public class SpawnRules {

	/// <summary>
	/// One slot per move, indexed by move number minus 1. A slot holds a tile code, counts as free
	/// when empty or "0", and holds "1" once GetNextPotion has consumed it.
	/// </summary>
	private string[] m_vPotionsSpawnOrder;

	/// <summary>
	/// Decoded JSON kept so Reset can rebuild the plan; keys are tile codes, values are lists of
	/// chance and interval strings.
	/// </summary>
	private Hashtable m_pJsonTable;

	/// <summary>
	/// Number of planned moves; sets the spawn-order length and caps every interval's upper end.
	/// </summary>
	private int i_MinimumMoves;

	/// <summary>
	/// Parsed candidates keyed by tile code; both the random draw and GetNextPotion read from it.
	/// </summary>
	private Dictionary<string, PotionCandidate> m_dPotionCandidates;

	public SpawnRules( string sJson, int iMinimumMoves )
	{
		// sJson must decode to a JSON object; otherwise the cast yields null and the key loop in
		// Reset throws.
		m_pJsonTable = MiniJSON.JsonDecode(sJson) as Hashtable;
		i_MinimumMoves = iMinimumMoves;

		Reset();
	}

	private static string CLASS_NAME_DEBUG = "[SpawnRules]:";

	public void Reset()
	{
		// Resetting
		m_vPotionsSpawnOrder = new string[i_MinimumMoves];
		// Both collections are replaced, so a second Reset discards earlier picks and consumed
		// markers.
		m_dPotionCandidates = new Dictionary<string, PotionCandidate>();

		// Iterate over the candidates
		foreach( string sKey in m_pJsonTable.Keys )
		{
			string sTileCode = sKey;
			ArrayList pArray = m_pJsonTable[sKey] as ArrayList;

			// Every element must be a JSON string, as ToArray(typeof(string)) throws on any other
			// element type.
			string[] vPair = pArray.ToArray(typeof(string)) as string[];
			PotionCandidate pCandidate = new PotionCandidate(sTileCode, vPair);

			// Check for fixed spawns of this candidate
			if( pCandidate.Intervals.Length > 0 )
			{
				for( int j = 0; j < pCandidate.Intervals.Length; j++ )
				{
					PotionCandidate.Interval pInterval = pCandidate.Intervals[j];

					// Clamp Values
					int iMax = Mathf.Min(pInterval.Max, i_MinimumMoves);
					// Clamping keeps slot indices inside the array, e.g. interval 14-20 with 15
					// moves becomes 14-15.
					int iMin = Mathf.Max(0, pInterval.Min);
					// Keeps iMin no higher than iMax so the interval holds at least one move.
					iMin = Mathf.Min(iMin, iMax);

					// Insert into the order list, 
					InsertValue( sTileCode, iMin, iMax );
				}
			}
			
			// Add to list
			m_dPotionCandidates.Add(sTileCode, pCandidate);
		}

		// Runs after every fixed placement, so the random fill only takes slots the intervals left
		// free; it passes the one-based move number.
		for( int i = 0; i < m_vPotionsSpawnOrder.Length; i++ )
		{
			if( string.IsNullOrEmpty(m_vPotionsSpawnOrder[i]) || m_vPotionsSpawnOrder[i] == "0" )
			{
				m_vPotionsSpawnOrder[i] = GetRandomPotion(i+1); 
			}
		}

	}

	private void InsertValue( string sKey, int iMinMove, int iMaxMove )
	{
		// Random.Range on ints excludes its upper bound, hence iMaxMove + 1, and the -1 turns the
		// one-based move into a slot index; e.g. 3-5 yields slots 2, 3 or 4.
		int iValue = UnityEngine.Random.Range( iMinMove, iMaxMove + 1 ) - 1;

		// Takes the randomly chosen slot when it is free; otherwise probes the rest of the
		// interval.
		if( string.IsNullOrEmpty(m_vPotionsSpawnOrder[iValue]) || m_vPotionsSpawnOrder[iValue] == "0" )
		{
			m_vPotionsSpawnOrder[iValue] = sKey; 
		}
		else
		{
			int i = 0;
			// iTarget is how many other slots the interval holds. For example, with 3-5 and slot 4
			// taken, the probe tries 5 % 5 = 0 clamped to 2, then 3, covering both remaining
			// slots.
			int iTarget = iMaxMove - iMinMove;
			int iAux = iValue;
			while( i < iTarget )
			{
				iAux ++;
				// Wraps past the last slot of the interval, then the clamp lifts the wrapped value back
				// to its first slot, keeping the probe inside the interval.
				iAux %= iMaxMove;
				iAux = Mathf.Clamp( iAux, iMinMove - 1, iMaxMove - 1 );
				if( string.IsNullOrEmpty(m_vPotionsSpawnOrder[iAux]) || m_vPotionsSpawnOrder[iAux] == "0" )
				{
					m_vPotionsSpawnOrder[iAux] = sKey; 
					return;
				}

				i ++;
			}

			// Reached when every slot of the interval is taken; this placement is dropped.
			Debug.LogWarning(CLASS_NAME_DEBUG + " did not insert Index!");
		}
	}

	/// <summary>
	/// Pools the candidates that have a positive chance and whose intervals do not contain this
	/// move, so fixed spawns do not also appear at random inside their window.
	/// </summary>
	private string GetRandomPotion( int iNumMove )
	{
		// Get Available POtion Candidates
		Dictionary<string, PotionCandidate> dCandidates = new Dictionary<string, PotionCandidate>();
		int iAllowedCandidatesRawChance = 0;
		foreach( string sKey in m_dPotionCandidates.Keys )
		{
			PotionCandidate pPotion = m_dPotionCandidates[sKey];
			bool bValid = true;
			if( pPotion.OverallRawChance > 0 )
			{
				if( pPotion.Intervals.Length > 0 )
				{
					for( int i = 0; i < pPotion.Intervals.Length; i++ )
					{
						if( pPotion.Intervals[i].IsInside(iNumMove) )
						{
							bValid = false;
							break;
						}
					}
				}
			}
			else
			{
				bValid = false;
			}

			if( bValid )
			{
				iAllowedCandidatesRawChance += pPotion.OverallRawChance;

				dCandidates.Add(sKey, pPotion);
			}
		}
		
		// Evaluate
		int iChoosen = UnityEngine.Random.Range(0, 100);
		// The 0-99 roll walks the cumulative chances. For example, chances 30 and 50 pick the
		// first candidate on 0-29 and the second on 30-79, and fall through to "2" on 80-99 or
		// when the pool is empty.
		int iMin = 0;
		foreach( string sCandidate in dCandidates.Keys )
		{
			PotionCandidate pCandidate = dCandidates[sCandidate];
			iMin += pCandidate.OverallRawChance;
			if( iChoosen < iMin )
			{
				return sCandidate;
			}
		}

		// None Found
		return "2";
	}

	/// <summary>
	/// iNumMove is one-based. Negative values draw a fresh random candidate without touching the
	/// plan; 0 or values past the plan return the normal tile code with NON_VALUE.
	/// </summary>
	public PotionValue GetNextPotion( int iNumMove, out string sTileCode )
	{
		int iIndex = iNumMove - 1;

		// Random
		if( iNumMove < 0 )
		{
			string sTilePowerUpCode = GetRandomPotion(-1);
			if( m_dPotionCandidates.ContainsKey(sTilePowerUpCode) )
			{
				PotionCandidate pCandidate = m_dPotionCandidates[sTilePowerUpCode];
				sTileCode = pCandidate.TileCode;
				int iPotionValueAux = pCandidate.Value;
				return PotionTile.GetPotionValuePerIntegerValue( iPotionValueAux );
			}
			else
			{
				// Reached when the draw fell through to "2" and no candidate has that code.
				sTileCode = string.Empty;
				return PotionValue.NON_VALUE;
			}
		}
		// Predefined
		else if( iIndex >= 0 && iIndex < m_vPotionsSpawnOrder.Length )
		{
			string sTilePowerUpCode = m_vPotionsSpawnOrder[iIndex];
			
			int iPotionValue;
			// A slot code with no matching candidate, such as the "2" fallback, yields the normal
			// tile code with value 0.
			if( m_dPotionCandidates.ContainsKey(sTilePowerUpCode) )
			{
				PotionCandidate pCandidate = m_dPotionCandidates[sTilePowerUpCode];
				sTileCode = pCandidate.TileCode;
				iPotionValue = pCandidate.Value;
			}
			else
			{
				sTileCode = GameBoard.NORMAL_TILE_CODE;
				iPotionValue = 0;
			}
			
			m_vPotionsSpawnOrder[iIndex] = "1"; // This position of the array IS USED and should not be taken in account anymore

			return PotionTile.GetPotionValuePerIntegerValue( iPotionValue );
		}
		// No Defined
		else
		{
			sTileCode = GameBoard.NORMAL_TILE_CODE;
			return PotionValue.NON_VALUE;
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct PotionCandidate{
		/// <summary>
		/// vValues is ["N%", "a-b" or "a", ...]; with no "%" entry every element is read as an
		/// interval.
		/// </summary>
		public PotionCandidate(string sTileCode, string[] vValues) : this()
		{
			// The this() call zero-initializes the auto-property backing fields, which C# requires
			// before a struct constructor may assign them.
			Value = 0;
			TileCode = sTileCode;
			Intervals = new Interval[0];
			OverallRawChance = 0;

			if( vValues != null && vValues.Length > 0 )
			{
				// Candidate VALUE
				int iValue = 0;
				iValue = ParseTileValue( sTileCode );
				Value = iValue;
				
				// Candidate Raw
				int iPathPos = 0;
				// For example, ["40%", "3-5", "8"] gives chance 40 and intervals 3-5 and 8-8.
				// Without a leading "%" entry the chance stays 0, so the random draw never picks
				// this candidate.
				if( vValues.Length > 0 && vValues[0].Contains("%") )
				{
					OverallRawChance = int.Parse( vValues[0].Replace("%",string.Empty) );
					iPathPos = 1;
				}
				else
				{
					OverallRawChance = 0;
				}

				// Interval count is the entry count minus the chance entry, if any.
				Intervals = new Interval[ vValues.Length - iPathPos ]; 
				for( int i = iPathPos; i < vValues.Length; i++ )
				{
					int iMin;
					int iMax;
					// Splits at the first '-', so "3-5" gives 3 and 5, while a lone number gives a
					// one-move interval; int.Parse throws on non-numeric parts.
					if( vValues[i].Contains("-") )
					{
						int iAuxPos = vValues[i].IndexOf( '-' );
						iMin = int.Parse(vValues[i].Substring(0, iAuxPos));
						iMax = int.Parse(vValues[i].Substring(iAuxPos + 1));		
					}
					else
					{
						iMin = int.Parse(vValues[i]);
						iMax = iMin;		
					}
					Intervals[i - iPathPos] = new Interval( iMin, iMax );
				}
			}
		}

		public int Value{
			private set;
			get;
		}

		public int OverallRawChance{
			private set;
			get;
		} 

		public Interval[] Intervals{
		private set;
		get;
		}

		public string TileCode{
			private set;
			get;
		}

		/// <summary>
		/// Applies the same rule as the random draw: 0 inside any interval, the overall chance
		/// elsewhere.
		/// </summary>
		public int GetRawChance( int iNumMovement )
		{
			for( int i = 0; i < Intervals.Length; i++ )
			{
				if( Intervals[i].IsInside(iNumMovement) )
					return 0;
			}

			return OverallRawChance;
		}

		/// <summary>
		/// Parses the number before the first special code found, checking codes in this order, so
		/// the earliest listed match wins; int.Parse throws if that prefix is not numeric. BOMB_B
		/// values pass through GetPotionValuePerIntegerValue, and codes with '/' use the part
		/// before it. Codes with no SPECIAL_TILES character are parsed whole, giving 0 if not
		/// numeric; anything else stays 0.
		/// </summary>
		private int ParseTileValue( string sTileCode )
		{
			int iValue = 0;

			// CANDLE
			if( sTileCode.Contains( GameBoard.CANDLE_TILE_CODE ) )
			{
				iValue = int.Parse(sTileCode.Substring(0, sTileCode.IndexOf(GameBoard.CANDLE_TILE_CODE) ));
			}
			
			// CRESCENT_TILE_CODE
			else if( sTileCode.Contains( GameBoard.CRESCENT_TILE_CODE ) )
			{
				iValue = int.Parse(sTileCode.Substring(0, sTileCode.IndexOf(GameBoard.CRESCENT_TILE_CODE) ));
			}
			
			// PROTECTED_TILE_CODE
			else if( sTileCode.Contains( GameBoard.PROTECTED_TILE_CODE ) )
			{
				iValue = int.Parse(sTileCode.Substring(0, sTileCode.IndexOf(GameBoard.PROTECTED_TILE_CODE) ));
			}
			
			// FIXED_TILE_CODE
			else if( sTileCode.Contains( GameBoard.FIXED_TILE_CODE ) )
			{
				iValue = int.Parse(sTileCode.Substring(0, sTileCode.IndexOf(GameBoard.FIXED_TILE_CODE) ));
			}
			
			// FROZEN_TILE_CODE
			else if( sTileCode.Contains( GameBoard.FROZEN_TILE_CODE ) )
			{
				iValue = int.Parse(sTileCode.Substring(0, sTileCode.IndexOf(GameBoard.FROZEN_TILE_CODE) ));
			}
			
			// DARK_TILE_CODE
			else if( sTileCode.Contains( GameBoard.DARK_TILE_CODE ) )
			{
				iValue = int.Parse(sTileCode.Substring(0, sTileCode.IndexOf(GameBoard.DARK_TILE_CODE) ));
			}
			
			// BOMB_A_TILE_CODE
			else if( sTileCode.Contains( GameBoard.BOMB_A_TILE_CODE ) )
			{
				iValue = int.Parse(sTileCode.Substring(0, sTileCode.IndexOf(GameBoard.BOMB_A_TILE_CODE) ));
			}
			
			// BOMB_B_TILE_CODE
			else if( sTileCode.Contains( GameBoard.BOMB_B_TILE_CODE ) )
			{
				iValue = int.Parse(sTileCode.Substring(0, sTileCode.IndexOf(GameBoard.BOMB_B_TILE_CODE) ));
				return (int)PotionTile.GetPotionValuePerIntegerValue( iValue );
			}
			
			// UNBLOCKABLE_TILE_CODE
			else if( sTileCode.Contains( GameBoard.UNBLOCKABLE_TILE_CODE ) )
			{
				iValue = int.Parse(sTileCode.Substring(0, sTileCode.IndexOf(GameBoard.UNBLOCKABLE_TILE_CODE) ));
			}
			
			// ?/NUM
			else if( sTileCode.Contains("/") )
			{
				iValue = int.Parse(sTileCode.Split('/')[0]);
			}
			
			//NORMAL
			else if( sTileCode.IndexOfAny( GameBoard.SPECIAL_TILES ) == -1 )
			{
				int iParse = 0;
				int.TryParse(sTileCode, out iParse);
				iValue = iParse;
				if( iValue == 0 )
				{
					Debug.Log("Damn!");
				}
			}

			return iValue;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct Interval{
			public Interval(int iMin, int iMax) : this()
			{
				Min = iMin;
				Max = iMax;
			}
			
			public int Min{
				private set;
				get;
			}

			public int Max{
				private set;
				get;
			} 

			/// <summary>
			/// Inclusive at both ends: Interval(3, 5) contains 3, 4 and 5.
			/// </summary>
			public bool IsInside( int iValue )
			{
				return (iValue >= Min && iValue <= Max);
			}
		}
	}
}
