/*
 * Holds a board position as a line and column pair, with text forms for logging and the debugger
 * and a test for whether another position is a direct neighbor.
 */
using System.Diagnostics;
using UnityEngine;

namespace Pooks
{
	[DebuggerDisplay("{DebuggerDisplay}")]
	public struct Coordinate
	{
		public Coordinate(int line, int column)
		{
			this.Line = line;
			this.Column = column;
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"l/c[",
				this.Line,
				",",
				this.Column,
				"]"
			});
		}

		/// <summary>
		/// Returns the direction from this position to stOther only when they differ by exactly one
		/// step in line or column, and NONE otherwise, including diagonals, equal positions and
		/// gaps of two or more. A higher line counts as UP, so going from (2,3) to (3,3) gives UP
		/// and from (2,3) to (2,4) gives RIGHT.
		/// </summary>
		public MovementDirection GetNeighbor(Coordinate stOther)
		{
			MovementDirection movementDirection = MovementDirection.NONE;
			if (stOther.Line == this.Line)
			{
				if (stOther.Column == this.Column + 1)
				{
					movementDirection = MovementDirection.RIGHT;
				}
				else if (stOther.Column == this.Column - 1)
				{
					movementDirection = MovementDirection.LEFT;
				}
			}
			else if (stOther.Column == this.Column)
			{
				if (stOther.Line == this.Line + 1)
				{
					movementDirection = MovementDirection.UP;
				}
				else if (stOther.Line == this.Line - 1)
				{
					movementDirection = MovementDirection.DOWN;
				}
			}
			return movementDirection;
		}

		public string DebuggerDisplay
		{
			get
			{
				return string.Format("Coords ({0}, {1})", this.Line, this.Column);
			}
		}

		public int Line;
		public int Column;
	}
}
