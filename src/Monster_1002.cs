/*
 * Middle-tier monster that swallows a character and holds it at its mouth, damages and expels it,
 * sprouts placement objects in a sector, and summons a vine where the target stood after a delay.
 * EatPlayer only puts the target into CharacterStatePredation. eatTarget is set in OnCatchTarget
 * and cleared by OnReleaseTarget or OnCompleteDead; while it is set, Update pins the held
 * character to the mouth every frame. CreateSeedAngleArea must run before SproutDeathFlowers,
 * which reads the effectArea it stores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// イソギンチャク
/// </summary>
public class Monster_1002 : MiddleMonster, ICatchable {
	
	/// <summary>
	/// The same event ID both counts existing flowers and tags new ones, so the count in
	/// SproutDeathFlowers includes earlier sprouts.
	/// </summary>
	private static int DeathFlowerEventID = 128;

	/// <summary>
	/// 弱点へのトランスフォーム
	/// </summary>
	private UnityEngine.Transform weakTransform;

	/// <summary>
	/// 口のトランスフォーム
	/// </summary>
	private UnityEngine.Transform mouseTransform;


	/// <summary>
	/// 食べているキャラクター
	/// </summary>
	private Character eatTarget;

	public Monster_1002()
	{
	}

    protected override void SetupShadow()
	{
		if(shadows.Count == 0) {
			string[] bone = 
			{
				"Root",
				"Head",
				"Hand_L",
				"Hand_R",
				"Arm3_L",
				"Arm3_R",
			};
			
			SearchShadows(bone, myTransform, ref shadows);
		}

		base.SetupShadow(0.75f);
	}


	protected override void Awake()
	{
		base.Awake();
		RotateSpeed = 2;
		
		weakTransform = SearchTransform("Spine1");
		mouseTransform = SearchTransform("Mouth_pos");
	}
	
	
	protected override void Update()
	{
		base.Update();

		if(null != eatTarget) {
			// Overwrites the held character's position with the mouth position every frame.
			eatTarget.myTransform.position = mouseTransform.position;
		}
	}
	
	public override UnityEngine.Transform GetWeakPointTransform(StageObject attacker)
	{
		return weakTransform;
	}

	public override void OnCompleteDead()
	{
		base.OnCompleteDead();


		if(null != eatTarget) {
			// Sends the final hold position before the character is set to idle and let go.
			UpdateEatTargetPosition();
			eatTarget.Idle(false);
			eatTarget = null;
		}

	}

	/// <summary>
	/// 種子領域を作成
	/// </summary>
	public void CreateSeedAngleArea( object[] args )
	{
		float area = (float)args[0];
		float magnification = (float)args[1];
		float degree = (float)args[2];
		effectArea = CreateAngleArea( area, magnification, degree, Color.white );
		effectArea.gameObject.name = "SeedArea";
	}


	/// <summary>
	/// 種子発芽
	/// </summary>
	public void SproutDeathFlowers()
	{
		List<StageEvent> eventObjects = Singleton<StageManager>.I.SearchEvents(DeathFlowerEventID);

		// Tops the count up to 10: with 4 already present, 6 are spawned, popping in after delays
		// of 0, 0.2, ..., 1.0 s.
		if(eventObjects.Count < 10) {
			int count = 0;
			for(int i = eventObjects.Count; i < 10; i++) {
				// Distance is random between a quarter of the radius and the full radius, and the
				// angle is random within half the sector either side of the facing; a radius of 8
				// gives 2 to 8 units.
				Vector3 pos = Vector3.forward * UnityEngine.Random.Range(effectArea.radius * 0.25f, effectArea.radius);
				pos = myTransform.position + myTransform.rotation * Quaternion.Euler(0, UnityEngine.Random.Range(-effectArea.degree* 0.5f, effectArea.degree* 0.5f), 0) * pos;
				
				Vector3 aa = pos - myTransform.position;
				aa.y = 0;
				// Each object faces away from the monster with up to 15 degrees of jitter and
				// starts at zero scale; iTween grows it to full size over 0.5 s.
				StageObject obj = Singleton<StageManager>.I.PopPlacementObject(10013, pos, Util.LookRotation(aa) * Quaternion.Euler(0, UnityEngine.Random.Range(-15f, 15f), 0), new Vector3(0, 0, 0), DeathFlowerEventID);
				
				iTween.ScaleTo(obj.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f, "delay", count * 0.2f, "easetype", iTween.EaseType.easeOutBack));
				count++;
			}
		}

		// The seed area is erased whether or not anything sprouted.
		EraseAngleArea(effectArea, 0.5f);
	}


	/// <summary>
	/// つたがきてみたいです
	/// </summary>
	public void CreatePile(object[] args)
	{
		if(null == TargetObject){
			return;
		}

		float wait  = (float)args[0];

		string objectName = (string)args[1];

		// The target position is captured now, so the vine appears where the target stood at this
		// call, not where it is after the wait.
		StartCoroutine(ProcessPilie(TargetObject.myTransform.position, wait, objectName));
	}


	private IEnumerator ProcessPilie(Vector3 pos, float wait, string objectName)
	{
		yield return new WaitForSeconds( wait );
		Singleton<SoundManager>.I.Play(SoundManager.SE.se_as_11002202_e, false, 0);
		
		// The placement ID is parsed from the 8 characters starting at index 4 of objectName, so
		// the name needs at least 12 characters with digits there, or Substring or int.Parse
		// throws.
		AgaveVine vineObject = (AgaveVine)Singleton<StageManager>.I.PopPlacementObject( int.Parse(objectName.Substring( 4, 8 ) ), pos, Quaternion.identity, Vector3.one );
		vineObject.Owner = this;
        vineObject.HitData = AttackTable.Datas[11002011].hitDatas[0];
	}
	
	/// <summary>
	/// 引数で渡した距離の範囲内でプレイヤーを食べる
	/// </summary>
	public void EatPlayer(float radius)
	{
		// ターゲットが存在するかどうかの判定
		if(null == TargetObject)	{
			return;
		}
		// Only a target that is original or standalone can be swallowed.
		if(!TargetObject.IsOriginal && !TargetObject.IsStandalone)	{
			return;
		}
		
		// ターゲットの位置が渡された距離の範囲内にいるかどうかの判定
		UnityEngine.Vector3 diff = TargetObject.myTransform.position - mouseTransform.position;
		// Compares squared lengths: with radius 2, a target is taken only when its sqrMagnitude
		// from the mouth is below 4.
		if(diff.sqrMagnitude >= radius* radius)	{
			return;
		}

		Character character = TargetObject as Character;
		if( character != null ) {
			CharacterStatePredation state = new CharacterStatePredation(character);
			state.PreyingObject = this;
			character.StateContext.SetState(state);
		}
	}

	/// <summary>
	/// 捕食をはなす
	/// </summary>
	public void EatRelease(int attackId)
	{
		if(null == eatTarget){
			return;	
		}
		
		UpdateEatTargetPosition();
		
		AttackCollision attack = AttackCollision.CreateAttackBoxCollision(this, this.gameObject, AttackTable.Datas[11002011], attackId, UnityEngine.Vector3.zero, UnityEngine.Vector3.one, string.Empty, 0.1f);
		
		eatTarget.BeHurt( eatTarget.GetWeakPointTransform(this).gameObject, attack);

        Vector3 blastVector = eatTarget.myTransform.position - myTransform.position;
        blastVector.y = 0.0f;
        blastVector.Normalize();
        // Pushes the character horizontally away from the monster at strength 4; this method does
        // not clear eatTarget.
        eatTarget.DamageBlast(blastVector * 4.0f);

	}
	
	/// <summary>
	/// 食べたやつの位置を更新する
	/// </summary>
	private void UpdateEatTargetPosition()
	{
		eatTarget.myTransform.position = mouseTransform.position;
		
		// コープかどうか
		bool isCoop = ( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop );
		// In co-op, the mouth position, the held character's yaw and its stage object ID are
		// broadcast to the session.
		if(isCoop) {
			
			Coop_Model_Position pos = new Coop_Model_Position();
			pos.position = mouseTransform.position;
			pos.direction = eatTarget.myTransform.rotation.eulerAngles.y;
			pos.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(eatTarget);
			
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(pos);
		}
	}


	/// <summary>
	/// 捕食中の敵にダメージを与える
	/// </summary>
	public void EatDamage(int attackId)
	{
		if(null == eatTarget){
			return;
		}
		
		AttackCollision attack = AttackCollision.CreateAttackBoxCollision(this, this.gameObject, AttackTable.Datas[11002010], attackId, UnityEngine.Vector3.zero, UnityEngine.Vector3.one, string.Empty, 0.1f);
		
		eatTarget.BeHurt( eatTarget.GetWeakPointTransform(this).gameObject, attack);
		
	}

	/// <summary>
	/// キャッチした事を受け取る処理
	/// </summary>
	public void OnCatchTarget(Character target)
	{
		eatTarget = target;

		// キャッチしたキャラクターの情報をAIの変数に設定する
		EnemyAIController controller = this.controller as EnemyAIController;
		if(null != controller && null != controller.aiRuntimeController) {
			// The held character's object goes into the AI parameter "Hold", and InvokeVariableSet
			// is then called; without an AI controller or that parameter, only eatTarget changes.
			AISystem.GameObjectParameter param = (AISystem.GameObjectParameter)controller.aiRuntimeController.controller.GetParameter("Hold");
			
			if(param != null) {
				param.Value = eatTarget.gameObject;
				controller.aiRuntimeController.InvokeVariableSet();
			}
		}
	}
	
	/// <summary>
	/// キャッチしているキャラクターがいなくなった時の処理
	/// </summary>
	public void OnReleaseTarget(Character target)
	{
		EnemyAIController controller = this.controller as EnemyAIController;
		if(null != controller && null !=controller.aiRuntimeController) {
			AISystem.GameObjectParameter paramHold = (AISystem.GameObjectParameter)controller.aiRuntimeController.controller.GetParameter("Hold");
			
			if(paramHold != null) {
				paramHold.Value = null;
			}
		}
		
		eatTarget = null;
	}
	
}
