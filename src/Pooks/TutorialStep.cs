/*
 * Base for tutorial steps: subclasses define IsComplete and may override the empty enable and
 * disable hooks and CanShow, which defaults to true.
 */
using LanteNo;
using UnityEngine;

namespace Pooks
{
	public abstract class TutorialStep : LanteNo.BaseGameEntity
	{
		protected Vector2 m_pMascotPosition;

		public abstract bool IsComplete();

		public virtual void OnEnable() { }

		public virtual void OnDisable() { }

        public virtual bool CanShow()
        {
            return true;
        }
	} // class TutorialStep
} // namespace Pooks
