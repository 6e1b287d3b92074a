namespace LanteNo
{
    /// <summary>
    /// Holds the current state of one entity and passes it the entity's updates and messages.
    /// </summary>
    public class StateMachine
    {
        private BaseGameEntity mOwner;
        private State mCurrentState;

        public StateMachine(BaseGameEntity owner)
        {
            mOwner = owner;
        }

        public State CurrentState { get { return mCurrentState; } }

        public void Update()
        {
            if (mCurrentState != null)
            {
                mCurrentState.Execute(mOwner);
            }
        }

        public void FixedUpdate()
        {
            if (mCurrentState != null)
            {
                mCurrentState.ExecuteInFixedUpdate(mOwner);
            }
        }

        /// <summary>
        /// False when there is no current state or the state did not use the message.
        /// </summary>
        public bool HandleMessage(Telegram msg)
        {
            if (mCurrentState != null)
            {
                return mCurrentState.OnMessage(mOwner, msg);
            }

            return false;
        }

        /// <summary>
        /// Exits the current state and enters the new one. Passing the current state again exits
        /// and re-enters it.
        /// </summary>
        public void ChangeState(State newState)
        {
            if (mCurrentState != null)
            {
                mCurrentState.Exit(mOwner);
            }

            mCurrentState = newState;

            if (mCurrentState != null)
            {
                mCurrentState.Enter(mOwner);
            }
        }

        /// <summary>
        /// True when the current state is exactly of the given type.
        /// </summary>
        public bool IsInState(System.Type stateType)
        {
            return mCurrentState != null && mCurrentState.GetType() == stateType;
        }
    }
}
