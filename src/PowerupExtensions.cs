/*
 * Looks up a powerup type's display name from its enum name plus "_NAME".
 */
using UnityEngine;

public static class PowerupExtensions
{
	public static string GetName(this Pooks.PowerupType eType)
	{
		return StringTable.GetText(eType.ToString() + "_NAME");
	}
}
