/*
 * A short-lived attack object. Start plays its rising animation and an effect. Update waits for
 * the animation to stop, then after Wait seconds plays another effect and destroys the object.
 */
using UnityEngine;

public class RisingRock : PlacementObject
{
	public enum State
	{
		Rising,
		Break,
	}

	private State state;
	private BoxCollider boxCollider;
	/// <summary>
	/// Owner, Wait and HitData must be set before Start, which hands them to the attack collision;
	/// the hit is credited to Owner, not to this rock.
	/// </summary>
	public Character Owner { get; set; }
	public float Wait { get; set; }
	public AttackTable.HitData HitData { get; set; }
	private AttackCollision attackCollision;
	private float timer;

	public RisingRock () {}
	
	protected override void Start()
	{
		base.Start ();

		boxCollider = myTransform.GetComponentInChildren<BoxCollider>();
		attackCollision = boxCollider.gameObject.AddComponent<AttackCollision>();
		attackCollision.SetCollisionData(float.PositiveInfinity, boxCollider.center, boxCollider.size, GetAttackValueFromGenerateData(100), 100);
		attackCollision.attacker	= Owner;
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit			= HitData;

		// 腕が出てくるモーション.
		animation.Play("obj_00030013");
		Singleton< EffectManager >.I.Create(136, myTransform);
		state = State.Rising;

	}

	protected override void Update()
	{
		base.Update();

		switch (state)
		{
		case State.Rising:
			if (animation.isPlaying == false)
			{
				timer = 0.0f;
				state = State.Break;
			}
			break;
		case State.Break:
			// For example, Wait = 1 with 0.5-second frames destroys the rock on the fourth Break
			// frame, when timer 1.5 exceeds 1.
			if (Wait < timer)
			{
				// 腕が消えていくモーション.
				Singleton< EffectManager >.I.Create(226, myTransform);
				// 消えてくんないので.
				Singleton<StageManager>.I.DestroyObject(this);
			}
			else
				timer += Singleton<TimeManager>.I.DeltaTime3D;
			break;
		}

	}
}
