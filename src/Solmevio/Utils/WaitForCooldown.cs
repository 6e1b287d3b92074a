/*
 * Lets a Unity coroutine yield until a cooldown stops reporting IsInCooldown; Unity polls
 * keepWaiting every frame, so the cooldown is checked again each frame.
 */
using UnityEngine;

namespace Solmevio.Utils
{
    public class WaitForCooldown : CustomYieldInstruction
    {
        protected RenrenorCooldownBase m_pCooldown;

        public WaitForCooldown(RenrenorCooldownBase pCooldown) { m_pCooldown = pCooldown; }

        public override bool keepWaiting
        {
            get
            {
                bool bKeepWaiting = true;

                // A null cooldown ends the wait on the first check instead of suspending the
                // coroutine forever.
                if( m_pCooldown != null )
                {
                    if( m_pCooldown.IsInCooldown() )
                    {
                        bKeepWaiting = true;
                    }
                    else
                    {
                        bKeepWaiting = false;
                    }
                }
                else
                {
                    bKeepWaiting = false;
                }

                return bKeepWaiting;
            }
        }
    }
}
