/*
 * Small monster with cautious, fleeing behaviour: a caution idle state, a fixed run speed, a
 * zigzag escape away from its target that forgets all hate on arrival, and a self-heal. Its
 * stealthy walk reuses the normal walk.
 */
using System;
using UnityEngine;

public class Monster_0001 : LowMonster
{
	//----------------------------------------------------------------------
	// 初期化
	//----------------------------------------------------------------------
	public Monster_0001() : base()
	{
	}
	protected override void Awake()
	{
		base.Awake();
	}
	protected override void Start()
	{
		base.Start();
	}


	//----------------------------------------------------------------------

	// 更新
	//----------------------------------------------------------------------
	protected override void Update()
	{
		base.Update();
	}









	public void CautionMove()
	{
		StateContext.SetState(new MonsterStateCautionIdle(this, 0.5f, 0.8f, 0.5f), true);
	}

	public void DamageToRun()
	{
		if(TargetObject!=null) {
			MovePos(TargetObject.myTransform.position, true, true);
		}

	}
	public override float GetRunSpeed()
	{
		// Fixed at 2.0 times MoveSpeedCoefficient, ignoring monsterData.
		return 2.0f * MoveSpeedCoefficient;
	}


	public virtual CharacterStateMoveToTargetPaths Escape()
	{
		if(TargetObject==null) { return null; }
		// A path move that is already running is returned as is, so repeated calls do not restart
		// the escape.
		if(StateContext.CurrentState is CharacterStateMoveToTargetPaths) {
			return StateContext.CurrentState as CharacterStateMoveToTargetPaths;
		}
		CharacterStateMoveToTargetPaths moveState = new CharacterStateMoveToTargetPaths(this);
		// The goal is 6 units straight away from the target, cut short at the first collider hit
		// on the way.
		Vector3 pos = myTransform.position-(TargetObject.myTransform.position-myTransform.position).normalized*6.0f;

		Vector3 targetDir = pos - myTransform.position;
		Ray targetRay = new Ray(myTransform.position, targetDir);
		RaycastHit hit = new RaycastHit();
		if(Physics.Raycast(targetRay, out hit, targetDir.magnitude)) {
			pos = hit.point;
		}

		// Random.Range with ints excludes the maximum, so pointNum is 2 or 3, giving 1 or 2 zigzag
		// waypoints spaced along the uncut direction.
		int pointNum = UnityEngine.Random.Range(2, 4);
		targetDir.y = 0;
		targetDir /= (float)pointNum;
		Vector3 rightDir = Vector3.Cross(Vector3.up, targetDir.normalized).normalized;
		float rnd2 = UnityEngine.Random.Range(0, 2)==0 ? 1.0f : -1.0f;
		for(int i=0; i<pointNum-1; i++) {
			float rnd1 = UnityEngine.Random.Range(1.0f, 2.0f);
			Vector3 center = myTransform.position+targetDir*(i+1);

			// Each waypoint sits 1 to 2 units to one side, alternating sides, and is pulled in to
			// any wall it hits.
			Vector3 pos1 = center + rightDir * rnd1 * rnd2;
			Ray targetRay1 = new Ray(center, pos1-center);
			RaycastHit hit1 = new RaycastHit();
			if(Physics.Raycast(targetRay1, out hit1, rnd1)) {
				pos1 = hit1.point;
			}

			moveState.paths.Add(pos1);
			rnd2 *= -1.0f;
		}
		moveState.paths.Add(pos);
		// On arrival, LostTarget runs first, then ResetHate empties HateMap.
		moveState.onComplete = LostTarget;
		moveState.onComplete += ResetHate;
		StateContext.SetState(moveState, true);
		return moveState;
	}
	void ResetHate()
	{
		HateMap.Clear();
	}
	public void Sleep()
	{
		HealData data = new HealData(100, true, Refer.AttackTarget.Myself);
		Heal(data);
	}


	public override void PlayWalkStealthily(bool isRight)
	{
		PlayMotionWalk();
	}

	public override void Death()
	{
		base.Death();
	}
}
