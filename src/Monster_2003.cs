/*
 * A boss monster that puts hit colliders on named bones, switches between ground and flying modes,
 * and runs a timed fire-breath attack. Awake builds the bone colliders, and GetWeakPointTransform
 * later searches them. StartFlying and StartLanding push dragon states into StateContext. IsFlying
 * decides which clips play and what the movement speeds are. CreateFireBreath creates or erases
 * the fire area, and FireDamage keeps hurting whoever is inside it for as long as that area
 * exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Monster_2003 : BossMonster
{
	#region define
	public enum StateID
	{
		FlyTurning = 20,
		StartFlying,
		StartLanding,
		FlyingFire,

		Max,
	}
	public static int FryingSkillId = 12003203;
	#endregion

	#region field
	/// <summary>
	/// Shared by CreateFireBreath and FireDamageImp. It is null when no breath is active, and the
	/// null check is what ends the damage loop.
	/// </summary>
	AngleArea fireBreathArea;
	/// <summary>
	/// Filled in Awake by the AddDamage methods and searched by GetWeakPointTransform.
	/// </summary>
	List<Transform> damageColliders = new List<Transform>();
	#endregion

	#region property
	public bool IsFlying
	{
		get;
		set;
	}

	public Vector3 BasePosition
	{
		get;
		set;
	}
	#endregion

	#region function
	protected override void Awake()
	{
		base.Awake();
		AddDamageSphere("Hand_L", 0.7f, Vector3.zero);
		AddDamageSphere("Hand_R", 0.7f, Vector3.zero);
		AddDamageSphere("Toe_R" , 0.5f, Vector3.zero);
		AddDamageSphere("Toe_L" , 0.5f, Vector3.zero);
		AddDamageSphere("Head"  , 0.7f, new Vector3(-0.5f, 0.25f, 0));

		// BasePosition is the spawn position, captured once here.
		BasePosition = myTransform.position;
		IsFlying = false;
	}

	void AddDamageSphere(string name, float radius, Vector3 center)
	{
		Transform target = SearchTransform(name);
		// The collider and HitListener go on the bone's own object, and SetSendCharacter points
		// the listener at this monster.
		SphereCollider sphere = target.gameObject.AddComponent<SphereCollider>();
		sphere.radius = radius;
		sphere.center = center;
		HitListener listener = target.gameObject.AddComponent<HitListener>();
		listener.SetSendCharacter(this);

		damageColliders.Add(target);
	}

	void AddDamageCapsule(string name, float radius, float height, Vector3 center)
	{
		Transform target = SearchTransform(name);
		CapsuleCollider capsule = target.gameObject.AddComponent<CapsuleCollider>();
		capsule.radius = radius;
		capsule.height = height;
		capsule.center = center;
		capsule.direction = 0; // x-axis
		HitListener listener = target.gameObject.AddComponent<HitListener>();
		listener.SetSendCharacter(this);

		damageColliders.Add(target);
	}

	/// <summary>
	/// Returns the collider bone with the smallest squared distance to the attacker. With bones at
	/// 1 and 2 units, the squared distances are 1 and 4, so the first bone wins. Ties keep the
	/// earlier bone. A null attacker or an empty list returns the monster's own transform.
	/// </summary>
	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		if(attacker == null) return myTransform;

		Transform weaktPoint = null;
		float distance = float.PositiveInfinity;
		foreach(Transform point in damageColliders)
		{
			Vector3 delta = point.position - attacker.myTransform.position;
			float dis = delta.sqrMagnitude;
			if(dis < distance) {
				weaktPoint = point;
				distance = dis;
			}
		}

		if(weaktPoint != null) return weaktPoint;
		return myTransform;
	}

	protected override void SetupShadow()
	{
		// Bones are searched only when the shadow list is empty, so a later call reuses the
		// existing shadows.
		if(shadows.Count == 0)
		{
			string[] offsetBones = new string[] {"Foot_R", "Foot_L", "Spine", "Hand_L", "Hand_R", "Wing3_R", "Wing3_L", "Tail3", "Head"};
			SearchShadows(offsetBones, myTransform, ref shadows);
		}
		
		base.SetupShadow(3.0f);
	}

	protected override void Update ()
	{
		base.Update ();
	}

	void StartFlying()
	{
		 // Gravity goes off before the rise. The state lifts from the current height to 2 units
		 // above it over 2.67 seconds.
		 IsGravity = false;

		DragonStateStartFlying state = new DragonStateStartFlying(this);
		state.startPosition = this.myTransform.position.y;
		state.endPosition = state.startPosition+2.0f;
		state.flyingTime = 2.67f;
		StateContext.SetState(state, true);
	}

	void StartLanding()
	{
		// Landing descends to y = 0 over 2.43 seconds. IsFlying is cleared at once here, but it is
		// set only when StartFlyingEnd is called.
		MoveSpeed = 0;
		IsGravity = true;

		DragonStateStartLanding state = new DragonStateStartLanding(this);
		state.startPosition = this.myTransform.position.y;
		state.endPosition = 0.0f;
		state.flyingTime = 2.43f;
		StateContext.SetState(state, true);

		IsFlying = false;
	}

	public void StartFlyingEnd()
	{
		IsFlying = true;
	}	

	public void StartLandingEnd()
	{
		IsGravity = true;
	}

	public void FlyingFire()
	{
		DragonStateFlyingFire state = new DragonStateFlyingFire(this);
		StateContext.SetState(state, true);
	}

	void CreateFireBreath(object[] args)
	{
		// args[0] chooses create or erase. args[1] to args[3] go to CreateAngleArea, and args[3]
		// is also passed to EraseAngleArea. Erasing when no area exists does nothing.
		bool isCreate = (bool)args[0];
		if(isCreate)
		{
			 fireBreathArea = CreateAngleArea((float)args[1], (float)args[2], (float)args[3], Color.red);
		}
		else if(fireBreathArea != null)
		{
			EraseAngleArea(fireBreathArea, (float)args[3]);
			fireBreathArea = null;
		}
	}

	void FireDamage(object[] args)
	{
		int attackID = (int)args[0];
		float spaceTime = (float)args[1];
		StartCoroutine(FireDamageImp(attackID, spaceTime));
	}

	/// <summary>
	/// Each pass waits half of spaceTime, hurts every character inside, waits the other half, then
	/// starts a fresh coroutine. With spaceTime 1.0, hits land at 0.5, 1.5 and 2.5 seconds, and so
	/// on, until the area is found null.
	/// </summary>
	IEnumerator FireDamageImp(int attackID, float spaceTime)
	{

		yield return new WaitForSeconds(spaceTime * 0.5f);
		if(fireBreathArea != null)
		{
			List<Character> charas = fireBreathArea.GetCharactersInside(fireBreathArea.FilterOwner);
			AttackCollision ac = fireBreathArea.gameObject.AddComponent<AttackCollision>();
			ac.attacker = this;
			ac.attack.IsFlying = true;
			ac.SetCollisionData(1.0f, AttackValue, Hit);
			if(currentAttack != null)
			{
				// Hit data comes from attackID only while an attack is current.
				ac.hit = currentAttack.hitDatas[attackID];
			}

			foreach(Character chara in charas)
			{
				chara.BeHurt(chara.gameObject, ac);
			}

			yield return new WaitForSeconds(spaceTime * 0.5f);
			StartCoroutine(FireDamageImp(attackID, spaceTime));
		}
	}

	#region animation
	/// <summary>
	/// While flying, idle, walk and run all play the same clip. On the ground they use the base
	/// motions.
	/// </summary>
	public override void PlayMotionIdle()
	{
		if(IsFlying)
		{
			animation.Stop();
			animation.Play("anm_12003006");
		}
		else
		{
			animation.Stop();
			base.PlayMotionIdle();
		}
	}

	public override void PlayMotionWalk()
	{
		if(IsFlying)
		{
			animation.Stop();
			animation.Play("anm_12003006");
		}
		else
		{
			animation.Stop();
			base.PlayMotionWalk();
		}
	}

	public override void PlayMotionRun()
	{
		if(IsFlying)
		{
			animation.Stop();
			animation.Play("anm_12003006");
		}
		else
		{
			animation.Stop();
			base.PlayMotionRun();
		}
	}

	public override float GetWalkSpeed()
	{
		// Flying fixes both walk and run speed at 3.0.
		if(IsFlying)return 3.0f;
		return base.GetWalkSpeed();
	}

	public override float GetRunSpeed()
	{
		if(IsFlying)return 3.0f;
		return base.GetRunSpeed();
	}

	public override void PlayMotionStartFlying()
	{
		Motion.CrossFade(animation, "anm_12003203");
	}

	public override void PlayMotionStartLanding()
	{
		Motion.CrossFade(animation, "anm_12003204");
	}

	void SetIdle()
	{
		animation.Stop();
		CharacterStateIdle newstate = new CharacterStateIdle(this);
		newstate.Setup(false);
		StateContext.SetState(newstate, true);
	}
	#endregion
	#endregion
}
