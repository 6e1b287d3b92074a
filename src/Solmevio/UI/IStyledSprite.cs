/*
 * Contract for sprites that report their style name and switch to a style by name.
 */
using UnityEngine;

namespace Solmevio.UI
{
	public interface IStyledSprite
	{
		string GetStyleName();
		void SetStyle(string sName);
	}
}
