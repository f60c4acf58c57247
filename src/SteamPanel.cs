/*
 * Every 7 seconds replaces a steam burst. It destroys the previous hit object and smoke effects.
 * It then creates a 2 by 1 by 1 attack box on the StageAction layer and one smoke prefab at each
 * fixed local offset.
 */
using UnityEngine;

public class SteamPanel : PlacementObject
{
	/// <summary>
	/// Sizes both arrays; CreateSteam indexes steams by position in steamPosies, so the two must
	/// stay the same length.
	/// </summary>
	const int steamNum = 3;

	private AttackCollision ac;
	private float timer;
	GameObject[] steams = new GameObject[steamNum];
	Vector3[] steamPosies = new Vector3[steamNum];

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// Offsets sit left, centre and right along local x, slightly below the panel's origin.
		steamPosies[0] = new Vector3(0.48f, -0.048f, 0.038f);
		steamPosies[1] = new Vector3(0f, -0.048f, 0.038f);
		steamPosies[2] = new Vector3(-0.48f, -0.048f, 0.038f);
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		timer += Singleton<TimeManager>.I.DeltaTime3D;

		// The first burst appears only after 7 seconds; DestroySteam runs first, so a new burst
		// never stacks on an old one.
		if(timer >= 7f)
		{
			DestroySteam();
			CreateSteam();
			timer = 0f;
		}
	}

	private void CreateSteam()
	{
		ac = AttackCollision.CreateHitObject(gameObject, AttackTable.Datas[ 20004000 ].hitDatas[0]);
		// Centred 0.5 up with size 2 by 1 by 1, the box spans local x from -1 to 1 and y from 0 to
		// 1.
		ac.SetCollisionData(2f, new Vector3(0f, 0.5f, 0f), new Vector3(2f, 1f, 1f), GetAttackValueFromGenerateData(100), 100);
		ac.attacker = this;
		ac.attack.IsSurehit = true;
		ac.gameObject.layer = LayerMask.NameToLayer("StageAction");
		
		int i = 0;
		foreach(Vector3 pos in steamPosies)
		{
			steams[i] = (GameObject)Instantiate (Resources.Load("Weapon/Prefabs/bullet/wep_blt_obj_00050010smoke"));
			steams[i].transform.parent = myTransform;
			steams[i].transform.localPosition = pos;
			steams[i].transform.localScale = Vector3.one;
			i++;
		}
	}

	private void DestroySteam()
	{
		if (ac != null)
		{
			Destroy (ac.gameObject);
			ac = null;
		}

		for (int i = 0; i < steamNum; i++)
		{
			Destroy (steams[i]);
			steams [i] = null;
		}
	}
}
