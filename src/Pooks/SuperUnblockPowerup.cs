/*
 * Behaves as UnblockPowerup, adding no members of its own.
 */
using Solmevio.Trigger;
using UnityEngine;

namespace Pooks
{
    public class SuperUnblockPowerup : UnblockPowerup
    {
    }
}
