/*
 * Armor that attacks while any character is inside a sensor area of radius 2 and angle 30. Start
 * creates the hidden sensor and a sure-hit attack on the "Hit" child sphere, initially disabled.
 * Update then switches the animator's "isAttack" flag and that attack on together while anyone is
 * inside, and off otherwise.
 */
using UnityEngine;

public class WesternArmor : PlacementObject
{
	public AngleArea sensor;
	GameObject attackHit;
	SphereCollider attackCollider;
	AttackCollision ac;
	Animator animator;

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		sensor = myTransform.FindChild("AngleArea").gameObject.AddComponent<AngleArea>();
		sensor.owner = this;
		sensor.degree = 30.0f;
		sensor.radius = 2.0f;
		sensor.color = Color.red;
		// Hides the sensor's visual, so it only detects.
		sensor.renderer.enabled = false;
		animator = myTransform.FindChild("model").GetComponent<Animator>();

		Transform hit = SearchTransform("Hit");

		attackHit = hit.gameObject;
		attackCollider = hit.GetComponent<SphereCollider>();

		ac = attackHit.AddComponent<AttackCollision>();

		ac.SetCollisionData(float.PositiveInfinity, attackCollider.center, attackCollider.radius, GetAttackValueFromGenerateData(100), 100);
		ac.attacker = this;
		ac.attack.IsSurehit = true;
		ac.hit = AttackTable.Datas[ 20025000 ].hitDatas[0];

		// Stays off until Update finds someone inside the sensor.
		ac.enabled = false;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		var charactors = sensor.GetCharactersInside(sensor.FilterOwner);
		if(charactors.Count > 0)
		{
			animator.SetBool("isAttack", true);
			ac.enabled = true;
		}
		else
		{
			animator.SetBool("isAttack", false);
			ac.enabled = false;
		}
	}
}
