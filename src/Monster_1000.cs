/*
 * Middle-tier monster that runs skill actions, picks jump targets around its target, weaves toward
 * it with a three-leg dash, and breathes fire that keeps hurting whoever stands in a sector area.
 * IsEnableJump computes a landing point for each direction and rejects it when terrain blocks the
 * flat line to it; Jump and BackJump try directions in a fixed fallback order. CreateFireBreath
 * sets the shared fireBreathArea and starts FireDamage, which repeats while that field is
 * non-null. ErasefireBreathArea, CreateFireBreath with false, and OnCompleteDead clear the field,
 * and clearing it ends the damage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Monster_1000 : MiddleMonster
{
	#region enum&class
	public enum StateID
	{
		SideJump = 20,
		IdleTired,
		Max,
	}
	#endregion

	private AngleArea fireBreathArea;
	
	public Monster_1000()
	{
		
	}
    
    protected override void Awake()
	{
		base.Awake();
	}

	protected override void Update()
	{
		base.Update();
	}

	protected override void SetupShadow()
	{
		// Bones are searched only while the shadow list is empty, so repeated setup does not
		// search again.
		if(shadows.Count == 0) {
			string[] bone = 
			{
				"Foot_R",
				"Foot_L",
				"Spine",
				"Hand_L",
				"Hand_R",
				"Head",
			};
			
			SearchShadows(bone, myTransform, ref shadows);
		}

		base.SetupShadow(0.75f);
	}

	public override bool Skill(int skillId)
	{
		// An unknown ID logs an error and leaves the current state untouched.
		if(!IsValidSkill(skillId)) {
			Debug.LogError("Not Found! Skill ID : " + skillId);
			return false;
		}

		SetupAttackFlash();

		JaggerStateAction state = new JaggerStateAction(this);
		state.Setup(skillId);

		StateContext.SetState(state);

		return true;
	}
	
	public void ErasefireBreathArea(float time)
	{
		if(fireBreathArea != null) {
			EraseAngleArea(fireBreathArea, time);
			fireBreathArea = null;
		}
	}

	protected void IdleTired(float time)
	{
		JaggerStateIdleTired state = new JaggerStateIdleTired(this);
		state.elapsedTime = time;
		StateContext.SetState(state);
	}

	/// <summary>
	/// 指定した方向へのジャンプの可否判定.
	/// </summary>
	/// <returns><c>true</c>, if enable jump was ised, <c>false</c> otherwise.</returns>
	/// <param name="dir">Direction</param>
	/// <param name="targetPosition">対象の座標</param>
	public bool IsEnableJump(JaggerStateJump.TargetDirection dir, out Vector3 targetPosition)
	{
		bool isSet = false;
		targetPosition = Vector3.zero;

		// ジャンプ先を設置
		switch(dir) {
			case JaggerStateJump.TargetDirection.Front:
				if(TargetObject != null) {
					// Front lands 8 units from the weak point on this monster's side, with height
					// flattened: a monster at (10,0,0) and a weak point at the origin give
					// (8,0,0).
					Vector3 vec = myTransform.position - TargetObject.GetWeakPointTransform().position;
					vec.y = 0;
					targetPosition = TargetObject.GetWeakPointTransform().position + vec.normalized * 8.0f;
					isSet = true;
				}
				break;
			case JaggerStateJump.TargetDirection.Back:
				if(TargetObject != null) {
					Vector3 vec = TargetObject.GetWeakPointTransform().position - myTransform.position;
					vec.y = 0;
					// Back lands 2 units behind this monster, away from the target: a monster at
					// (10,0,0) and a target at the origin give (12,0,0).
					targetPosition = myTransform.position + vec.normalized * -2.0f;
					isSet = true;
				}
				break;
			case JaggerStateJump.TargetDirection.Left:
				if(TargetObject != null) {
					Vector3 vec = myTransform.position - TargetObject.GetWeakPointTransform().position;
					// Side jumps keep the height difference in vec and land 2 units from the weak
					// point, rotated 90 degrees about the vertical. With vec along +X, Left gives
					// an offset of (0,0,-2).
					targetPosition = TargetObject.GetWeakPointTransform().position + Quaternion.AngleAxis(90, Vector3.up) * vec.normalized * 2.0f;
					isSet = true;
				}
				break;
			case JaggerStateJump.TargetDirection.Right:
				if(TargetObject != null) {
					Vector3 vec = myTransform.position - TargetObject.GetWeakPointTransform().position;
					targetPosition = TargetObject.GetWeakPointTransform().position + Quaternion.AngleAxis(-90, Vector3.up) * vec.normalized * 2.0f;
					isSet = true;
				}
				break;
		}
		
		// With no target there is no landing point, so every direction fails.
		if(!isSet) {
			return false;
		}

		// 移動先への経路上に地形があるかどうか判定
		Vector3 diff = targetPosition - GetCenterPosition();
		diff.y = 0;
		Ray ray = new Ray(GetCenterPosition(), diff.normalized);
		// Any collider on the flat line from the center to the landing point blocks the jump.
		if(Physics.Raycast(ray, diff.magnitude)) {
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// ジャンプ（AI用）
	/// ランダムで左右、いかなければバックジャンプ
	/// </summary>
	public void Jump()
	{
		JaggerStateJump.TargetDirection[][] DirDatas = new JaggerStateJump.TargetDirection[2][]{
			new JaggerStateJump.TargetDirection[]{JaggerStateJump.TargetDirection.Right, JaggerStateJump.TargetDirection.Left},
			new JaggerStateJump.TargetDirection[]{JaggerStateJump.TargetDirection.Left, JaggerStateJump.TargetDirection.Right},
		};

		// Picks Right-then-Left or Left-then-Right with equal chance, since the integer Range(0,
		// 2) returns 0 or 1.
		JaggerStateJump.TargetDirection[] Dirs = DirDatas[UnityEngine.Random.Range(0, 2)];

		Vector3 targetPosition = Vector3.zero;
		bool isLook = true;
		bool isSetState = false;

		if(IsEnableJump(Dirs[0], out targetPosition)) {
			isLook = true;
			isSetState = true;

		} else if(IsEnableJump(Dirs[1], out targetPosition)) {
			isLook = true;
			isSetState = true;

		} else if(IsEnableJump(JaggerStateJump.TargetDirection.Back, out targetPosition)) {
			// Back jumps are set up without looking at the target, unlike side jumps.
			isLook = false;
			isSetState = true;
		}

		// When all three directions are blocked, the current state is kept.
		if(isSetState) {
			JaggerStateJump state = new JaggerStateJump(this);
			state.Setup(targetPosition, isLook);
			StateContext.SetState(state);
		}
	}

	private void BackJump()
	{
		JaggerStateJump state = new JaggerStateJump(this);

		Vector3 targetPosition;
		// A blocked back jump falls back to idling.
		if(!IsEnableJump(JaggerStateJump.TargetDirection.Back, out targetPosition)) {
			Idle(false);
			return;
		}
		state.Setup(targetPosition, false);

		StateContext.SetState(state);
	}

	/// <summary>
	/// プレイヤーを中心に左右から回り込むような挙動に遷移。走る時にかかる時間の都合上、毎回プレイヤーを中心に回り込むのは避けたい。
	/// </summary>
	private void DisturbanceDash()
	{
		if(TargetObject == null) {
			Idle(false);
			return;
		}

		// Unit horizontal direction from the target toward this monster. Each leg below is this
		// vector rotated by a fixed angle, not turned relative to the previous leg.
		Vector3 vec = myTransform.position - TargetObject.myTransform.position;
		vec.y = 0;
		vec.Normalize();

		CharacterStateMoveToTargetPaths state = new CharacterStateMoveToTargetPaths(this);
		
		if(UnityEngine.Random.Range(0, 2) == 0) {
			// Legs of 2, 4 and 2 units at 30, -60 and +60 degrees from vec zigzag to one side; the
			// other branch mirrors this with 330, 60 and 300. Each leg starts from the previous
			// clamped point.
			Vector3 newPos = ClumpMovePos(myTransform.position, myTransform.position + Quaternion.Euler(0, 30, 0) * vec * 2.0f);
			state.paths.Add(newPos);
			newPos = ClumpMovePos(newPos, newPos + Quaternion.Euler(0, 300, 0) * vec * 4.0f);
			state.paths.Add(newPos);
			newPos = ClumpMovePos(newPos, newPos + Quaternion.Euler(0, 60, 0) * vec * 2.0f);
			state.paths.Add(newPos);

		} else {
			Vector3 newPos = ClumpMovePos(myTransform.position, myTransform.position + Quaternion.Euler(0, 330, 0) * vec * 2.0f);
			state.paths.Add(newPos);
			newPos = ClumpMovePos(newPos, newPos + Quaternion.Euler(0, 60, 0) * vec * 4.0f);
			state.paths.Add(newPos);
			newPos = ClumpMovePos(newPos, newPos + Quaternion.Euler(0, 300, 0) * vec * 2.0f);
			state.paths.Add(newPos);
		}

		StateContext.SetState(state);
	}

	/// <summary>
	/// 移動後の位置取得
	/// </summary>
	/// <returns>The move position.</returns>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	private Vector3 ClumpMovePos(Vector3 start, Vector3 end)
	{
		Vector3 diff = end - start;
		Ray ray = new Ray(start, diff);
		RaycastHit rayHit = new RaycastHit();
		// Returns the first collider hit between start and end, or end when the segment is clear.
		if(Physics.Raycast(ray, out rayHit, diff.magnitude)) {
			return rayHit.point;
		}
		
		return end;
	}

	/// <summary>
	/// 火炎エフェクト後にダメージ発生させる用のArea作成
	/// </summary>
	/// <param name="args">First argument is Active state(true:create, false:delete).</param>
	private void CreateFireBreath(object[] args)
	{
		// 領域を展開/削除
		bool isCreate = (bool)args[0];
		// args holds [0] the create flag, [1]-[3] floats for CreateAngleArea, [4] an int hit index
		// and [5] a float interval; a delete reads only [3], as the erase time. Each element must
		// be boxed as exactly that type, or the unboxing cast throws.
		if(isCreate) {
			fireBreathArea = CreateAngleArea( (float)args[1], (float)args[2], (float)args[3], Color.red);
			StartCoroutine( FireDamage( (int)args[4], (float)args[5] ) );

		} else if(fireBreathArea != null) {
			EraseAngleArea(fireBreathArea, (float)args[3]);
			fireBreathArea = null;
		}
	}

	/// <summary>
	/// 火炎エフェクト後にダメージ発生させる用の処理
	/// </summary>
	/// <remarks>
	/// 攻撃判定は領域を展開し続ける限り連続して判定発生する。
	/// </remarks>
	/// <param name="attackID">攻撃に使用するデータID.</param>
	/// <param name="spaceTime">攻撃した後、この時間分の隙を発生させる.</param>
	private IEnumerator FireDamage( int attackID, float spaceTime )
	{
		// Hits fall in the middle of each interval: with spaceTime 0.4 the first hit lands at 0.2
		// s, then 0.6 s, 1.0 s and so on.
		yield return new WaitForSeconds( spaceTime * 0.5f );

		if( fireBreathArea != null ) {
			List<Character> charas = fireBreathArea.GetCharactersInside(fireBreathArea.FilterOwner);
			AttackCollision ac = fireBreathArea.gameObject.AddComponent <AttackCollision>();
			ac.attacker = this;
			ac.attack.IsFlying = true;
			ac.SetCollisionData(1.0f, AttackValue, Hit);

			// 攻撃テーブル定義の攻撃判定データから引用する
			if( currentAttack != null ) {
				// The attack index selects hit data from the current attack's entry; without a
				// current attack, hit stays as SetCollisionData left it.
				ac.hit = currentAttack.hitDatas[attackID];
			}

			// ダメージ処理をさせたキャラクター数分処理を実施
			foreach( var chara in charas ) {
				chara.BeHurt( chara.gameObject, ac );
			}

			// 次の攻撃判定を生成
			yield return new WaitForSeconds( spaceTime * 0.5f );
			// Starts a new coroutine instead of looping, so each tick is a separate coroutine
			// chained from the previous one.
			StartCoroutine( FireDamage( attackID, spaceTime) );
		}
	}

	public override void OnCompleteDead()
	{
		base.OnCompleteDead();
		
		// 火炎攻撃に使用した領域が残らないようにすべて削除する
		if(fireBreathArea != null) {
			// Clearing the field also stops a running FireDamage chain at its next check.
			EraseAngleArea( fireBreathArea, 0.25f );
			fireBreathArea = null;
		}
	}
	
	public override float GetRunSpeed()
	{
		return 4.0f * MoveSpeedCoefficient;
	}
	
	private void SetStateCautionIdle()
	{
		StateContext.SetState(new MonsterStateCautionIdle(this, 1.5f, 2f, 1f , true));
	}

	public override void PlayWalkStealthily( bool isRight)
	{
		base.PlayWalkStealthily( isRight );

		// Stealthy walking uses separate clips for the right and left sides.
		string clipName = isRight ? "anm_11000012_right" : "anm_11000012_left";
		if( animation.GetClip( clipName ) != null ) {
			currentAnimationName = clipName;
			Motion.CrossFade(animation, currentAnimationName);
		} else {
			Debug.LogError("not exist anime clip!:" + clipName );
		}
	}
}
