/*
 * Lets any instance be used as a bool, true exactly when the reference is not null.
 */
using UnityEngine;

public class Nullable
{

	public static implicit operator bool( Nullable o )
	{
		return !(o == null);
	}
}
