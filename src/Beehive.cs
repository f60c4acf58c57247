/*
 * Hive that does no harm until SetupInfest arms its HitObject child as a sure-hit sphere attack.
 * It can also attach a bee-infest status to a character, or set up the one already there.
 */
using UnityEngine;

public class Beehive : StageObject
{
	public bool isInfest = false;
	public GameObject hitObject;
	public BeehiveTree parentTree;
	public AttackCollision attackCollision;
	public SphereCollider attackSphere;

	protected override void Awake()
	{
		base.Awake();

		hitObject = this.transform.FindChild("HitObject").gameObject;
		attackSphere = hitObject.GetComponent<SphereCollider>();
		// Keeps the attack sphere from colliding with the hive's own collider.
		Physics.IgnoreCollision(attackSphere, this.collider);
	}

	public void SetupInfest()
	{
		isInfest = true;
		attackCollision = hitObject.gameObject.AddComponent<AttackCollision>();
		// Damage comes from parentTree, so the tree must be set before this call.
		attackCollision.SetCollisionData(float.PositiveInfinity, attackSphere.center, attackSphere.radius, parentTree.GetAttackValueFromGenerateData(50), 100);
		attackCollision.attacker = this;
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit = AttackTable.Datas[20008000].hitDatas[0];
	}

	protected override void Update()
	{
		base.Update();
	}

	public CharacterStatusBeeInfest SetupInfestToChara(Character chara, AttackTable.HitData hit)
	{
		// An existing status component is reused and Setup is called on it again, so repeated
		// infests never add a second component.
		CharacterStatusBeeInfest infest = (CharacterStatusBeeInfest)chara.GetComponent(typeof(CharacterStatusBeeInfest));
		if (infest == null)
		{ 
			infest = chara.gameObject.AddComponent<CharacterStatusBeeInfest>(); 
		}
		infest.Setup(chara, hit);
		return infest;
	}
}
