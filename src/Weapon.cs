/*
 * Holds a character's weapon stats and the scene objects that show it. SetupParameter copies stats
 * from a WeaponModel.Param, loads and instantiates the model, then attaches trail effects;
 * SetupDefaultParameter sets fallback stats without loading any model. Glove weapons get a second
 * model and trail (model2, trail2), handled in parallel with the first. UpdateTrail advances the
 * trails in fixed substeps on each call, and CleanupModel destroys every object created here. The
 * targeting checks go through the user's relationship to the target, so user must be assigned
 * before they are called.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class Weapon
{
	public Weapon()
	{
	}

	public void SetupParameter(WeaponModel.Param src)
	{
		this.param = src;
		this.weaponId = this.param.weaponId;
		this.WeaponAttribute = src.AttackType;
		this.Element = (Refer.ElementType)src.elem;
		this.ElementAttack = src.elemAtk;
		this.type = src.WeaponType;
		this.attackPower = src.attack;
		// SetupModel must run before CreateTrail, because CreateTrail returns early while model is
		// still null.
		this.SetupModel(this.param.weaponId);
		this.hitEffect = 152;
		this.CreateTrail();
	}

	public void SetupDefaultParameter(Refer.WeaponType weaponType)
	{
		this.type = weaponType;
		this.hitEffect = 152;
		this.attackPower = 30;
		// Bow, Glove and Rod defaults differ from the others: hitEffect 145 and attackPower 10
		// instead of 152 and 30.
		if (this.type == Refer.WeaponType.Bow || this.type == Refer.WeaponType.Glove || this.type == Refer.WeaponType.Rod)
		{
			this.hitEffect = 145;
			this.attackPower = 10;
		}
		this.CreateTrail();
	}

	public int weaponId;

	public GameObject model;

	public GameObject model2;

	public Renderer renderer;

	public Renderer renderer2;

	public WeaponTrail trail;

	public WeaponTrail trail2;

	public Character user;

	/// <summary>
	/// Length in seconds of one trail update window. UpdateTrail repeats this value and
	/// animationIncrement as literals, so changing one means changing both.
	/// </summary>
	protected const float t = 0.033f;

	protected const float animationIncrement = 0.003f;

	/// <summary>
	/// Fraction of the current window reached by the substep loop; tempT holds the time reached
	/// within that window.
	/// </summary>
	protected float m;

	private float tempT;

	protected float m2;

	private float tempT2;

	public WeaponModel.Param param = new WeaponModel.Param();

	public int hitEffect { get; set; }

	public SoundManager.SE hitSE { get; set; }

	public Refer.WeaponType type { get; set; }

	public Refer.WeaponAttribute WeaponAttribute { get; set; }

	public Refer.ElementType Element { get; private set; }

	public int ElementAttack { get; private set; }

	public bool IsFar
	{
		get
		{
			return this.type == Refer.WeaponType.Bow || this.type == Refer.WeaponType.Rod;
		}
	}

	public int attackPower { get; set; }

	public void SetupModel(int id)
	{
		Debug.Log("[Weapon] setup model id: " + id);
		if (id == -1)
		{
			Debug.LogError("[Weapon] invalid weapon id: " + id);
			return;
		}
		string modelPath = WeaponModel.GetModelPath(id);
		// The weapon type is the fifth decimal digit from the right of the id. For example, id
		// 23456 gives 23456 / 10000 = 2, then 2 % 10 = 2, cast to WeaponType.
		Refer.WeaponType weaponType = (Refer.WeaponType)(id / 10000 % 10);
		if (weaponType == Refer.WeaponType.Glove)
		{
			// For gloves the same prefab path is loaded and instantiated twice, and this first
			// copy becomes model2.
			UnityEngine.Object obj = Singleton<ResourceManager>.I.Load(modelPath);
			if (obj == null)
			{
				Debug.LogError("Load Failed! path : " + modelPath);
				return;
			}
			this.model2 = (GameObject)UnityEngine.Object.Instantiate(obj);
			this.renderer2 = this.model2.GetComponent<Renderer>();
			if (this.renderer2 != null)
			{
				// This changes the shader on the shared material, so every renderer using that
				// material is affected, not just this instance.
				this.renderer2.sharedMaterial.shader = Singleton<CharacterManager>.I.outlineShader;
			}
		}
		UnityEngine.Object obj2 = Singleton<ResourceManager>.I.Load(modelPath);
		if (obj2 == null)
		{
			Debug.LogError("Load Failed! path : " + modelPath);
			return;
		}
		this.model = (GameObject)UnityEngine.Object.Instantiate(obj2);
		this.renderer = this.model.GetComponent<Renderer>();
		if (this.renderer != null)
		{
			this.renderer.sharedMaterial.shader = Singleton<CharacterManager>.I.outlineShader;
		}
	}

	public void CreateTrail()
	{
		if (this.model == null)
		{
			return;
		}
		// A trail is attached only when the model has a child named wep_trail; otherwise no trail
		// is created and later trail calls do nothing.
		Transform transform = this.model.transform.FindChild("wep_trail");
		if (transform == null)
		{
			return;
		}
		this.trail = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/WeaponTrail"))).GetComponent<WeaponTrail>();
		this.trail.transform.parent = transform;
		this.trail.transform.localPosition = Vector3.zero;
		this.trail.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		this.trail.transform.localScale = Vector3.one;
		// The trail starts inactive until SetTrailActive(true) is called.
		this.trail.gameObject.SetActive(false);
		if (this.type != Refer.WeaponType.Glove)
		{
			return;
		}
		if (this.model2 == null)
		{
			return;
		}
		transform = this.model2.transform.FindChild("wep_trail");
		if (transform == null)
		{
			return;
		}
		this.trail2 = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/WeaponTrail"))).GetComponent<WeaponTrail>();
		this.trail2.transform.parent = transform;
		this.trail2.transform.localPosition = Vector3.zero;
		this.trail2.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		this.trail2.transform.localScale = Vector3.one;
		this.trail2.gameObject.SetActive(false);
	}

	public void UpdateTrail()
	{
		if (this.trail == null)
		{
			return;
		}
		// tempT carries over from the previous call. Starting from 0, the loop steps 0.003 at a
		// time until it reaches 0.033, so about 11 substeps. Each substep iterates the trail at a
		// timestamp spread across the last 0.033 seconds.
		while (this.tempT < 0.033f)
		{
			this.tempT += 0.003f;
			this.m = this.tempT / 0.033f;
			// A trail whose time is zero or less is cleared instead of iterated.
			if (this.trail.time > 0f)
			{
				this.trail.Itterate(Time.time - 0.033f + this.tempT);
			}
			else
			{
				this.trail.ClearTrail();
			}
		}
		// Subtracting the window, rather than resetting to zero, keeps any overshoot for the next
		// call.
		this.tempT -= 0.033f;
		if (this.trail.time > 0f)
		{
			this.trail.UpdateTrail(Time.time, 0.033f);
		}
		if (this.type != Refer.WeaponType.Glove)
		{
			return;
		}
		if (this.trail2 == null)
		{
			return;
		}
		while (this.tempT2 < 0.033f)
		{
			this.tempT2 += 0.003f;
			this.m2 = this.tempT2 / 0.033f;
			if (this.trail2.time > 0f)
			{
				this.trail2.Itterate(Time.time - 0.033f + this.tempT2);
			}
			else
			{
				this.trail2.ClearTrail();
			}
		}
		this.tempT2 -= 0.033f;
		if (this.trail2.time > 0f)
		{
			this.trail2.UpdateTrail(Time.time, 0.033f);
		}
	}

	public void SetTrailActive(bool is_active)
	{
		if (this.trail != null)
		{
			this.trail.gameObject.SetActive(is_active);
		}
		if (this.trail2 != null)
		{
			this.trail2.gameObject.SetActive(is_active);
		}
	}

	/// <summary>
	/// Each field is set to null after it is destroyed, so calling this again does nothing.
	/// </summary>
	public void CleanupModel()
	{
		if (this.trail != null)
		{
			UnityEngine.Object.Destroy(this.trail.gameObject);
			this.trail = null;
		}
		if (this.trail2 != null)
		{
			UnityEngine.Object.Destroy(this.trail2.gameObject);
			this.trail2 = null;
		}
		if (this.model != null)
		{
			UnityEngine.Object.Destroy(this.model);
			this.model = null;
		}
		if (this.model2 != null)
		{
			UnityEngine.Object.Destroy(this.model2);
			this.model2 = null;
		}
	}

	public bool IsTargetAttack(Character target)
	{
		// Throws if user has not been assigned.
		return this.user.GetRelationship(target).type == Relationship.Type.Enemy;
	}

	public bool IsTargetHeal(Character target)
	{
		// Healing targets only the user itself, and only while its HP is below its maximum.
		return this.user.GetRelationship(target).type == Relationship.Type.Myself && target.Hp < target.MaxHp;
	}
}
