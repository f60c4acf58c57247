/*
 * Implements the shared runtime behaviour of every in-game character: each frame it runs the
 * controller's thinking, ticks status ailments, moves the CharacterController and re-applies the
 * status tint. Incoming hits arrive through a trigger or a direct BeHurt call and are checked for
 * validity, target relationship, heal or buff type, damageable state and a hit roll before status
 * and damage are applied. Status effects are components stored one per slot in statusList, and
 * knockback turns into damage states on the StateContext state machine. In co-op, heal, status,
 * target, position and hate changes are applied by the owning copy and relayed: originals
 * broadcast, mirrors forward to the host, and HandleCoopEvent applies what arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Refer;
using UnityEngine;

/// <summary>
/// Derived types override the empty virtual hooks (motions, rolling, weapon, sensor queries,
/// voices). Most entry points assume StateContext and its CurrentState are set, and several cast or
/// read CurrentState without checking.
/// </summary>
public class Character : StageObject
{
	/// <summary>
	/// Field defaults are set here rather than in Awake so serialized or subclass values assigned
	/// before Awake still see them; statusList gets a fixed slot count indexed by Refer.Status
	/// values.
	/// </summary>
	public Character()
	{
		this.statusList = new CharacterStatus[23];
		this.shadows = new List<GameObject>();
		this.rotateSpeed = 10f;
		this.animationNames = new List<string>();
		this.isLookDamage = true;
		this.isGravity = true;
		this.baseScale = 1f;
		this.hateMap = new Dictionary<StageObject, Hate>();
	}

	/// <summary>
	/// Plain stored value; nothing in this class reads it apart from this accessor.
	/// </summary>
	public int GroupID
	{
		get
		{
			return this.groupID;
		}
		set
		{
			this.groupID = value;
		}
	}

	/// <summary>
	/// Parent of the blob shadows made by SetupShadow; destroyed in OnDestroy.
	/// </summary>
	public GameObject ShadowRoot { get; set; }

	/// <summary>
	/// Created lazily by SetupSensorArea and only hidden, never destroyed, by CleanupSensorArea, so
	/// later setups reuse the same object.
	/// </summary>
	public AngleArea SensorArea { get; set; }

	/// <summary>
	/// Fallback destination returned by GetTargetPosition when there is no TargetObject.
	/// </summary>
	public Vector3 TargetPosition { get; set; }

	/// <summary>
	/// Goal rotation that UpdatePosition eases toward every frame; setting it does not turn the
	/// character at once.
	/// </summary>
	public Quaternion TargetRotate { get; set; }

	public Weapon EquipWeapon { get; set; }

	public Character.ActingActionMode ActingAction { get; set; }

	public bool IsSkillPlaying { get; set; }

	public Character.MoveStateType MoveState { get; set; }

	/// <summary>
	/// Invoked with this character from OnCompleteDead, before any enemy death effects play.
	/// </summary>
	public Action<Character> DepopCharacter { get; set; }

	/// <summary>
	/// Combined with MoveSpeed and gravity in UpdatePosition each frame; the direction is not
	/// normalized here, so its length scales the speed.
	/// </summary>
	public Vector3 MoveDirection { get; set; }

	public float MoveSpeed { get; set; }

	public float RotateSpeed
	{
		get
		{
			return this.rotateSpeed;
		}
		set
		{
			this.rotateSpeed = value;
		}
	}

	public bool IsGravity
	{
		get
		{
			return this.isGravity;
		}
		set
		{
			this.isGravity = value;
		}
	}

	/// <summary>
	/// Read only once in Awake to derive WalkSpeed and RunSpeed; changing it later does not rescale
	/// them.
	/// </summary>
	public float MoveSpeedCoefficient { get; set; }

	public float WalkSpeed { get; set; }

	public float RunSpeed { get; set; }

	/// <summary>
	/// Incremented on every damage evaluation by UpdateDamageStatistics and zeroed only by
	/// ResetDamageNum.
	/// </summary>
	public int DamageNum { get; set; }

	public bool IsMoveEnd { get; set; }

	/// <summary>
	/// Exposes the live dictionary, not a copy; a HATE packet replaces the whole map, so references
	/// taken earlier go stale.
	/// </summary>
	public Dictionary<StageObject, Hate> HateMap
	{
		get
		{
			return this.hateMap;
		}
	}

	/// <summary>
	/// Extra velocity added by UpdatePosition and cleared in LateUpdate, so any push must be set
	/// again every frame to keep acting.
	/// </summary>
	public Vector3 PushVelocity { get; set; }

	public FieldCamera MainCamera { get; set; }

	/// <summary>
	/// When true, BeHurt drops damaging hits, though heals and buff hits still pass because they
	/// are handled earlier.
	/// </summary>
	public bool IsNoDamage { get; set; }

	public float NoDamageTimer { get; set; }

	/// <summary>
	/// Both speeds come out as 1.5 times the coefficient, 1.5 with the default 1. The state machine
	/// is not created here, so IsDead reports true until a state is set.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.MoveSpeedCoefficient = 1f;
		this.WalkSpeed = 1.5f * this.MoveSpeedCoefficient;
		this.RunSpeed = 1.5f * this.MoveSpeedCoefficient;
		this.TargetRotate = Quaternion.identity;
		this.MoveState = Character.MoveStateType.Stop;
		this.characterManager = Singleton<CharacterManager>.I;
		this.characterController = base.GetComponent<CharacterController>();
		// A CharacterController is required by UpdatePosition, GetRadius and the pusher capsule
		// below, so one is added if the prefab lacks it.
		if (this.characterController == null)
		{
			this.characterController = base.gameObject.AddComponent<CharacterController>();
		}
		// A child trigger slightly wider than the controller (radius ×1.2) on the CharacterPusher
		// layer lets nearby characters detect overlap before the solid controllers collide; its
		// size is copied once here and does not follow later controller changes.
		GameObject gameObject = new GameObject("HitForOtherChara");
		gameObject.transform.parent = this.myTransform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;
		CapsuleCollider capsuleCollider = gameObject.AddComponent<CapsuleCollider>();
		capsuleCollider.isTrigger = true;
		capsuleCollider.height = this.characterController.height;
		capsuleCollider.radius = this.characterController.radius * 1.2f;
		capsuleCollider.center = this.characterController.center;
		gameObject.gameObject.layer = LayerMask.NameToLayer("CharacterPusher");
		CharacterPushListener characterPushListener = gameObject.AddComponent<CharacterPushListener>();
		characterPushListener.parentChara = this;
		// Unity raises trigger events only when one of the colliders has a Rigidbody; gravity is
		// off so the child does not fall away from its parent.
		Rigidbody rigidbody = gameObject.AddComponent<Rigidbody>();
		rigidbody.useGravity = false;
		this.IsSkillPlaying = false;
		this.currentAnimationName = string.Empty;
		this.rootTransform = this.SearchTransform("Root");
		// Links the defence block back to this character so defence calculations can reach their
		// owner.
		this.defence.defencer = this;
		this.StatusColor = Color.white;
	}

	/// <summary>
	/// Sensor area renderers are taken out of toonRenderers so tinting, outline shaders and
	/// SetVisible never touch the sensor overlay.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		if (this.SensorArea != null)
		{
			foreach (Renderer renderer in this.SensorArea.gameObject.GetComponentsInChildren<Renderer>())
			{
				this.toonRenderers.Remove(renderer);
			}
		}
	}

	/// <summary>
	/// The controller thinks only while a stage or town manager exists. Ailments, movement and
	/// tinting are skipped until a state is current. Because StatusColor is written to _Color every
	/// frame, a direct SetMulColor call lasts only until the next Update.
	/// </summary>
	protected override void Update()
	{
		if (this.controller != null)
		{
			if (Singleton<StageManager>.IsValid())
			{
				this.controller.Thinking();
			}
			else if (Singleton<TownManager>.IsValid())
			{
				this.controller.Thinking();
			}
		}
		base.Update();
		if (this.StateContext == null || this.StateContext.CurrentState == null)
		{
			return;
		}
		if (this.statusAilments != null && Singleton<InGameManager>.IsValid())
		{
			this.statusAilments.Update();
		}
		this.UpdatePosition();
		this.SetMulColor(this.StatusColor);
	}

	protected virtual void UpdateParameter()
	{
	}

	/// <summary>
	/// Casts a horizontal ray from this character's center toward the target's center, as long as
	/// their horizontal distance, against the Stage and StageObject layers; true means scenery
	/// blocks the line. With target centers 3 and 4 units apart on x and z, the ray is 5 long.
	/// </summary>
	public bool IsHitRaycastTarget()
	{
		if (this.TargetObject == null)
		{
			return false;
		}
		Vector3 vector = this.TargetObject.GetCenterPosition() - this.GetCenterPosition();
		vector.y = 0f;
		return Physics.Raycast(this.GetCenterPosition(), vector, vector.magnitude, (1 << LayerMask.NameToLayer("Stage")) | (1 << LayerMask.NameToLayer("StageObject")));
	}

	/// <summary>
	/// Returns 0 when the status is not active, so callers can add the rate without checking.
	/// </summary>
	protected float GetStatusUpRate(Refer.Status status)
	{
		CharacterStatus status2 = this.GetStatus(status);
		if (status2 != null)
		{
			return status2.GetRate();
		}
		return 0f;
	}

	/// <summary>
	/// Skips clips whose name is already registered on the Animation component, so animationNames
	/// stays free of duplicates by clip name.
	/// </summary>
	public void AddAnimationClip(AnimationClip clip)
	{
		if (clip == null)
		{
			Debug.LogError("AnimationClip " + clip + " is null: ");
			return;
		}
		if (base.animation.GetClip(clip.name) != null)
		{
			Debug.Log("Already Exist Clip : " + clip.name);
			return;
		}
		base.animation.AddClip(clip, clip.name);
		this.animationNames.Add(clip.name);
	}

	/// <summary>
	/// Unlike the single-argument overload, this adds without checking for an existing name, so the
	/// same name can enter animationNames twice.
	/// </summary>
	public void AddAnimationClip(AnimationClip clip, string animationClipName)
	{
		if (clip == null)
		{
			Debug.LogError("AnimationClip " + clip + " is null: ");
			return;
		}
		base.animation.AddClip(clip, animationClipName);
		this.animationNames.Add(animationClipName);
	}

	public void SetupItems(QuestGenerateModel.Stage.EnemyParam param, QuestGenerateModel.Stage.Enemy src)
	{
		this.SetupItems(param.gold, param.exp, (ItemType)src.dropId, src.dropNum, src.cardId, src.cardNum, src.weaponId, src.ornamentId, src.itemId);
	}

	/// <summary>
	/// Attack, defence, hit and agility are written both to the live values and to the base fields.
	/// The ailment tracker is built only after every block value is filled, since it is constructed
	/// from StatusAilmentsBlock.
	/// </summary>
	public virtual void SetupParameterFromEnemyData(InGameManager.Enemy enemy)
	{
		this.monsterData = MonsterTable.Datas[enemy.param.monsterId];
		this.AttackValue = (this.baseAttackValue = enemy.param.atk);
		this.defence.DefenseValue = (this.baseDefenseValue = enemy.param.def);
		this.Hit = (this.baseHit = enemy.param.hit);
		this.Agi = (this.baseAgi = enemy.param.agi);
		this.defence.AttributeBlock.FireBlock = this.monsterData.fireBlock;
		this.defence.AttributeBlock.WaterBlock = this.monsterData.waterBlock;
		this.defence.AttributeBlock.ThunderBlock = this.monsterData.thunderBlock;
		this.defence.WeaponAttributeBlock.SlashBlock = this.monsterData.slashBlock;
		this.defence.WeaponAttributeBlock.BeatBlock = this.monsterData.beatBlock;
		this.defence.WeaponAttributeBlock.StabBlock = this.monsterData.stabBlock;
		this.defence.WeaponAttributeBlock.MagicBlock = this.monsterData.magicBlock;
		this.defence.StatusAilmentsBlock.knockBack[0] = this.monsterData.knockBack1;
		this.defence.StatusAilmentsBlock.knockBack[1] = this.monsterData.knockBack2;
		this.defence.StatusAilmentsBlock.knockBack[2] = this.monsterData.knockBack3;
		this.defence.StatusAilmentsBlock.faint = this.monsterData.faint;
		this.defence.StatusAilmentsBlock.flame = this.monsterData.flame;
		this.defence.StatusAilmentsBlock.slow = this.monsterData.slow;
		this.defence.StatusAilmentsBlock.shock = this.monsterData.shock;
		this.defence.StatusAilmentsBlock.poison = this.monsterData.poison;
		this.defence.StatusAilmentsBlock.dark = this.monsterData.dark;
		this.defence.StatusAilmentsBlock.freeze = this.monsterData.freeze;
		this.statusAilments = new StatusAilments(this.defence.StatusAilmentsBlock);
		this.Height = this.monsterData.height;
	}

	public virtual string GetAnimePath()
	{
		return string.Empty;
	}

	/// <summary>
	/// Animation-event entry point; args must be boxed exactly as int, int, float, float, string,
	/// Vector3 in that order, since unboxing to a different type throws an InvalidCastException.
	/// </summary>
	protected void Shoot(object[] args)
	{
		int id = (int)args[0];
		BulletType type = (BulletType)((int)args[1]);
		float speed = (float)args[2];
		float rotateY = (float)args[3];
		string name = (string)args[4];
		Vector3 offset = (Vector3)args[5];
		this.Shoot(id, type, speed, rotateY, name, offset);
	}

	/// <summary>
	/// Returns null when no attack is loaded. hitId indexes currentAttack.hitDatas, and the
	/// bullet's skillId stays -1 unless an action state is current, so shots fired outside an
	/// action carry no skill.
	/// </summary>
	protected BulletController Shoot(int hitId, BulletType type, float speed, float rotateY, string name, Vector3 offset)
	{
		if (this.currentAttack == null)
		{
			return null;
		}
		int skillId = -1;
		if (this.StateContext != null && this.StateContext.CurrentState != null)
		{
			CharacterStateAction characterStateAction = this.StateContext.CurrentState as CharacterStateAction;
			if (characterStateAction != null)
			{
				skillId = characterStateAction.SkillId;
			}
		}
		BulletController bulletController = base.Shoot(this.currentAttack.hitDatas[hitId], type, speed, rotateY, name, offset, this.AttackValue, this.Hit, this.EquipWeapon);
		if (bulletController != null)
		{
			bulletController.attackCollision.skillId = skillId;
		}
		return bulletController;
	}

	public void CallAttackData(int hit_id)
	{
	}

	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		return this.rootTransform;
	}

	/// <summary>
	/// Flattens the vector to the target's weak point so the character only yaws; with no target it
	/// keeps the current forward direction.
	/// </summary>
	public Quaternion GetTargetObjectLookQuaternion()
	{
		Vector3 vector = this.myTransform.forward;
		if (this.TargetObject != null)
		{
			vector = this.TargetObject.GetWeakPointTransform(null).position - this.myTransform.position;
		}
		vector.y = 0f;
		return Util.LookRotation(vector);
	}

	public virtual float GetMoveToActionRotationSpeed()
	{
		return 30f;
	}

	/// <summary>
	/// Builds velocity from MoveDirection×MoveSpeed plus gravity, eases rotation by
	/// RotateSpeed×DeltaTime3D as the Lerp factor, then moves by velocity, push and knockback push
	/// times the frame time. Direction (1,0,0), speed 1.5, default gravity and 0.02 s give a step
	/// of (0.03, -0.196, 0). Rotation still turns when the controller is disabled or the object
	/// inactive.
	/// </summary>
	public void UpdatePosition()
	{
		Vector3 b = this.MoveDirection * this.MoveSpeed;
		if (this.IsGravity)
		{
			b += Physics.gravity;
		}
		float deltaTime3D = Singleton<TimeManager>.I.DeltaTime3D;
		this.myTransform.rotation = Quaternion.Lerp(this.myTransform.rotation, this.TargetRotate, this.RotateSpeed * deltaTime3D);
		if (!this.characterController.enabled)
		{
			return;
		}
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		Vector3 a = b * deltaTime3D;
		a += this.PushVelocity * deltaTime3D;
		if (this.statusAilments != null && this.statusAilments.IsDuringKnockBackPushed)
		{
			a += this.statusAilments.KnockBackPushedVelocity * deltaTime3D;
		}
		// CharacterController.Move is skipped for a zero step, which happens only with gravity off
		// and no motion.
		if (Vector3.zero != a)
		{
			this.characterController.Move(a);
		}
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		this.PushVelocity = Vector3.zero;
	}

	/// <summary>
	/// Animation-event form: degree, radius and time as floats, then a Vector3 whose x, y, z become
	/// the RGB of an opaque colour. The result is kept in effectArea for AttackInsideArea, and its
	/// renderer is hidden while in game.
	/// </summary>
	public AngleArea CreateAngleArea(object[] args)
	{
		float degree = (float)args[0];
		float radius = (float)args[1];
		float time = (float)args[2];
		Vector3 vector = (Vector3)args[3];
		this.effectArea = this.CreateAngleArea(degree, radius, time, new Color(vector.x, vector.y, vector.z, 1f));
		if (Singleton<InGameManager>.IsValid())
		{
			this.effectArea.renderer.enabled = false;
		}
		return this.effectArea;
	}

	/// <summary>
	/// Three cases: time ≤ 0 gives a fixed area; a timed partial arc also records degree as
	/// endValue; a timed full circle starts at radius 0 with endValue = radius and an iTween drives
	/// OnUpdateCreateRadius on the area's own object from 0 to 1 with ease-out. Scale follows
	/// radius, so the growing circle starts at zero size.
	/// </summary>
	public AngleArea CreateAngleArea(float degree, float radius, float time, Color color)
	{
		AngleArea angleArea = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/AngleArea"))).GetComponent<AngleArea>();
		angleArea.owner = this;
		angleArea.color = color;
		angleArea.renderer.enabled = true;
		angleArea.transform.parent = this.myTransform;
		angleArea.transform.localPosition = Vector3.zero;
		angleArea.transform.localRotation = Quaternion.identity;
		if (time <= 0f)
		{
			angleArea.radius = radius;
			angleArea.degree = degree;
		}
		else if (degree < 360f)
		{
			angleArea.radius = radius;
			angleArea.degree = degree;
			angleArea.endValue = degree;
		}
		else
		{
			angleArea.radius = 0f;
			angleArea.degree = 360f;
			angleArea.endValue = radius;
			iTween.ValueTo(angleArea.gameObject, iTween.Hash(new object[]
			{
				"from",
				0f,
				"to",
				1f,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutQuad,
				"onupdate",
				"OnUpdateCreateRadius"
			}));
		}
		angleArea.transform.localScale = Vector3.one * angleArea.radius;
		// Renderer.material returns a per-renderer instance, so colour and angle changes here do
		// not affect other areas sharing the prefab material.
		Material material = angleArea.renderer.material;
		material.color = color;
		material.SetFloat("_Angle", angleArea.degree);
		return angleArea;
	}

	/// <summary>
	/// With a positive time the area fades through OnUpdateErase and OnCompleteErase on its own
	/// object over that many seconds; otherwise it is destroyed at once.
	/// </summary>
	protected void EraseAngleArea(AngleArea target, float time)
	{
		if (time <= 0f)
		{
			UnityEngine.Object.Destroy(target.gameObject);
			return;
		}
		iTween.ValueTo(target.gameObject, iTween.Hash(new object[]
		{
			"from",
			0f,
			"to",
			1f,
			"time",
			time,
			"onupdate",
			"OnUpdateErase",
			"oncomplete",
			"OnCompleteErase"
		}));
	}

	public virtual void SetupSensorArea()
	{
	}

	/// <summary>
	/// Creates the area only the first time, then on every call re-activates it, hides its renderer
	/// and applies the given angle, radius and colour at a quarter alpha.
	/// </summary>
	protected void SetupSensorArea(Color color, float degree, float radius)
	{
		if (this.SensorArea == null)
		{
			this.SensorArea = this.CreateAngleArea(degree, radius, 0f, color);
		}
		if (this.SensorArea != null)
		{
			this.SensorArea.gameObject.SetActive(true);
			this.SensorArea.renderer.enabled = false;
			this.SensorArea.degree = degree;
			this.SensorArea.radius = radius;
			this.SensorArea.transform.parent = this.myTransform;
			this.SensorArea.transform.localPosition = Vector3.zero;
			Material material = this.SensorArea.renderer.material;
			material.color = new Color(color.r, color.g, color.b, 0.25f);
		}
	}

	public void CleanupSensorArea()
	{
		if (this.SensorArea != null)
		{
			this.SensorArea.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The root is created only on the first call; each call instantiates one shadow per entry in
	/// shadows, sized to a diameter of radius×2 and set to follow that entry's transform.
	/// </summary>
	public override GameObject SetupShadow(float radius)
	{
		if (this.ShadowRoot == null)
		{
			this.ShadowRoot = new GameObject("ShadowRoot");
			this.ShadowRoot.transform.parent = this.myTransform;
			this.ShadowRoot.transform.localScale = Vector3.one;
			this.ShadowRoot.transform.localRotation = Quaternion.identity;
			this.ShadowRoot.transform.localPosition = Vector3.zero;
		}
		foreach (GameObject gameObject in this.shadows)
		{
			GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/Shadow"));
			gameObject2.transform.parent = this.ShadowRoot.transform;
			gameObject2.GetComponent<CircleShadow>().Parent = gameObject.transform;
			gameObject2.transform.localScale = Vector3.one * radius * 2f;
		}
		return this.ShadowRoot;
	}

	/// <summary>
	/// GetComponentsInChildren already returns all descendants, and the recursive calls reach them
	/// again, so the Contains check is what keeps each matching object in the list once.
	/// </summary>
	protected void SearchShadows(string[] targets, Transform parent, ref List<GameObject> list)
	{
		Transform[] componentsInChildren = parent.GetComponentsInChildren<Transform>();
		foreach (Transform transform in componentsInChildren)
		{
			if (!(transform == parent))
			{
				if (Array.IndexOf<string>(targets, transform.name) != -1)
				{
					if (!list.Contains(transform.gameObject))
					{
						list.Add(transform.gameObject);
					}
				}
				this.SearchShadows(targets, transform, ref list);
			}
		}
	}

	public virtual void SetupWeapon(int id)
	{
	}

	public void SetupIcon(UI_Life.IconType icon)
	{
		if (this.hpBar == null)
		{
			return;
		}
		this.hpBar.SetupIcon(icon);
	}

	public virtual int GetAttackValue()
	{
		return this.AttackValue;
	}

	protected virtual int GetGuardValue(WeaponAttribute weaponAttribute)
	{
		return 0;
	}

	/// <summary>
	/// Consumes the area stored by CreateAngleArea(object[]): it attaches an AttackCollision, hurts
	/// every character found inside at once, then fades the area over 0.5 s and clears the field so
	/// a second call does nothing. Hit target codes 3 and 4 pass the owner filter to the overlap
	/// query; all others query with no filter.
	/// </summary>
	public void AttackInsideArea(int attackId)
	{
		if (this.effectArea == null)
		{
			return;
		}
		AttackCollision attackCollision = this.effectArea.gameObject.AddComponent<AttackCollision>();
		attackCollision.attacker = this;
		attackCollision.SetCollisionData(1f, this.AttackValue, this.Hit);
		attackCollision.hit = this.currentAttack.hitDatas[attackId];
		if (this.StateContext.CurrentState != null)
		{
			CharacterStateAction characterStateAction = this.StateContext.CurrentState as CharacterStateAction;
			if (characterStateAction != null)
			{
				attackCollision.skillId = characterStateAction.SkillId;
			}
		}
		bool flag = attackCollision.hit.target == 4 || attackCollision.hit.target == 3;
		List<Character> list;
		if (!flag)
		{
			list = this.effectArea.GetCharactersInside(null);
		}
		else
		{
			list = this.effectArea.GetCharactersInside(new Func<StageObject, StageObject, bool>(this.effectArea.FilterOwner));
		}
		foreach (Character character in list)
		{
			character.BeHurt(character.GetWeakPointTransform(null).gameObject, attackCollision);
		}
		this.EraseAngleArea(this.effectArea, 0.5f);
		this.effectArea = null;
	}

	/// <summary>
	/// One HealFont is reused and the new amount is added to the value it already shows, so a heal
	/// of 20 arriving while 30 is displayed draws 50.
	/// </summary>
	protected void DrawHealText(int heal_value)
	{
		if (this.healFont == null)
		{
			this.healFont = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/HealFont"))).GetComponent<HealFont>();
		}
		this.healFont.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot.transform;
		Vector3 healFontPosition = this.GetHealFontPosition();
		healFontPosition.z = 0f;
		this.healFont.transform.localScale = Vector3.one;
		int value = this.healFont.value + heal_value;
		this.healFont.Setup(value, healFontPosition);
	}

	protected virtual Vector3 GetHealFontPosition()
	{
		return Singleton<CameraManager>.I.Get2DPosition(this.GetCenterPosition());
	}

	/// <summary>
	/// A target's weak point is projected to this character's own height so movement toward it
	/// stays horizontal.
	/// </summary>
	public Vector3 GetTargetPosition()
	{
		if (this.TargetObject == null)
		{
			return this.TargetPosition;
		}
		Vector3 position = this.TargetObject.GetWeakPointTransform(null).position;
		position.y = this.myTransform.position.y;
		return position;
	}

	/// <summary>
	/// Only an original or standalone copy changes its target locally. In co-op the original also
	/// broadcasts the change, but only for targets that exist on other clients; a mirror changes
	/// nothing here and waits for the TARGET packet.
	/// </summary>
	public void SetTargetObject(StageObject target)
	{
		if (base.IsOriginal || base.IsStandalone)
		{
			this.SetTargetObjectImpl(target);
		}
		bool flag = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		bool flag2 = target != null && !target.IsStandalone;
		if (flag && base.IsOriginal && flag2)
		{
			Coop_Model_Target coop_Model_Target = new Coop_Model_Target();
			coop_Model_Target.TargetObjectId = Singleton<StageManager>.I.GetStageObjectId(target);
			coop_Model_Target.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Target>(coop_Model_Target, false, null);
		}
	}

	/// <summary>
	/// The sensor area is hidden only when the target actually changes to a non-null object;
	/// clearing the target leaves it as it was.
	/// </summary>
	private void SetTargetObjectImpl(StageObject target)
	{
		StageObject targetObject = this.TargetObject;
		this.TargetObject = target;
		if (this.TargetObject == targetObject)
		{
			return;
		}
		if (this.TargetObject == null)
		{
			return;
		}
		this.CleanupSensorArea();
	}

	/// <summary>
	/// Each call replaces the current state with a new move state, even if one to the same position
	/// is running.
	/// </summary>
	public virtual CharacterStateMoveToPos MovePos(Vector3 targetPosition, bool use_path_find, bool forcedRun = false)
	{
		CharacterStateMoveToPos characterStateMoveToPos = new CharacterStateMoveToPos(this);
		characterStateMoveToPos.goalPosition = targetPosition;
		characterStateMoveToPos.IsUsePathFinding = use_path_find;
		characterStateMoveToPos.IsForcedRun = forcedRun;
		this.StateContext.SetState(characterStateMoveToPos, true);
		return characterStateMoveToPos;
	}

	public virtual void Idle(bool isSkillWaitingMode = false)
	{
		CharacterStateIdle characterStateIdle = new CharacterStateIdle(this);
		characterStateIdle.Setup(isSkillWaitingMode);
		this.StateContext.SetState(characterStateIdle, true);
	}

	public virtual void Move()
	{
	}

	/// <summary>
	/// Moves to where the leader stands at this moment; the goal is not updated as the leader
	/// moves.
	/// </summary>
	public virtual void MoveToLeader()
	{
		if (this.controller.GetLeaderCharacter() != null)
		{
			this.MovePos(this.controller.GetLeaderCharacter().myTransform.position, true, false);
		}
	}

	public void LookupTarget()
	{
		if (null == this.TargetObject)
		{
			return;
		}
		this.TargetRotate = Util.LookRotation(this.GetTargetPosition() - this.myTransform.position);
	}

	public virtual CharacterStateMoveToTarget MoveToTarget()
	{
		return this.MoveToTarget(true, false);
	}

	public CharacterStateMoveToTarget RunToTarget()
	{
		return this.MoveToTarget(true, true);
	}

	/// <summary>
	/// Value 3 is StateID.MoveToTarget. When already chasing with pathfinding requested, the
	/// running state is returned as is, so a new forcedRun value is not applied to it.
	/// </summary>
	public virtual CharacterStateMoveToTarget MoveToTarget(bool use_path_find, bool forcedRun)
	{
		if (this.StateContext.CurrentState.GetID() == 3 && use_path_find)
		{
			CharacterStateMoveToTarget result = (CharacterStateMoveToTarget)this.StateContext.CurrentState;
			return result;
		}
		CharacterStateMoveToTarget characterStateMoveToTarget = new CharacterStateMoveToTarget(this);
		characterStateMoveToTarget.IsUsePathFinding = use_path_find;
		characterStateMoveToTarget.IsForcedRun = forcedRun;
		this.StateContext.SetState(characterStateMoveToTarget, true);
		return characterStateMoveToTarget;
	}

	/// <summary>
	/// When already following paths, the running state is returned and the new paths list is
	/// ignored.
	/// </summary>
	public virtual CharacterStateMoveToTargetPaths MoveToTargetPaths(List<Vector3> paths)
	{
		if (this.StateContext.CurrentState is CharacterStateMoveToTargetPaths)
		{
			CharacterStateMoveToTargetPaths result = this.StateContext.CurrentState as CharacterStateMoveToTargetPaths;
			return result;
		}
		CharacterStateMoveToTargetPaths characterStateMoveToTargetPaths = new CharacterStateMoveToTargetPaths(this);
		foreach (Vector3 item in paths)
		{
			characterStateMoveToTargetPaths.paths.Add(item);
		}
		this.StateContext.SetState(characterStateMoveToTargetPaths, true);
		return characterStateMoveToTargetPaths;
	}

	public virtual CharacterStateMoveTurning MoveTurning()
	{
		CharacterStateMoveTurning characterStateMoveTurning = new CharacterStateMoveTurning(this);
		this.StateContext.SetState(characterStateMoveTurning, true);
		return characterStateMoveTurning;
	}

	public virtual void Rolling()
	{
	}

	public virtual void StepIn(Vector3 dir)
	{
	}

	/// <summary>
	/// Returns false without changing state when the id is missing from ActionSkillTable. Only
	/// characters with stage enemy data flash red when starting a skill.
	/// </summary>
	public virtual bool Skill(int skillId)
	{
		if (!this.IsValidSkill(skillId))
		{
			Debug.LogError("Not Found! Skill ID : " + skillId.ToString());
			return false;
		}
		CharacterStateAction characterStateAction = new CharacterStateAction(this);
		characterStateAction.Setup(skillId);
		this.StateContext.SetState(characterStateAction, true);
		if (this.stageEnemyData != null)
		{
			this.SetupAttackFlash();
		}
		return true;
	}

	/// <summary>
	/// Stops any running HitFlash tween first so the two colour tweens do not fight over _AddColor,
	/// then fades the red add colour to zero over 0.5 s.
	/// </summary>
	protected void SetupAttackFlash()
	{
		iTween.StopByName(base.gameObject, "HitFlash");
		this.SetAddColor(Character.attackFlashColor);
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"from",
			1f,
			"to",
			0f,
			"time",
			0.5f,
			"easetype",
			iTween.EaseType.easeInQuad,
			"onupdate",
			"OnUpdateAttackColor"
		}));
	}

	/// <summary>
	/// The value runs from 1 to 0; at 0.5 the add colour is (0.375, 0, 0, 0), and at 0 it is black,
	/// which adds nothing.
	/// </summary>
	private void OnUpdateAttackColor(float value)
	{
		this.SetAddColor(Color.Lerp(Color.black, Character.attackFlashColor, value));
	}

	public CharacterStateAction PlayActionObjectTable(ActionObjectTable aot)
	{
		CharacterStateAction characterStateAction = new CharacterStateAction(this);
		characterStateAction.SetupActionObjectTable(aot);
		this.StateContext.SetState(characterStateAction, true);
		return characterStateAction;
	}

	public CharacterStateAction PlayActionPath(string skillPath, Character.ActingActionMode actingActiong = Character.ActingActionMode.Normal, bool isNoDamage = false)
	{
		CharacterStateAction characterStateAction = new CharacterStateAction(this);
		characterStateAction.SetupSkillPath(skillPath, actingActiong);
		characterStateAction.IsNoDamage = isNoDamage;
		this.StateContext.SetState(characterStateAction, true);
		return characterStateAction;
	}

	/// <summary>
	/// Clears the shooting and skill flags and turns off the weapon trail before telling the
	/// controller, so the controller sees the character already out of its action.
	/// </summary>
	public void OnActionEnd(ActionSkillTable.Data skill)
	{
		this.IsShoot = false;
		this.IsSkillPlaying = false;
		if (this.EquipWeapon != null)
		{
			this.EquipWeapon.SetTrailActive(false);
		}
		if (this.controller != null)
		{
			this.controller.OnActionEnd(skill);
		}
	}

	/// <summary>
	/// The parameterless guard lasts a time value of 1.
	/// </summary>
	public virtual void Guard()
	{
		this.Guard(1f);
	}

	public virtual void Guard(float time)
	{
		CharacterStateGuard characterStateGuard = new CharacterStateGuard(this);
		characterStateGuard.time = time;
		this.StateContext.SetState(characterStateGuard, true);
	}

	public virtual void OnGuardEnd()
	{
	}

	public virtual void PlayMotionIdle()
	{
	}

	public virtual void PlayMotionIdleCharge()
	{
	}

	public virtual void PlayMotionIdleStun()
	{
	}

	public virtual void PlayMotionRolling()
	{
	}

	public virtual void PlayMotionEmergencyDetour()
	{
	}

	public virtual void PlayMotionSkillWaiting()
	{
	}

	public virtual void PlayMotionGuard()
	{
	}

	public virtual void PlayMotionWalk()
	{
	}

	public virtual void PlayWalkStealthily(bool isRight)
	{
	}

	public virtual void PlayMotionRun()
	{
	}

	public virtual void PlayMotionDamage()
	{
	}

	public virtual void PlayMotionDie()
	{
	}

	public virtual void PlayMotionWin()
	{
	}

	public virtual void PlayMotionStepIn()
	{
	}

	public virtual void PlayMotionStandUp()
	{
	}

	public virtual void PlayMotionDownStart()
	{
	}

	public virtual void PlayMotionDown()
	{
	}

	public virtual void PlayMotionDownEnd()
	{
	}

	public virtual void PlayMotionStartFlying()
	{
	}

	public virtual void PlayMotionStartLanding()
	{
	}

	/// <summary>
	/// Stores the name so PlayCurrentMotion and IsPlaying can refer to the same clip later.
	/// </summary>
	public void PlayMotionDirect(int id)
	{
		this.currentAnimationName = this.GetMotionName(id);
		Motion.CrossFade(base.animation, this.currentAnimationName);
	}

	public void PlayCurrentMotion()
	{
		Motion.CrossFade(base.animation, this.currentAnimationName);
	}

	protected virtual string GetMotionName(int id)
	{
		return string.Format("anm_{0:00000000}", id);
	}

	public virtual List<Character> GetCharactersInsideSensorArea()
	{
		return new List<Character>();
	}

	public virtual Character GetNearestCharacterInsideSensorArea(Relationship.Type targetRelation)
	{
		return null;
	}

	/// <summary>
	/// The target is always cleared; the character drops to Idle only if it was chasing (state 3,
	/// MoveToTarget) and actually had a target.
	/// </summary>
	public virtual void LostTarget()
	{
		bool flag = this.TargetObject != null;
		this.TargetObject = null;
		IState currentState = this.StateContext.CurrentState;
		if (currentState != null && currentState.GetID() == 3 && flag)
		{
			this.Idle(false);
		}
	}

	/// <summary>
	/// The depop callback runs for every character; the timer record, effect and death sound happen
	/// only for stage enemies.
	/// </summary>
	public virtual void OnCompleteDead()
	{
		if (this.DepopCharacter != null)
		{
			this.DepopCharacter(this);
		}
		if (this.stageEnemyData != null)
		{
			this.stageEnemyData.deadTime = Singleton<InGameManager>.I.playingTimer;
			EffectController effectController = Singleton<EffectManager>.I.Create(111, this.myTransform);
			if (effectController != null)
			{
				effectController.PlayDefault();
			}
			Singleton<SoundManager>.I.Play(SoundManager.SE.dead, false, 0f);
		}
	}

	/// <summary>
	/// Both radii scale with baseScale: a scale of 2 gives a sensor radius of 8.
	/// </summary>
	public virtual float GetSensorRadius()
	{
		return 4f * this.baseScale;
	}

	public override float GetRadius()
	{
		if (this.characterController != null)
		{
			return this.characterController.radius * this.baseScale;
		}
		return base.GetRadius();
	}

	public void PlayAnime(string anime_name)
	{
		Motion.CrossFade(base.animation, anime_name);
	}

	/// <summary>
	/// Must only be called while an action state is current; the cast throws an
	/// InvalidCastException otherwise.
	/// </summary>
	protected void SetMoveUniformly(float speed)
	{
		CharacterStateAction characterStateAction = (CharacterStateAction)this.StateContext.CurrentState;
		characterStateAction.moveSpeed = speed;
	}

	/// <summary>
	/// Uses the Root bone when found in Awake, otherwise a point 0.2 above the pivot.
	/// </summary>
	public override Vector3 GetCenterPosition()
	{
		if (this.rootTransform != null)
		{
			return this.rootTransform.position;
		}
		return this.myTransform.position + Vector3.up * 0.2f;
	}

	public override Vector3 GetCollisionCenterPosition()
	{
		if (this.characterController != null)
		{
			return this.myTransform.position + this.characterController.center;
		}
		return base.GetCollisionCenterPosition();
	}

	/// <summary>
	/// Triggers entering this object count as hits on the body itself, so the whole object is
	/// passed as the hit part.
	/// </summary>
	private void OnTriggerEnter(Collider collider)
	{
		this.BeHurt(base.gameObject, collider);
	}

	/// <summary>
	/// Dead characters and those in an invincible skill ignore colliders; objects without an
	/// AttackCollision are not attacks.
	/// </summary>
	public void BeHurt(GameObject hitObj, Collider collider)
	{
		if (this.IsDead())
		{
			return;
		}
		if (this.IsDuringInvincibleAction())
		{
			return;
		}
		AttackCollision component = collider.gameObject.GetComponent<AttackCollision>();
		if (component == null)
		{
			return;
		}
		this.BeHurt(hitObj, component);
	}

	/// <summary>
	/// Only an action state playing a skill found in ActionSkillTable can be invincible; other
	/// states and unknown ids return false.
	/// </summary>
	private bool IsDuringInvincibleAction()
	{
		Character.StateID id = (Character.StateID)this.StateContext.CurrentState.GetID();
		if (id == Character.StateID.Action)
		{
			CharacterStateAction characterStateAction = this.StateContext.CurrentState as CharacterStateAction;
			if (characterStateAction.SkillId != -1)
			{
				if (!ActionSkillTable.Datas.ContainsKey(characterStateAction.SkillId))
				{
					return false;
				}
				ActionSkillTable.Data data = ActionSkillTable.Datas[characterStateAction.SkillId];
				if (data == null)
				{
					return false;
				}
				return data.isInvincible;
			}
		}
		return false;
	}

	private bool IsDuringSuperArmorAction()
	{
		Character.StateID id = (Character.StateID)this.StateContext.CurrentState.GetID();
		if (id == Character.StateID.Action)
		{
			CharacterStateAction characterStateAction = this.StateContext.CurrentState as CharacterStateAction;
			if (characterStateAction.SkillId != -1)
			{
				if (!ActionSkillTable.Datas.ContainsKey(characterStateAction.SkillId))
				{
					return false;
				}
				ActionSkillTable.Data data = ActionSkillTable.Datas[characterStateAction.SkillId];
				if (data == null)
				{
					return false;
				}
				return data.isSuperArmor;
			}
		}
		return false;
	}

	/// <summary>
	/// The order matters: heals and buff hits are applied before the damageable-state and
	/// IsNoDamage checks, so they land even while rolling or protected. For damaging hits, status
	/// is applied before damage, and a failed hit roll shows a miss.
	/// </summary>
	public void BeHurt(GameObject hitObj, AttackCollision ac)
	{
		if (!this.IsValidAttackCollision(ac))
		{
			return;
		}
		if (this.IsHealAttackCollision(ac))
		{
			HealData healData = new HealData(ac, true);
			this.Heal(healData);
			return;
		}
		if (this.IsReinforcementAttackCollision(ac))
		{
			StatusData status = this.CreateStatusData(hitObj, ac);
			this.Status(status);
			return;
		}
		if (!this.IsDamageableState())
		{
			return;
		}
		if (this.IsNoDamage)
		{
			return;
		}
		if (this.IsDamageHit(ac))
		{
			if (ac.attacker != null)
			{
				ac.attacker.OnHitAttack(this);
			}
			StatusData status2 = this.CreateStatusData(hitObj, ac);
			this.Status(status2);
			DamageData damage = this.CreateDamageData(hitObj, ac, false);
			this.Damage(damage);
		}
		else
		{
			this.DrawMissEffect();
		}
	}

	protected virtual StatusData CreateStatusData(GameObject hitObj, AttackCollision ac)
	{
		return ac.CreateStatusData();
	}

	/// <summary>
	/// Only effect code 10 counts as a heal.
	/// </summary>
	private bool IsHealAttackCollision(AttackCollision ac)
	{
		int effect = ac.hit.effect;
		if (effect < 23)
		{
			switch (effect)
			{
			case 10:
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A zero-value hit whose effect is one of the listed buffs or debuffs applies only a status;
	/// any nonzero value makes it an ordinary attack.
	/// </summary>
	private bool IsReinforcementAttackCollision(AttackCollision ac)
	{
		if (ac.hit.value != 0)
		{
			return false;
		}
		Refer.Status status = (Refer.Status)ac.hit.effect;
		switch (status)
		{
		case Refer.Status.SpeedUp:
		case Refer.Status.SpeedDown:
		case Refer.Status.DamageDown:
		case Refer.Status.DamageReflection:
		case Refer.Status.AtkUp:
		case Refer.Status.DefUp:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// HP is capped at MaxHp, so healing 50 at 90 of 100 HP gives 100, yet the text still shows the
	/// full 50.
	/// </summary>
	protected virtual void EvaluateHeal(int healValue, bool isDrawFont)
	{
		if (this.IsDead())
		{
			return;
		}
		this.Hp = Mathf.Min(this.MaxHp, this.Hp + healValue);
		if (isDrawFont)
		{
			this.DrawHealText(healValue);
		}
	}

	/// <summary>
	/// In co-op the original or standalone copy broadcasts and applies the heal, while a mirror
	/// only forwards it to the host and waits to be told. Offline, a heal on the player's own
	/// character is also applied to every friend except the player and the helper.
	/// </summary>
	public void Heal(HealData healData)
	{
		bool flag = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (flag)
		{
			Coop_Model_Heal coop_Model_Heal = new Coop_Model_Heal(healData);
			coop_Model_Heal.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			if (base.IsOriginal || base.IsStandalone)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Heal>(coop_Model_Heal, false, null);
				this.EvaluateHeal(healData.HealValue, healData.IsDrawFont);
			}
			else if (base.IsMirror)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Heal>(coop_Model_Heal, false, null);
			}
		}
		else if (this == this.characterManager.myChara)
		{
			this.EvaluateHeal(healData.HealValue, healData.IsDrawFont);
			List<Character> friends = Singleton<CharacterManager>.I.GetFriends();
			foreach (Character character in friends)
			{
				if (!(character == this.characterManager.myChara))
				{
					if (!(character == this.characterManager.helper))
					{
						character.EvaluateHeal(healData.HealValue, healData.IsDrawFont);
					}
				}
			}
		}
		else
		{
			this.EvaluateHeal(healData.HealValue, healData.IsDrawFont);
		}
	}

	/// <summary>
	/// Attacks with no attacker, or from stage layers, are valid against anything not on the
	/// Monster layer. Puppet characters cannot deal damage but can still heal, and everything else
	/// is decided by the hit's target relationship.
	/// </summary>
	protected virtual bool IsValidAttackCollision(AttackCollision ac)
	{
		if (ac == null)
		{
			return false;
		}
		if (ac.hit == null)
		{
			return false;
		}
		bool flag = false;
		if (ac.attacker == null)
		{
			flag = true;
		}
		else
		{
			int layer = ac.attacker.gameObject.layer;
			flag |= (layer == LayerMask.NameToLayer("StageAction"));
			flag |= (layer == LayerMask.NameToLayer("StageObject"));
			flag |= (layer == LayerMask.NameToLayer("BreakableStageObject"));
			flag |= (layer == LayerMask.NameToLayer("HitStageOnly"));
		}
		if (flag)
		{
			return base.gameObject.layer != LayerMask.NameToLayer("Monster");
		}
		Character character = ac.attacker as Character;
		if (character != null && !this.IsHealAttackCollision(ac) && character.IsPuppet)
		{
			return false;
		}
		return this.IsValidAttackRelationship(ac.attacker, (Refer.AttackTarget)ac.hit.target);
	}

	/// <summary>
	/// Enemy and Friend need a non-null attacker; non-character attackers get relationship None and
	/// match neither.
	/// </summary>
	private bool IsValidAttackRelationship(StageObject attacker, AttackTarget target)
	{
		switch (target)
		{
		case AttackTarget.All:
			return true;
		case AttackTarget.AllWithoutMyself:
			return attacker != this;
		case AttackTarget.Enemy:
			if (attacker != null)
			{
				return this.GetRelationship(attacker).type == Relationship.Type.Enemy;
			}
			break;
		case AttackTarget.Friend:
			if (attacker != null)
			{
				return this.GetRelationship(attacker).type == Relationship.Type.Friend;
			}
			break;
		case AttackTarget.Myself:
			return attacker == this;
		case AttackTarget.FriendWithoutMyself:
			return null != attacker && this.GetRelationship(attacker).type == Relationship.Type.Friend && attacker != this;
		}
		return false;
	}

	/// <summary>
	/// Invincible returns 0 before the floor below; otherwise damage down cuts by its rate and
	/// anything at or below zero becomes 1. With 100 base damage and a rate of 0.3 the result is
	/// 70.
	/// </summary>
	protected override int CalculateDamage(DamageData damage)
	{
		int num = base.CalculateDamage(damage);
		if (this.GetStatus(Refer.Status.Invincible) != null)
		{
			return 0;
		}
		CharacterStatusDamageDown characterStatusDamageDown = this.GetStatus(Refer.Status.DamageDown) as CharacterStatusDamageDown;
		if (characterStatusDamageDown != null)
		{
			num = (int)((float)num - (float)num * characterStatusDamageDown.GetDownRate());
		}
		if (num <= 0)
		{
			num = 1;
		}
		return num;
	}

	/// <summary>
	/// Applies only to a player's bow hits that carry a skill which is not an action skill.
	/// Distance under 5 gives 1, under 6 gives 0.75, under 7 gives 0.5, and 7 or more gives 0.25.
	/// </summary>
	protected float GetBowDistanceCorrection(DamageData damage)
	{
		float result = 1f;
		Player player = damage.Attacker as Player;
		if (player != null && player.EquipWeapon != null && player.EquipWeapon.type == WeaponType.Bow && damage.SkillId != -1 && !player.IsActionSkill(damage.SkillId))
		{
			float num = Vector3.Distance(damage.AttackerPosition, base.transform.position);
			if (num < 5f)
			{
				result = 1f;
			}
			else if (num < 6f)
			{
				result = 0.75f;
			}
			else if (num < 7f)
			{
				result = 0.5f;
			}
			else
			{
				result = 0.25f;
			}
		}
		return result;
	}

	/// <summary>
	/// The factor halves once per earlier hit: HitNum 3 gives 0.125. As with the bow, it covers
	/// only a player's non-action skills.
	/// </summary>
	protected float GetSwordHitNumCorrection(DamageData damage)
	{
		float result = 1f;
		Player player = damage.Attacker as Player;
		if (player != null && player.EquipWeapon != null && player.EquipWeapon.type == WeaponType.Sword && damage.SkillId != -1 && !player.IsActionSkill(damage.SkillId))
		{
			for (int i = 0; i < damage.HitNum; i++)
			{
				result *= 0.5f;
			}
		}
		return result;
	}

	/// <summary>
	/// Only positive damage is scaled, then truncated with a floor of 1: 3 × 0.25 = 0.75 becomes 1,
	/// while 0 stays 0.
	/// </summary>
	protected int CalculateCorrectionDamage(DamageData damage, int damageValue, float correction)
	{
		if (damageValue > 0)
		{
			damageValue = (int)((float)damageValue * correction);
			if (damageValue < 1)
			{
				damageValue = 1;
			}
		}
		return damageValue;
	}

	/// <summary>
	/// The player's life steal is taken from the damage before the action-skill bonus: 200 damage
	/// at rate 0.05 heals the attacker 10. The bonus then adds 200 × rate to the returned value,
	/// and that boosted value goes into the statistics.
	/// </summary>
	protected override int EvaluateDamageData(DamageData damage)
	{
		int num = base.EvaluateDamageData(damage);
		Player player = damage.Attacker as Player;
		if (player != null)
		{
			int num2 = (int)((float)num * player.DamageHpAbsorptionRate);
			if (0 < num2)
			{
				HealData healData = new HealData(num2, true, AttackTarget.Myself);
				player.Heal(healData);
			}
			if (this.IsActionSkill(damage.SkillId))
			{
				num += (int)((float)num * player.ActionSkillBuffRate);
			}
		}
		this.UpdateDamageStatistics(damage, num);
		return num;
	}

	/// <summary>
	/// Guarded hits grant the attacking player no SP.
	/// </summary>
	protected override void UpdatePlayerSp(DamageData damage, int damageValue)
	{
		if (damage.IsGuard)
		{
			return;
		}
		Player player = damage.Attacker as Player;
		if (player != null)
		{
			player.AddSpByHitDamage(damage, damageValue);
		}
	}

	protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
	{
		return damage.PlayHitEffect(damageValue, elementDamageValue, this.GetCenterPosition(), attackerPosition, hitObj, true);
	}

	/// <summary>
	/// DamageNum counts every hit; the quest result totals count only hits on a user-controlled
	/// team-0 character while in game.
	/// </summary>
	private void UpdateDamageStatistics(DamageData damage, int damageValue)
	{
		this.DamageNum++;
		if (this.TeamID == 0 && Singleton<InGameManager>.IsValid() && this.controller != null && this.controller.IsUser())
		{
			Singleton<InGameManager>.I.result.TotalDamageNum++;
			Singleton<InGameManager>.I.result.TotalDamageAmount += damageValue;
			if (damage.Attacker is PlacementObject)
			{
				Singleton<InGameManager>.I.result.TotalDamageNumFromPlacementObject++;
			}
		}
	}

	/// <summary>
	/// Requires IsDead to be true already, which is why Death sets the dead state before calling
	/// it.
	/// </summary>
	private void UpdateDeathStatistics()
	{
		if (this.TeamID == 0 && Singleton<InGameManager>.IsValid() && this.IsDead() && this.controller != null)
		{
			if (this.controller.IsUser())
			{
				Singleton<InGameManager>.I.result.TotalDeadNum++;
			}
			else if (this.controller is FriendAIController)
			{
				Singleton<InGameManager>.I.result.TotalHelperDeadNum++;
			}
		}
	}

	/// <summary>
	/// In co-op a non-puppet copy sends the status on, originals to all and mirrors to the host,
	/// but only an original or standalone copy evaluates it; mirrors get the effect when the packet
	/// comes back.
	/// </summary>
	public virtual void Status(StatusData status)
	{
		if (Singleton<CoopManager>.I.IsCoop && !this.IsPuppet)
		{
			Coop_Model_Status coop_Model_Status = new Coop_Model_Status(status);
			coop_Model_Status.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			if (base.IsOriginal || base.IsStandalone)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Status>(coop_Model_Status, false, null);
			}
			else if (base.IsMirror)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Status>(coop_Model_Status, false, null);
			}
		}
		if (base.IsOriginal || base.IsStandalone)
		{
			this.EvaluateStatusData(status);
		}
	}

	/// <summary>
	/// Sleep is always broken by a hit. Freeze and stun are cleared too, and flags remember whether
	/// they were active so the same hit cannot freeze or stun again straight away. Each ailment
	/// branch makes the same call, since the status created is chosen inside from the hit or weapon
	/// stat, and repeat calls return the existing component. If no ailment fired, the hit's table
	/// effect applies; then knockback, and a moving character with no knockback state is set to
	/// Idle.
	/// </summary>
	private void EvaluateStatusData(StatusData status)
	{
		if (this.GetStatus(Refer.Status.Sleep) != null)
		{
			this.RemoveStatus(this.GetStatus(Refer.Status.Sleep));
		}
		bool flag = false;
		bool flag2 = false;
		if (this.GetStatus(Refer.Status.Freeze) != null)
		{
			flag = true;
		}
		if (this.GetStatus(Refer.Status.Stun) != null)
		{
			flag2 = true;
		}
		this.RemoveStatus(Refer.Status.Freeze);
		this.RemoveStatus(Refer.Status.Stun);
		bool flag3 = false;
		if (this.statusAilments != null)
		{
			this.statusAilments.AddStatusGain(this, status, this.IsDuringSuperArmorAction());
			bool isFromHit = this.statusAilments.IsFromHit(status);
			if (this.statusAilments.IsSlow())
			{
				this.SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, false, isFromHit);
				flag3 = true;
			}
			if (this.statusAilments.IsPoison())
			{
				this.SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, false, isFromHit);
				flag3 = true;
			}
			if (this.statusAilments.IsDark())
			{
				this.SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, false, isFromHit);
				flag3 = true;
			}
			if (this.statusAilments.IsFlame())
			{
				this.SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, false, isFromHit);
				flag3 = true;
			}
			if (this.statusAilments.IsShock())
			{
				this.SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, false, isFromHit);
				flag3 = true;
			}
			if (this.statusAilments.IsFreeze() && !flag)
			{
				this.SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, false, isFromHit);
				flag3 = true;
			}
			if (this.CanFaint() && this.statusAilments.IsFaint() && !flag2)
			{
				this.SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, true, isFromHit);
				flag3 = true;
			}
		}
		if (!flag3)
		{
			this.SetupStatus(status.Attacker, status.AttackId, status.HitId);
		}
		CharacterState characterState = null;
		if (this.CanKnockBack())
		{
			characterState = this.KnockBack(status, status.AttackerPosition);
		}
		if (characterState == null)
		{
			Character.StateID id = (Character.StateID)this.StateContext.CurrentState.GetID();
			if (id == Character.StateID.Move)
			{
				this.Idle(false);
			}
		}
	}

	/// <summary>
	/// The isDamage flag and its 0.3 s reset coroutine are used only on active objects, since Unity
	/// cannot start a coroutine on an inactive GameObject. The controller is not told about damage
	/// during Predation.
	/// </summary>
	public override void Damage(DamageData damage)
	{
		base.Damage(damage);
		if (this.IsDead())
		{
			return;
		}
		if (base.gameObject.activeInHierarchy)
		{
			this.isDamage = true;
			base.StartCoroutine("ResetDamageFlag");
		}
		Character.StateID id = (Character.StateID)this.StateContext.CurrentState.GetID();
		if (id != Character.StateID.Predation && this.controller != null)
		{
			this.controller.OnDamage(damage);
		}
		this.OnDamageReaction(damage);
	}

	protected virtual bool CanKnockBack()
	{
		return !this.IsDuringSuperArmorAction();
	}

	/// <summary>
	/// Every direction points horizontally away from the attacker. Pushed hands a unit vector to
	/// the ailment tracker, which UpdatePosition applies, and returns null. BendBackward starts a
	/// short damage state unless shocked. KnockBack scales by the table's knockBackSpeed: attacker
	/// at the origin, self at (3,5,4) and speed 10 give (6,0,8). It then clears freeze, stun and
	/// shock before the blast.
	/// </summary>
	private CharacterState KnockBack(StatusData status, Vector3 attackerPosition)
	{
		StatusAilments.KnockBackType knockBackType = this.statusAilments.GetKnockBackType(status);
		switch (knockBackType)
		{
		case StatusAilments.KnockBackType.Pushed:
		{
			Vector3 pushedVelocity = this.myTransform.position - attackerPosition;
			pushedVelocity.y = 0f;
			pushedVelocity.Normalize();
			pushedVelocity *= 1f;
			this.statusAilments.KnockBackPushed(pushedVelocity);
			break;
		}
		case StatusAilments.KnockBackType.BendBackward:
			if (this.GetStatus(Refer.Status.Shock) == null)
			{
				Vector3 velocity = this.myTransform.position - attackerPosition;
				velocity.y = 0f;
				velocity.Normalize();
				velocity *= 1f;
				return this.DamageKnockBack(velocity);
			}
			break;
		case StatusAilments.KnockBackType.KnockBack:
		{
			Vector3 velocity2 = this.myTransform.position - attackerPosition;
			velocity2.y = 0f;
			velocity2.Normalize();
			if (AttackTable.Datas.ContainsKey(status.AttackId))
			{
				int knockBackSpeed = AttackTable.Datas[status.AttackId].hitDatas[status.HitId].knockBackSpeed;
				velocity2 *= (float)knockBackSpeed;
			}
			else
			{
                Debug.LogWarning("AttackTable.Datas doesn't contain " + status.AttackId + " key.");
			}
			this.RemoveStatus(Refer.Status.Freeze);
			this.RemoveStatus(Refer.Status.Stun);
			this.RemoveStatus(Refer.Status.Shock);
			return this.DamageBlast(velocity2);
		}
		}
		return null;
	}

	protected bool CanFaint()
	{
		return !this.IsDuringSuperArmorAction();
	}

	/// <summary>
	/// Puppets, rolling characters and actions flagged IsNoDamage cannot be damaged.
	/// </summary>
	protected virtual bool IsDamageableState()
	{
		if (base.IsPuppet)
		{
			return false;
		}
		Character.StateID id = (Character.StateID)this.StateContext.CurrentState.GetID();
		Character.StateID stateID = id;
		if (stateID != Character.StateID.Rolling)
		{
			CharacterStateAction characterStateAction = this.StateContext.CurrentState as CharacterStateAction;
			if (characterStateAction != null && characterStateAction.IsNoDamage)
			{
				return false;
			}
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Sure-hit attacks skip the roll; otherwise the attack's hit value is rolled against this
	/// character's Agi.
	/// </summary>
	protected virtual bool IsDamageHit(AttackCollision attackCollision)
	{
		if (attackCollision.attack.IsSurehit)
		{
			return true;
		}
		int hitValue = attackCollision.attack.HitValue;
		return DamageData.IsHit(hitValue, this.Agi);
	}

	private IEnumerator ResetDamageFlag()
	{
		yield return new WaitForSeconds(0.3f);
		this.isDamage = false;
		yield break;
	}

	private void ResetDamageNum()
	{
		this.DamageNum = 0;
	}

	public virtual void ResetNonTargetingTimer()
	{
	}

	/// <summary>
	/// The hundreds digit marks an action skill: 1234 / 100 = 12, 12 % 10 = 2, so true; 1134 gives
	/// 1, so false.
	/// </summary>
	public bool IsActionSkill(int skillId)
	{
		return skillId / 100 % 10 == 2;
	}

	private void DrawMissEffect()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/MissFont"));
		MissFont component = gameObject.GetComponent<MissFont>();
		component.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
		component.parent = this;
	}

	/// <summary>
	/// The skill id and attacker are ignored; all deaths follow the same path.
	/// </summary>
	public override void Death(int skillId, StageObject attacker)
	{
		this.Death();
	}

	/// <summary>
	/// The controller is told first and the target dropped before the state becomes Dead. Death
	/// statistics need the dead state, and a pending area attack is faded out so it cannot fire
	/// later.
	/// </summary>
	public override void Death()
	{
		if (this.controller != null)
		{
			this.controller.Death();
		}
		this.LostTarget();
		base.Death();
		this.StateContext.SetState(new CharacterStateDead(this), true);
		this.UpdateDeathStatistics();
		if (this.effectArea != null)
		{
			this.EraseAngleArea(this.effectArea, 0.5f);
			this.effectArea = null;
		}
		if (this.stageEnemyData != null)
		{
			Singleton<InGameManager>.I.result.destroyEnemyIds.Add(this.stageEnemyData.data.id);
		}
	}

	/// <summary>
	/// A character with no state machine or state counts as dead, so hits and heals are ignored
	/// until it is fully set up.
	/// </summary>
	public override bool IsDead()
	{
		return this.StateContext == null || this.StateContext.CurrentState == null || this.StateContext.CurrentState is CharacterStateDead;
	}

	public virtual bool IsEnablePush()
	{
		return true;
	}

	/// <summary>
	/// Moves for 0.25 at twice the velocity's length; with the unit vector from KnockBack that is a
	/// speed of 2.
	/// </summary>
	public CharacterState DamageKnockBack(Vector3 velocity)
	{
		CharacterStateDamage characterStateDamage = new CharacterStateDamage(this);
		characterStateDamage.moveTime = 0.25f;
		characterStateDamage.moveSpeed = velocity.magnitude * 2f;
		characterStateDamage.moveDirection = velocity.normalized;
		this.StateContext.SetState(characterStateDamage, true);
		return characterStateDamage;
	}

	public virtual CharacterState DamageBlast(Vector3 velocity)
	{
		CharacterStateDamageBlast characterStateDamageBlast = new CharacterStateDamageBlast(this);
		characterStateDamageBlast.Velocity = velocity;
		this.StateContext.SetState(characterStateDamageBlast, true);
		return characterStateDamageBlast;
	}

	public virtual CharacterState DamageUpper()
	{
		CharacterStateDamageUpper characterStateDamageUpper = new CharacterStateDamageUpper(this);
		this.StateContext.SetState(characterStateDamageUpper, true);
		return characterStateDamageUpper;
	}

	/// <summary>
	/// Any character on another team is an enemy and the same team a friend; non-characters get
	/// None.
	/// </summary>
	public Relationship GetRelationship(StageObject target)
	{
		Relationship relationship = new Relationship(Relationship.Type.None);
		Character character = target as Character;
		if (character != null)
		{
			relationship.type = ((this.TeamID != character.TeamID) ? Relationship.Type.Enemy : Relationship.Type.Friend);
		}
		return relationship;
	}

	public virtual void PlayVoice(SoundManager.VoiceType type)
	{
	}

	public virtual void PlayVoice(int cardId, SoundManager.VoiceType type)
	{
	}

	/// <summary>
	/// DestroyImmediate is used outside play mode because Unity does not allow Destroy there. The
	/// name label is removed only together with an existing HP bar.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (this.StateContext != null)
		{
			this.StateContext.OnDestroy();
		}
		if (this.hpBar != null)
		{
			if (!Application.isPlaying)
			{
				UnityEngine.Object.DestroyImmediate(this.hpBar.gameObject);
				if (this.nameOverhead != null)
				{
					UnityEngine.Object.DestroyImmediate(this.nameOverhead.gameObject);
					this.nameOverhead = null;
				}
			}
			else
			{
				UnityEngine.Object.Destroy(this.hpBar.gameObject);
				if (this.nameOverhead != null)
				{
					UnityEngine.Object.Destroy(this.nameOverhead.gameObject);
					this.nameOverhead = null;
				}
			}
			this.hpBar = null;
		}
		if (Singleton<InGameManager>.IsValid())
		{
			Singleton<InGameManager>.I.InGameUI.MiniMap.RemoveCharacter(this);
		}
		if (this.ShadowRoot != null)
		{
			UnityEngine.Object.Destroy(this.ShadowRoot);
			this.ShadowRoot = null;
		}
	}

	/// <summary>
	/// Animation-event form: an int effect id and the name of the node to attach to, with no
	/// offset.
	/// </summary>
	public void PlayEffect(object[] args)
	{
		int id = (int)args[0];
		string text = (string)args[1];
		this.PlayEffect(id, text, Vector3.zero);
	}

	/// <summary>
	/// Falls back to the character's own transform when the named node is missing, then resets the
	/// effect's local transform to identity. The offset parameter is not applied.
	/// </summary>
	public EffectController PlayEffect(int id, string parent_node_name, Vector3 offset)
	{
		if (!Singleton<EffectManager>.IsValid())
		{
			return null;
		}
		Transform transform = this.SearchTransform(parent_node_name);
		if (transform == null)
		{
			transform = this.myTransform;
		}
		EffectController effectController = Singleton<EffectManager>.I.Create(id, transform);
		if (effectController == null)
		{
			return null;
		}
		effectController.Parent = transform;
		effectController.LocalPosition = Vector3.zero;
		effectController.LocalRotation = Quaternion.identity;
		effectController.LocalScale = Vector3.one;
		return effectController;
	}

	public void StopEffect(int id)
	{
		if (!Singleton<EffectManager>.IsValid())
		{
			return;
		}
		EffectController effectController = Singleton<EffectManager>.I.SearchEffect(id);
		if (effectController != null)
		{
			Singleton<EffectManager>.I.Destroy(effectController);
		}
	}

	public virtual float GetWalkSpeed()
	{
		return this.WalkSpeed;
	}

	public virtual float GetRunSpeed()
	{
		return this.RunSpeed;
	}

	/// <summary>
	/// Does nothing unless an action state is current.
	/// </summary>
	public void SetLookTargetForAction(bool isLook)
	{
		if (this.StateContext == null)
		{
			return;
		}
		IState currentState = this.StateContext.CurrentState;
		if (currentState != null)
		{
			CharacterStateAction characterStateAction = currentState as CharacterStateAction;
			if (characterStateAction != null)
			{
				characterStateAction.isLookTarget = isLook;
			}
		}
	}

	public virtual int GetNormalAttackSkillId(int index)
	{
		return 0;
	}

	public override void SetupDefaultShader()
	{
		base.SetupDefaultShader();
		foreach (Renderer renderer in this.toonRenderers)
		{
			if (!(renderer == null))
			{
				renderer.material.shader = Singleton<CharacterManager>.I.outlineShader;
				renderer.material.SetColor("_OutlineColor", new Color(0.2509804f, 0.13333334f, 0.06666667f));
			}
		}
	}

	public void SetVisible(bool isVisible)
	{
		foreach (Renderer renderer in this.toonRenderers)
		{
			if (!(renderer == null))
			{
				renderer.enabled = isVisible;
			}
		}
	}

	public override void SetupTargetShader()
	{
		base.SetupTargetShader();
		foreach (Renderer renderer in this.toonRenderers)
		{
			if (!(renderer == null))
			{
				renderer.material.SetColor("_OutlineColor", Color.red);
			}
		}
	}

	public override void SetupManualTargetShader()
	{
		base.SetupTargetShader();
		foreach (Renderer renderer in this.toonRenderers)
		{
			if (!(renderer == null))
			{
				renderer.material.SetColor("_OutlineColor", Color.red);
			}
		}
	}

	public override void SetupStealthShader()
	{
		foreach (Renderer renderer in this.toonRenderers)
		{
			if (!(renderer == null))
			{
				renderer.material.shader = Singleton<CharacterManager>.I.stealthShader;
				renderer.material.SetColor("_OutlineColor", new Color(0.2509804f, 0.13333334f, 0.06666667f));
			}
		}
	}

	/// <summary>
	/// POSITION snaps position and yaw, taking the direction as degrees about the up axis. STATUS
	/// and HEAL are ignored for dead characters; on an original they go through Status or Heal,
	/// which relay again, and on other copies they are evaluated directly. TARGET, HATE and
	/// POSITION are applied locally and rebroadcast by the original. Returns true when handled,
	/// otherwise defers to the base class.
	/// </summary>
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch (model.packet_type)
		{
		case PACKET_TYPE.POSITION:
		{
			Coop_Model_Position coop_Model_Position = (Coop_Model_Position)model;
			this.myTransform.position = coop_Model_Position.position;
			this.myTransform.rotation = Quaternion.AngleAxis(coop_Model_Position.direction, Vector3.up);
			if (base.IsOriginal)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model, model.GetType(), false, null);
			}
			break;
		}
		case PACKET_TYPE.STATUS:
		{
			Coop_Model_Status coop_Model_Status = (Coop_Model_Status)model;
			StatusData status = coop_Model_Status.ConvertToStatusData();
			if (!this.IsDead())
			{
				if (base.IsOriginal)
				{
					this.Status(status);
				}
				else
				{
					this.EvaluateStatusData(status);
				}
			}
			break;
		}
		case PACKET_TYPE.TARGET:
		{
			Coop_Model_Target coop_Model_Target = (Coop_Model_Target)model;
			StageObject stageObject = Singleton<StageManager>.I.GetStageObject(coop_Model_Target.TargetObjectId);
			this.SetTargetObjectImpl(stageObject);
			if (base.IsOriginal)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model, model.GetType(), false, null);
			}
			break;
		}
		case PACKET_TYPE.HATE:
		{
			Coop_Model_Hate coop_Model_Hate = (Coop_Model_Hate)model;
			this.hateMap = coop_Model_Hate.HateMap;
			if (base.IsOriginal)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model, model.GetType(), false, null);
			}
			break;
		}
		case PACKET_TYPE.HEAL:
		{
			Coop_Model_Heal coop_Model_Heal = (Coop_Model_Heal)model;
			HealData healData = coop_Model_Heal.ConvertToHealData();
			if (!this.IsDead())
			{
				if (base.IsOriginal)
				{
					this.Heal(healData);
				}
				else
				{
					this.EvaluateHeal(healData.HealValue, healData.IsDrawFont);
				}
			}
			break;
		}
		default:
			return base.HandleCoopEvent(model);
		}
		return true;
	}

	public bool IsPlaying()
	{
		return Motion.IsPlaying(base.animation, this.currentAnimationName);
	}

	/// <summary>
	/// A character in Predation cannot die, whatever the base class allows.
	/// </summary>
	protected override bool CurrentStateCanDie()
	{
		Character.StateID id = (Character.StateID)this.StateContext.CurrentState.GetID();
		return id != Character.StateID.Predation && base.CurrentStateCanDie();
	}

	public virtual void SetMulColor(Color color)
	{
		if (!Application.isPlaying)
		{
			return;
		}
		foreach (Renderer renderer in this.toonRenderers)
		{
			if (renderer != null)
			{
				renderer.material.SetColor("_Color", color);
			}
		}
	}

	public virtual void SetAddColor(Color color)
	{
		if (!Application.isPlaying)
		{
			return;
		}
		foreach (Renderer renderer in this.toonRenderers)
		{
			if (renderer != null)
			{
				renderer.material.SetColor("_AddColor", color);
			}
		}
	}

	protected bool IsValidSkill(int skillId)
	{
		if (!ActionSkillTable.Datas.ContainsKey(skillId))
		{
			return false;
		}
		ActionSkillTable.Data data = ActionSkillTable.Datas[skillId];
		if (data == null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Dead or destroyed keys are collected and removed after the loop because a Dictionary cannot
	/// be changed while it is enumerated; Unity's == null also catches destroyed objects. Inactive
	/// keys keep their value, and only Volatilization decays: 1.0 becomes 0.7 after 0.3 s, and 0.1
	/// clamps to 0.
	/// </summary>
	public void UpdateHate()
	{
		float deltaTime3D = Singleton<TimeManager>.I.DeltaTime3D;
		List<StageObject> list = new List<StageObject>();
		foreach (KeyValuePair<StageObject, Hate> keyValuePair in this.HateMap)
		{
			if (keyValuePair.Key == null || keyValuePair.Key.IsDead())
			{
				list.Add(keyValuePair.Key);
			}
			else
			{
				if (!keyValuePair.Key.gameObject.activeInHierarchy)
				{
					continue;
				}
				if (0f < keyValuePair.Value.Volatilization)
				{
					keyValuePair.Value.Volatilization -= deltaTime3D;
					if (keyValuePair.Value.Volatilization < 0f)
					{
						keyValuePair.Value.Volatilization = 0f;
					}
				}
			}
		}
		foreach (StageObject key in list)
		{
			this.HateMap.Remove(key);
		}
	}

	/// <summary>
	/// New entries start with the given amounts; existing ones add both amounts to what they
	/// already hold.
	/// </summary>
	public void AddHate(StageObject chara, float volatilization, float accumulation)
	{
		if (!this.HateMap.ContainsKey(chara))
		{
			Hate hate = new Hate();
			hate.Accumulation = accumulation;
			hate.Volatilization = volatilization;
			this.HateMap.Add(chara, hate);
			return;
		}
		this.HateMap[chara].Accumulation += accumulation;
		this.HateMap[chara].Volatilization += volatilization;
	}

	/// <summary>
	/// Multiplied into every toon renderer each frame by Update.
	/// </summary>
	public Color StatusColor { get; set; }

	/// <summary>
	/// One slot per Refer.Status value; null means that status is not active.
	/// </summary>
	public CharacterStatus GetStatus(Refer.Status statusId)
	{
		return this.statusList[(int)statusId];
	}

	/// <summary>
	/// Hit-based ailments read the abnormal state from the attack table; weapon-based ones read the
	/// state and its value from the attacker's weapon and pass a null hit. Slow maps to SpeedDown,
	/// Flame to Burning and Dark to Darkness. Faint becomes Stun only when no abnormal state was
	/// found.
	/// </summary>
	protected CharacterStatus SetupStatusImplFromAilments(StageObject attacker, int attackId, int hitId, bool isFaint, bool isFromHit)
	{
		AttackTable.HitData hitData = null;
		Refer.AbnormalState abnormalState = Refer.AbnormalState.None;
		int num = 0;
		if (isFromHit)
		{
			if (!AttackTable.Datas.ContainsKey(attackId))
			{
				Debug.LogError("AttackTable.Datas doesn't contain attackId: " + attackId);
				return null;
			}
			hitData = AttackTable.Datas[attackId].hitDatas[hitId];
			abnormalState = (Refer.AbnormalState)hitData.stat;
		}
		else
		{
			Character character = attacker as Character;
			if (character != null && character.EquipWeapon != null)
			{
				WeaponModel.Param param = character.EquipWeapon.param;
				num = param.statVal1;
				abnormalState = (Refer.AbnormalState)param.stat;
			}
		}
		if (abnormalState != Refer.AbnormalState.None)
		{
			switch (abnormalState)
			{
			case Refer.AbnormalState.Dark:
				return this.SetupDarkness(hitData);
			case Refer.AbnormalState.Flame:
				return this.SetupBurning(hitData, isFromHit, num);
			case Refer.AbnormalState.Freeze:
				return this.Freeze(hitData);
			case Refer.AbnormalState.Poison:
				return this.Poison(hitData, isFromHit, num);
			case Refer.AbnormalState.Shock:
				return this.Shock(hitData);
			case Refer.AbnormalState.Slow:
				return this.SpeedDown(hitData, isFromHit, num);
			default:
				return null;
			}
		}
		if (isFaint)
		{
			return this.Stun(hitData);
		}
		return null;
	}

	/// <summary>
	/// Dispatches on the hit's effect code. BeeInfest requires the attacker to be a Beehive and
	/// Conversion requires a Character; the casts throw otherwise.
	/// </summary>
	protected CharacterStatus SetupStatusImpl(StageObject attacker, int attackId, int hitId)
	{
		AttackTable.HitData hitData = null;
		if (!AttackTable.Datas.ContainsKey(attackId))
		{
			Debug.LogError("AttackTable.Datas doesn't contain attackId: " + attackId);
			return null;
		}
		hitData = AttackTable.Datas[attackId].hitDatas[hitId];
		switch ((Refer.Status)hitData.effect)
		{
		case Refer.Status.SpeedDown:
			return this.SpeedDown(hitData);
		case Refer.Status.SpeedUp:
			return this.SpeedUp(hitData);
		case Refer.Status.Stun:
			return this.Stun(hitData);
		case Refer.Status.BeeInfest:
		{
			Beehive beehive = (Beehive)attacker;
			return beehive.SetupInfestToChara(this, hitData);
		}
		case Refer.Status.Freeze:
			return this.Freeze(hitData);
		case Refer.Status.Shock:
			return this.Shock(hitData);
		case Refer.Status.Conversion:
		{
			Character attacker2 = (Character)attacker;
			return this.Conversion(attacker2, hitData);
		}
		case Refer.Status.DamageDown:
			return this.SetupDamageDown(hitData);
		case Refer.Status.DamageReflection:
			return this.SetupDamageReflection(hitData);
		case Refer.Status.Invincible:
			return this.SetupInvincible(hitData);
		case Refer.Status.Stealth:
			return this.SetupStealth(hitData);
		case Refer.Status.Burning:
			return this.SetupBurning(hitData);
		case Refer.Status.Darkness:
			return this.SetupDarkness(hitData);
		case Refer.Status.Stickiness:
			return this.SetupStickiness(hitData);
		case Refer.Status.Poison:
			return this.Poison(hitData);
		case Refer.Status.AtkUp:
			return this.SetupAtkUp(hitData);
		case Refer.Status.DefUp:
			return this.SetupDefUp(hitData);
		default:
			return null;
		}
	}

	/// <summary>
	/// Stores the result in its slot only when the id fits in statusList; the returned status may
	/// already have been there.
	/// </summary>
	public CharacterStatus SetupStatus(StageObject attacker, int attackId, int hitId)
	{
		CharacterStatus characterStatus = null;
		characterStatus = this.SetupStatusImpl(attacker, attackId, hitId);
		if (characterStatus != null && characterStatus.statusId < this.statusList.Length)
		{
			this.statusList[characterStatus.statusId] = characterStatus;
		}
		return characterStatus;
	}

	public CharacterStatus SetupStatusFromAilments(StageObject attacker, int attackId, int hitId, bool isFaint, bool isFromeHit)
	{
		CharacterStatus characterStatus = null;
		characterStatus = this.SetupStatusImplFromAilments(attacker, attackId, hitId, isFaint, isFromeHit);
		if (characterStatus != null && characterStatus.statusId < this.statusList.Length)
		{
			this.statusList[characterStatus.statusId] = characterStatus;
		}
		return characterStatus;
	}

	/// <summary>
	/// An active poison is returned unchanged, so repeated hits neither stack nor refresh it; the
	/// bad-status counter rises only when a new component is added to a user-controlled character.
	/// </summary>
	private CharacterStatusPoison Poison(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1)
	{
		CharacterStatusPoison characterStatusPoison = this.GetStatus(Refer.Status.Poison) as CharacterStatusPoison;
		if (characterStatusPoison == null)
		{
			characterStatusPoison = base.gameObject.AddComponent<CharacterStatusPoison>();
			if (isFromHit)
			{
				characterStatusPoison.Setup(this, hit);
			}
			else
			{
				characterStatusPoison.Setup(this, hit, weaponParamStatVal1);
			}
			if (this.controller != null && this.controller.IsUser())
			{
				Singleton<InGameManager>.I.result.TotalBadStatusNum++;
			}
		}
		return characterStatusPoison;
	}

	private CharacterStatusPoison Poison(AttackTable.HitData hit)
	{
		CharacterStatusPoison characterStatusPoison = this.GetStatus(Refer.Status.Poison) as CharacterStatusPoison;
		if (characterStatusPoison == null)
		{
			characterStatusPoison = base.gameObject.AddComponent<CharacterStatusPoison>();
			characterStatusPoison.Setup(this, hit);
			if (this.controller != null && this.controller.IsUser())
			{
				Singleton<InGameManager>.I.result.TotalBadStatusNum++;
			}
		}
		return characterStatusPoison;
	}

	/// <summary>
	/// Stun, freeze, shock and sleep also force Idle when newly applied, which ends any running
	/// action or movement.
	/// </summary>
	protected virtual CharacterStatusStun Stun(AttackTable.HitData hit)
	{
		CharacterStatusStun characterStatusStun = this.GetStatus(Refer.Status.Stun) as CharacterStatusStun;
		if (characterStatusStun == null)
		{
			characterStatusStun = base.gameObject.AddComponent<CharacterStatusStun>();
			characterStatusStun.Setup(this, hit);
			this.Idle(false);
			if (this.controller != null && this.controller.IsUser())
			{
				Singleton<InGameManager>.I.result.TotalBadStatusNum++;
			}
		}
		return characterStatusStun;
	}

	protected CharacterStatusFreeze Freeze(AttackTable.HitData hit)
	{
		CharacterStatusFreeze characterStatusFreeze = this.GetStatus(Refer.Status.Freeze) as CharacterStatusFreeze;
		if (characterStatusFreeze == null)
		{
			characterStatusFreeze = base.gameObject.AddComponent<CharacterStatusFreeze>();
			characterStatusFreeze.Setup(this, hit);
			this.Idle(false);
			if (this.controller != null && this.controller.IsUser())
			{
				Singleton<InGameManager>.I.result.TotalBadStatusNum++;
			}
		}
		return characterStatusFreeze;
	}

	protected CharacterStatusShock Shock(AttackTable.HitData hit)
	{
		CharacterStatusShock characterStatusShock = this.GetStatus(Refer.Status.Shock) as CharacterStatusShock;
		if (characterStatusShock == null)
		{
			characterStatusShock = base.gameObject.AddComponent<CharacterStatusShock>();
			characterStatusShock.Setup(this, hit);
			this.Idle(false);
			if (this.controller != null && this.controller.IsUser())
			{
				Singleton<InGameManager>.I.result.TotalBadStatusNum++;
			}
		}
		return characterStatusShock;
	}

	protected virtual void Sleep(AttackTable.HitData hit)
	{
		CharacterStatusSleep characterStatusSleep = this.GetStatus(Refer.Status.Sleep) as CharacterStatusSleep;
		if (characterStatusSleep == null)
		{
			characterStatusSleep = base.gameObject.AddComponent<CharacterStatusSleep>();
			characterStatusSleep.Setup(this, hit);
			this.Idle(false);
			if (this.controller != null && this.controller.IsUser())
			{
				Singleton<InGameManager>.I.result.TotalBadStatusNum++;
			}
		}
	}

	/// <summary>
	/// Unlike the ailments, an existing speed-up is set up again, so a new hit refreshes it.
	/// </summary>
	private CharacterStatusSpeedUp SpeedUp(AttackTable.HitData hit)
	{
		CharacterStatusSpeedUp characterStatusSpeedUp = this.GetStatus(Refer.Status.SpeedUp) as CharacterStatusSpeedUp;
		if (characterStatusSpeedUp == null)
		{
			characterStatusSpeedUp = base.gameObject.AddComponent<CharacterStatusSpeedUp>();
		}
		characterStatusSpeedUp.Setup(this, hit);
		return characterStatusSpeedUp;
	}

	private CharacterStatusSpeedDown SpeedDown(AttackTable.HitData hit)
	{
		CharacterStatusSpeedDown characterStatusSpeedDown = this.GetStatus(Refer.Status.SpeedDown) as CharacterStatusSpeedDown;
		if (characterStatusSpeedDown == null)
		{
			characterStatusSpeedDown = base.gameObject.AddComponent<CharacterStatusSpeedDown>();
			characterStatusSpeedDown.Setup(this, hit);
			if (this.controller != null && this.controller.IsUser())
			{
				Singleton<InGameManager>.I.result.TotalBadStatusNum++;
			}
		}
		return characterStatusSpeedDown;
	}

	private CharacterStatusSpeedDown SpeedDown(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1)
	{
		CharacterStatusSpeedDown characterStatusSpeedDown = this.GetStatus(Refer.Status.SpeedDown) as CharacterStatusSpeedDown;
		if (characterStatusSpeedDown == null)
		{
			characterStatusSpeedDown = base.gameObject.AddComponent<CharacterStatusSpeedDown>();
			if (isFromHit)
			{
				characterStatusSpeedDown.Setup(this, hit);
			}
			else
			{
				characterStatusSpeedDown.Setup(this, hit, weaponParamStatVal1);
			}
			if (this.controller != null && this.controller.IsUser())
			{
				Singleton<InGameManager>.I.result.TotalBadStatusNum++;
			}
		}
		return characterStatusSpeedDown;
	}

	private CharacterStatusConversion Conversion(Character attacker, AttackTable.HitData hit)
	{
		CharacterStatusConversion characterStatusConversion = this.GetStatus(Refer.Status.Conversion) as CharacterStatusConversion;
		if (characterStatusConversion == null)
		{
			characterStatusConversion = base.gameObject.AddComponent<CharacterStatusConversion>();
			characterStatusConversion.Setup(this, hit, attacker);
			if (this.controller != null && this.controller.IsUser())
			{
				Singleton<InGameManager>.I.result.TotalBadStatusNum++;
			}
		}
		return characterStatusConversion;
	}

	private CharacterStatusDamageDown SetupDamageDown(AttackTable.HitData hit)
	{
		CharacterStatusDamageDown characterStatusDamageDown = this.GetStatus(Refer.Status.DamageDown) as CharacterStatusDamageDown;
		if (characterStatusDamageDown == null)
		{
			characterStatusDamageDown = base.gameObject.AddComponent<CharacterStatusDamageDown>();
			characterStatusDamageDown.Setup(this, hit);
		}
		return characterStatusDamageDown;
	}

	private CharacterStatusDamageReflection SetupDamageReflection(AttackTable.HitData hit)
	{
		CharacterStatusDamageReflection characterStatusDamageReflection = this.GetStatus(Refer.Status.DamageReflection) as CharacterStatusDamageReflection;
		if (characterStatusDamageReflection == null)
		{
			characterStatusDamageReflection = base.gameObject.AddComponent<CharacterStatusDamageReflection>();
			characterStatusDamageReflection.Setup(this, hit);
		}
		return characterStatusDamageReflection;
	}

	private CharacterStatusInvincible SetupInvincible(AttackTable.HitData hit)
	{
		CharacterStatusInvincible characterStatusInvincible = this.GetStatus(Refer.Status.Invincible) as CharacterStatusInvincible;
		if (characterStatusInvincible == null)
		{
			characterStatusInvincible = base.gameObject.AddComponent<CharacterStatusInvincible>();
			characterStatusInvincible.Setup(this, hit);
		}
		return characterStatusInvincible;
	}

	private CharacterStatusStealth SetupStealth(AttackTable.HitData hit)
	{
		CharacterStatusStealth characterStatusStealth = this.GetStatus(Refer.Status.Stealth) as CharacterStatusStealth;
		if (characterStatusStealth == null)
		{
			characterStatusStealth = base.gameObject.AddComponent<CharacterStatusStealth>();
			characterStatusStealth.Setup(this, hit);
		}
		return characterStatusStealth;
	}

	private CharacterStatusBurning SetupBurning(AttackTable.HitData hit)
	{
		CharacterStatusBurning characterStatusBurning = this.GetStatus(Refer.Status.Burning) as CharacterStatusBurning;
		if (characterStatusBurning == null)
		{
			characterStatusBurning = base.gameObject.AddComponent<CharacterStatusBurning>();
			characterStatusBurning.Setup(this, hit);
			if (this.controller != null && this.controller.IsUser())
			{
				Singleton<InGameManager>.I.result.TotalBadStatusNum++;
			}
		}
		return characterStatusBurning;
	}

	private CharacterStatusBurning SetupBurning(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1)
	{
		CharacterStatusBurning characterStatusBurning = this.GetStatus(Refer.Status.Burning) as CharacterStatusBurning;
		if (characterStatusBurning == null)
		{
			characterStatusBurning = base.gameObject.AddComponent<CharacterStatusBurning>();
			if (isFromHit)
			{
				characterStatusBurning.Setup(this, hit);
			}
			else
			{
				characterStatusBurning.Setup(this, hit, weaponParamStatVal1);
			}
			if (this.controller != null && this.controller.IsUser())
			{
				Singleton<InGameManager>.I.result.TotalBadStatusNum++;
			}
		}
		return characterStatusBurning;
	}

	private CharacterStatusDarkness SetupDarkness(AttackTable.HitData hit)
	{
		CharacterStatusDarkness characterStatusDarkness = this.GetStatus(Refer.Status.Darkness) as CharacterStatusDarkness;
		if (characterStatusDarkness == null)
		{
			characterStatusDarkness = base.gameObject.AddComponent<CharacterStatusDarkness>();
			characterStatusDarkness.Setup(this, hit);
			if (this.controller != null && this.controller.IsUser())
			{
				Singleton<InGameManager>.I.result.TotalBadStatusNum++;
			}
		}
		return characterStatusDarkness;
	}

	private CharacterStatusStickiness SetupStickiness(AttackTable.HitData hit)
	{
		CharacterStatusStickiness characterStatusStickiness = this.GetStatus(Refer.Status.Stickiness) as CharacterStatusStickiness;
		if (characterStatusStickiness == null)
		{
			characterStatusStickiness = base.gameObject.AddComponent<CharacterStatusStickiness>();
			characterStatusStickiness.Setup(this, hit);
			if (this.controller != null && this.controller.IsUser())
			{
				Singleton<InGameManager>.I.result.TotalBadStatusNum++;
			}
		}
		return characterStatusStickiness;
	}

	private CharacterStatusAtkUp SetupAtkUp(AttackTable.HitData hit)
	{
		CharacterStatusAtkUp characterStatusAtkUp = this.GetStatus(Refer.Status.AtkUp) as CharacterStatusAtkUp;
		if (characterStatusAtkUp == null)
		{
			characterStatusAtkUp = base.gameObject.AddComponent<CharacterStatusAtkUp>();
			characterStatusAtkUp.Setup(this, hit);
		}
		return characterStatusAtkUp;
	}

	private CharacterStatusDefUp SetupDefUp(AttackTable.HitData hit)
	{
		CharacterStatusDefUp characterStatusDefUp = this.GetStatus(Refer.Status.DefUp) as CharacterStatusDefUp;
		if (characterStatusDefUp == null)
		{
			characterStatusDefUp = base.gameObject.AddComponent<CharacterStatusDefUp>();
			characterStatusDefUp.Setup(this, hit);
		}
		return characterStatusDefUp;
	}

	/// <summary>
	/// Clears the slot only if it holds this exact component and does not destroy it; a different
	/// component in the slot is logged and left in place.
	/// </summary>
	public void RemoveStatus(CharacterStatus status)
	{
		if (status == null)
		{
			return;
		}
		int statusId = status.statusId;
		if (statusId >= this.statusList.Length)
		{
			return;
		}
		if (this.statusList[statusId] == null)
		{
			return;
		}
		if (this.statusList[statusId] == status)
		{
			this.statusList[statusId] = null;
		}
		else
		{
			Debug.Log("Wrong Status Component !!! : statusId = " + status.statusId.ToString());
		}
	}

	/// <summary>
	/// Destroys the first component of the stored status's type on this object, then clears the
	/// slot.
	/// </summary>
	private void RemoveStatus(Refer.Status statusId)
	{
		if ((int)statusId >= this.statusList.Length)
		{
			return;
		}
		if (this.statusList[(int)statusId] == null)
		{
			return;
		}
		Component component = base.gameObject.GetComponent(this.statusList[(int)statusId].GetType());
		if (component != null)
		{
			UnityEngine.Object.Destroy(component);
		}
		this.statusList[(int)statusId] = null;
	}

	/// <summary>
	/// Destroys every status component, buffs included; the statusList slots are left as they are.
	/// </summary>
	public void RecoverAllAbnormalStatus()
	{
		foreach (CharacterStatus obj in base.gameObject.GetComponents<CharacterStatus>())
		{
			UnityEngine.Object.Destroy(obj);
		}
	}

	protected const float LabelHeight = 1f;

	protected int groupID;

	/// <summary>
	/// Objects that get blob shadows in SetupShadow; SearchShadows can fill it by matching names.
	/// </summary>
	[SerializeField]
	protected List<GameObject> shadows;

	protected CharacterManager characterManager;

	public CharacterController characterController;

	public ControllerBase controller;

	/// <summary>
	/// Used in UpdatePosition as the Lerp factor per second: 10 × 0.02 s closes 20% of the gap each
	/// frame, and values at or above 1/frame time snap at once.
	/// </summary>
	private float rotateSpeed;

	public List<string> animationNames;

	public InGameManager.Enemy stageEnemyData;

	public AttackTable.Data currentAttack;

	protected bool isLookDamage;

	private bool isGravity;

	public string currentAnimationName;

	[HideInInspector]
	public Transform statusTransform;

	[HideInInspector]
	public float baseScale;

	[HideInInspector]
	public bool isDamage;

	private Dictionary<StageObject, Hate> hateMap;

	protected Transform rootTransform;

	/// <summary>
	/// Built in SetupParameterFromEnemyData; while null, ailment ticking, knockback push and
	/// ailment-driven statuses are skipped.
	/// </summary>
	protected StatusAilments statusAilments;

	protected MonsterTable.Data monsterData;

	protected int baseAttackValue;

	protected int baseDefenseValue;

	protected int baseHit;

	protected int baseAgi;

	/// <summary>
	/// Pending area from CreateAngleArea(object[]); consumed by AttackInsideArea or faded out on
	/// Death.
	/// </summary>
	protected AngleArea effectArea;

	private HealFont healFont;

	private CharacterStatus[] statusList;

	/// <summary>
	/// Zero alpha, so only the RGB channels go into the additive flash.
	/// </summary>
	private static Color attackFlashColor = new Color(0.75f, 0f, 0f, 0f);

	public enum ActingActionMode
	{
		None,
		Normal,
		IsCancelable
	}

	public enum MoveStateType
	{
		Stop,
		Walk,
		Run,
		Max
	}

	/// <summary>
	/// The numeric order must match the ids the states report: code compares GetID with 3 for
	/// MoveToTarget and casts ids to this enum.
	/// </summary>
	public enum StateID
	{
		Idle,
		Action,
		Move,
		MoveToTarget,
		MoveToPos,
		MoveToPaths,
		MoveTurning,
		MoveBackward,
		Damage,
		DamageBlast,
		DamageUpper,
		Down,
		Stun,
		Dead,
		Rolling,
		Rotate,
		SkillWaiting,
		StepIn,
		Guard,
		Predation,
		Max
	}

	/// <summary>
	/// Ids the common states return from GetID: the StateID numbers, plus the town carpenter's
	/// states after every battle state id.
	/// </summary>
	public enum State
	{
		Idle = (int)StateID.Idle,
		Action = (int)StateID.Action,
		MoveToPos = (int)StateID.MoveToPos,
		Damage = (int)StateID.Damage,
		DamageBlast = (int)StateID.DamageBlast,
		DamageUpper = (int)StateID.DamageUpper,
		Down = (int)StateID.Down,
		Dead = (int)StateID.Dead,
		Rolling = (int)StateID.Rolling,
		Guard = (int)StateID.Guard,
		Working = 100,
		JumpBuilding,
	}

	public const int STATE_IDLE = (int)StateID.Idle;

	/// <summary>
	/// Motion numbers PlayMotionDirect plays for the town carpenter and the weapon break; the
	/// numbers follow Motion's (Motion.GetId with no motion or weapon type).
	/// </summary>
	public enum MotionType
	{
		Dance = 40,
		AcsWeaponEquipFirst,
		AcsWeaponBreak,
	}
}
