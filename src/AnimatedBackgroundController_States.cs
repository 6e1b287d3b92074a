/*
 * Two states for AnimatedBackgroundController: entering idle plays the idle clips, and a SHAKE
 * message swaps in the shaking state, whose entry plays the shake clips and which goes back to
 * idle on ANIMATION_ENDED. A fresh state object is built on each switch.
 */
using LanteNo;
using UnityEngine;

public class AnimatedBackgroundIdleState : State
{

    private AnimatedBackgroundController controller;


    public override void Enter(BaseGameEntity entity)
    {
        // OnMessage reads this field, so Enter must run before any message reaches the state.
        controller = (AnimatedBackgroundController)entity;
        controller.PlayIdleAnimation();
    }

    public override void Execute(BaseGameEntity entity)
    { }

    public override void ExecuteInFixedUpdate(BaseGameEntity entity)
    { }

    public override void Exit(BaseGameEntity entity)
    { }

    public override bool OnMessage(BaseGameEntity entity, Telegram message)
    {
        switch (message.Message)
        {
            case MessageType.SHAKE:
                controller.ChangeState(new AnimatedBackgroundShakingState());
                return true;
        }

        return false;
    }
}

public class AnimatedBackgroundShakingState : State
{

    private AnimatedBackgroundController controller;


    public override void Enter(BaseGameEntity entity)
    {
        controller = (AnimatedBackgroundController)entity;
        controller.PlayShakeAnimation();
    }

    public override void Execute(BaseGameEntity entity)
    { }

    public override void ExecuteInFixedUpdate(BaseGameEntity entity)
    { }

    public override void Exit(BaseGameEntity entity)
    { }

    public override bool OnMessage(BaseGameEntity entity, Telegram message)
    {
        switch (message.Message)
        {
            case MessageType.ANIMATION_ENDED:
                controller.ChangeState(new AnimatedBackgroundIdleState());
                return true;
        }

        // Any other message, a second SHAKE included, is left unhandled, so a shake in progress is
        // not restarted.
        return false;
    }
}
