/*
 * Gives every moving object on a stage its shared behaviour: HP held in baseData.questData, damage
 * applied with an HP bar and a hit flash, death with item drops, an outline width that depends on
 * camera distance, projectile spawning, and relaying damage in coop. Each frame, Update drives the
 * StateContext, sets HP to 0 when the object falls below y -10, then checks for a death that was
 * missed; LateUpdate sets the "_Outline" value on the renderers collected in Start. In coop, a
 * local hit is first sent over the network, and only ORIGINAL or STANDALONE objects subtract HP;
 * incoming DAMAGE packets arrive through HandleCoopEvent. Many methods are virtual hooks with
 * empty or pass-through bodies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ステージ上にいる動く物体クラス
/// </summary>
[ExecuteInEditMode]
public class StageObject : MonoBehaviour
{
	/// <summary>
	/// When this is null, or its CurrentState is null, Update returns at once, which also skips the
	/// fall check and the death check.
	/// </summary>
	[SerializeField] IStateContext stateContext; 
	public IStateContext StateContext
	{
		get { return stateContext; }
		set { stateContext = value; }
	}

	[SerializeField] bool isTargetable = false;
	public bool IsTargetable
	{
		get { return isTargetable; }
		set { isTargetable = value; }
	}
	
	/// <summary>
	/// Decides which copy owns the object's HP: only ORIGINAL and STANDALONE subtract it in Damage
	/// and zero it on falling, MIRROR forwards damage to the host, and PUPPET sends nothing from
	/// Damage.
	/// </summary>
	public enum CoopModeType
	{
		ORIGINAL,		// 元
		MIRROR,			// 鏡
		PUPPET,			// パペット
		STANDALONE,		// シングル
	}

	/// <summary>
	/// Coop packet addresses that name no single object: the room's members (CoopManager) and the
	/// stage (StageManager's state packets, sent to 1001).
	/// </summary>
	public enum SpecialTargetId
	{
		AllRoomCharacters = (int)Coop_Model_Base.DEST_OBJECT_ID.COOP_MANAGER_ID,
		AllStageObjects = (int)Coop_Model_Base.DEST_OBJECT_ID.STAGE_MANAGER_ID,
	}
	/// <summary>
	/// STANDALONE by default, so an object outside coop applies its own HP changes and deaths.
	/// </summary>
	private CoopModeType coopMode = CoopModeType.STANDALONE;
	
	public CoopModeType CoopMode
	{
		get { return coopMode; }
		set { coopMode = value; }
	}
	
	public bool IsOriginal
	{
		get { return coopMode == CoopModeType.ORIGINAL; }
	}
	
	public bool IsMirror
	{
		get { return coopMode == CoopModeType.MIRROR; }
	}
	
	public bool IsPuppet
	{
		get { return coopMode == CoopModeType.PUPPET; }
	}

	public bool IsStandalone
	{
		get { return coopMode == CoopModeType.STANDALONE; }
	}
	
	private PacketReceiver packetReceiver;
	
	/// <summary>
	/// Adds a PacketReceiver on first read if Awake did not already add one (Awake adds it only in
	/// coop); later reads return the same component.
	/// </summary>
	public PacketReceiver PacketReceiver
	{
		get
		{
			if(packetReceiver == null)
			{
				packetReceiver = this.gameObject.AddComponent<PacketReceiver>();
			}
			return packetReceiver;
		}
	}
	
	private CoopEventDispatcher coopEventDispatcher;
	
	/// <summary>
	/// Created lazily in the same way as PacketReceiver, so the component exists whether or not
	/// Awake saw a coop session.
	/// </summary>
	public CoopEventDispatcher CoopEventDispatcher
	{
		get
		{
			if(coopEventDispatcher == null)
			{
				coopEventDispatcher = this.gameObject.AddComponent<CoopEventDispatcher>();
			}
			return coopEventDispatcher;
		}
	}
	
	/// <summary>
	/// Per-object defensive data that CreateDamageData passes to AttackCollision.CreateDamageData
	/// when a hit is built.
	/// </summary>
	[Serializable]
	public class Defence
	{
		[SerializeField] int defenseValue = 0; public int DefenseValue { get { return defenseValue; } set { defenseValue = value; } }
		public StageObject defencer = null;
		[SerializeField] WeaponAttributeBlock weaponAttributeBlock = new WeaponAttributeBlock(); public WeaponAttributeBlock WeaponAttributeBlock { get { return weaponAttributeBlock; } set { weaponAttributeBlock = value; } }
		[SerializeField] AttributeBlock attributeBlock = new AttributeBlock(); public AttributeBlock AttributeBlock { get { return attributeBlock; } set { attributeBlock = value; } }
		[SerializeField] ElementInvalid elementInvalid = new ElementInvalid(); public ElementInvalid ElementInvalid { get { return elementInvalid; } set { elementInvalid = value; } }
		[SerializeField] StatusAilmentsBlock statusAilmentsBlock = new StatusAilmentsBlock(); public StatusAilmentsBlock StatusAilmentsBlock { get { return statusAilmentsBlock; } set { statusAilmentsBlock = value; } }
	}

	[Serializable]
	public class QuestData
	{
		/// <summary>
		/// Int32.MaxValue HP and team -1 match what the Hp, MaxHp and TeamID getters return when no
		/// quest data is attached.
		/// </summary>
		public int hp = Int32.MaxValue;
		public int maxHp = Int32.MaxValue;
		public int teamID = -1;
	}

	public InGameManager.Data baseData;

	public int Hp
	{
		// With no baseData or questData the object reads as having Int32.MaxValue HP, so UpdateDie
		// never kills it, and the setter silently drops writes.
		get { return baseData==null ? Int32.MaxValue : baseData.questData==null ? Int32.MaxValue : baseData.questData.hp; }
		set { if (baseData==null) return; if (baseData.questData==null) return; baseData.questData.hp = value; }
	}

	public int MaxHp
	{
		get { return baseData==null ? Int32.MaxValue : baseData.questData==null ? Int32.MaxValue : baseData.questData.maxHp; }
		set { if (baseData==null) return; if (baseData.questData==null) return; baseData.questData.maxHp = value; }
	}

	public int TeamID
	{
		// The fallback of -1 fails SetupHpBar's range check, so the gauge keeps the prefab's
		// colour.
		get { return baseData==null ? -1 : baseData.questData==null ? -1 : baseData.questData.teamID; }
		set { if (baseData==null) return; if (baseData.questData==null) return; baseData.questData.teamID = value; }
	}

	/// <summary>
	/// Set once in Awake from the object's own collider.
	/// </summary>
	public float Height { get; protected set; }

	/// <summary>
	/// Filled in Start; several methods write shader properties through Renderer.material, which in
	/// Unity gives each renderer its own material instance.
	/// </summary>
	protected List<Renderer> toonRenderers = new List<Renderer>();

	protected UI_Life hpBar = null;
	protected UISprite hpBarGauge = null;
	protected GameObject hpBarParentPanel = null;
	protected UI_Name nameOverhead = null;

	public Transform myTransform = null;
	public Camera dispCamera = null;

	[SerializeField] int attackValue = 0; public int AttackValue { get { return attackValue; } set { attackValue = value; } }
	[SerializeField] int hit = 0; public int Hit { get { return hit; } protected set { hit = value; } }
	[SerializeField] int agi = 0; public int Agi { get { return agi; } protected set { agi = value; } }
	public Defence defence = new Defence();

	public StageObject TargetObject { get; set; }
	public bool IsShoot { get; protected set; }
	protected List<Item> items = new List<Item>();

	/// <summary>
	/// Every projectile made by Shoot is added here so OnDestroy can destroy it along with its
	/// owner.
	/// </summary>
	public List<GameObject> bullets = new List<GameObject>();
	/// <summary>
	/// Recomputed each LateUpdate; 0.003 is also the value used when no camera is available.
	/// </summary>
	protected float outLineSize = 0.003f;
	
	protected virtual void Awake()
	{
		TargetObject = null;
		IsShoot = false;
		
		// In coop the dispatcher and receiver are added up front; otherwise the properties create
		// them on first use.
		if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			coopEventDispatcher = this.gameObject.AddComponent<CoopEventDispatcher>();
			packetReceiver = this.gameObject.AddComponent<PacketReceiver>();
		}
		
		// Height comes from the collider: a sphere of radius 0.5 gives 1, a capsule gives its
		// height, a box gives size.y. A collider of any other type leaves Height at 0, while
		// having no collider gives 1.
		if (collider != null)
		{
			var type = collider.GetType();
			if (type == typeof(SphereCollider))
			{
				var c = collider as SphereCollider;
				this.Height = c.radius * 2f;
			}
			else if (type == typeof(CapsuleCollider))
			{
				var c = collider as CapsuleCollider;
				this.Height = c.height;
			}
			else if (type == typeof(BoxCollider))
			{
				var c = collider as BoxCollider;
				this.Height = c.size.y;
			}
		}
		else
		{
			Height = 1f;	// 高さなし
		}

		// Cached here; most methods below read myTransform, so they depend on Awake having run.
		this.myTransform = this.transform;
	}

	/// <summary>
	/// The base version returns default QuestData; subclasses can override it.
	/// </summary>
	public virtual StageObject.QuestData CreateQuestData()
	{
		return new StageObject.QuestData();
	}

	protected virtual void Start()
	{
		// GetComponentsInChildren skips inactive objects, and renderers added after Start are
		// never collected, so they get no outline or flash.
		var meshRenderers = GetComponentsInChildren<MeshRenderer>();
		foreach (var r in meshRenderers)
		{
			toonRenderers.Add(r);
		}
		var skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (var r in skinnedMeshRenderers)
		{
			toonRenderers.Add(r);
		}
	}
	
	protected virtual void Update()
	{
		if (this.StateContext == null) return;
		if (this.StateContext.CurrentState == null) return;

		// The state update may change or clear the current state, hence the second null check that
		// follows.
		this.StateContext.Update();

		// 状態が変わる可能性があるため、もう一回チェック
		if (this.StateContext.CurrentState == null) return;
		// ステージ外に出たら死
		if (transform.position.y < -10.0f && Hp > 0)
		{
			// Only the owning copy sets HP to 0 after a fall below y -10; mirrors and puppets wait
			// for the owner's packets. The UpdateDie call after this then runs Death.
			if (IsOriginal || IsStandalone)
			{
				Hp = 0;
			}
		}

		// 死亡漏れチェック
		UpdateDie(null);
	}

	/// <summary>
	/// The base version only blocks a death once IsDead is true; because the base IsDead is always
	/// false, the base always allows the check.
	/// </summary>
	protected virtual bool CurrentStateCanDie()
	{
		if (IsDead()) return false;
		return true;
	}

	//! 死亡チェック
	protected bool UpdateDie(DamageData damage)
	{
		// Returns true only when it called Death. A null damage, a SkillId of -1 or a null
		// attacker leads to the parameterless Death. Because Update calls this every frame, Death
		// runs again on each frame while Hp stays at or below 0 and CurrentStateCanDie is true.
		if (!CurrentStateCanDie()) return false;
		if (0 < Hp) return false;
		if (damage != null && damage.SkillId != -1 && damage.Attacker != null)
		{
			Death(damage.SkillId, damage.Attacker);
		}
		else
		{
			Death();
		}
		return true;
	}

	protected virtual void LateUpdate()
	{
		// The class runs in edit mode, so outline scaling is limited to play mode.
		if (!Application.isPlaying) return;
		if (!Singleton<CameraManager>.IsValid()) return;
		var cm = Singleton<CameraManager>.I;

		if (toonRenderers.Count <= 0) return;

		var c = dispCamera;
		if (c == null)
		{
			c = cm.root3D;
		}

		if (c != null)
		{
			// Example: near plane 0.3, far plane 100.3, distance 50.3 gives dist 50 and lerpValue
			// 0.5, so the width is midway between the min and max sizes, then halved at a 30°
			// field of view. Mathf.Lerp clamps t to 0..1.
			float dist = (c.transform.position - myTransform.position).magnitude - c.nearClipPlane;
			float lerpValue = dist / (c.farClipPlane - c.nearClipPlane);
			outLineSize = Mathf.Lerp(cm.outlineMinDistanceSize, cm.outlineMaxDistanceSize, lerpValue);
			outLineSize *= (c.fieldOfView / 60f);
		}
		else
		{
			outLineSize = 0.003f;
		}
		foreach (var r in toonRenderers)
		{
			if (r != null)
			{
				r.material.SetFloat("_Outline", outLineSize);
			}
		}
	}

	protected virtual void OnDestroy()
	{
		// 弾はここで削除
		foreach (var bullet in bullets)
		{
			if (bullets != null)
			{
				Destroy(bullet);
			}
		}

		// In play mode the outline on each toon renderer is set to 0.0001 as the object is
		// destroyed.
		if (Application.isPlaying)
		{
			foreach (var r in toonRenderers)
			{
				if (r != null)
				{
					r.material.SetFloat("_Outline", 0.0001f);
				}
			}
		}
	}

	//! 自分が死亡した時
	public virtual void Death(int skillId, StageObject attacker)
	{
		// The base version ignores the skill and the attacker and runs the plain Death.
		Death();
	}
    
    /// <summary>
    /// 自分が死亡した時
    /// </summary>
    public virtual void Death()
    {
		// アイテムドロップ
        DropItems(items.ToArray());

        // Runs after the items from SetupItems have been dropped at GetCenterPosition; the gauge
        // is emptied and the bar is hidden.
        if (hpBarGauge != null)
        {
            hpBarGauge.fillAmount = 0f;
        }
		HideHpBar();
    }

	//! HPバーセットアップ
	public virtual void SetupHpBar()
	{
        // Needs UIManager; GlobalDataManager is read without an IsValid check, so it must exist.
        // Example: TeamID 1 with four TeamColors takes TeamColors[1], while -1 keeps the prefab
        // colour. The bar starts hidden.
        if (!Singleton<UIManager>.IsValid()) return;
		hpBarParentPanel = Singleton<UIManager>.I.UIHpBars.gameObject;

        hpBar = (UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Life")) as GameObject).GetComponent<UI_Life>();
        hpBar.parent = this;
        hpBar.transform.parent = hpBarParentPanel.transform;
        hpBar.transform.localScale = Vector3.one;
        hpBarGauge = hpBar.Gauge;
		if (0 <= TeamID && TeamID < Singleton<GlobalDataManager>.I.TeamColors.Length)
		{
		    hpBarGauge.color = Singleton<GlobalDataManager>.I.TeamColors[TeamID];
		}

		HideHpBar();
	}

	//! HPバースライダーセット
	protected virtual void SetHpSlider()
	{
		if (hpBarGauge == null) return;
		// Float ratio: Hp 30 and MaxHp 120 give fillAmount 0.25; with the MaxValue defaults the
		// ratio is 1.
		var rate = (float)Hp / (float)MaxHp;
		if (Hp <= 0)
		{
			hpBarGauge.fillAmount = 0f;
		}
		hpBarGauge.fillAmount = rate;
	}

    /// <summary>
    /// ヘルスバーを非表示にする
    /// </summary>
    public void HideHpBar()
    {
		// Safe to call before SetupHpBar, since it returns when no bar exists.
		if (hpBar == null) return;
		hpBar.DispOff();
    }

	//! HPを減らしてHPバーを表示する
	protected void DecreaseHpAndShowHpBar(int damageValue, float displayTime)
	{
		// Example: Hp 10 with damage 4 leaves 6 and shows the bar for displayTime seconds; damage
		// 15 gives -5, which is clamped to 0 and does not show the bar in this call. A negative
		// damageValue raises Hp.
		Hp -= damageValue;
		if (Hp < 0)
		{
			Hp = 0;
		}
        else if (hpBar != null)
        {
            hpBar.DispOn(displayTime);
        }
		SetHpSlider();
	}
    
    /// <summary>
    /// ダメージ情報を作成する
    /// </summary>
    /// <returns></returns>
    public virtual DamageData CreateDamage()
    {
		// The base version makes no damage; subclasses override it.
		return null;
	}

    protected virtual DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		// Builds the hit from this object's Defence and the back-attack flag, then records the
		// name of the object that was struck.
		var damage = ac.CreateDamageData(defence, isBackAttack);

		// 攻撃に当たった場合当たった対象をコンポーネントへ登録する
		damage.HitObjName = hitObj.name;
		return damage;
	}

	/// <summary>
	/// ダメージを計算する
	/// </summary>
	/// <param name="damage"></param>
	/// <returns></returns>
	protected virtual int CalculateDamage(DamageData damage)
	{
		// Pass-through hook; subclasses can change the physical part here.
		int damageValue = damage.DamageValue;
		return damageValue;
	}

	/// <summary>
	/// 属性ダメージを計算する
	/// </summary>
	/// <param name="damage"></param>
	/// <returns></returns>
	protected virtual int CalculateElementDamage(DamageData damage)
	{
		int elementDamageValue = damage.ElementDamageValue;
		return elementDamageValue;
	}

	/// <summary>
	/// ダメージを実際に計算する
	/// </summary>
	protected virtual int EvaluateDamageData(DamageData damage)
	{
		// Both parts are computed before the effect plays so the damage font can show them.
		// Example: 40 physical and 10 elemental subtract 50 and show the bar for 3 s, pass 40 to
		// UpdatePlayerSp, and return 50. Deciding on death is left to the caller.
		var damageValue = CalculateDamage(damage);
		var elementDamageValue = CalculateElementDamage(damage);
		PlayDamageEffect(this, damage, damageValue, elementDamageValue, damage.AttackerPosition);
		DecreaseHpAndShowHpBar(damageValue + elementDamageValue, 3f);
		UpdatePlayerSp(damage, damageValue);

		return damageValue + elementDamageValue;
	}

	//! ダメージとスキルIDからspを増減
	protected virtual void UpdatePlayerSp(DamageData damage, int damageValue)
	{
	}
	
	/// <summary>
	/// ダメージを実際に計算する
	/// </summary>
	public virtual void Damage(DamageData damage)
	{
		// CoopManager is read without an IsValid check. In coop, any non-puppet sends the hit
		// addressed to its own stage object id: the owner broadcasts it, a mirror sends it only to
		// the host.
		if (Singleton<CoopManager>.I.IsCoop && !IsPuppet)
		{
			Coop_Model_Damage cmd = new Coop_Model_Damage(damage);
			cmd.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			if (IsOriginal || IsStandalone)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Damage>(cmd);
			}
			else if (IsMirror)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Damage>(cmd);
			}
		}
		
		// Only the owning copy applies HP loss and checks for death; a mirror only reports the
		// hit.
		if(IsOriginal || IsStandalone)
		{
			EvaluateDamageData(damage);

			// 死亡確認
			if (UpdateDie(damage))
			{
				// UpdateDie returns true only when Death ran, so in the base class the hit flash
				// plays only on the killing hit.
				OnDamageReaction(damage);
			}
		}
	}

	//! ダメージエフェクトを再生
	protected virtual DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
	{
		// The effect is placed at GetCenterPosition, and the DamageFont it makes is returned.
		return damage.PlayHitEffect(damageValue, elementDamageValue, GetCenterPosition(), attackerPosition, hitObj);
	}

	//! ダメージを受けた時のリアクション(コライダーをオフにするとか)
	protected virtual void OnDamageReaction(DamageData damage)
	{
		SetHitFlash();
	}

	/// <summary>
	/// 死んでいるかどうか
	/// </summary>
	/// <returns></returns>
	public virtual bool IsDead()
	{
		// The base version is never dead; subclasses override this to stop repeated deaths and to
		// end targeting.
		return false;
	}

	/// <summary>
	/// 生きているかどうか
	/// </summary>
	/// <returns></returns>
	public bool IsAlive()
	{
		return !IsDead();
	}
    
    /// <summary>
    /// ダメージの色
    /// </summary>
    private Color attackFlashColor = new Color(0.5f, 0.5f, 0.5f, 0f);
    
    /// <summary>
    /// ダメージを与えた時の色を変更する。
    /// </summary>
    private void SetHitFlash()
    {
		// Sets a grey add-colour first, then iTween tweens 0 to 1 over 0.5 s with easeInQuad,
		// sending each value to OnUpdateHitFlash on this GameObject.
		foreach (var r in toonRenderers)
		{
			if (r != null)
			{
				r.material.SetColor("_AddColor", attackFlashColor);
			}
		}

		iTween.ValueTo(this.gameObject, iTween.Hash(
			"name",       "HitFlash",
			"from",       0f,
			"to",         1f,
			"time",       0.5f,
			"easetype",   iTween.EaseType.easeInQuad,
			"onupdate",   "OnUpdateHitFlash"));
    }
    
    /// <summary>
    /// SetHitFlashの量を線形補完する
    /// </summary>
    /// <param name="value">ポイント補完[0:1]</param>
    void OnUpdateHitFlash(float value)
    {
		foreach (var r in toonRenderers)
		{
			if (r != null)
			{
				// Example: at 0.5 the colour is halfway from (0.5,0.5,0.5,0) to black, giving
				// (0.25,0.25,0.25,0.5); at 1 it is black, the same as ResetColor.
				r.material.SetColor("_AddColor", Color.Lerp(attackFlashColor, Color.black, value));
			}
		}
    }
    
    /// <summary>
    /// 色を元に戻す
    /// </summary>
    public void ResetColor()
    {
		foreach (var r in toonRenderers)
		{
			if (r != null)
			{
				// Black is the neutral add-colour, the value the hit flash ends on.
				r.material.SetColor("_AddColor", Color.black);
			}
		}
    }
    
    /// <summary>
    /// 中心位置を取得する
    /// </summary>
    /// <returns>The center position.</returns>
	public virtual Vector3 GetCenterPosition()
    {
        // The base version uses the pivot; drops, damage fonts and centred shots all depend on
        // this position.
        return myTransform.position;
    }
    
    /// <summary>
    /// 攻撃対象から見た弱点位置を取得する
    /// </summary>
    /// <returns>The center position.</returns>
	public virtual Transform GetWeakPointTransform(StageObject attacker = null)
    {
        return myTransform;
    }
    
    /// <summary>
    /// 攻撃対象から見た弱点位置を取得する
    /// </summary>
    /// <returns>The center position.</returns>
	public virtual Vector3 GetWeakPointPosition(StageObject attacker)
    {
        // Delegates to GetWeakPointTransform, so an override of that method also moves this point.
        return GetWeakPointTransform(attacker).position;
    }

	//! ターゲットカーソルがつくトランスフォームを返す
	public virtual Transform GetTargetCursorTransform()
	{
		return myTransform;
	}
    
    /// <summary>
    /// トランスフォームを検索する。
    /// </summary>
    /// <returns>The transform.</returns>
    /// <param name="name">Name.</param>
    public Transform SearchTransform(string name)
    {
        // GetComponentsInChildren includes the root and only active children; the first transform
        // whose name matches exactly is returned, or null if none does.
        foreach (var transform in this.myTransform.GetComponentsInChildren<Transform>())
        {
            if (transform.name == name)
            {
                return transform;
            }
        }
        return null;
    }

	//! 半径を図る
	public float GetWeakPointRadius()
	{
		// Reads the collider on the weak-point transform. For a box it uses half the diagonal:
		// size (2,2,1) has magnitude 3, giving 1.5. With no collider, or a type not listed, it
		// falls back to GetRadius on this object.
		var tr = GetWeakPointTransform(null);
		var col = tr.collider;
		if (col == null)
		{
			return GetRadius();
		}
		var type = col.GetType();
		if (type == typeof(CharacterController))
		{
			var c = col as CharacterController;
			return c.radius;
		}
		else if (type == typeof(SphereCollider))
		{
			var c = col as SphereCollider;
			return c.radius;
		}
		else if (type == typeof(CapsuleCollider))
		{
			var c = col as CapsuleCollider;
			return c.radius;
		}
		else if (type == typeof(BoxCollider))
		{
			var c = col as BoxCollider;
			return c.size.magnitude / 2.0f;
		}
		return GetRadius();
	}
    
    /// <summary>
    /// コリジョン中心位置を取得する。
    /// </summary>
    /// <returns>The collision center position.</returns>
    public virtual Vector3 GetCollisionCenterPosition()
    {
		// Adds the collider's center vector to the world position as it is, with no rotation or
		// scale applied; with no collider, or another type, the pivot is returned.
		if (this.collider != null)
		{
			var type = this.collider.GetType();
			if(type == typeof(SphereCollider))
			{
				var c = this.collider as SphereCollider;
				return this.myTransform.position + c.center;
			}
			else if(type == typeof(CapsuleCollider))
			{
				var c = this.collider as CapsuleCollider;
				return this.myTransform.position + c.center;
			}
			else if(type == typeof(BoxCollider))
			{
				var c = this.collider as BoxCollider;
				return this.myTransform.position + c.center;
			}
		}

	    return this.myTransform.position;
    }
    
    /// <summary>
    /// 影をセットアップ
    /// </summary>
	public virtual GameObject SetupShadow(float radius)
	{
		// Parented to this object and scaled to the diameter: radius 0.5 gives scale 1.
		var sh = (GameObject)Instantiate(Resources.Load("Common/Prefabs/Shadow"));
		sh.transform.parent = this.myTransform;
		sh.transform.localScale = Vector3.one * radius * 2f;
		return sh;
	}
	
	/// <summary>
	/// アイテムをセットアップ
	/// </summary>
	public void SetupItems(int gold, int exp, Refer.ItemType itemType, int itemNum, int cardId, int cardNum, int weaponId, int ornamentId, int itemId)
	{
		// Appends to items without clearing it, so repeated calls add to the drops. Gold is split
		// into several piles, exp becomes one Soul item, and itemType adds at most one more drop
		// using only its matching id.
		Item item = null;
		if (gold > 0)
		{
			this.items.AddRange(CreateGoldDropItems(gold));
		}

		if (exp > 0)
		{
			item = new Item();
			item.type = Refer.ItemType.Soul;
			item.num = exp;
			this.items.Add(item);
		}

		// Reset so the exp item above is not added a second time by the check after the switch.
		item = null;
		switch (itemType)
		{
		case Refer.ItemType.None:
			break;
		case Refer.ItemType.Gold:
			// Gold from itemType is split the same way, using itemNum as the amount.
			this.items.AddRange(CreateGoldDropItems(itemNum));
			break;
		case Refer.ItemType.Soul:
			item = new Item();
			item.type = Refer.ItemType.Soul;
			item.num = itemNum;
			break;
		// Other1 and None add nothing.
		case Refer.ItemType.Other1:
			break;
		case Refer.ItemType.Card:
			item = new Item();
			item.type = Refer.ItemType.Card;
			item.num = cardNum;
			item.id = cardId;
			break;
		case Refer.ItemType.Weapon:
			item = new Item(); 
			item.type = Refer.ItemType.Weapon;
			item.num = 1;
			item.id = weaponId;
			break;
		case Refer.ItemType.TownDecoration:
			item = new Item(); 
			item.type = Refer.ItemType.TownDecoration;
			item.num = 1;
			item.id = ornamentId;
			break;
		case Refer.ItemType.Item:
			item = new Item(); 
			item.type = Refer.ItemType.Item;
			item.num = 1;
			item.id = itemId;
			break;
		}
		if (item != null)
		{
			this.items.Add(item);
		}
	}

	protected List<Item> CreateGoldDropItems(int gold)
	{
		var items = new List<Item>();
		if (gold == 0) return items;
		// Random.Range with ints excludes the upper bound, so the divisor is 2 to 5. Example: 100
		// with divisor 3 gives num 33 and piles 33, 33, 33 plus a remainder of 1. When gold is
		// smaller than the divisor, num is 0 and a single pile holds all of it.
		int num = gold / UnityEngine.Random.Range(2, 6);
		if (num > 0)
		{
			while (num < gold)
			{
				var item = new Item();
				item.type = Refer.ItemType.Gold;
				item.num = num;
				gold -= num;
				items.Add(item);
			}
		}
		var lastItem = new Item();
		lastItem.type = Refer.ItemType.Gold;
		lastItem.num = gold;
		items.Add(lastItem);
		return items;
	}

	protected List<Item> CreateHpDropItems(int hp, int num)
	{
		// Makes num identical items, each worth hp; num of 0 or less gives an empty list.
		var items = new List<Item>();
		for (int i = 0; i < num; ++i)
		{
			var item = new Item();
			item.type = Refer.ItemType.Hp;
			item.num = hp;
			items.Add(item);
		}
		return items;
	}

	/// <summary>
	/// 死亡時のアイテムドロップ処理
	/// </summary>
	protected void DropItems(Item[] items)
	{
		foreach (var item in items)
		{
			DropItem(item);
		}
	}

	protected void DropItem(Item item)
	{
		// Types with no case here, such as None or Other1, leave res null and spawn nothing.
		if (item == null) return;

		GameObject res = null;
		DropItem script = null;
		switch (item.type)
		{
		case Refer.ItemType.Gold:
			res = (GameObject)Instantiate(Resources.Load("Item/Prefabs/coins"), GetCenterPosition(), Quaternion.identity);
			break;
		case Refer.ItemType.Soul:
			res = (GameObject)Instantiate(Resources.Load("Item/Prefabs/soul"), GetCenterPosition(), Quaternion.identity);
			break;
		case Refer.ItemType.Card:
			res = (GameObject)Instantiate(Resources.Load("Item/Prefabs/cards"), GetCenterPosition(), Quaternion.identity);
			break;
		case Refer.ItemType.Weapon:
		{
			// The weapon drop is an empty root holding the DropItem; the weapon model sits at its
			// origin, and a light-up effect is placed half a unit along the camera's forward, or
			// world forward when there is no camera.
			res = new GameObject("DropWeapon");
			script = res.AddComponent<DropItem>();
			var obj = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(WeaponModel.GetModelPath(item.id)), GetCenterPosition(), Quaternion.identity);
			obj.transform.parent = res.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			script.model = obj;

			var forward = Vector3.forward;
			if (Singleton<CameraManager>.I.root3D != null)
			{
				forward = Singleton<CameraManager>.I.root3D.transform.forward;
			}
			var ef = (GameObject)Instantiate(Resources.Load("Common/Prefabs/DropItemLightUp"), GetCenterPosition(), Quaternion.identity);
			ef.transform.parent = res.transform;
			ef.transform.localPosition = forward * 0.5f;
			ef.transform.localScale = Vector3.one;
		}
			break;
		case Refer.ItemType.TownDecoration:
			res = (GameObject)Instantiate(Resources.Load("Item/Prefabs/cards"), GetCenterPosition(), Quaternion.identity);
			break;
		case Refer.ItemType.Item:
		{
			// Here the loaded model itself carries the DropItem and serves as its own model.
			res = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(ItemModel.GetModelPath(item.id)), GetCenterPosition(), Quaternion.identity);
			script = res.AddComponent<DropItem>();
			script.model = res;
		}
			break;
		case Refer.ItemType.Sp:
		{
			res = (GameObject)Instantiate(Resources.Load("Item/Prefabs/SphereSP"), GetCenterPosition(), Quaternion.identity);
			// Orbs worth 10 or more are shown at double scale.
			if (item.num >= 10)
			{
				res.transform.localScale *= 2.0f;
			}
		}
			break;
		case Refer.ItemType.Hp:
		{
			res = (GameObject)Instantiate(Resources.Load("Item/Prefabs/SphereHP"), GetCenterPosition(), Quaternion.identity);
			if (item.num >= 10)
			{
				res.transform.localScale *= 2.0f;
			}
		}
			break;
		}
		if (res == null) return;
		res.transform.parent = Singleton<InGameManager>.I.objectRoot.transform;
		res.transform.position = GetCenterPosition();
		// Read back with GetComponent so that a DropItem already on a loaded prefab also receives
		// the item.
		script = res.GetComponent<DropItem>();
		if (script != null)
		{
			script.m_Item = item;
		}
		if (Singleton<StageManager>.IsValid())
		{
			Singleton<StageManager>.I.dropItems.Add(script);
		}
	}

	//! コライダー半径を返す
	public virtual float GetRadius()
	{
		// Returns 0 with no collider or an unlisted type; unlike GetWeakPointRadius, a
		// CharacterController is not handled here.
		if (collider != null)
		{
			var type = collider.GetType();
			if (type == typeof(SphereCollider))
			{
				var c = collider as SphereCollider;
				return c.radius;
			}
			else if (type == typeof(CapsuleCollider))
			{
				var c = collider as CapsuleCollider;
				return c.radius;
			}
			else if (type == typeof(BoxCollider))
			{
				var c = collider as BoxCollider;
				return c.size.magnitude / 2.0f;
			}
		}
		return 0f;
	}

	/// <summary>
	/// Returns the first descendant with an exact name match, never the parent itself, or null.
	/// </summary>
	public static Transform FindTransformInChildren(Transform parent, string name)
	{
		foreach (var child in parent.GetComponentsInChildren<Transform>())
		{
			if (parent == child) continue;
			if (child.name == name) return child;
			var c = FindTransformInChildren(child, name);
			if (c != null) return c;
		}
		return null;
	}

    /// <summary>
    /// 味方からの攻撃と見なした場合の、ダメージの倍率を取得する
    /// </summary>
    public virtual DamageData.Efficacy GetDamageEfficary(Refer.WeaponAttribute weaponType)
	{
		// The base version treats every weapon type as Normal efficacy.
		return DamageData.Efficacy.Normal;
	}
	
	/// <summary>
	/// 攻撃を当てた際の演出(AirRelease時など)
	/// </summary>
	public virtual void OnHitAttack(StageObject other)
	{
	}
	
	/// <summary>
	/// デフォルトシェーダのセットアップ
	/// </summary>
	public virtual void SetupDefaultShader()
	{
	}


	/// <summary>
	/// オートターゲットのシェーダをセットアップする
	/// </summary>
	public virtual void SetupTargetShader()
	{
	}


    /// <summary>
    /// Empty hook for a manual-target shader.
    /// </summary>
    public virtual void SetupManualTargetShader()
    {
    }


    /// <summary>
    /// ステルスのシェーダのセットアップを行う
    /// </summary>
    public virtual void SetupStealthShader()
    {
	}

	//------------------------------------------
	// Coop
	//------------------------------------------
	//! Coop通信イベント処理	
	public virtual bool HandleCoopEvent(Coop_Model_Base model)
	{
		// Returns true only for DAMAGE, so the caller can route other packet types elsewhere. The
		// ORIGINAL runs the full Damage, which broadcasts the hit and applies HP and death; other
		// modes only evaluate the damage and do not check for death.
		switch(model.packet_type)
		{
		case PACKET_TYPE.DAMAGE:
		{
			Coop_Model_Damage cmd = (Coop_Model_Damage)model;
			DamageData damageData = cmd.ConvertToDamageData();
			if(IsOriginal)
			{
				Damage(damageData);
			}
			else
			{
				EvaluateDamageData(damageData);
			}
			break;
		}
		default:
			return false;
		}
		return true;
	}
	
	//! 攻撃オブジェクトを生成する。
	public BulletController Shoot(AttackTable.HitData hitData, Refer.BulletType type, float speed, float rotateY, string name, Vector3 offset, int attackValue, int hit, Weapon equipWeapon)
	{
        // Returns null without InGameManager. With no name, the offset is turned by this object's
        // matrix as a direction (w 0) and added to the centre or the pivot. With a name, the
        // offset is a point (w 1) in that transform's space, so the name must exist under this
        // object.
        if (!Singleton<InGameManager>.IsValid()) return null;

		var data = Singleton<GlobalDataManager>.I.projectileWeapons [(int)type];
		
		Quaternion startDirection = Quaternion.identity;
		Vector3 startPos = Vector3.zero;
		if (string.IsNullOrEmpty(name))
		{
			// 武器自体がない
			var offV4 = this.myTransform.localToWorldMatrix * new Vector4(offset.x, offset.y, offset.z, 0.0f);
			if (data.isStartCenter)
			{
				startPos = this.GetCenterPosition() + new Vector3 (offV4.x, offV4.y, offV4.z);
			}
			else
			{
				startPos = this.myTransform.position + new Vector3 (offV4.x, offV4.y, offV4.z);
			}
		}
		else
		{
			// 武器から発射
			var shootTransform = SearchTransform(name);
			var offV4 = shootTransform.localToWorldMatrix * new Vector4(offset.x, offset.y, offset.z, 1.0f);
			startPos = new Vector3(offV4.x, offV4.y, offV4.z);
		}

		bool isExistTarget = false;
		// A living target is aimed at its weak point; isHorizontal flattens the aim, and
		// isTargetDirection chooses between facing the target and keeping this object's rotation.
		if (this.TargetObject != null && this.TargetObject.IsAlive())
		{
			isExistTarget = true;
		}
		// ターゲットがいる場合はターゲットの方向に
		if (isExistTarget)
		{
			var tp = TargetObject.GetWeakPointPosition(this);
			var offsetPos = tp - startPos;
			
			if (data.isHorizontal)
			{
				offsetPos.y = 0.0f;
			}
			
			Quaternion lookDir;
			if (data.isTargetDirection)
			{
				lookDir = Util.LookRotation(offsetPos);
			}
			else
			{
				lookDir = this.myTransform.rotation;
			}
			
			// rotateY is then added as a yaw: 15 turns the shot 15° about the base direction's up
			// axis.
			startDirection = lookDir * Quaternion.Euler(0f, rotateY, 0f);
		}
		// ターゲットがいない場合は攻撃をしたオブジェクトの方向へ
		else
		{
			startDirection = this.myTransform.rotation * Quaternion.Euler(0f, rotateY, 0f);
		}

		// 弾を生成
		return Shoot(hitData, type, speed, startPos, startDirection, attackValue, hit, equipWeapon);
	}

	public BulletController Shoot(AttackTable.HitData hitData, Refer.BulletType type, float speed, Vector3 startPos, Quaternion startDirection, int attackValue, int hit, Weapon equipWeapon)
	{
		var data = Singleton<GlobalDataManager>.I.projectileWeapons [(int)type];
		// The prefab id is zero-padded to eight digits, so id 12 loads "wep_blt_00000012".
		string path = "Weapon/Prefabs/Bullet/wep_blt_" + data.prefabId.ToString("00000000");
		var obj = Instantiate(Resources.Load(path), startPos, startDirection) as GameObject;
		bullets.Add(obj);
        if (Singleton<InGameManager>.IsValid())
        {
		    obj.transform.parent = Singleton<InGameManager>.I.objectRoot.transform;
        }

		// Monster shots go on MonsterAction, Player and Friend shots on PlayerAction; other owners
		// keep the prefab's layer.
		if (gameObject.layer == LayerMask.NameToLayer("Monster"))
		{
			obj.layer = LayerMask.NameToLayer("MonsterAction");
		}
		else if (gameObject.layer == LayerMask.NameToLayer("Player") || gameObject.layer == LayerMask.NameToLayer("Friend"))
		{
			obj.layer = LayerMask.NameToLayer("PlayerAction");
		}
		
		// Bullet(弾の動き)コンポーネントをアタッチ
		BulletController bullet = null;
		if (!string.IsNullOrEmpty(data.scriptName))
		{
			// The mover is added by type name and cast; scriptName must name a BulletController
			// subclass, or the cast yields null before SetupBulletController is called.
			bullet = obj.AddComponent(data.scriptName) as BulletController;
			bullet.SetupBulletController(this, speed);
		}

        // ITweenなどの処理ができるAttackオブジェクトをアタッチする。
		AttackCollision attackCollision = obj.AddComponent< AttackCollision >();
		if (bullet != null)
		{
			bullet.attackCollision = attackCollision;
		}

		// AttackColliderのアトリビュート設定
		SetupShootAttackCollision(attackCollision, data.lifeTime, hitData, attackValue, hit, equipWeapon);
		
		if (data.se != SoundManager.SE.None)
		{
			Singleton<SoundManager>.I.Play(data.se);
		}
		if (data.isTrail)
		{
			var trail = (GameObject)Instantiate(Resources.Load("Common/Prefabs/ArrowTrail"));
			trail.SetActive(true);
			trail.transform.parent = obj.transform;
			trail.transform.localPosition = Vector3.zero;
			trail.transform.localScale = Vector3.one;
		}

		// Setup runs last, after the collision and the trail exist.
		if (bullet != null)
		{
			bullet.Setup(data);
		}

		// 自分が出した弾のうちいずれかがヒットしたかどうかを判定するため
		IsShoot = true;

		return bullet;
	}

	//! 遠距離の弾攻撃コリジョンをセットアップする
	private void SetupShootAttackCollision(AttackCollision ac, float acLifeTime, AttackTable.HitData hitData, int attackValue, int hit, Weapon equipWeapon)
	{
		// Marks the attack as flying and owned by this object, and applies its lifetime, attack,
		// hit value and hit data.
		ac.attack.IsFlying = true;
		ac.attacker = this;
		ac.SetCollisionData(acLifeTime, attackValue, hit);
		ac.hit = hitData;
	}
	
	protected virtual void OnDrawGizmos()
	{
		// Editor gizmos are delegated to the current state context when one is set.
		if (this.StateContext != null)
		{
			this.StateContext.OnDrawGizmos();
		}
	}
}
