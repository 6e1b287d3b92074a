/*
 * Drives a set of background objects between an idle and a shaking animation with a small state
 * machine: Start enters the idle state, and Shake posts a SHAKE message to this entity's own ID.
 * The current state answers by switching and calling PlayShakeAnimation or PlayIdleAnimation,
 * while OnAnimationEnded posts ANIMATION_ENDED so the shaking state can return to idle.
 */
using LanteNo;
using System.Collections.Generic;
using UnityEngine;

public class AnimatedBackgroundController : BaseGameEntity
{
    private const string IDLE_ANIMATION_NAME = "GameSceneIdle";
    private const string SHAKE_ANIMATION_NAME = "GameSceneShake0";
    private const int NUMBER_OF_SHAKE_ANIMATIONS = 4;


    [SerializeField]
    List<GameObject> animatedObjects;


    public override void Start()
    {
        base.Start();
        ChangeState( new AnimatedBackgroundIdleState() );
    }

    public void PlayShakeAnimation()
    {
        foreach (GameObject animObj in animatedObjects)
        {
            // Random.Range with ints excludes the upper bound, so the suffix is 0 to 3 and the
            // clip names run from "GameSceneShake00" to "GameSceneShake03"; each object draws its
            // own clip.
            animObj.GetComponent<Animation>().Play(SHAKE_ANIMATION_NAME + UnityEngine.Random.Range(0, NUMBER_OF_SHAKE_ANIMATIONS));
        }
    }

    public void PlayIdleAnimation()
    {
        foreach (GameObject animObj in animatedObjects)
        {
            animObj.GetComponent<Animation>().Play(IDLE_ANIMATION_NAME);
        }
    }

    public void Shake()
    {
        MessageDispatcher.Instance().DispatchMessage(0f, -1, ID, MessageType.SHAKE, null);
    }

    public void ShakeDaAss()
    {
        MessageDispatcher.Instance().DispatchMessage(0f, -1, LanteNo.MessageType.SHAKE, null, true, MessageChannel.GAMEPLAY_FEEDBACK_ELEMENT);
    }
    
    private void OnAnimationEnded()
    {
        MessageDispatcher.Instance().DispatchMessage(0f, -1, ID, MessageType.ANIMATION_ENDED, null);
    }

    private void Update()
    {
    }
}
