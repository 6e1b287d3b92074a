/*
 * Store identifiers with implicit values 0 to 5 in declaration order.
 */
using UnityEngine;

namespace Solmevio.Store
{
	public enum AvailableStore
	{
		PCTest,
		GoogleIAB,
		AppleStore,
		MovileAndroid,
		MovileIOS,
		MovileCarrier
	}
}
