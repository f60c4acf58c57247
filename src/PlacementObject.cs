/*
 * Base class for placed stage objects. Awake gives them maximum HP and starts the Idle state, and
 * SetupQuestData then sets HP, team and HP bar from the quest record. A trigger hit passes
 * IsValidDamage and HitReaction into Damage. Death moves the object to the Crush state, whose
 * entry records the destroyed object id and whose exit plays the break effect and removes the
 * object through StageManager.
 */
using UnityEngine;

/// <summary>
/// StageObjectのフレームワークを利用したなんちゃってオブジェクト
/// </summary>
public class PlacementObject : StageEvent
{
	
	[System.Serializable]
	new public class SaveData : StageEvent.SaveData
	{
		public int	objectId = -1;
		
		public SaveData(){}
		
		/// <summary>
		/// Parses the eight characters from index 4 of name as the type id; for example,
		/// obj_00020011_x gives 20011. Shorter or non-numeric names throw.
		/// </summary>
		public new int GetTypeId()
		{
			return int.Parse(name.Substring(4, 8));	
		}
	}
	
	/// <summary>
	/// The state that Death enters; IsDead reports true while it is current, and a repeated Death
	/// is ignored.
	/// </summary>
	public class PlacementObjectStateCrush : StateBase<PlacementObject>
	{
		private	int				effectId = -1;

		public int			EffectId
		{
			get{ return effectId; }
			set{ effectId = value; }
		}

		
		public PlacementObjectStateCrush(PlacementObject p) : base(p) {}
		
		public override int GetID() { return 1; }
		
		public override void OnEnter(IState prev_state)
		{
			owner.AddCrashedObjectId();
		}
		
		
		public override void Start()
		{
			base.Start();
		}
		
		/// <summary>
		/// Returns null as soon as IsEnd holds, which the base IsEnd always does; subclasses can
		/// override IsEnd to keep the state running.
		/// </summary>
		public override IState Update()
		{	
			if (IsEnd())
				return null;

			return base.Update();
		}
		
		public virtual bool IsEnd()
		{
			return true;
		}
		
		protected bool		isIgnoreScaleDestroyEffect	= false;
		/// <summary>
		/// Effect id -1 plays nothing; isIgnoreScaleDestroyEffect lets subclasses reset the
		/// effect's scale to one before the object is destroyed.
		/// </summary>
		public override void OnExit(IState next_state)
		{
			EffectController	effectCtrl = owner.PlayEffect(EffectId);
			if (effectCtrl != null && isIgnoreScaleDestroyEffect == true)
			{
				effectCtrl.LocalScale		= Vector3.one;
			}

			Singleton<StageManager>.I.DestroyObject(owner);
		}
	}
	
	
	
	public class PlacementObjectStateIdle : StateBase<PlacementObject>
	{
		public override IState Update() { return base.Update(); }
		public override int GetID() { return (int)StateID.Idle; }
		
		public PlacementObjectStateIdle(PlacementObject p) : base(p) {}
		
		public override void Start()
		{
			base.Start();
		}
		
		public override void OnExit(IState next_state)
		{
		}
	}
	
	public enum StateID
	{
		Idle,
		Crush,
		Pressing,
		Max,
	}
	
	/// <summary>
	/// True when generation data carries a nonzero target value; false whenever the record or its
	/// generation data is absent.
	/// </summary>
	public bool	IsTarget
	{
		get{
			if (baseData == null)
				return false;
			
			InGameManager.PlacementObject	placementData = baseData as InGameManager.PlacementObject;
			if (placementData == null)
				return false;
			
			if (placementData.generateData == null)
				return false;
			
			return (placementData.generateData.target != 0);
		}
	}
	

	
	/// <summary>
	/// Must be true for any incoming attack to count in IsValidDamage.
	/// </summary>
	[SerializeField]
	private bool	isAttackable;

	/// <summary>
	/// Shadow radius; 0 or less creates no shadow.
	/// </summary>
	[SerializeField] private float shadowRadius = 0;
	
	private Animation		anime;
	public int				objectId = -1;
	
	protected override void Awake()
	{
		base.Awake();

		// クエストから破壊不能に設定されないと無限に壊れているように表示されてしまうので.
		MaxHp = Hp = int.MaxValue;
		
		StateContext = new StateContext<PlacementObject>();	
		StateContext.SetState(new PlacementObjectStateIdle(this));	// 初期ステートはIdle
	}
	
