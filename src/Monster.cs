/*
 * Shared behaviour for all monsters. Awake picks a status anchor, records the spawn position and
 * enters idle, and the size subclasses set up shadow and sensor in Start. Update counts anger down
 * and recomputes buffed stats every frame. A hit passes through CreateDamageData, which may flag a
 * back attack, then CalculateDamage, then Damage, which wakes the AI and rallies allies. Death
 * ends anger, and when the last enemy on a boss map falls to the user's player outside co-op, it
 * runs a short slow-motion camera shot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Monster : Character
{
	// モンスターサイズ
	public enum SizeType
	{
		Small,		// 小型
		Middle,		// 中型
		Large,		// 大型

		Max
	}

	/// <summary>
	/// State ids that MonsterStateContext sends to the room: the damage reaction (the state a hit
	/// leaves the monster in), whose id is the common Damage state's.
	/// </summary>
	public enum STATE_ID
	{
		LAST_DAMAGED = (int)Character.StateID.Damage,
	}
	public SizeType sizeType = SizeType.Small;
	public int MonsterId{get;set;}
	public int MonsterType{get;set;}
	public int MonsterAi{get;set;}
	protected Vector3 popPosition;
	/// <summary>
	/// Remaining anger in seconds; any value above zero means angry, and Update lowers it by the 3D
	/// delta time.
	/// </summary>
	float angryTime = 0.0f;
	EffectController angryEffect;
	AngleArea poisonArea;

	public bool IsAngly()
	{
		return angryTime>0;
	}

	/// <summary>
	/// Starts or restarts anger: the timer is overwritten rather than extended, an effect is
	/// attached to the status anchor, and the AI flag isAngry is set.
	/// </summary>
	protected virtual void Angry(float time)
	{
		angryTime = time;
		if(angryEffect!=null) { Singleton<EffectManager>.I.Destroy(angryEffect); }
		angryEffect = Singleton<EffectManager>.I.Create(62, statusTransform);
		if(angryEffect!=null) {
			angryEffect.Parent = statusTransform;
		}
		EnemyAIController ai = controller as EnemyAIController;
		if(null != ai) {
			ai.aiRuntimeController.SetBool("isAngry", true);
		}
	}
	protected virtual void OnCoolDownAngry()
	{
		if(angryEffect!=null) {
			Singleton<EffectManager>.I.Destroy(angryEffect);
			angryEffect = null;
		}
		EnemyAIController ai = controller as EnemyAIController;
		if(null != ai) {
			ai.aiRuntimeController.SetBool("isAngry", false);
		}
	}

	public override string GetAnimePath()
	{
		// Example: MonsterId 12 gives Character/Models/Monster/00000012/Animations, with the id
		// padded to eight digits.
		return "Character/Models/Monster/" + MonsterId.ToString("00000000") + "/Animations";
	}
	//----------------------------------------------------------------------
	// 初期化
	//----------------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();
		// Falls back to the root transform when there is no Status_pos child, so Angry always has
		// an anchor for its effect.
		statusTransform = SearchTransform("Status_pos");
		if(statusTransform==null) {
			statusTransform = myTransform;
		}

		Initialize();
		if(Application.isPlaying) {
			StateContext = new MonsterStateContext();
			StateContext.SetState(new CharacterStateIdle(this), true);
		}
	}
	void Initialize()
	{
		GroupID = -1;
		TeamID = 1;
		popPosition = myTransform.position;

	}
	public override void SetupSensorArea()
	{
		// 240 degrees is used only when there is no monsterData; the radius always comes from
		// GetSensorRadius.
		float angle = 240f;

		float rad = GetSensorRadius();
		if(monsterData!=null) {
			angle = monsterData.sensorAngle;
		}
		SetupSensorArea(Color.red, angle, rad);
	}
	public override void SetupHpBar()
	{
		base.SetupHpBar();
		if(hpBar!=null) {
			hpBar.SetupLevel(true, stageEnemyData.param.level);
		}
	}
	protected override void Update()
	{
		base.Update();

		if(angryTime>0) {
			angryTime-=Singleton<TimeManager>.I.DeltaTime3D;
			// When the timer crosses zero, the effect and the AI flag are cleared once; the timer
			// is then clamped to 0 so this branch does not run again.
			if(angryTime<=0) {
				OnCoolDownAngry();
				angryTime = 0;
			}
		}
		// バフ更新
		UpdateParameter();
	}



	//各種データからパラメータ取得
	public override float GetSensorRadius()
	{
		// Priority: a positive stage range, then monsterData.sensorRadius, then the Character
		// default; a stage range of 0 or less falls through to the next source.
		if(stageEnemyData!=null && stageEnemyData.param!=null && stageEnemyData.param.range>0) {
			return stageEnemyData.param.range;
		} else if(monsterData!=null) {
			return monsterData.sensorRadius;
		}
		else {
			return base.GetSensorRadius();
		}
	}
	protected override int GetGuardValue(Refer.WeaponAttribute weaponAttribute)
	{
		switch(weaponAttribute) {
		case Refer.WeaponAttribute.Slash :	// 斬撃
			return defence.WeaponAttributeBlock.SlashBlock;		// 斬撃
		case Refer.WeaponAttribute.Beat :	// 打撃属性
			return defence.WeaponAttributeBlock.BeatBlock;		// 打撃属性
		case Refer.WeaponAttribute.Stab :	// 突属性
			return defence.WeaponAttributeBlock.StabBlock;		// 突属性
		case Refer.WeaponAttribute.Magic :	// 魔法
			return defence.WeaponAttributeBlock.MagicBlock;		// 魔法
		}
		// Any other attribute gets 0, which GetDamageEfficary maps to Normal.
		return 0;
	}

	public override void Move()
	{
		StateContext.SetState(new MonsterStateMove(this), true);
	}




	//----------------------------------------------------------------------
	// モーション関連

	// 死亡
	public override void PlayMotionDie()
	{
		currentAnimationName = GetMotionName((int)MotionName.Down);
		Motion.CrossFade(animation, currentAnimationName);
	}
	public override void Death(int skillId, StageObject attacker)
	{
		// 死亡中は何もしない
		if(StateContext.CurrentState is CharacterStateDead) {
			return;
		}

		// Reached only when the current state is not CharacterStateDead; the base death runs
		// before the effect and the sound.
		base.Death(skillId, attacker);

		// 死亡時のエフェクトアニメーションの再生
		EffectController ec = Singleton<EffectManager>.I.Create(296, myTransform);
		if(ec!=null) {
			ec.Parent = myTransform;
		}

		// 死亡時のSE再生
		Singleton<SoundManager>.I.Play(SoundManager.SE.enm_death,false);

		// 怒り解除
		if(IsAngly()) {
			// The timer is zeroed before clearing, so Update does not run the cool-down a second
			// time.
			angryTime = 0;
			OnCoolDownAngry();
		}
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		// キャメラのスローモーション
		if(Singleton<StageManager>.I.Map.IsBoss){
			// The shot runs only when no enemy in the current stage is alive and the game is not
			// co-op.
			bool isBossDefeated = true;
			foreach(InGameManager.Enemy e in Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId].enemies){
				if(e.IsAlive) {
					isBossDefeated = false;
					break;
				}
			}
			if(isBossDefeated && !isCoop) {
				CallCameraSlowMoton(attacker);
			}
		}
	}
	private void CallCameraSlowMoton(StageObject attacker)
	{
		// Only a user-controlled Player killer triggers the shot, and never while the camera is
		// already forced.
		if(attacker==null) { return; }
		Player player = attacker as Player;
		if(player==null) { return; }
		if(player.controller==null) { return; }
		if(!player.controller.IsUser()) { return; }

		FieldCamera cam = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		if(cam.IsForced) { return; }
		cam.isIgnoreShake = true;		// 衝撃揺れを起こさない

		Singleton<TimeManager>.I.SetTimeScale(0.2f);	// とりあえずの急造しすたむ。

		Vector3 pos = myTransform.position-player.myTransform.position;
		// Horizontal angle from the player to this monster, in degrees. Example: a monster
		// straight along +x gives Atan2(0,-1)=π, so the angle is -180 and the polar gets -90.
		double angle = 180 * -System.Math.Atan2(pos.z, -pos.x) / System.Math.PI;

		FieldCamera fc = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		fc.ForcedPolar(new Polar(3.0f, 70, (float)angle+90), 0.5f);
		fc.lookMode = FieldCamera.LookMode.LookTarget;
		fc.ForcedLookTarget = this;

		// coroutine
		Singleton<CameraManager>.I.StartCoroutine(EndSlowmotion());
	}
	/// <summary>
	/// Restores time and the camera after 0.5 s. It is started on CameraManager, so it keeps
	/// running even if this monster's object is disabled or destroyed.
	/// </summary>
	System.Collections.IEnumerator EndSlowmotion()
	{
		yield return new WaitForSeconds(0.5f);

		Singleton<TimeManager>.I.SetTimeScale(1.0f);
		FieldCamera fc = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		fc.ReturnPolarFromForced(0.5f);
		fc.lookMode = FieldCamera.LookMode.PolarCenter;	// LookModeを元に戻す
		fc.ForcedLookTarget = null;
		fc.isIgnoreShake = false;	// 衝撃と人物移動によるカメラぶれを再開
	}

	protected override void OnDamageReaction(DamageData damage)
	{
		base.OnDamageReaction(damage);
		EnemyAIController ai = controller as EnemyAIController;
		if(ai!=null) {
			ai.IsActive = true;
		}
	}

	// 待機
	public override void PlayMotionIdle()
	{
		base.PlayMotionIdle();
		currentAnimationName = GetMotionName((int)MotionName.Stand);
		Motion.CrossFade(animation, currentAnimationName);
	}
	public override void PlayMotionIdleCharge()
	{
		PlayMotionIdle();
	}
	public override void PlayMotionIdleStun()
	{
		base.PlayMotionIdleStun();
		currentAnimationName = GetMotionName((int)MotionName.Down_loop);
		Motion.CrossFade(animation, currentAnimationName);
	}

	// 移動
	public override void PlayMotionWalk()
	{
		base.PlayMotionWalk();
		string animationName = GetMotionName((int)MotionName.WalkMale);
		// A missing walk clip is only logged; currentAnimationName and the playing clip stay
		// unchanged.
		if(animation.GetClip(animationName)!=null) {
			currentAnimationName = animationName;
			Motion.CrossFade(animation, currentAnimationName);
		} else {
			Debug.LogError("not exist anime clip!:"+animationName);
		}
	}
	public override void PlayMotionRun()
	{
		base.PlayMotionRun();
		currentAnimationName = GetMotionName((int)MotionName.Run);
		Motion.CrossFade(animation, currentAnimationName);
	}

	// 被弾
	public override void PlayMotionDamage()
	{
		base.PlayMotionDamage();
		currentAnimationName = GetMotionName((int)MotionName.Damage);
		animation.CrossFade(currentAnimationName);
	}

	// ガード
	public override void PlayMotionGuard()
	{
		base.PlayMotionDamage();
		currentAnimationName = GetMotionName((int)MotionName.Guard);
		animation.Play(currentAnimationName);
	}


	//----------------------------------------------------------------------
	// モンサイ別のモーション名を返す
	protected override string GetMotionName(int id)
	{
		// Example: Middle size (1), MonsterType 3 and id 5 give 10000000+1000000+3000+5 =
		// 11003005, so the name is anm_11003005. A MonsterType or id above 999 would spill into
		// the higher digits.
		return "anm_"+(10000000+1000000*(int)sizeType+MonsterType*1000+id).ToString("00000000");
	}

	public override float GetWalkSpeed()
	{
		if(monsterData!=null) {
			return monsterData.speed * MoveSpeedCoefficient;
		}
		return base.GetWalkSpeed();
	}
	public override float GetRunSpeed()
	{
		if(monsterData!=null) {
			return monsterData.speed * MoveSpeedCoefficient;
		}
		return base.GetRunSpeed();
	}
	public override DamageData.Efficacy GetDamageEfficary(Refer.WeaponAttribute weaponAttribute)
	{
		if(monsterData==null) {
			return base.GetDamageEfficary(weaponAttribute);
		}
		int guard = GetGuardValue(weaponAttribute);
		// A lower guard value means weaker defence: -60 is Excellent, -10 is Great, 20 is Normal
		// and 21 is Bad.
		if(guard<=-50){
			return DamageData.Efficacy.Excellent;
		}else if(guard<=-10){
			return DamageData.Efficacy.Great;
		}else if(guard<=20){
			return DamageData.Efficacy.Normal;
		}else{
			return DamageData.Efficacy.Bad;
		}
	}


	public void CreatePoisonAngleArea(object[] args)
	{
		// args must hold three boxed floats in the order radius, angle, time; a boxed int or
		// double throws InvalidCastException on unboxing.
		float rad = (float)args[0];
		float angle = (float)args[1];
		float time = (float)args[2];
		poisonArea = CreateAngleArea(rad, angle, time, Color.magenta);
	}
	public void AttackPoison(int attackId)
	{
		if(poisonArea!=null) {
			// Needs CreatePoisonAngleArea first. Targets are gathered before the AttackCollision
			// is added, and each one is hit through its weak point. If there is a current attack,
			// attackId must index its hitDatas. The area is erased 0.5 later.
			List<Character> targets = poisonArea.GetCharactersInside(poisonArea.FilterOwner);
			AttackCollision ac = poisonArea.gameObject.AddComponent<AttackCollision>();
			ac.attacker = this;
			ac.attack.IsFlying = true;
			ac.SetCollisionData(1.0f, AttackValue, Hit);
			if(currentAttack!=null) {
				ac.hit = currentAttack.hitDatas[attackId];
			}
			foreach(Character target in targets) {
				target.BeHurt(target.GetWeakPointTransform(this).gameObject, ac);
			}
			EraseAngleArea(poisonArea, 0.5f);
		}
	}




	// ダメージ受けた時の各状態
	public override void Damage(DamageData damage)
	{
		base.Damage(damage);

		// 狩り範囲内なら見境なく襲ってくる
		EnemyAIController ai = controller as EnemyAIController;
		if(ai!=null) {
			ai.IsActive = true;
		}

		if(damage.Attacker==null) { return; }
		Character attacker = damage.Attacker as Character;
		if(attacker==null) { return; }

		// 仲間を呼ぶ
		List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies();
		// Rallies every enemy whose group matches this one and whose spawnPointId equals this
		// monster's spawnId: its AI is woken and 1.0 hate is added toward the attacker, who must
		// be a Character.
		foreach(Character target in enemies) {
			if(stageEnemyData.data.group!=target.stageEnemyData.data.group) { continue; }
			if(stageEnemyData.data.spawnId!=target.stageEnemyData.spawnPointId) { continue; }
			EnemyAIController tai = target.controller as EnemyAIController;
			if(tai==null) { continue; }
			tai.IsActive = true;
			target.AddHate(attacker, 1.0f, 0);
		}


		// キャメラのスローモーション
		Player player = attacker as Player;
		// The extra camera pull needs a user player whose weapon is not a bow or rod, a SkillId
		// below 10000000 and a hundreds digit of 1. Example: 1100 passes, 1200 does not.
		if(player==null) { return; }
		if(player.controller==null) { return; }
		if(!player.controller.IsUser()) { return; }
		if(player.EquipWeapon==null) { return; }
		if(player.EquipWeapon.type == Refer.WeaponType.Bow || player.EquipWeapon.type == Refer.WeaponType.Rod) { return; }
		if(damage.SkillId/10000000!=0) { return; }
		if((damage.SkillId/100)%10!=1) { return; }

		FieldCamera cam = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		// Each qualifying hit adds another 3.0.
		cam.hitAttractionDistance += 3.0f;	// カメラの演出をちょい足し
	}




	private bool BackAttack(Player p)
	{
		// Back attacks are detected only while this monster has no target, and only when the
		// player is more than 120 degrees from its forward direction.
		if(TargetObject==null) {
			Vector3 forward = myTransform.forward;
			Vector3 targetDir = (p.myTransform.position-myTransform.position);
			float angle = Vector3.Angle(forward, targetDir);
			if(Mathf.Abs(angle)>120) {
				// バックアタック
				GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/BackAttackFont"));
				
				obj.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
				
				// The marker is placed by projecting a point Height above the center to the screen
				// with the 3D camera, then back into the 2D camera's world, with z flattened to 0.
				Vector3 pos = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(GetCenterPosition()+Vector3.up*Height));
				pos.z = 0;
				obj.transform.position = pos;
				return true;
			}
		}
		return false;
	}

	protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		if(ac!=null) {
			Player p = ac.attacker as Player;
			if(p!=null) {
				// The OR keeps a back attack already flagged by the caller.
				isBackAttack |= BackAttack(p);
			}
		}
		return base.CreateDamageData(hitObj, ac, isBackAttack);
	}
	public static bool IsBreakablePart(int monsterId)
	{
		// 部位ダメージを受けられるかどうか
		int part = (monsterId/1000)%10;
		// This is the thousands digit of the id. Example: 129005 / 1000 = 129, and 129 % 10 = 9,
		// so the result is true.
		if(part==9) {
			return true;
		}
		return false;
	}

	protected override void UpdateParameter()
	{
		// Recomputed every frame from base values. Example: base 100 with a 0.25 AtkUp rate gives
		// 125, with fractions truncated by the int cast.
		AttackValue = (int)(baseAttackValue*(1+GetStatusUpRate(Refer.Status.AtkUp)));
		defence.DefenseValue = (int)(baseDefenseValue*(1+GetStatusUpRate(Refer.Status.DefUp)));
		Hit = baseHit;
		Agi = baseAgi;
	}


	protected override int CalculateDamage(DamageData damage)
	{
		// Corrections are chained in order: base damage, then bow distance, then the sword
		// multi-target factor, each applied to the previous result.
		int resultValue = base.CalculateDamage(damage);
		// 弓の間合いによる補正
		float bowCor = GetBowDistanceCorrection(damage);
		resultValue = CalculateCorrectionDamage(damage, resultValue, bowCor);
		// 太刀による複数対象補正
		float swordCor = GetSwordHitNumCorrection(damage);
		resultValue = CalculateCorrectionDamage(damage, resultValue, swordCor);
		return resultValue;
	}
}
