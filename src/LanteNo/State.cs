namespace LanteNo
{
    /// <summary>
    /// One state of an entity's state machine. The machine calls Enter when the state becomes
    /// current, Execute each frame, ExecuteInFixedUpdate each physics step and Exit when it is
    /// left. OnMessage gets the telegrams sent to the entity and returns whether it used them.
    /// </summary>
    public abstract class State : Solmevio.FSM.FSMState<BaseGameEntity>
    {
        public abstract void Enter(BaseGameEntity entity);

        public abstract void Execute(BaseGameEntity entity);

        public abstract void ExecuteInFixedUpdate(BaseGameEntity entity);

        public abstract void Exit(BaseGameEntity entity);

        public abstract bool OnMessage(BaseGameEntity entity, Telegram telegram);
    }
}