	public bool	IsAttackable
	{
		get{ return isAttackable; }
		set{ isAttackable = value; }
	}
	
	public virtual void SetupQuestData(InGameManager.PlacementObject data)
	{
		baseData	= data;
		
		InGameManager.PlacementObject	placementData = baseData as InGameManager.PlacementObject;

		//メインは情報設定
		if( placementData.isMain )
		{
			// Only main objects take HP from generation data; the others use GetDefaultHP, which
			// is int.MaxValue unless overridden.
			placementData.questData.hp = placementData.questData.maxHp = placementData.generateData.hp;
		}
		else
		{
			placementData.questData.hp = placementData.questData.maxHp = GetDefaultHP();
		}
		
		// 攻撃対象の場合にIDを再設定.
		if (IsTarget == true)
		{
			InGameManager.PlacementObject	generateData = baseData as InGameManager.PlacementObject;
			// target 1 puts the object in team 0 and target 2 in team -1; any other nonzero value
			// keeps the current team but still gets an HP bar.
			if (generateData.generateData.target == 1)
			{
				TeamID = 0;
			}
			else if (generateData.generateData.target == 2)
			{
				TeamID = -1;	// 中立.
			}
			// HPBAR追加
			SetupHpBar();
		}
	}
	
	// 最初の設定のみならず、リプレイで状態を戻時に正しいHPに戻せるように.
	public override StageObject.QuestData CreateQuestData()
	{
		StageObject.QuestData questData = new StageObject.QuestData();

		InGameManager.PlacementObject	placementData = baseData as InGameManager.PlacementObject;

		// Same HP rule as SetupQuestData, except that a main object without generation data also
		// takes the default HP.
		if( placementData.isMain && placementData.generateData != null )
		{
			questData.hp = questData.maxHp = placementData.generateData.hp;
		}
		else
		{
			questData.hp = questData.maxHp = GetDefaultHP();
		}
		
		return questData;
	}
	
	// GenerateData内にHPの定義がなかった時のデフォルトHPを返す.
	protected virtual int GetDefaultHP()
	{
		return int.MaxValue;	// MAXを返す.
	}
	
	public int	GetAttackValueFromGenerateData(int defaultValue)
	{
		if (baseData != null)
		{
			InGameManager.PlacementObject	placementData = baseData as InGameManager.PlacementObject;
			if (placementData != null && placementData.generateData != null)
			{
				// Any generation data wins, even an atk of 0; the default applies only when there
				// is no record or no generation data.
				return placementData.generateData.atk;
			}
		}
		
		return defaultValue;
	}
	
	protected override void Start()
	{
		base.Start();
		
		anime = GetComponent<Animation>();

		// エディターからは呼ばれないっぽいので影生成処理. 
		if ( Application.isPlaying && shadowRadius > 0.0f )
		{
			SetupShadow( shadowRadius );
		}
	}
	
	protected override void Update()
	{
		base.Update();
	}
	
	
	protected override void	OnTriggerEnter(Collider collider)
	{
		base.OnTriggerEnter(collider);

		if (IsValidDamage(collider) == true)
		{
			HitReaction(collider);
		}
	}
	
	protected virtual bool IsValidDamage(Collider collider)	
	{
		// Only hits from an AttackCollision count, and its attacker must exist, must not be a
		// puppet and must not be on the Friend layer. Target type 1 then accepts the MonsterAction
		// layer instead of PlayerAction, and the StageAction layer is accepted for every object.
		if (IsAttackable == false)
			return false;

		bool		isTarget = false;
		if (baseData != null)
		{
			InGameManager.PlacementObject	generateData = baseData as InGameManager.PlacementObject;
			if (generateData.generateData != null && generateData.generateData.target == 1)
			{
				// ターゲットなら見えない壁を通過できるようにする.
				isTarget = true;
			}
		}
		
		AttackCollision att = collider.gameObject.GetComponent<AttackCollision>();
		if (att == null || att.attacker == null || att.attacker.IsPuppet == true || att.attacker.gameObject.layer == LayerMask.NameToLayer("Friend"))
		{
			return false;
		}
		else
		{
			int		triggerLayerMask = collider.gameObject.layer;
			if (isTarget == true)
			{
				// モンスターからの攻撃だったら.
				if (triggerLayerMask == LayerMask.NameToLayer("MonsterAction"))
					return true;
			}
			else
			{
				// プレイヤーからの攻撃だったら.
				if (triggerLayerMask == LayerMask.NameToLayer("PlayerAction"))
					return true;
			}
			
			// ステージからの攻撃だったら.
			if (triggerLayerMask == LayerMask.NameToLayer("StageAction"))
				return true;
		}

		return false;
	}

	protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, UnityEngine.Vector3 attackerPosition)
	{
		return damage.PlayHitEffect(damageValue, elementDamageValue, GetCenterPosition(), attackerPosition, hitObj, IsTarget);
	}
	
	protected virtual void HitReaction(Collider collider)
	{
		// Plays the object's Animation if there is one, then builds damage from the hitting
		// AttackCollision and applies it.
		if (anime != null)
		{
			anime.Play();
		}
		
		AttackCollision att = collider.gameObject.GetComponent<AttackCollision>();
		DamageData damage = CreateDamageData( gameObject, att, false);
		
		Damage(damage);
	}
	
	protected virtual void TouchReaction()
	{
	}
	

	public override void Death()
	{
		// Uses a fixed effect id and the standard crush state.
		Death(111, null);
	}
	
	protected virtual void Death(int effectId, PlacementObjectStateCrush nextState)
	{
		// If the object is already crushing, this returns before items are set up or base Death
		// runs again, so drops happen once.
		if (StateContext.CurrentState is PlacementObjectStateCrush)
			return;

		if (nextState == null)
			nextState = new PlacementObjectStateCrush(this);
		
		// Drops are prepared before the state change, whose OnEnter records the crash.
		SetupItems();

		nextState.EffectId = effectId;
		StateContext.SetState(nextState);
		
		base.Death();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// The object is removed from the minimap only when an InGameManager exists.
		if (Singleton<InGameManager>.IsValid())
			InGameManager.I.InGameUI.MiniMap.RemovePlacement(this);
	}
	
	protected virtual void SetupItems()
	{
		SetupItems(0, 0);
	}
	
	protected virtual void SetupItems(int hp, int sp)
	{
		QuestGenerateModel.Stage.PlacementObject	placementObject = null;
		bool isMain = false;
		if (baseData != null)
		{
			var placementData = baseData as InGameManager.PlacementObject;
			placementObject = placementData.generateData;
			isMain = placementData.isMain;
		}
		
		// Non-main objects, and objects without generation data, drop nothing; main objects drop
		// the configured drop, card, weapon, ornament and item ids.
		if (placementObject == null || !isMain)
		{
			SetupItems(0, 0, Refer.ItemType.None, 0, 0, 0, 0, 0, 0);
		}
		else
		{
			SetupItems(0, 0,
				(Refer.ItemType)placementObject.dropId, placementObject.dropNum,
				placementObject.cardId,                 placementObject.cardNum,
				placementObject.weaponId,               placementObject.ornamentId, placementObject.itemId);
		}
	}
	
	protected EffectController PlayEffect(int id)
	{
		// -1 means no effect and returns null, as does a Create that returns nothing.
		if (id != -1)
		{
			EffectController effectController = Singleton< EffectManager >.I.Create(id, myTransform);
			if (effectController != null)
			{
				effectController.Position = myTransform.position;
				effectController.PlayDefault();
				return effectController;
			}
		}
		return null;
	}
	

	#region Shader変更
	public override void SetupDefaultShader()
	{
		base.SetupDefaultShader ();
	}
	public override void SetupTargetShader()
	{
		base.SetupTargetShader ();
	}
	#endregion
	
	// 死んでるか.
	public override bool IsDead()
	{
		// Death is judged by the current state, not by HP.
		if (StateContext.CurrentState is PlacementObjectStateCrush)
			return true;
		
		return false;
	}
	
	protected void AddCrashedObjectId()
	{
		if (baseData == null)
			return;
		
		InGameManager.PlacementObject	data = baseData as InGameManager.PlacementObject;
		if (data == null)
			return;
		
		if (data.generateData == null)
			return;
		
		// Only main objects with a real id are recorded, and each id goes into the result list at
		// most once.
		if (data.generateData.id == -1)
			return;
		
		if (data.isMain == false)
			return;
		
		if (InGameManager.I.result.destroyObjectIds.Contains(data.generateData.id) == true)
			return;
		
		InGameManager.I.result.destroyObjectIds.Add(data.generateData.id);
	}
}
