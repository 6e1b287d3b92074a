/*
 * Records one tile change on the board. Line and column are packed into m_iLineColumn, and the
 * stored value and status into m_iValueStatus, four bits each. Setters update a private unpacked
 * copy and then repack it. Getters decode the packed public fields, while IsDeleted and
 * HasSameValues read only the private copies.
 */
using System.Diagnostics;
using UnityEngine;
namespace Pooks.Networking
{
	[DebuggerDisplay("{DebuggerDisplay}")]
	public struct BoardChangeData
	{
		public int m_iId;				// Tile Id
		public int m_iLineColumn;		// (4bits line | 4bits column)
		public int m_iValueStatus;		// (4bits value | 4bits status)

		/// <summary>
		/// Unpacked copies filled only by the setters; values written directly into the public
		/// packed fields never reach them.
		/// </summary>
		int m_iLine;
		int m_iColumn;

		int m_iNewValue;
		int m_iNewStatus;

		public void SetAsDeleted()
		{
			// Only the unpacked fields are cleared; both packed fields keep their previous
			// contents until the next setter call.
			m_iLine			= 0;
			m_iColumn		= 0;
			m_iNewValue		= 0;
			m_iNewStatus	= 0;
		}

		// Tile values are stored increased by 1, so a value of 0 means the tile was deleted
		public bool IsDeleted()
		{
			bool bIsDeleted = false;
			if ( m_iNewValue == 0 )
				bIsDeleted	= true;
			return bIsDeleted;
		}

		public void SetValue(PotionValue eValue)
		{
			int iValue						= (int)eValue;
			// With the +1 shift the value must be at most 14 to fit its four bits; value 2 is
			// stored as 3.
			iValue++;
			m_iNewValue						= iValue;
			UpdateValueStatus();
		}

		public PotionValue GetValue()
		{
			// The upper nibble holds value+1, so packed 0x32 decodes to value 2.
			int iValue						= ((m_iValueStatus >> 4) & 0x0F);
			iValue--;
			return (PotionValue)iValue;
		}

		public void SetNewStatus(PotionTile.Status eStatus)
		{
			m_iNewStatus					= (int)eStatus;
			UpdateValueStatus();
		}

		public PotionTile.Status GetNewStatus()
		{
			int iStatus						= (m_iValueStatus & 0x0F);
			return (PotionTile.Status)iStatus;
		}

		void UpdateValueStatus()
		{
			// The value is shifted clear of the status nibble, so the XOR acts as an OR while
			// status stays within 0 to 15.
			m_iValueStatus					= (m_iNewValue << 4) ^ m_iNewStatus;
		}

		public void SetLine(int iValue)
		{
			m_iLine							= iValue;
			UpdateLineColumn();
		}

		public int GetLine()
		{
			return ((m_iLineColumn >> 4) & 0x0F);
		}

		public void SetColumn(int iValue)
		{
			m_iColumn						= iValue;
			UpdateLineColumn();
		}

		public int GetColumn()
		{
			return (m_iLineColumn & 0x0F);
		}

		void UpdateLineColumn()
		{
			m_iLineColumn					= (m_iLine << 4) ^ m_iColumn;
		}

		/// <summary>
		/// Compares the unpacked fields, so the tile id is ignored.
		/// </summary>
		public bool HasSameValues(BoardChangeData pOther)
		{
			bool bAreEquals = false;
			if ( pOther.m_iLine == m_iLine &&
				 pOther.m_iColumn == m_iColumn &&
				 pOther.m_iNewValue == m_iNewValue &&
				 pOther.m_iNewStatus == m_iNewStatus )
				bAreEquals = true;
			return bAreEquals;
		}

	// Tips for debugging:
		public string DebuggerDisplay
		{
			get
			{
				return string.Format("{0}:{1}x{2} ({3})",
									 this.GetValue(),
									 this.GetLine(),
									 this.GetColumn(),
									 this.GetNewStatus().ToString());
			}
		}
	}
}
