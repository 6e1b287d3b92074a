/*
 * Endless mode supplies only its identifier and keeps every GameMode default.
 */
using LanteNo;

namespace Pooks
{
	public class Endless : GameMode
	{
		public Endless()
			:base(GameModeId.ENDLESS)
		{

		}
	}
}
