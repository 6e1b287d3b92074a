/*
 * Four movement directions plus NONE, numbered 0 to 4 in declaration order.
 */
using UnityEngine;

namespace Pooks
{
	public enum MovementDirection
	{
		UP  = 0,
		RIGHT,
		LEFT,
		DOWN,
		NONE
	}
}
