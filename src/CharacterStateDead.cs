/*
 * Death state. On entry it plays the die voice, zeroes HP, tells the controller, plays the die
 * motion and clears abnormal statuses. It then stops movement and disables the collider. Once the
 * motion ends it calls OnCompleteDead and returns null.
 */
using UnityEngine;

public class CharacterStateDead : CharacterState
{
	public CharacterStateDead( Character p ) : base( p ) { }

	public override int GetID ()
	{
		return (int)Character.State.Dead;
	}

	public override bool IsThinkingValid ()
	{
		return false;
	}
    	
	public override void OnEnter (IState prev_state)
	{
		owner.PlayVoice( SoundManager.VoiceType.Die );

		owner.Hp = 0;

		if( owner.controller != null ) {
			owner.controller.Dead();
		}

		owner.PlayMotionDie();

		owner.RecoverAllAbnormalStatus();
	}
	
	public override void Start ()
	{
		// Keeps the die motion playing off screen so its end is still reached; OnExit restores
		// BasedOnRenderers.
		owner.animation.cullingType = AnimationCullingType.AlwaysAnimate;

		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0;
		owner.collider.enabled = false;
	}		
	
	public override IState Update()
	{							
		if (owner.IsPlaying() == false) {
			owner.OnCompleteDead();
			return null;
		}

		return this;
	}
	
	public override void OnExit (IState next_state)
	{
		owner.animation.cullingType = AnimationCullingType.BasedOnRenderers;
	}
}
