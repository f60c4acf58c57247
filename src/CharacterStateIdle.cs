/*
 * Idle state that stops the character and picks an idle motion: charge while waiting on a skill,
 * stunned when a status is set or HP is low, plain otherwise. It also counts idle time while the
 * stage plays and plays a rest voice for the user-controlled player.
 */
using UnityEngine;

public class CharacterStateIdle : CharacterState
{
	/// <summary>
	/// Only grows while the stage manager is in its playing state.
	/// </summary>
	[HideInInspector] public float elapsedTime = 0.0f;			// 静止経過時間

	private bool isSkillWaiting = false;
	public bool IsSkillWaiting { get{ return isSkillWaiting; } }

	public CharacterStateIdle( Character p ) : base( p ) { }
	
	public override int GetID ()
	{
		return (int)Character.State.Idle;
	}

	/// <summary>
	/// Must be called before Start for the choice of motion to take effect.
	/// </summary>
	public void Setup( bool isSkillWaiting = false )
	{
		this.isSkillWaiting = isSkillWaiting;
	}

	public override void OnEnter (IState prev_state)
	{
		owner.currentAttack = null;

		owner.ActingAction = Character.ActingActionMode.None;
	}
	
	public override void Start ()
	{
		owner.ActingAction = Character.ActingActionMode.None;
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0;
		elapsedTime = 0.0f;

		if( isSkillWaiting ) {
			owner.PlayMotionIdleCharge();
		} else if( owner.GetStatus(Refer.Status.Stun) != null ||
			owner.GetStatus(Refer.Status.Freeze) != null ||
			owner.GetStatus(Refer.Status.Shock) != null ||
			owner.GetStatus(Refer.Status.Poison) != null ||
			owner.GetStatus(Refer.Status.Sleep) != null ||
			( (float)owner.Hp / (float)owner.MaxHp ) <= 0.2f ) {
			// Reached when any of the five statuses is present or HP is at or below 20%, for
			// example 200 of 1000.
			owner.PlayMotionIdleStun();
		} else {
			owner.PlayMotionIdle();
		}

	}
	
	public override IState Update ()
	{
        if( Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying ) {
			elapsedTime += Singleton<TimeManager>.I.DeltaTime3D;
		}

		// 休憩ボイス
		// 再生条件
		// ・未入力30秒
		UpdateRestVoice();

		return this;
	}

	/// <summary>
	/// 休憩ボイスの処理更新.
	/// </summary>
	private void UpdateRestVoice()
	{
		// With no stage manager this check passes, so the voice can also play outside a stage.
		if( Singleton<StageManager>.IsValid() && ( Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying ) == false ) {
			return;
		}

		if( owner.TargetObject != null ) {
			return;
		}

		var player = owner as Player;
		if( player == null ) {
			return;
		}

		if( player.controller == null ) {
			return;
		}

		// ユーザー操作用プレイヤーでないと動かない
		if( player.controller.IsUser() == false ) {
			return;
		}

		// 未入力のまま30秒を超えたか
		if( player.NonTargetingTimer > 30.0f ) {
			// Resetting the timer makes the voice repeat every 30 s of no input, not every frame.
			player.PlayVoice( SoundManager.VoiceType.Rest );
			player.NonTargetingTimer = 0.0f;
		}
	}
	
	public override void OnExit (IState next_state)
	{
	}	
}
