/*
 * Low-tier monster that can flee, collapse and revive, and take a scripted step.
 * EvaluateDamageData records where the last hit came from, so Escape can run away from that point
 * when there is no target; otherwise Escape runs away from the target. While
 * CharacterStateBreakAndResurrection is the current state, the damage motion and knockback are
 * suppressed, every hit lands and the weak point is raised by 0.5. Step stores the action state
 * that StartStep and EndStep later adjust, so those two do nothing while it is null.
 */
using UnityEngine;


/// <summary>
/// 小鬼兵
/// </summary>
public class Monster_0006 : LowMonster
{
	CharacterStateAction stepState;
	/// <summary>
	/// Attacker position from the most recent EvaluateDamageData call; it stays Vector3.zero until
	/// the first hit.
	/// </summary>
	Vector3 LastDamagePosition;

	public Monster_0006()
	{
	}

	protected override void Awake()
	{
		base.Awake ();
	}
	
	protected override void Start()
	{
		base.Start();
	}


	/// <summary>
	/// 逃げる
	/// </summary>
	/// <returns>The escape.</returns>
	protected virtual CharacterStateMoveToTargetPaths Escape()
	{
		// Returns the move that is already running instead of replacing it, so repeated calls
		// neither restart nor redirect the flight.
		if(StateContext.CurrentState is CharacterStateMoveToTargetPaths) 
			return StateContext.CurrentState as CharacterStateMoveToTargetPaths;
		
		CharacterStateMoveToTargetPaths state = new CharacterStateMoveToTargetPaths(this);
		
		// 移動後の位置取得
		Vector3 pos = Vector3.zero;
		if(null == TargetObject) {

			// 最後に殴った方向に移動
			float length = Vector3.Distance(LastDamagePosition, myTransform.position);
			if(8.0f < length) {
				length = 8.0f;
			}
			// Moves straight away from the attacker by the same distance, capped at 8. An attacker
			// 5 units east gives a point 5 units west; one 12 units east gives a point 8 units
			// west.
			pos = myTransform.position - (LastDamagePosition - myTransform.position).normalized * length;

		} else {

			// ターゲットの逆方向に移動
			float length = Vector3.Distance(TargetObject.myTransform.position, myTransform.position);
			if(8.0f < length) {
				length = 8.0f;
			}
			pos = myTransform.position - (TargetObject.myTransform.position - myTransform.position).normalized * length;
		}

		// 移動位置がワールド外にいないかチェック
		Vector3 diff = pos - this.myTransform.position;
		Ray ray = new Ray(this.myTransform.position, diff);
		RaycastHit rayHit = new RaycastHit();
		// A collider anywhere along the way shortens the move to the hit point.
		if(Physics.Raycast(ray, out rayHit, diff.magnitude)) {
			pos = rayHit.point;
		}

		// 移動パスに追加
		state.paths.Add(pos);
		state.onComplete = delegate {
			this.Idle(false);
		};
	
		StateContext.SetState(state);
		return state;
	}

	protected virtual CharacterStateBreakAndResurrection Break()
	{
		if(StateContext.CurrentState is CharacterStateBreakAndResurrection) 
			return StateContext.CurrentState as CharacterStateBreakAndResurrection;
		
		// The sound plays only when the state is entered, because the early return above skips it
		// when the monster is already broken.
		Singleton<SoundManager>.I.Play(SoundManager.SE.bone, false, 0);
		
		CharacterStateBreakAndResurrection state = new CharacterStateBreakAndResurrection(this);
		StateContext.SetState(state);
		return state;
	}
	
	protected void Resurrection()
	{	
		if(StateContext.CurrentState is CharacterStateBreakAndResurrection) 
			(StateContext.CurrentState as CharacterStateBreakAndResurrection).Resurrection();
	}
	
	void Step()
	{
		stepState = PlayActionPath("act_10006010", Character.ActingActionMode.Normal, true);
	}
	
	void StartStep()
	{
		if(stepState == null) return;
		
		// The step movement is rotated 180 degrees about the vertical axis at speed 6 until
		// EndStep sets the speed to zero.
		stepState.moveRotation = Quaternion.Euler(0,180.0f,0);
		stepState.moveSpeed = 6.0f;
	}
	
	void EndStep()
	{
		if(stepState == null) return;
		stepState.moveSpeed = 0;
	}

	protected override int EvaluateDamageData(DamageData damage)
	{
		LastDamagePosition = damage.AttackerPosition;

		return base.EvaluateDamageData(damage);
	}

	public override void PlayMotionDamage()
	{
		base.PlayMotionDamage();

		// 倒れている状態から起き上がりに移行する瞬間のモーション再生をさせないためのガード
		if(StateContext.CurrentState is CharacterStateBreakAndResurrection) {
			return;
		}
		currentAnimationName = GetMotionName(2);
		animation.CrossFade(currentAnimationName);
	}

	protected override bool CanKnockBack() 
	{
		// 倒れている状態から起き上がりに移行する瞬間にノックバックを防止する
		if(StateContext.CurrentState is CharacterStateBreakAndResurrection)
			return false;

		return true;
	}
	
	public override void PlayMotionRun()
	{
		base.PlayMotionRun();
		
		currentAnimationName = GetMotionName(1);
		Motion.CrossFade(animation, currentAnimationName);
	}
	
	public override float GetRunSpeed()
	{
		return 4.0f * MoveSpeedCoefficient;
	}
	
	public override Vector3 GetWeakPointPosition( StageObject attacker )
	{
		if(StateContext.CurrentState is CharacterStateBreakAndResurrection)  {
			return base.GetWeakPointPosition(attacker) + Vector3.up * 0.5f;
		}
		return base.GetWeakPointPosition(attacker);
	}
	
	protected override bool IsDamageHit(AttackCollision ac)
	{
		/// 倒れている状態ならば絶対に攻撃が当たるように
		if(StateContext.CurrentState is CharacterStateBreakAndResurrection) {
			return true;
		}
	
		return base.IsDamageHit(ac);
	}

}
