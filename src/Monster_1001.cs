/*
 * Middle-tier monster that lays a sector slow area, damages characters inside it at a fixed
 * interval, flees toward open ground and turns to face its target. CreateSlowArea sets slowArea
 * and empties DamagedCharacters. ApplyWebDamage starts WebDamage, which repeats while slowArea is
 * non-null, and DestroySlowArea nulls the field to end the repeats. A character is hurt at most
 * once per slow area, because it stays in DamagedCharacters until the next CreateSlowArea.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 蜘蛛のモンスター
/// </summary>
public class Monster_1001 : MiddleMonster
{
	/// <summary>
	/// 粘液領域
	/// </summary>
	private AngleArea slowArea;

	/// <summary>
	/// 粘液のダメージ再生抑制用
	/// </summary>
	private List<Character> DamagedCharacters = new List<Character>();
	
	public Monster_1001()
	{
		
	}

	protected override void Awake()
	{
		base.Awake();
		// Assigned after base.Awake, so this value overrides any value set there.
		RotateSpeed = 3;
	}

	/// <summary>
	/// シャドウの位置設定.
	/// </summary>
	protected override void SetupShadow()
	{
		if(shadows.Count == 0) {
			string[] bone = {
				"Head",
				"Hip",
				"Hand_L",
				"Hand_R1",
				"Needle",
				"ForeArm2_L",
				"ForeArm2_R1",
				"ForeArm3_L",
				"ForeArm3_R1",
			};
			
			SearchShadows(bone, myTransform, ref shadows);
		}

		base.SetupShadow(0.75f);
	}
	
	public void CreateSlowArea( object[] args )
	{
		// 粘液攻撃のダメージ判定一旦リセット
		DamagedCharacters.Clear();

		// args must hold three boxed floats, passed to CreateAngleArea in order; any other boxed
		// type makes the cast throw.
		float area = (float)args[0];
		float magnification = (float)args[1];
		float degree = (float)args[2];
		slowArea = CreateAngleArea( area, magnification, degree, Color.white );
	}
	
	public void DestroySlowArea()
	{
		if( slowArea != null ) {
			Destroy(slowArea.gameObject);
		}
		slowArea = null;
	}
	
	public override float GetRunSpeed()
	{
		return 4.8f * MoveSpeedCoefficient;
	}
	


	/// <summary>
	/// 逃げる
	/// </summary>
	public void Escape()
	{
		if(TargetObject == null) {
			Idle(false);
			return;
		}

		CharacterStateMoveToPos state = new CharacterStateMoveToPos(this);

		state.goalPosition = getEscapePosition();
		state.IsForcedRun = true;
		state.IsUsePathFinding = true;
		
		StateContext.SetState(state);
	}

	/// <summary>
	/// 周囲の地形を見て移動先の座標を生成する
	/// </summary>
	/// <returns>The target position.</returns>
	private Vector3 getEscapePosition()
	{
		Quaternion rotate = Quaternion.Euler(0, 30, 0);
		float maxDist = 0;
		float dist = 0;
		Vector3 dir = this.myTransform.forward;
		Vector3 newPos = Vector3.zero; 

		// dist counts degrees, giving twelve rays at 0, 30, ..., 330 degrees from forward, each 15
		// units long. The first clear ray wins at full length; otherwise the farthest hit is kept.
		while( dist < 360 ) {
			Ray ray = new Ray( this.myTransform.position, dir );
			RaycastHit rayHit = new RaycastHit();

			if( !Physics.Raycast( ray, out rayHit, 15 ) ) {
				newPos = dir * 15;
				break;
			}

			if( maxDist < rayHit.distance ) {
				maxDist = rayHit.distance;
				newPos = dir * rayHit.distance;
			}
			

			dir = rotate * dir;
			dist += 30;
		}
		
		// とりあえずかわす距離はランダム
		float distance = 0.3f + UnityEngine.Random.value * 0.5f;
		newPos.Scale( new Vector3( distance, 0, distance ) );

		return myTransform.position + newPos;
	}

	/// <summary>
	/// ターゲットの方に視線を向ける
	/// </summary>
	public void LookToTarget()
	{
		// TargetObject must be non-null here; unlike Escape, this method does not check it.
		Vector3 diff = TargetObject.myTransform.position - myTransform.position;
		CharacterStateRotate state = new CharacterStateRotate(this);
		state.TargetRotate = Util.LookRotation(diff);
		state.IsStopWhenLookToTarget = true;
		state.Margin = 10.0f;

		StateContext.SetState(state);
	}

	/// <summary>
	/// 粘液ダメージ用の処理
	/// </summary>
	/// <remarks>
	/// 攻撃判定は領域を展開し続ける限り連続して判定発生する。
	/// </remarks>
	public void ApplyWebDamage( object[] args )
	{
		float attackDuration = (float)args[0];		// 攻撃が有効な時間
		float collisionInterval = (float)args[1];	// 攻撃を発生させる間隔（collisionIntervalで指定した時間おきに攻撃が発生する）
		StartCoroutine( WebDamage( attackDuration, collisionInterval) );
	}

	private IEnumerator WebDamage( float attackDuration, float collisionInterval )
	{
		yield return new WaitForSeconds(collisionInterval * 0.5f);

		// 領域が残っている間は攻撃を繰り返し続ける（攻撃間隔はcollisionInterval秒間隔）
		if( slowArea != null ) {
			
			// キャラ取得
			List<Character> charas = slowArea.GetCharactersInside(
				(StageObject owner, StageObject chara) =>
				{
					// Excludes only the area's owner object.
					return owner.gameObject != chara.gameObject;
				});

			AttackCollision ac = slowArea.GetComponent<AttackCollision> ();
			// Reuses the collision added on the first tick, so SetCollisionData runs once per area
			// object.
			if( ac == null ) {
				ac = slowArea.gameObject.AddComponent<AttackCollision>();
				ac.attacker = this;
				ac.attack.IsFlying = true;
				ac.SetCollisionData(attackDuration, AttackValue, Hit);
			}
			
			// 攻撃テーブル定義の攻撃判定データから引用する
			if( currentAttack != null ) {
				ac.hit = currentAttack.hitDatas[0];
			}
			
			// ダメージ処理をさせたキャラクター数分実行
			foreach( var chara in charas ) {
				if( DamagedCharacters.Contains( chara ) ) {
					continue;
				}

				// ダメージを受けたキャラを記録しておく
				DamagedCharacters.Add( chara );

				// 相手の振動用に、当たった判定の場所を渡してやる
				chara.BeHurt( chara.GetWeakPointTransform(this).gameObject, ac );
			}

			// 次の攻撃判定を生成
			yield return new WaitForSeconds(collisionInterval * 0.5f);
			// Restarting after another half interval gives one hit per collisionInterval: with
			// 1.0, hits land at 0.5 s, 1.5 s, 2.5 s.
			StartCoroutine( WebDamage(attackDuration, collisionInterval) );
		}			
	}

}
