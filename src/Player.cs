/*
 * Drives a party character, whether the user or friend AI controls it. Awake finds the bones and
 * sets default flags. One of the SetupParameterFrom methods then works out HP, SP and combat stats
 * from card, unit, town and leader-skill data and adds in the passive-skill rates. Each frame,
 * Update runs ground damage and, in battle, the counter window, targeting timer, stat refresh,
 * regeneration and invulnerability countdown, all on TimeManager's 3D delta. Incoming hits pass
 * through Damage and the damage-calculation overrides, where counter, patience and reflection
 * apply. Character swaps move the UserController, layer and camera between characters, and SP
 * spent in PlaySkill is mirrored to coop peers through SP packets.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// プレイヤークラス
/// ユーザーが操作する全ての要素を扱う（ユーザーが操作するキャラクター、ユーザー）
/// </summary>
public class Player : Character {
    /// <summary>
    /// 歩行速度
    /// </summary>
    private const float BaseWalkSpeed = 2.5f;

    /// <summary>
    /// 走行速度
    /// </summary>
    private const float BaseRunSpeed = 3.5f;

    /// <summary>
    /// ヘルパーのスロット番号
    /// </summary>
    private const int HelperSlotNo = 4;

    /// <summary>
    /// 死亡できない状態ID（攻撃）
    /// </summary>
    private const int StateIdAttack = 9;

    /// <summary>
    /// 死亡できない状態ID（攻撃終了）
    /// </summary>
    private const int StateIdAttackEnd = 10;

    /// <summary>
    /// キャラの種類（0:男, 1:女）
    /// </summary>
    public int motionType;

    /// <summary>
    /// 攻撃ポジション（右手）
    /// </summary>
    private Transform attachHandR;

    /// <summary>
    /// 攻撃ポジション（左手）
    /// </summary>
    private Transform attachHandL;

    /// <summary>
    /// 足位置（右）
    /// </summary>
    private Transform footR;

    /// <summary>
    /// 足位置（左）
    /// </summary>
    private Transform footL;

    /// <summary>
    /// スキルが使用可能か
    /// </summary>
    private bool isSkillUsable;

    /// <summary>
    /// ユニットモデルのパラメータ
    /// </summary>
    public UnitModel.Param unit;

    /// <summary>
    /// HP上昇率
    /// </summary>
    private float hpUpRate;

    /// <summary>
    ///SP上昇率
    /// </summary>
    private float spUpRate;

    /// <summary>
    /// 攻撃力上昇率
    /// </summary>
    private float atkUpRate;

    /// <summary>
    /// 防御上昇率
    /// </summary>
    private float defUpRate;

    /// <summary>
    /// 命中上昇率
    /// </summary>
    private float hitUpRate;

    /// <summary>
    /// 被ダメージ軽減率
    /// </summary>
    private float damageTakenOffRate;

    /// <summary>
    /// 自動回復率
    /// </summary>
    public float hpRegenerationRate;

    /// <summary>
    /// 自動回復タイマー
    /// </summary>
    private float hpRegenerationRateTimer;

    /// <summary>
    /// ステータス増加 HP満タン判定
    /// </summary>
    private bool hasHpEnough;

    /// <summary>
    /// ステータス増加 HP満タン割合
    /// </summary>
    private float enoughHpRate;

    /// <summary>
    /// ステータス増加 HP満タンﾊﾟｯｼﾌﾞｽﾃｰﾀｽ発動用HP値
    /// </summary>
    private int enoughHp;

    /// <summary>
    /// ステータス増加 HP満タン増加率
    /// </summary>
    private float enoughHpStatusBoostRate;

    /// <summary>
    /// ステータス増加 ピンチ判定
    /// </summary>
    private bool hasPinch;

    /// <summary>
    /// ステータス増加 ピンチ割合
    /// </summary>
    private float pinchHpRate;

    /// <summary>
    /// ステータス増加 ピンチﾊﾟｯｼﾌﾞｽﾃｰﾀｽ発動用HP値
    /// </summary>
    private int pinchHp;

    /// <summary>
    /// ステータス増加 ピンチ増加率
    /// </summary>
    private float pinchStatusBoostRate;

    /// <summary>
    /// カウンター時間
    /// </summary>
    private float counterTime;

    /// <summary>
    /// 足元のダメージ判定済みか
    /// </summary>
    private bool isGroundDamaged = false;

    /// <summary>
    /// 足元ダメージ判定カウンター
    /// </summary>
    private float groundDamageCounter = 0.0f;

    /// <summary>
    /// スタートイベント
    /// </summary>
    public System.Action OnStart;

    /// <summary>
    /// 首のレンダラー
    /// </summary>
    public SkinnedMeshRenderer headRenderer;

    /// <summary>
    /// 体のレンダラー
    /// </summary>
    public SkinnedMeshRenderer bodyRenderer;

    /// <summary>
    /// カウンターエフェクト
    /// </summary>
    private EffectController counterEffect = null;

    /// <summary>
    /// ねばり割合デフォルト
    /// </summary>
    private float patienceRate = 100f;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public Player() {}

    /// <summary>
    /// プロパティ:攻撃ポジション（右手）
    /// </summary>
    public Transform AttachHandR { get { return attachHandR; } }

    /// <summary>
    /// プロパティ:何人目のプレイヤーか
    /// 0～4,ステージ上にいる位置
    /// </summary>
    public int PlayerSlotNo { get; set; }

    /// <summary>
    /// プロパティ:初回攻撃か
    /// </summary>
    public bool IsFirstAttack { get; set; }

    /// <summary>
    /// プロパティ:パッシブスキル
    /// </summary>
    public List<PassiveSkill> PassiveSkills { get; private set; }
    
    /// <summary>
    /// プロパティ:SP消費量低下率
    /// </summary>
    public float SpCostReductionRate { get; private set; }
    
    /// <summary>
    /// プロパティ:与ダメージHP吸収率
    /// </summary>
    public float DamageHpAbsorptionRate { get; private set; }
    
    /// <summary>
    /// プロパティ:対近接カウンター率
    /// </summary>
    public float CounterRate { get; private set; }
    
    /// <summary>
    /// プロパティ:アクションスキル攻撃力上昇率
    /// </summary>
    public float ActionSkillBuffRate { get; private set; }

    /// <summary>
    /// プロパティ:ねばる設定時のHP値
    /// </summary>
    public int PatienceHp { get; private set; }
    
    /// <summary>
    /// プロパティ:ねばる判定
    /// </summary>
    public bool HasPatience { get; private set; }

    /// <summary>
    /// プロパティ SP
    /// </summary>
    public int Sp { get; set; }

    /// <summary>
    /// プロパティ 最大SP
    /// </summary>
    public int MaxSp { get; set; }
    
    /// <summary>
    /// プロパティ:攻撃回数
    /// </summary>
    public int ComboNum { get; private set; }

    /// <summary>
    /// プロパティ:帰還中判定
    /// </summary>
    public bool IsReturning { get; set; }

    /// <summary>
    /// プロパティ:出現中判定
    /// </summary>
    public bool IsAppearing { get; set; }

    /// <summary>
    /// プロパティ:復帰待機判定
    /// </summary>
    public float NonTargetingTimer { get; set; }

    /// <summary>
    /// 状態ID
    /// </summary>
    public enum StateID { Attack = 20, AttackEnd, Skill, Max }
    
	/// <summary>
	/// Builds the state machine, caches bones and renderers, and resets combat flags. Stats keep
	/// these defaults until SetupParameterFromUnitModel, SetupParameterFromCardModel or
	/// SetupParameterFromEnemyData runs.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
        // A PlayerStateContext is created and idle is entered at once, so CurrentState is set
        // before any Update, CurrentStateCanDie or IsDamageableState reads its ID.
        StateContext = new PlayerStateContext();
        StateContext.SetState(new CharacterStateIdle(this));
        // 各パラメータを設定
        attachHandR = SearchTransform("WepPos_R");
        attachHandL = SearchTransform("WepPos_L");
        footR = SearchTransform("Foot_R");
        footL = SearchTransform("Foot_L");
        // Provocation effects are placed at a character's statusTransform. When there is no Head
        // bone, the character root is used instead.
        statusTransform = SearchTransform("Head");
        if (statusTransform == null) {
            statusTransform = myTransform;
        }
        // Only renderers named exactly head or body are kept. If several share a name, the last
        // one enumerated wins.
        foreach (var renderer in GetComponentsInChildren<SkinnedMeshRenderer>()) {
            if (renderer.name == "head") {
                headRenderer = renderer;
            } else if (renderer.name == "body") {
                bodyRenderer = renderer;
            }
        }
        // Skill clears IsFirstAttack for every weapon type except bow and rod, and a character
        // swap sets it back to true.
        IsFirstAttack = true;
        // パラメータ等の初期設定（チーム:プレイヤーチーム, 初期HP:最大値）
        PassiveSkills = new List<PassiveSkill>();
        TeamID = (int)Relationship.Team.Player;
        // Hp and MaxHp start at int.MaxValue. The in-battle unit setup, the card setup or the
        // enemy setup overwrites them.
        MaxHp = Hp = int.MaxValue;
        SpCostReductionRate = 0f;
        HasPatience = false;
        Height = 1.0f;
        DamageHpAbsorptionRate = 0f;
		CounterRate = 0f;
        ActionSkillBuffRate = 0f;
        IsReturning = false;
        IsAppearing = false;
		IsNoDamage = false;
        NoDamageTimer = 0f;
        NonTargetingTimer = 0f;
		// -1 means the character has no stage slot. Death, OnDamageReaction and PlayEmotion check
		// for it before using the slot as an index.
		PlayerSlotNo = -1;
    }
    
	/// <summary>
	/// キャラクター選択変更完了処理
	/// </summary>
	/// <param name="oldPlayer">前に操作してたキャラクター</param>
    public void OnCompleteCharaChangeApper(Character oldPlayer) {
        // Runs once a swapped-in character has finished appearing. Friend AI is destroyed before a
        // UserController is added, so only one controller drives this object from then on.
        IsFirstAttack = true;
		characterController.enabled = true;
        FriendAIController friendAIController = gameObject.GetComponent<FriendAIController>();
        if (friendAIController != null) {
            Destroy(friendAIController);
        }
        UserController userController = gameObject.AddComponent<UserController>();
        // The new UserController takes its input from the shared in-game virtual stick.
        userController.virtualStick = InGameManager.I.virtualStick;
        // Moving to the Player layer mirrors OnCompleteCharaChangeReturn, which puts a leaving
        // character back on Friend.
        gameObject.layer = LayerMask.NameToLayer("Player");
        StageManager.I.mainCamera.TargetCharacter = this;
        PlayVoice(SoundManager.VoiceType.Appear);
        // Through the LostTarget override, this also rebuilds the sensor area after the old target
        // is cleared.
        LostTarget();
        Idle();
        // The appear effect is created at the character and parented to it, so it follows while it
        // plays.
        EffectController controller = EffectManager.I.Create((int)StageLoader.BuildinEffectType.CharacterChangeAppear, myTransform);
        controller.Parent = myTransform;
        controller.PlayDefault();
		// Each other friend that has a controller gets this character as its new leader. Friends
		// with no controller are skipped.
		foreach (Player chara in CharacterManager.I.GetFriends()) {
			if (chara == this) {
				continue;
			}
			
			// NetworkController中に入ってるので
			if (chara.controller == null) {
				continue;
			}
			
			chara.controller.SetLeaderCharacter(this);
		}
        // Indexes playerInfos by PlayerSlotNo, so this path needs a slot of 0 or more.
        InGameManager.I.InGameUI.playerInfos[PlayerSlotNo].IsPlayerChangeable = true;
		// IsAppearing is cleared last. Until then Damage ignores every hit, so the character
		// cannot be hurt during the appear animation.
		IsAppearing = false;
    }
    
    /// <summary>
    /// キャラクター選択変更完了 フィールドから離れる時
    /// </summary>
    public void OnCompleteCharaChangeReturn() {
        // Undoes the appear steps when the character leaves the field: colour reset,
        // UserController removed, target dropped, layer back to Friend.
        ResetColor();
        Destroy(gameObject.GetComponent<UserController>());
		LostTarget();
        gameObject.layer = LayerMask.NameToLayer("Friend");
		// Only a moving state is forced to idle before deactivation. Any other state is left as it
		// is.
		if (StateContext.CurrentState is PlayerStateMove) {
            Idle();
        }
		// StopCoroutine with a string only stops coroutines started under that same name. isDamage
		// is cleared by hand so the flag is not kept while the object is inactive.
		StopCoroutine("ResetDamageFlag");
		isDamage = false;
        // Deactivation happens before the slot is re-enabled. When the character returns, OnEnable
        // rebuilds its sensor area.
        gameObject.SetActive(false);
        InGameManager.I.InGameUI.playerInfos[PlayerSlotNo].IsPlayerChangeable = true;
		// IsReturning is cleared last, so Damage keeps ignoring hits until the return has fully
		// completed.
		IsReturning = false;
    }

    /// <summary>
    /// プレイヤーキャラクターモデルデータパラメータからパラメータを設定
    /// </summary>
    /// <param name='unit'>
    /// Unit.
    /// </param>
    public void SetupParameterFromUnitModel(UnitModel.Param unit) {
        // Order matters. Passive skills must be in the list before their rates are summed. Default
        // ailment blocks must exist before immunity skills zero them. The weapon must be equipped
        // before the EquipWeapon check below.
        this.unit = unit;
        SetupPassiveSkill(unit);
		SetupDefaultDefenceParam();
		// Skills are appended to PassiveSkills and their rates added with +=, so this setup
		// expects to run once per Player. A second run would count each skill again.
		SetupParameterFromPassiveSkill();
        // 武器もパラメータに反映
        SetupWeapon(this.unit.Weapon);
		// ロビー表示はそのまま、バトル画面の時だけタウン強化分付加
		int hp, sp, tmp;
		// Outside a battle there is no InGameManager, so HP, SP and combat stats are not
		// recalculated here and keep their earlier values.
		if (InGameManager.IsValid()) {
			// The building rate scales only the town bonus. Example: hp 1000 plus addHp 200 is
			// 1200; with TownAddHPRate 0.1 and BuildingEffectUpRate 0.5 this gives 1200 × 1.15 =
			// 1380, and hpUpRate 0.2 adds 276 for 1656.
			hp = (int)((unit.Card.hp + unit.Card.addHp)
				* (1f + unit.TownAddHPRate 
				* (1f + InGameManager.I.InGameLeaderSkill.BuildingEffectUpRate)));
			tmp =  hp + (int)(hp * hpUpRate);
			MaxHp = tmp;
			Hp = tmp;
		}
        // The thresholds are taken from the current Hp, which in battle equals the new MaxHp.
        // Example: Hp 1656 with pinchHpRate 0.3 gives pinchHp 496 after truncation.
        PatienceHp = (int)(Hp * patienceRate);
        pinchHp = (int)(Hp * pinchHpRate);
        enoughHp = (int)(Hp * enoughHpRate);
        // SP系
        ComboNum = unit.Card.comboNum;
		if (InGameManager.IsValid()) {
			// SP uses the same formula as HP: card plus addSp, the town rate scaled by the
			// building rate, then spUpRate on top.
			sp = (int)((unit.Card.sp + unit.Card.addSp)
                * (1f + unit.TownAddSPRate
                * (1f + InGameManager.I.InGameLeaderSkill.BuildingEffectUpRate)));
			tmp =  sp + (int)(sp * spUpRate);
			MaxSp = tmp;
			Sp = tmp;
			// Attack, defence, hit and agility include weapon stats, so they are only derived when
			// a weapon is equipped. SetupWeapon earlier in this method provides it.
			if (EquipWeapon != null) {
				// Example: atk 100 plus addAtk 20 plus weapon 80 is 200. Town 0.1 with building
				// 0.5 gives 230, and atkUpRate 0.1 makes AttackValue 253. UpdateParameter
				// recomputes AttackValue from baseAttackValue every frame.
				baseAttackValue = (int)((unit.Card.atk + unit.Card.addAtk + unit.Weapon.attack)
								* (1f + unit.TownAddAtkRate
                                * (1f + InGameManager.I.InGameLeaderSkill.BuildingEffectUpRate)));
				AttackValue = (int)(baseAttackValue * (1f + atkUpRate));
				// 防御
				baseDefenseValue = (int)((unit.Card.def + unit.Card.addDef + unit.Weapon.defense)
								* (1f + unit.TownAddDefRate
                                * (1f + InGameManager.I.InGameLeaderSkill.BuildingEffectUpRate)));
				// baseDefenseValue keeps the unboosted value, which UpdateParameter uses when
				// applying pinch, full-HP or status boosts.
				defence.DefenseValue = (int)(baseDefenseValue * (1f + defUpRate));
				if (InGameManager.IsValid()) {
					baseHit = (int)((unit.Card.hit + unit.Card.addHit + unit.Weapon.hit)
						* (1f + unit.TownAddHitRate * (1f + InGameManager.I.InGameLeaderSkill.BuildingEffectUpRate)));
                    // The leader-skill hit rate for this weapon type and the passive hitUpRate
                    // form one multiplier. The result is stored back into baseHit, so
                    // UpdateParameter's pinch and full-HP boosts multiply on top of it.
                    baseHit = (int)(baseHit * (1f + InGameManager.I.InGameLeaderSkill.GetHitUpRate(EquipWeapon.type) + hitUpRate));
                    Hit = baseHit;
					baseAgi = (int)((unit.Card.agi + unit.Card.addAgi + unit.Weapon.agi)
						* (1f + unit.TownAddAgiRate * (1f + InGameManager.I.InGameLeaderSkill.BuildingEffectUpRate)));
                    // Agility gets only the leader-skill rate for the weapon type. No passive rate
                    // applies to it.
                    baseAgi = (int)(baseAgi * (1f + InGameManager.I.InGameLeaderSkill.GetAgiUpRate(EquipWeapon.type)));
                    Agi = baseAgi;
				}
			}
		}
		// Weapon-type and element blocks are copied from the card in every mode, including outside
		// battle.
		defence.WeaponAttributeBlock.SlashBlock = unit.Card.slashBlock;
        defence.WeaponAttributeBlock.BeatBlock = unit.Card.beatBlock;
        defence.WeaponAttributeBlock.StabBlock = unit.Card.stabBlock;
        defence.WeaponAttributeBlock.MagicBlock = unit.Card.magicBlock;
		defence.AttributeBlock.FireBlock = unit.Card.fireBlock;
        defence.AttributeBlock.WaterBlock = unit.Card.waterBlock;
        defence.AttributeBlock.ThunderBlock = unit.Card.thunderBlock;
		// StatusAilments is built from the ailment block only after the defaults and passive
		// immunities are final, so it sees zeroed entries for immune ailments.
		statusAilments = new StatusAilments(defence.StatusAilmentsBlock);
        // Updates the HP gauge from the new Hp and MaxHp.
        SetHpInfo();
    }

	/// <summary>
	/// デフォルトの防御力設定
	/// </summary>
	private void SetupDefaultDefenceParam() {
		// Sets fixed knock-back values at indices 0 to 2 and a fixed faint value. Each ailment
		// resistance is then scaled from unit.Card: a block of 50 gives 100 × 1.5 = 150, and -50
		// gives 50.
		defence.StatusAilmentsBlock.knockBack[0] = 10;
		defence.StatusAilmentsBlock.knockBack[1] = 30;
		defence.StatusAilmentsBlock.knockBack[2] = 100;
		defence.StatusAilmentsBlock.faint = 100;
		defence.StatusAilmentsBlock.flame = (int)(100f * (1f + unit.Card.flameBlock / 100f));
		defence.StatusAilmentsBlock.slow = (int)(100f * (1f + unit.Card.slowBlock / 100f));
		defence.StatusAilmentsBlock.shock = (int)(100f * (1f + unit.Card.shockBlock / 100f));
		defence.StatusAilmentsBlock.poison = (int)(100f * (1f + unit.Card.poisonBlock / 100f));
		defence.StatusAilmentsBlock.dark = (int)(100f * (1f + unit.Card.darkBlock / 100f));
		defence.StatusAilmentsBlock.freeze = (int)(100f * (1f + unit.Card.freezeBlock / 100f));
	}
	
	/// <summary>
	/// カードモデルデータパラメータからパラメータを設定
	/// </summary>
	public void SetupParameterFromCardModel(CardModel.Param card) {
        // A lighter setup from a card alone: the default weapon for the card's weapon type and raw
        // card HP. It adds no passive skills, town or leader bonuses.
        SetupWeapon(WeaponModel.GetDefaultWeapon(card.WeaponType));
        Hp = MaxHp = card.hp;
		// Rebuilt here so the ailment state matches the current defence block.
		statusAilments = new StatusAilments(defence.StatusAilmentsBlock);
		SetHpInfo();
    }
	
	/// <summary>
	/// Sets the weapon first, then lets the base set HP and the other stats, then takes the HP
	/// thresholds from that HP.
	/// </summary>
	public override void SetupParameterFromEnemyData(InGameManager.Enemy enemy) {
		SetupDefaultDefenceParam();
        // weaponId 0 means no weapon is configured. The default weapon type is a decimal digit of
        // the monster's modelId: modelId / 100000 % 10, so 1234567 gives 12 % 10 = 2.
        if (enemy.param.weaponId == 0) {
            // 武器設定入ってないのはデフォルト武器
            SetupWeapon(WeaponModel.GetDefaultWeapon((Refer.WeaponType)(MonsterTable.Datas[enemy.param.monsterId].modelId / 100000 % 10)));
        } else {
			// Uses the id-based SetupWeapon override, which also derives the weapon type from the
			// id.
			SetupWeapon(enemy.param.weaponId);
		}
        // 基底でhp等設定
        base.SetupParameterFromEnemyData(enemy);
        PatienceHp = (int)(Hp * patienceRate);
        pinchHp = (int)(Hp * pinchHpRate);
        enoughHp = (int)(Hp * enoughHpRate);
        // Characters set up from enemy data get a combo count of 1.
        ComboNum = 1;
        // base.SetupParameterFromEnemyData(enemy)にもあるが
        // ChangePlayerでの参照のため改めて
        statusAilments = new StatusAilments(defence.StatusAilmentsBlock);
        SetHpInfo();
    }

    /// <summary>
    /// パッシブスキルを設定
    /// </summary>
    /// <param name='unit'>
    /// Unit.
    /// </param>
    private void SetupPassiveSkill(UnitModel.Param unit) {
        // The card has three passive-skill slots, and an id of -1 marks an empty one. Filled slots
        // are added in slot order, which matters where later skills overwrite pinch or full-HP
        // settings.
        if (unit.Card.ps1Id != -1) {
            PassiveSkill passiveSkill = new PassiveSkill(unit.Card.ps1Id, unit.Card.ps1Name,
                                                         unit.Card.ps1Desc, unit.Card.ps1Type,
                                                         unit.Card.ps1Num1, unit.Card.ps1Num2,
                                                         unit.Card.ps1Num3, unit.Card.ps1Num4);
            PassiveSkills.Add(passiveSkill);
        }
        if (unit.Card.ps2Id != -1) {
            PassiveSkill passiveSkill = new PassiveSkill(unit.Card.ps2Id, unit.Card.ps2Name,
                                                         unit.Card.ps2Desc, unit.Card.ps2Type,
                                                         unit.Card.ps2Num1, unit.Card.ps2Num2,
                                                         unit.Card.ps2Num3, unit.Card.ps2Num4);
            PassiveSkills.Add(passiveSkill);
        }
        if (unit.Card.ps3Id != -1) {
            PassiveSkill passiveSkill = new PassiveSkill(unit.Card.ps3Id, unit.Card.ps3Name,
                                                         unit.Card.ps3Desc, unit.Card.ps3Type,
                                                         unit.Card.ps3Num1, unit.Card.ps3Num2,
                                                         unit.Card.ps3Num3, unit.Card.ps3Num4);
            PassiveSkills.Add(passiveSkill);
        }
    }

    /// <summary>
    /// パッシブスキルのパラメータをセット
    /// </summary>
    private void SetupParameterFromPassiveSkill() {
        // PassiveSkills is created in Awake, so it is null only if this runs before Awake.
        if (PassiveSkills == null) {
            return;
        }
        // Numeric rates add up across skills, so two skills with 0.1 attack give atkUpRate 0.2.
        // Pinch and full-HP settings take the last skill that has them, and patience keeps the
        // smallest rate.
        foreach (PassiveSkill passiveSkill in PassiveSkills) {
            hpUpRate += passiveSkill.HpUpRate;
            spUpRate += passiveSkill.SpUpRate;
            atkUpRate += passiveSkill.AtkUpRate;
            defUpRate += passiveSkill.DefUpRate;
            hitUpRate += passiveSkill.HitUpRate;
            SpCostReductionRate += passiveSkill.SpOffRate;
            damageTakenOffRate += passiveSkill.DamageOffRate;
            DamageHpAbsorptionRate += passiveSkill.HpAbsorptionRate;
            CounterRate += passiveSkill.CounterRate;
			hpRegenerationRate += passiveSkill.HpRegenerationRate;
            ActionSkillBuffRate += passiveSkill.ActionSkillBuffRate;
        	// ピンチ
			if (passiveSkill.HasPinch) {
				hasPinch = true;
				// If several skills have pinch, the later one replaces both the HP rate and the
				// boost rate.
				pinchHpRate = passiveSkill.PinchHpRate;
				pinchStatusBoostRate = passiveSkill.PinchStatusBoostRate;
			}
			// HP満タン
			if (passiveSkill.HasHpEnough) {
				hasHpEnough = true;
				enoughHpRate = passiveSkill.EnoughHpRate;
				enoughHpStatusBoostRate = passiveSkill.EnoughStatusBoostRate;
			}
			// ねばる
			if (passiveSkill.HasPatience) {
				// patienceRate starts at 100, so the first patience skill whose rate is below 100
				// replaces it.
				HasPatience = true;
				// 重複してたら、小さいほうを設定
				if (passiveSkill.PatienceRate < patienceRate) {
					patienceRate = passiveSkill.PatienceRate;
				}
			}
			// 状態異常無効
			if (passiveSkill.IsBurningInvalid) {
				// Zeroing works here because SetupDefaultDefenceParam has already run. Running it
				// again would restore the resistance.
				defence.StatusAilmentsBlock.flame = 0;
			}
			if (passiveSkill.IsSlowInvalid) {
				defence.StatusAilmentsBlock.slow = 0;
			}
			if (passiveSkill.IsShockInvalid) {
				defence.StatusAilmentsBlock.shock = 0;
			}
			if (passiveSkill.IsPoisonInvalid) {
				defence.StatusAilmentsBlock.poison = 0;
			}
			if (passiveSkill.IsDarkInvalid) {
				defence.StatusAilmentsBlock.dark = 0;
			}
			if (passiveSkill.IsFreezeInvalid) {
				defence.StatusAilmentsBlock.freeze = 0;
			}
			// 攻撃属性（火、水、雷）無効
			if (passiveSkill.IsFireInvalid) {
				// Element immunities are only ever switched on here, never reset, so they hold for
				// the life of the defence object.
				defence.ElementInvalid.IsFireInvalid = true;
			}
			if (passiveSkill.IsWaterInvalid) {
				defence.ElementInvalid.IsWaterInvalid = true;
			}
			if (passiveSkill.IsThunderInvalid) {
				defence.ElementInvalid.IsThunderInvalid = true;
			}
        }
        // The cap keeps GetNeedSPforActionSkill's multiplier, 1 - rate, from going negative. At
        // exactly 1 every action skill costs 0 SP. There is no lower bound.
        if (SpCostReductionRate > 1f) {
            SpCostReductionRate = 1f;
        }
    }
    
    /// <summary>
    /// 体力バーセットアップ
    /// </summary>
    public override void SetupHpBar() {
        // Reads unit.Card.level, so unit must be set before the HP bar is built.
        base.SetupHpBar();
        hpBar.SetupLevel(true, unit.Card.level);
    }

    /// <summary>
    /// 名前セットアップ
    /// </summary>
    /// <param name='name'>
    /// Name.
    /// </param>
    public void SetupName(string name) {
		// Without a UIManager no name label is created, so nameOverhead stays as it was.
		if (!UIManager.IsValid()) {
			return;
		}
        // Loads and instantiates the name prefab on each call and parents it under the HP bar
        // panel, so hpBarParentPanel must already exist. The scale is reset to one after
        // reparenting.
        nameOverhead = (Instantiate(Resources.Load("UI/Prefabs/UI_Name")) as GameObject).GetComponent<UI_Name>();
        nameOverhead.parent = this;
        nameOverhead.transform.parent = hpBarParentPanel.transform;
        nameOverhead.transform.localScale = Vector3.one;
        nameOverhead.nameLabel.text = name;
    }

	/// <summary>
	/// 有効に設定すると呼ばれる
	/// </summary>
	private void OnEnable() {
		// Runs on every activation, so a character that returns to the field gets its sensor area
		// rebuilt for the current weapon.
		SetupSensorArea();
	}
	
    /// <summary>
    /// スタート時処理
    /// </summary>
    protected override void Start() {
        // Shadow radius 0.2 is passed to the override below, which searches the anchor bones only
        // on first use.
        base.Start();
        SetupShadow(0.2f);
		// In coop, a character that still has no controller when Start runs gets a
		// NetworkController.
		if (CoopManager.I.IsCoop && controller == null) {
			controller = gameObject.AddComponent<NetworkController>();
		}
        // Weapon renderers are removed from toonRenderers after the default shader setup.
        // LateUpdate and SetAddColor then set their outline and add colour directly.
        SetupDefaultShader();
        if (EquipWeapon != null) {
			if (EquipWeapon.model != null) {
	            foreach (var renderer in EquipWeapon.model.GetComponentsInChildren<Renderer>()) {
	                toonRenderers.Remove(renderer);
	            }
			}
			if (EquipWeapon.model2 != null) {
	            foreach (var renderer in EquipWeapon.model2.GetComponentsInChildren<Renderer>()) {
	                toonRenderers.Remove(renderer);
	            }
			}
        }
        // OnStart fires last, after the shader, weapon and controller setup.
        if (OnStart != null) {
            OnStart();
        }
    }
    
    /// <summary>
    /// 武器のセットアップ
    /// </summary>
    /// <param name='sourceParam'>
    /// Param.
    /// </param>
    public void SetupWeapon(WeaponModel.Param sourceParam) {
		
        // The old weapon is cleaned up first, so repeated setups do not leave earlier models
        // attached.
        CleanupWeapon();
        EquipWeapon = new Weapon();
        EquipWeapon.SetupParameter(sourceParam);
        // PostSetupWeapon reads EquipWeapon.type, which SetupParameter is expected to fill from
        // the source parameter.
        PostSetupWeapon();
		
    }
    
    /// <summary>
    /// 武器のセットアップ
    /// </summary>
    /// <param name='id'>
    /// Identifier.
    /// </param>
    public override void SetupWeapon(int id) {
        // Same sequence as the parameter overload, but the model is loaded from an id.
        CleanupWeapon();
        EquipWeapon = new Weapon();
        EquipWeapon.SetupModel(id);
        // The type is the id's ten-thousands digit: 30512 / 10000 % 10 gives 3.
        EquipWeapon.type = (Refer.WeaponType)(id / 10000 % 10);
        PostSetupWeapon();
    }
	
    /// <summary>
    /// 武器セットアップ後処理
    /// </summary>
    private void PostSetupWeapon() {
        // 武器位置変更(タイプ別)
        if (EquipWeapon.model) {
            // The bow goes in the left hand, the glove uses both hands, and the other listed types
            // go in the right hand. A type not listed keeps whatever parent the model had.
            switch (EquipWeapon.type) {
            case Refer.WeaponType.Sword:
                EquipWeapon.model.transform.parent = attachHandR;
                break;
            case Refer.WeaponType.Bow:
                EquipWeapon.model.transform.parent = attachHandL;
                break;
            case Refer.WeaponType.Spear:
                EquipWeapon.model.transform.parent = attachHandR;
                break;
            case Refer.WeaponType.Rod:
                EquipWeapon.model.transform.parent = attachHandR;
                break;
            case Refer.WeaponType.Glove:
                EquipWeapon.model.transform.parent = attachHandR;
                EquipWeapon.model2.transform.parent = attachHandL;
                break;
            case Refer.WeaponType.Axe:
                EquipWeapon.model.transform.parent = attachHandR;
                break;
            }
            // グローブ
            if (EquipWeapon.type == Refer.WeaponType.Glove) {
                // The second glove model copies the character's layer and is mirrored with an x
                // scale of -1 to serve as the other hand.
                EquipWeapon.model2.gameObject.layer = gameObject.layer;
                EquipWeapon.model2.transform.localPosition = Vector3.zero;
                EquipWeapon.model2.transform.localRotation = Quaternion.identity;
                EquipWeapon.model2.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
            }
            // Position, rotation and scale are reset after parenting, so the model sits exactly on
            // the hand bone. Its layer is copied from the character at setup time.
            EquipWeapon.model.gameObject.layer = gameObject.layer;
            EquipWeapon.model.transform.localPosition = Vector3.zero;
            EquipWeapon.model.transform.localRotation = Quaternion.identity;
            EquipWeapon.model.transform.localScale = Vector3.one;
        } else {
            // With no model only an error is logged. The weapon still gets its user below.
            Debug.LogError("EquipWeapon.model is null");
        }
        // Links the weapon back to its wielder.
        EquipWeapon.user = this;
    }
    
    /// <summary>
    /// 武器の後処理
    /// </summary>
    public void CleanupWeapon() {
        // Does nothing when no weapon is equipped. Otherwise the model is cleaned up and the
        // reference cleared.
        if (EquipWeapon != null) {
            EquipWeapon.CleanupModel();
            EquipWeapon = null;
        }
    }
    
    /// <summary>
    /// 武器を表示
    /// </summary>
    public void ShowWeapon() {
        // Each model is checked separately, since only the glove has a second model.
        if (EquipWeapon != null) {
            if (null != EquipWeapon.model) {
                EquipWeapon.model.SetActive(true);
            } 
            if (null != EquipWeapon.model2) {
                EquipWeapon.model2.SetActive(true);
            }
        }
    }
    
    /// <summary>
    /// 武器を非表示
    /// </summary>
    public void HideWeapon() {
        // Hides both models without destroying them, so ShowWeapon can bring them back.
        if (EquipWeapon != null) {
            if (null != EquipWeapon.model) {
                EquipWeapon.model.SetActive(false);
            }
            if (null != EquipWeapon.model2) {
                EquipWeapon.model2.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 感知エリアを設置する
    /// </summary>
    public override void SetupSensorArea() {
        // A radius of 0 or less means no sensor area is built. Otherwise the area uses the player
        // team colour and covers a full 360 degrees.
        float sensorRadius = GetSensorRadius();
        if (sensorRadius <= 0f) {
            return;
        }
        SetupSensorArea(Relationship.Infos[(int)Relationship.Team.Player].color, 360f, sensorRadius);
    }
    
    /// <summary>
    /// シャドウのアタッチ先を検索
    /// </summary>
    /// <param name='parent'>
    /// Parent.
    /// </param>
    /// <param name='list'>
    /// List.
    /// </param>
    private void SearchShadows(Transform parent, ref List<GameObject> list) {
        // Shadow anchors are the two feet, spine, both hands and head.
        string[] targets = {
            "Foot_R",
            "Foot_L",
            "Spine",
            "Hand_L",
            "Hand_R",
            "Head",
        };
        SearchShadows(targets, parent, ref list);
    }
    
    /// <summary>
    /// シャドウセットアップ
    /// </summary>
    /// <param name='radius'>
    /// Radius.
    /// </param>
    public override GameObject SetupShadow(float radius) {
        // 最初に全部のシャドウをサーチ
        if (shadows.Count == 0) {
            // Anchors are searched only while the shadows list is empty, so later calls do not add
            // duplicates.
            SearchShadows(myTransform, ref shadows);
        }
        return base.SetupShadow(radius);
    }
    
    /// <summary>
    /// アップデート
    /// </summary>
    protected override void Update() {
        // Weapon trails and ground damage run in any scene. Counter, targeting timer, stats,
        // regeneration and invulnerability only update when an InGameManager exists.
        base.Update();
        ControllWeapon();
		UpdateGroundAttribute();
		if (InGameManager.IsValid()) {
		    UpdateCounter();
		    UpdateNonTargetingTimer();
		    UpdateParameter();
			UpdateHpRegeneration();
	        UpdateNoDamage();
		}
    }
	
	/// <summary>
	/// Skipped in edit mode. At runtime the weapon outline is copied from outLineSize every frame
	/// so it matches the body.
	/// </summary>
	protected override void LateUpdate() {
		if (!Application.isPlaying) {
			return;
		}
		base.LateUpdate();
		// 装備している武器のアウトラインも変化
        if (EquipWeapon != null) {
            if (EquipWeapon.model != null) {
                EquipWeapon.renderer.material.SetFloat("_Outline", outLineSize);
            }
            if (EquipWeapon.model2 != null) {
                EquipWeapon.renderer2.material.SetFloat("_Outline", outLineSize);
            }
        }
	}

    /// <summary>
    /// アニメーションデータのパスを返す
    /// </summary>
    /// <returns>
    /// The animation path.
    /// </returns>
    public override string GetAnimePath() {
        // Every Player loads its animations from this one resource path.
        return "Character/Animations/Player";
    }
    
    /// <summary>
    /// 足の下の属性ダメージを更新
    /// </summary>
	private void UpdateGroundAttribute() {
        // Ground damage applies only when a stage manager and field model exist and the stage is
        // in its playing state.
        if (!StageManager.IsValid()) {
            return;
        }
        if (StageManager.I.FieldModel == null) {
            return;
        }
		if (!(StageManager.I.StateContext.CurrentState is StageManagerStatePlaying)) {
            return;
        }
        // 毒の沼地のダメージ判定
        Color groundColor = StageManager.I.FieldModel.GetAttributeColor(myTransform.position.x, myTransform.position.z);
        // Exact Color equality is used, so only this precise RGBA value triggers the hit, and only
        // when no ground hit is already pending.
        if (groundColor == new Color(0.78431374f, 0.5019608f, 1f, 1f) && !isGroundDamaged) {
            if (AttackTable.Datas.ContainsKey(StageManager.I.CurrentStage.data.atkId)) {
                // A small sure-hit box collision owned by the field model, using the stage's atkId
                // entry, is passed straight to BeHurt.
                AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(null, StageManager.I.FieldModel.gameObject, AttackTable.Datas[StageManager.I.CurrentStage.data.atkId], 0, transform.position, new Vector3(0.5f, 0.5f, 0.5f), string.Empty, 0.1f);
				attackCollision.attack.IsSurehit = true;
                BeHurt(gameObject, attackCollision);
            }
            // The flag and the one-second cooldown are set even when atkId is missing from
            // AttackTable. Standing on the area triggers at most one hit per second.
            isGroundDamaged = true;
            groundDamageCounter = 1.0f;
        }
        // 同じ地面でのダメージ判定タイマー更新
        if (isGroundDamaged) {
            // Counts down with the 3D delta, so slow motion stretches the interval between ground
            // hits.
            groundDamageCounter -= TimeManager.I.DeltaTime3D;
            if (groundDamageCounter <= 0.0f) {
                isGroundDamaged = false;
                groundDamageCounter = 0.0f;
            }
        }
    }
    
    /// <summary>
    /// 武器のアタック軌道を制御
    /// </summary>
    private void ControllWeapon() {
        // Updates the weapon trail each frame. Whether it is visible is toggled separately.
        if (EquipWeapon != null) {
            EquipWeapon.UpdateTrail();
        }
    }
    
    /// <summary>
    /// 移動状態にする
    /// </summary>
    public override void Move() {
        // A new move state is built on each call with the current MoveSpeed and MoveDirection,
        // replacing any running state.
        PlayerStateMove move = new PlayerStateMove(this);
        move.Setup(MoveSpeed, MoveDirection);
        StateContext.SetState(move);
    }
    
    /// <summary>
    /// アイドル状態にする
    /// </summary>
    public void Idle() {
        // Shorthand for idling without skill-waiting mode.
        Idle(false);
    }
    
    /// <summary>
    /// アイドル状態にする
    /// </summary>
    public override void Idle(bool isSkillWaitingMode) {
        base.Idle(isSkillWaitingMode);
    }
    
    /// <summary>
    /// カウンター
    /// </summary>
    /// <param name='time'>
    /// Time.
    /// </param>
    public void CounterIdle(float time) {
        // Opens a counter window lasting the given seconds. Damage from a Character during the
        // window triggers CounterAttack instead of hurting, and UpdateCounter closes the window
        // when time runs out.
        counterTime = time;
        counterEffect = EffectManager.I.Create((int)StageLoader.BuildinEffectType.Counter, transform);
        counterEffect.Parent = transform;
    }
    
    /// <summary>
    /// アイドルモーション再生
    /// </summary>
    public override void PlayMotionIdle() {
        // Falls back to the sword type when no weapon is equipped. The motion type comes from the
        // motionType field, not from the card.
        base.PlayMotionIdle();
        Refer.WeaponType type = Refer.WeaponType.Sword;
        if (EquipWeapon != null) {
            type = EquipWeapon.type;
        }
        Motion.CrossFadeIdle(animation, motionType, type, ref currentAnimationName);
    }
    
    /// <summary>
    /// アイドルチャージモーション再生
    /// </summary>
    public override void PlayMotionIdleCharge() {
        // Uses the same sword fallback as the idle motion.
        base.PlayMotionIdleCharge();
        Refer.WeaponType type = Refer.WeaponType.Sword;
        if (EquipWeapon != null) {
            type = EquipWeapon.type;
        }
        Motion.CrossFadeCharge(animation, type, ref currentAnimationName);
    }
    
    /// <summary>
    /// スタン中のアイドルモーション再生
    /// </summary>
    public override void PlayMotionIdleStun() {
        // The stun motion does not depend on weapon type.
        Motion.CrossFadeFaint(animation, ref currentAnimationName);
    }
    
    /// <summary>
    /// ローリングモーション再生
    /// </summary>
    public override void PlayMotionRolling() {
        Motion.CrossFadeRolling(animation, ref currentAnimationName);
    }
    
    /// <summary>
    /// 緊急回避モーション再生
    /// </summary>
    public override void PlayMotionEmergencyDetour() {
        Motion.CrossFadeEmergencyDetour(animation, ref currentAnimationName);
    }
    
    /// <summary>
    /// ステップインモーション再生
    /// </summary>
    public override void PlayMotionStepIn() {
        // Reads EquipWeapon.type directly, so an equipped weapon is required. This also holds for
        // skill waiting, walk, run, win, swing and stand-up.
        Motion.CrossFadeStepIn(animation, EquipWeapon.type, ref currentAnimationName);
    }
    
    /// <summary>
    /// 待機中スキルモーション再生
    /// </summary>
    public override void PlayMotionSkillWaiting() {    
        Motion.CrossFadeSkillWaiting(animation, EquipWeapon.type, ref currentAnimationName);
    }
    
    /// <summary>
    /// 歩きモーション再生
    /// </summary>
    public override void PlayMotionWalk() {
        base.PlayMotionWalk();
		// This local shadows the field. It is taken from the card when there is one and defaults
		// to 1, while PlayEmotion defaults to 0.
		int motionType = 1;
		if (unit != null) {
			if (unit.Card != null) {
				motionType = unit.Card.motionType;
			}
		}
        Motion.CrossFadeWalk(animation, motionType, EquipWeapon.type, ref currentAnimationName);
    }
    
    /// <summary>
    /// 走りモーション再生
    /// </summary>
    public override void PlayMotionRun() {
        base.PlayMotionRun();
		// Same fallback as the walk motion: card motion type, or 1 when there is no unit or card.
		int motionType = 1;
		if (unit != null) {
			if (unit.Card != null) {
				motionType = unit.Card.motionType;
			}
		}
        Motion.CrossFadeRun(animation, motionType, EquipWeapon.type, ref currentAnimationName);
    }
    
    /// <summary>
    /// ダメージモーション再生
    /// </summary>
    public override void PlayMotionDamage() {
        base.PlayMotionDamage();
        Motion.CrossFadeDamage(animation, ref currentAnimationName);
    }
    
    /// <summary>
    /// 勝利モーション再生
    /// </summary>
    public override void PlayMotionWin() {
        // The name is built from the weapon type as four digits plus a fixed suffix: type 3 gives
        // act_00030001.
        string motionName = "act_" + ((int)EquipWeapon.type).ToString("0000") + "0001";
        PlayActionPath(motionName, ActingActionMode.Normal);
    }

    /// <summary>
    /// SP全回復時の武器を振り回すモーション再生
    /// </summary>
    public void PlayMotionSwing() {
        // Same pattern with a different suffix: type 3 gives act_00030100.
        string motionName = "act_" + ((int)EquipWeapon.type).ToString("0000") + "0100";
        PlayActionPath(motionName, ActingActionMode.Normal);
    }

    /// <summary>
    /// 勝利モーション再生の終了
    /// </summary>
    public void EndWinMotion() {
        // Only sets the flag while the stage is in its clear state. Otherwise the call does
        // nothing.
        if (!StageManager.IsValid()) {
            return;
        }
        StageManagerStateStageClear clearState = StageManager.I.StateContext.CurrentState as StageManagerStateStageClear;
        if (clearState == null) {
            return;
        }
        clearState.IsEndWinMotion = true;
    }
    
    /// <summary>
    /// 起き上がりモーション再生
    /// </summary>
    public override void PlayMotionStandUp() {
        Motion.CrossFadeStandUp(animation, EquipWeapon.type, ref currentAnimationName);
    }
    
    /// <summary>
    /// 感情エモーション再生
    /// </summary>
    /// <param name='emotionType'>
    /// Emotion.
    /// </param>
    public CharacterStateAction PlayEmotion(Refer.EmotionType emotionType, bool isVoice = true) {
        // Without a unit, the log name is empty and motion type 0 is used.
        int motionType = 0;
		string userName = string.Empty;
        if (unit != null) {
			userName = unit.Name;
			
			// クライアント名が設定されていればそれを使用する
	        if (CoopManager.IsValid() && CoopManager.I.IsCoop &&
				(PlayerSlotNo != -1) &&
				(CoopManager.I.SlotList.Length > PlayerSlotNo) &&
				(CoopManager.I.SlotList[PlayerSlotNo] != null))
			{
				// In coop, when this slot holds a client, that client's name replaces unit.Name in
				// the emotion log.
				CoopManager.ClientInfo client = CoopManager.I.SlotList[PlayerSlotNo].clientInfo;
				
				if (client != null) {
					userName = client.userName;
				}
			}
			
            if (unit.Card != null) {
                motionType = unit.Card.motionType;
            }
        }
		
		// isVoice only controls the voice. The log entry and motion play either way.
		if (isVoice) {
	        PlayEmotionVoice(emotionType);
		}
        
        if (InGameManager.IsValid())
        {
			InGameManager.I.AddEmotionLog(userName, emotionType);			
        }

        // The emotion enum is offset by 30 in the first GetId argument, and the id is zero-padded
        // to eight digits.
        string emotionMotionName = "act_" + Motion.GetId(30 + (int)emotionType, motionType, 0)
                                                                    .ToString("00000000");
        // エモーション中は常にクロスフェードしない
        return PlayActionPath(emotionMotionName, ActingActionMode.IsCancelable);
    }

    /// <summary>
    /// 感情モーション再生に合わせてボイスを再生
    /// </summary>
    /// <param name="emotionType">感情モーションタイプ</param>
    private void PlayEmotionVoice(Refer.EmotionType emotionType) {
        // Emotion types not listed here play no voice.
        switch (emotionType) {
        case Refer.EmotionType.Banzai:
            PlayVoice(SoundManager.VoiceType.Happy);
            break;
        case Refer.EmotionType.Bowing:
            PlayVoice(SoundManager.VoiceType.Greet1);
            break;
        case Refer.EmotionType.Distress:
            PlayVoice(SoundManager.VoiceType.Sad);
            break;
        case Refer.EmotionType.Dogeza:
            PlayVoice(SoundManager.VoiceType.Sad);
            break;
        case Refer.EmotionType.Handwaving:
            PlayVoice(SoundManager.VoiceType.Greet1);
            break;
        case Refer.EmotionType.HighFive:
            PlayVoice(SoundManager.VoiceType.Happy);
            break;
        }
    }

    /// <summary>
    /// 死亡できる状態か
    /// </summary>
    /// <returns>The death able state.</returns>
    protected override bool CurrentStateCanDie() {
        // In the two attack state IDs the character cannot die yet. In any other state the base
        // class decides.
        int id = StateContext.CurrentState.GetID();
        bool isAttack = id == StateIdAttack  ||  id == StateIdAttackEnd ;
        return !isAttack && base.CurrentStateCanDie();
    }
    
    /// <summary>
    /// ダメージ
    /// </summary>
    /// <param name='damage'>
    /// Damage.
    /// </param>
    public override void Damage(DamageData damage) {
        // Order matters. Return or appear ignores every hit, then the counter window takes a hit
        // from a Character, then IsNoDamage blocks. A counter therefore still fires while
        // invulnerable.
        if (IsReturning || IsAppearing) {
            return;
        }
        // カウンター中判定
        if (counterTime > 0f && damage.Attacker != null && damage.Attacker is Character) {
            // counterTime is zeroed after CounterAttack, so UpdateCounter will not also force idle
            // for this window.
            SetTargetObject(damage.Attacker);
            CounterAttack();
            counterTime = 0f;
            return;
        }
        if (IsNoDamage) {
			return;
		}
        base.Damage(damage);
    }

    /// <summary>
    /// 現在の状態でダメージを受けるか
    /// </summary>
    /// <returns>true ダメージを受ける / false ダメージを受けない</returns>
    protected override bool IsDamageableState() {
        // Puppets, blast, upper and rolling states, and actions marked no-damage are not hittable.
        if (IsPuppet) {
            return false;
        }

        Character.StateID state = (Character.StateID)StateContext.CurrentState.GetID();
        switch (state) {
        case Character.StateID.DamageBlast:
        case Character.StateID.DamageUpper:
        case Character.StateID.Rolling:
            return false;
        }
        CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
        if (action != null) {
            if (action.IsNoDamage) {
                return false;
            }
            // 攻撃かつカウンター中でなければ攻撃不可
            if (IsActionSkill(action.SkillId) && counterTime <= 0f) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// ダメージ計算
    /// </summary>
    /// <param name='damage'>
    /// Damage.
    /// </param>
    protected override int CalculateDamage(DamageData damage) {
        // 一時ダメージを求める
        int tmpDamage = base.CalculateDamage(damage);
        // 武器タイプ & ダメージダウン率
        tmpDamage = (int)(tmpDamage * (1f - InGameManager.I.InGameLeaderSkill.GetDamageTakenDownRate(EquipWeapon.type)));
        // ダメージ補正率
        tmpDamage = (int)(tmpDamage * (1f - damageTakenOffRate));
        // A result of zero or less, such as when the reduction rates reach 1, is raised to 1
        // before the bow and sword corrections.
        if (tmpDamage <= 0) {
            tmpDamage = 1;
        }
        // 「弓の距離」補正値でのダメージ補正
        float bowDistanceCorrection = GetBowDistanceCorrection(damage);
        // The bow-distance and sword hit-count corrections go through CalculateCorrectionDamage
        // one after the other.
        tmpDamage = CalculateCorrectionDamage(damage, tmpDamage, bowDistanceCorrection);
        // 「剣のピタ当て」補正値でのダメージ補正
        float hitNumCorrection = GetSwordHitNumCorrection(damage);
        tmpDamage = CalculateCorrectionDamage(damage, tmpDamage, hitNumCorrection);
        // ねばる分
		if (HasPatience && Hp >= PatienceHp && tmpDamage > Hp) {
            tmpDamage = Hp - 1;
        }
        return tmpDamage;
    }

    /// <summary>
    /// ダメージを受けた時の反応
    /// </summary>
    /// <param name='damage'>
    /// Damage.
    /// </param>
    protected override void OnDamageReaction(DamageData damage) {
        // After the base reaction the HP gauge is refreshed. The camera only shakes when the user
        // controls this character.
        base.OnDamageReaction(damage);
        SetHpInfo();
		if (controller != null && controller.IsUser()) {
            StageManager.I.mainCamera.Shake(Vector3.up * 0.2f, 0.3f, true);
		}
        // Slot -1 shakes no icon. The helper slot has its own icon, then the user's own character,
        // then the icon for the slot number.
        if (PlayerSlotNo >= 0)
        {
            if(PlayerSlotNo == HelperSlotNo)
            {
                InGameManager.I.InGameUI.ShakeHelperIcon();
            }
            else if(CharacterManager.I.myChara == this)
            {
                InGameManager.I.InGameUI.ShakeMyCharaIcon();
            }
            else
            {
                InGameManager.I.InGameUI.ShakeCharaIcon(PlayerSlotNo);
            }
            
        }
    }

    /// <summary>
    /// 攻撃が当たったキャラクターの数
    /// </summary>
    /// <param name="other">攻撃が当たったキャラクター</param>
    public override void OnHitAttack(StageObject other) {
        // Each hit raises the in-game chain count once.
        InGameManager.I.CountUpChain();
    }

    /// <summary>
    /// ダメージエフェクト再生
    /// </summary>
    /// <param name='hitObj'>
    /// Hit object.
    /// </param>
    /// <param name='damageValue'>
    /// Damage value.
    /// </param>
    /// <param name='elementDamageValue'>
    /// Element damage value.
    /// </param>
    /// <param name='attackerPosition'>
    /// Attacker position.
    /// </param>
	protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage,
										int damageValue, int elementDamageValue, Vector3 attackerPosition) {
		DamageFont damageFont = base.PlayDamageEffect(hitObj, damage, damageValue, elementDamageValue, attackerPosition);
		return damageFont;
    }
    
    /// <summary>
    /// 感知範囲内のキャラクタを取得する
    /// </summary>
    /// <returns>感知範囲内のキャラクタ</returns>
    public override List<Character> GetCharactersInsideSensorArea() {
        // Returns an empty list when no sensor area exists. The filter drops the owner's own
        // GameObject.
        if (SensorArea == null) {
            return new List<Character>();
        }
        return SensorArea.GetCharactersInside((StageObject owner, StageObject chara) => {
            // ownerと同じGameObjectは除外する
            return owner.gameObject != chara.gameObject;
        });
    }
    
    /// <summary>
    /// 感知範囲から最も近いキャラクターを取得する
    /// </summary>
    /// <returns>最も近いキャラクター</returns>
    /// <param name="targetRelation">取得するキャラクタの敵味方</param>
    public override Character GetNearestCharacterInsideSensorArea(Relationship.Type targetRelation) {
        // With no characters inside, returns null. With one, only its relationship is checked.
        // With several, the closest one by squared distance to its weak point wins, and ties keep
        // the first found.
        List<Character> charactersInside = GetCharactersInsideSensorArea();
        
        Character target = null;
        if (charactersInside.Count == 0) {
            return null;
        } else if (charactersInside.Count == 1) {
            if (GetRelationship(charactersInside[0]).type == targetRelation) {
                target = charactersInside[0];
            }
        } else if (charactersInside.Count > 1) {
            float dist = float.PositiveInfinity;
            foreach (var chara in charactersInside) {
                if (GetRelationship(chara).type == targetRelation) {
                    // Squared distance keeps the same ordering as true distance without a square
                    // root.
                    float tmpDist = (chara.GetWeakPointTransform(null).position - myTransform.position).sqrMagnitude;
                    if (tmpDist < dist) {
                        target = chara;
                        dist = tmpDist;
                    }
                }
            }
        }
        return target;
    }

	/// <summary>
	/// ターゲットを失った時の処理
	/// </summary>
	public override void LostTarget() {
        // The sensor area is rebuilt after the base clears the target.
        base.LostTarget();
        SetupSensorArea();
	}

    /// <summary>
    /// 復帰待機タイマーをリセットする
    /// </summary>
    public override void ResetNonTargetingTimer() {
        base.ResetNonTargetingTimer();
        // Resets the public timer that UpdateNonTargetingTimer counts up.
        NonTargetingTimer = 0;
    }
    
    /// <summary>
    /// カウンター攻撃処理
    /// </summary>
    private void CounterAttack() {
        // Removes the counter effect. If the current state is not an action, or its current action
        // object does not loop, the character idles. Otherwise the next action is forced.
        if (counterEffect != null) {
            EffectManager.I.Destroy(counterEffect);
            counterEffect = null;
        }
        CharacterStateAction actionState = StateContext.CurrentState as CharacterStateAction;
        if (actionState == null) {
            Idle();
            return;
        }
        // Reads the playing action by nowPlayingActionId, so the action state must hold a valid
        // index.
        ActionObjectTable aot = actionState.actions[actionState.nowPlayingActionId].aot;
        // ループしていない場合はアイドルに戻す
        if (!aot.currentActionObj.isLoop) {
            Idle();
            return;
        }
        actionState.ForcePlayNextAction();
    }
    
	//// /// 行動スキル（通常攻撃） ////
    
    /// <summary>
    /// ローリング動作
    /// </summary>
    public override void Rolling() {
        // Rolling is one of the states IsDamageableState treats as not hittable.
        StateContext.SetState(new PlayerStateRolling(this));
    }
    
    /// <summary>
    /// 攻撃スキルでダッシュする
    /// </summary>
    /// <param name="dir">ダッシュ方向</param>
    public override void StepIn(Vector3 dir) {
        // The dash direction is set before the state is entered, so the state sees it from the
        // start.
        PlayerStateStepIn stepIn = new PlayerStateStepIn(this);
        stepIn.Forward = dir;
        StateContext.SetState(stepIn);
    }
    
    /// <summary>
    /// 行動スキル（移動しない）
    /// </summary>
    public bool PlaySkill(int actionSkillId) {
        // Refuses while IsSkillPlaying is set. SP is deducted without a balance check here, so
        // HasSkillSp or CanUseSkill must be checked first.
        if (IsSkillPlaying) {
            return false;
        }
        int needSP = GetNeedSPforActionSkill(actionSkillId);
        Sp -= needSP;
        bool isSendCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
        
        if (isSendCoop) {
            // The packet carries the negative cost, such as -30 for a 30-SP skill, and only the
            // original object broadcasts it. Peers add it through HandleCoopEvent.
            Coop_Model_Sp model = new Coop_Model_Sp(-needSP);
            model.dest_object_id = StageManager.I.GetStageObjectId(this);
            if (IsOriginal) {
                CoopManager.I.SendInGameEventPacketBroadcast<Coop_Model_Sp>(model);
            }
        }
        ActionSkillTable.Data skill = ActionSkillTable.Datas[actionSkillId];
        // Action skills also play the skill camera sound and a built-in effect.
        if (skill.IsActionSkill()) {
            SoundManager.I.Play(SoundManager.SE.skill_cam);
            PlayEffect(29, name, Vector3.zero);
        }
        Skill(actionSkillId);
		// Set to true once Skill has been called. Nothing in this class clears it.
		IsSkillPlaying = true;
        return true;
    }

    /// <summary>
    /// スキル再生
    /// </summary>
    /// <param name="skillId">スキルID</param>
    public override bool Skill(int skillId) {
        // An unknown skill id is logged and nothing changes. This check runs before the state is
        // replaced.
        if (!IsValidSkill(skillId)) {
            Debug.LogError("Not Found! Skill ID : " + skillId.ToString());
            return false;
        }
        PlayerStateAction action = new PlayerStateAction(this);
        action.Setup(skillId);
        StateContext.SetState(action);
        // Bow and rod attacks keep IsFirstAttack. Every other weapon type clears it.
        switch (EquipWeapon.type) {
        case Refer.WeaponType.Bow:
        case Refer.WeaponType.Rod:
            break;
        default:
            IsFirstAttack = false;
            break;
        }
		// エネミーでのテスト用
		if (stageEnemyData != null) {
			SetupAttackFlash();
		}
		return true;
    }
    
    /// <summary>
    /// 感知範囲の半径の長さを取得する
    /// </summary>
    /// <returns>A 感知範囲の半径の長さ</returns>
    public override float GetSensorRadius() {
		// Enemy-data characters use the enemy's range. Otherwise bow and rod sense 6 units, and
		// other weapons or no weapon sense 4.
		if (stageEnemyData != null) {
			return stageEnemyData.param.range;
		} else {
		    if (EquipWeapon != null) {
		        switch(EquipWeapon.type) {
		        case Refer.WeaponType.Bow:
		        case Refer.WeaponType.Rod:
		            return 6f;
		        }
		    }
		    return 4f;
		}
    }
	
	protected override void EvaluateHeal(int healValue, bool isDrawFont) {
        // Heals get the leader-skill rate for the weapon type before the base applies them.
        // Example: 100 at 0.2 becomes 120.
        healValue += (int)(healValue * InGameManager.I.InGameLeaderSkill.GetHealUpRate(EquipWeapon.type));
        base.EvaluateHeal(healValue, isDrawFont);
        SetHpInfo();
	}
	
	protected override Vector3 GetHealFontPosition() {
		// While the character is off the field, the heal number appears at its slot UI, which
		// needs a valid PlayerSlotNo.
		if (!gameObject.activeInHierarchy) {
			return InGameManager.I.InGameUI.playerInfos[PlayerSlotNo].transform.position;
		} else {
			return base.GetHealFontPosition();
		}
	}

    /// <summary>
    /// ボイスを再生する
    /// </summary>
    /// <param name="type">ボイスの種類</param>
    public override void PlayVoice(SoundManager.VoiceType type) {
        // Voices are chosen by the unit's card id, so unit must be set.
        PlayVoice(unit.Card.cardId, type);
    }

    /// <summary>
    /// ボイスを再生する
    /// </summary>
    /// <param name="cardId">カードID</param>
    /// <param name="type">ボイスの種類</param>
    public override void PlayVoice(int cardId, SoundManager.VoiceType type) {
        // Does nothing when no SoundManager exists.
        if(!SoundManager.IsValid()) {
            return;
        }
        SoundManager.I.PlayVoice(cardId, type);
    }
    
    /// <summary>
    /// HP情報を画面に反映する
    /// </summary>
    public void SetHpInfo() {
        // The gauge shows Hp / MaxHp: 300 of 1200 gives 0.25.
        float hpRate = (float)Hp / (float)MaxHp;
		if (hpBarGauge != null) {
	        if (Hp <= 0) {
	            hpBarGauge.fillAmount = 0f;
	        }
	        hpBarGauge.fillAmount = hpRate;
		}

    }

    /// <summary>
    /// 行動スキルを使用できるか
    /// </summary>
    public bool CanUseSkill()
    {
        // Checks the two action-skill slots. A negative id means an empty slot.
        for (int i = 0; i < 2; ++i)
        {
            int actionSkillId = GetSlotActionSkillId(i);
            if (actionSkillId >= 0 && HasSkillSp(actionSkillId))
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// スロットに割り当てられている行動スキルIDを取得
    /// </summary>
    /// <returns>行動スキルID</returns>
    /// <param name="slotNo">スロット番号0が上、１が下</param>
    public int GetSlotActionSkillId(int slotNo) {
        // Slot 0 reads asId1. Any other slot number reads asId2.
        int actionSkillId = slotNo == 0 ? unit.Card.asId1 : unit.Card.asId2;
        return actionSkillId;
    }

    /// <summary>
    /// 行動スキルを使える状態(SP足りてる)か
    /// </summary>
    /// <returns>スキルを使用可能か</returns>
    /// <param name="actionSkillId">Action skill identifier.</param>
    public bool HasSkillSp(int actionSkillId) {
        // True when Sp is at least the reduced cost.
        int needSp = GetNeedSPforActionSkill(actionSkillId);
		if (Sp < needSp) {
			return false;
		}
		return true;
    }
	
    /// <summary>
    /// 行動スキルに必要なSPを求める(パッシブスキル込み)
    /// </summary>
    /// <returns>The need SP for action skill.</returns>
    /// <param name="actionSkillId">Action skill identifier.</param>
    public int GetNeedSPforActionSkill(int actionSkillId) {
        // The cost is the table SP times 1 - SpCostReductionRate, truncated: 50 at 0.25 gives 37.
        if (ActionSkillTable.Datas.ContainsKey(actionSkillId)) {
            float rate = 1f - SpCostReductionRate;
            float needSp = ActionSkillTable.Datas[actionSkillId].sp * rate;
            return (int)needSp;
        } else {
            // A missing id costs 0, so HasSkillSp reports true for it.
            Debug.LogError("Key not Found! : " + actionSkillId.ToString());
            return 0;
        }
    }

	/// <summary>
	/// ダメージブラスト
	/// </summary>
	/// <param name='velocity'>
	/// 速度
	/// </param>
    public override CharacterState DamageBlast(Vector3 velocity) {
        // Returns the new state so the caller can work with it after it is entered.
        PlayerStateDamageBlast damage = new PlayerStateDamageBlast(this);
        damage.Velocity = velocity;
        StateContext.SetState(damage);
        return damage;
    }

	/// <summary>
	/// ダメージアッパー
	/// </summary>
	public override CharacterState DamageUpper() {
        // Upper and blast states are both treated as not hittable by IsDamageableState.
        PlayerStateDamageUpper damage = new PlayerStateDamageUpper(this);
        StateContext.SetState(damage);
        return damage;
    }

    /// <summary>
    /// 死亡モーションを再生
    /// </summary>
    public override void PlayMotionDie() {
        // The base motion runs first, then the player die motion crossfades in.
        base.PlayMotionDie();
        Motion.CrossFadeDie(animation, ref currentAnimationName);
    }
    
    /// <summary>
    /// 死亡
    /// </summary> 
    public override void Death(int skillId, StageObject attacker) {
        // シナリオの場合は倒れない
        if (InGameManager.IsValid() && InGameManager.I.IsScenario) {
            // In a scenario the character never dies.
            return;
        }
        base.Death(skillId, attacker);
        // 選択中のプレイヤーの増減ボタンを押せないようにする
        if (PlayerSlotNo != -1 && InGameManager.IsValid() && PlayerSlotNo != HelperSlotNo) {
            InGameManager.I.InGameUI.playerInfos[PlayerSlotNo].IsPlayerChangeable = false;
        }
    }

	/// <summary>
	/// 死亡
	/// </summary>
	public override void Death() {
        // シナリオの場合は倒れない
        if (InGameManager.IsValid() && InGameManager.I.IsScenario) {
            return;
        }
        base.Death();
	}

	/// <summary>
	/// 死亡完了時に呼ばれる処理
	/// </summary>
    public override void OnCompleteDead()
    {
        // Returns early when there is no controller, for AI friends, in coop where CoopManager
        // handles it, or when this is not myChara. Only the user's own character continues.
        if (hpBar != null) {
            hpBar.DispOff();
        }
        bool isReturn = false;
		// userController入ってないオブジェクトは復活できないオブジェクト
		if (controller == null)
		{
			isReturn = true;
		}
		// userController切り替えるのはCPUキャラクタのみの実装
        if (controller != null && !controller.IsUser())
        {
            // エネミーでのテスト用
            if (stageEnemyData != null)
            {
                // Enemy-data characters also run the base completion.
                base.OnCompleteDead();
            }
            isReturn = true;
        }
        bool isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
        // Coopは別の個所で制御
        if (isCoop)
        {
            CoopManager.I.OnCoopCharacterDeath(this);
            isReturn = true;
        }
        // すでに退却しているときは次の人が出撃しないようにする
        if (CharacterManager.I.myChara != this)
        {
            isReturn = true;
        }
        if (isReturn)
        {
            return;
        }

        // 生存中フレンドの中から出撃させる
		Character nextTargetChara = null;
		// The first alive friend is made to appear through its index in InGameManager.players. If
		// it is not found, the index equals the list length.
		List<Character> aliveFriendList = CharacterManager.I.SearchAliveFriends();
		if (aliveFriendList.Count > 0) {
			int count = 0;
            foreach (Player player in aliveFriendList)
            {
				if (count == 0) {
					nextTargetChara = player;
                    int characterIndex = 0;
                    if (InGameManager.IsValid())
                    {
                        foreach (Player ingamePlayer in InGameManager.I.players)
                        {
                            if (ingamePlayer == nextTargetChara)
                            {
                                break;
                            }
                            characterIndex++;
                        }
                        InGameManager.I.AppearPlayer(characterIndex);
                    }
                } else if (player.controller != null) {
                    ((FriendAIController)player.controller).SetLeaderCharacter(nextTargetChara);
                }
                count++;
            }
        }
        // 次に参照するキャラクターがいない場合は、最後に操作していたキャラクターを参照する
        if (nextTargetChara == null) {
            if (CharacterManager.IsValid() && CharacterManager.I.myChara == this) {
                if (InGameManager.IsValid()) {
                    InGameManager.I.LastPlayingPlayer = this;
                }
                CharacterManager.I.myChara = null;
            }
        }
        // Deactivation comes last, after the next character has been chosen.
        gameObject.SetActive(false);
    }
    
	/// <summary>
	/// 色設定
	/// </summary>
	/// <param name="color">色</param>
	public override void SetAddColor(Color color) {
        // Weapon materials get the same add colour as the body, because Start removed them from
        // toonRenderers.
        base.SetAddColor(color);
        // 装備している武器のアドカラーも変化
        if (EquipWeapon != null) {
            if (EquipWeapon.model != null) {
                EquipWeapon.renderer.material.SetColor("_AddColor", color);
            }
            if (EquipWeapon.model2 != null) {
                EquipWeapon.renderer2.material.SetColor("_AddColor", color);
            }
        }
	}
    
	/// <summary>
	/// カメラアニメ再生
	/// </summary>
    public void PlayCameraAnime(string path) {
        // Loads and instantiates the prefab and parents it to the character. A new
        // CameraAnimePlayer component is added to the camera root on every call.
        GameObject cameraAnime = (GameObject)Instantiate(Resources.Load(path));
        cameraAnime.transform.parent = myTransform;
        CameraManager.I.root3D.gameObject.AddComponent<CameraAnimePlayer>().Play(cameraAnime);
    }
    
	/// <summary>
	/// 武器の軌跡表示を切り替える
	/// </summary>
	/// <param name="is_visible">表示するか</param>
    private void OAWeaponTrail(bool is_visible)
    {
        if(EquipWeapon != null)
        {
            // Toggles the weapon trail's visibility. Nothing happens with no weapon.
            EquipWeapon.SetTrailActive(is_visible);
        }
    }
	
	/// <summary>
	/// 左右の足Transformを取得する
	/// </summary>
	/// <returns>足のトランスフォーム</returns>
    /// <param name="is_right">right</param>
    public Transform GetFootTransform(bool is_right)
	{
		// Needs the foot bones found in Awake.
		return is_right ? footR.transform : footL.transform;
	}
    
    /// <summary>
    /// 左右の足の位置を取得する
    /// </summary>
    /// <returns>足の位置</returns>
    /// <param name="is_right">右足か</param>
    public Vector3 GetFootPos(bool is_right)
    {
        return GetFootTransform(is_right).position;
    }

    /// <summary>
    /// 歩行速度を取得する
    /// </summary>
    /// <returns>速度</returns>
    public override float GetWalkSpeed() {
        // Speeds scale with MoveSpeedCoefficient: at 1.2, walking is 3.0 and running 4.2.
        return BaseWalkSpeed * MoveSpeedCoefficient;
    }

    /// <summary>
    /// ランニング速度を取得する
    /// </summary>
    /// <returns>速度</returns>
    public override float GetRunSpeed() {
        return BaseRunSpeed * MoveSpeedCoefficient;
    }

    /// <summary>
    /// 隕石バレット発射
    /// </summary>
    private void MeteorStrike(object[] args) {
        // args must hold a boxed int and a boxed float in this order, since unboxing needs the
        // exact types.
        int hitDataIndex = (int)args[0];
        float delay = (float)args[1];
        // With no target, the strike lands 2 units ahead. It starts 5 units up and aims straight
        // down: from the origin facing +z, it starts at (0, 5, 2).
        Vector3 shootPosition = myTransform.position + myTransform.rotation * (Vector3.forward * 2f);
        if (TargetObject != null) {
            shootPosition = TargetObject.myTransform.position;
        }
        shootPosition += Vector3.up * 5f;
        // ヒットデータは攻撃時に検索済み
        Shoot(currentAttack.hitDatas[hitDataIndex], Refer.BulletType.MeteorStrike, delay, shootPosition, Util.LookRotation(Vector3.down), AttackValue, Hit, EquipWeapon);
    }

    /// <summary>
    /// ノーマルのスキルIDを取得する
    /// </summary>
    /// <returns>The normal attack skill identifier.</returns>
    /// <param name="index">通常攻撃回数</param>
    public override int GetNormalAttackSkillId(int index) {
        if (EquipWeapon != null) {
            // Example: weapon type 2 and index 1 give 20101. Without a weapon the base id is used.
            return (int)EquipWeapon.type * 10000 + 100 + index;
        }
        return base.GetNormalAttackSkillId(index);
    }

    /// <summary>
    /// 挑発(単体)
    /// </summary>
    private void ProvocationSingle() {
        // Does nothing unless the target is a Character. Otherwise it adds 100 hate toward this
        // player and shows an effect.
        if (TargetObject == null) {
            return;
        }
        Character chara = TargetObject as Character;
        if (chara == null) {
            return;
        }

        chara.AddHate(this, 100f, 0f);
        EffectManager.I.Create((int)StageLoader.BuildinEffectType.Provocation, chara.statusTransform);
    }

    /// <summary>
    /// 挑発(範囲)
    /// </summary>
    private void ProvocationArea() {
		// Each character inside the effect area gets the same hate and effect. The area is then
		// erased after 0.5 and the reference cleared.
		if (effectArea == null) {
			return;
		}
        List<Character> charas = effectArea.GetCharactersInside(effectArea.FilterOwner);

        foreach (Character chara in charas) {
            chara.AddHate(this, 100f, 0f);
            EffectManager.I.Create((int)StageLoader.BuildinEffectType.Provocation, chara.statusTransform);
        }
        EraseAngleArea(effectArea, 0.5f);
		// AOTが持ってるので、ここはnullに
		effectArea = null;
    }
    
    /// <summary>
    /// カウンター更新
    /// </summary>
    private void UpdateCounter() {
        // When the window expires without a hit, the effect is removed and the character returns
        // to idle.
        if (counterTime > 0f) {
            counterTime -= TimeManager.I.DeltaTime3D;
            if (counterTime <= 0f) {
                if (counterEffect != null) {
                    EffectManager.I.Destroy(counterEffect);
                    counterEffect = null;
                }
                Idle();
                counterTime = 0f;
            }
        }
    }
    
    /// <summary>
    /// 非ターゲット時間更新
    /// </summary>
    private void UpdateNonTargetingTimer() {
        // The timer resets while a target exists or input is disabled. It only counts up while the
        // stage state accepts input.
        if (TargetObject != null) {
            NonTargetingTimer = 0;
        } else if (StageManager.IsValid()) {
            if (((StageManagerStateBase)StageManager.I.StateContext.CurrentState).IsInputEnable()) {
                NonTargetingTimer += TimeManager.I.DeltaTime3D;
            } else {
                NonTargetingTimer = 0;
            }
        }
    }
    /// <summary>
    /// パラメータ更新
    /// </summary>
    protected override void UpdateParameter() {
        // Pinch is checked before full HP. A boost replaces the passive and status rates instead
        // of adding to them. Example: base 200 with pinch 0.5 gives 300, and without pinch 200 ×
        // (1 + 0.1 + 0.2) gives 260.
        if (hasPinch) {
            if (Hp <= pinchHp) {
                AttackValue = (int)(baseAttackValue * (1 + pinchStatusBoostRate));
                defence.DefenseValue = (int)(baseDefenseValue * (1 + pinchStatusBoostRate));
                Hit = (int)(baseHit * (1 + pinchStatusBoostRate));
                // Agility is never boosted here. It always resets to baseAgi.
                Agi = baseAgi;
            } else {
                AttackValue = (int)(baseAttackValue * (1 + atkUpRate + GetStatusUpRate(Refer.Status.AtkUp)));
                defence.DefenseValue = (int)(baseDefenseValue * (1 + defUpRate + GetStatusUpRate(Refer.Status.DefUp)));
                Hit = baseHit;
                Agi = baseAgi;                
            }
        } else if (hasHpEnough) {
            if (Hp >= enoughHp) {
                AttackValue = (int)(baseAttackValue * (1 + enoughHpStatusBoostRate));
                defence.DefenseValue = (int)(baseDefenseValue * (1 + enoughHpStatusBoostRate));
                Hit = (int)(baseHit * (1 + enoughHpStatusBoostRate));
                Agi = baseAgi;
            } else {
                AttackValue = (int)(baseAttackValue * (1 + atkUpRate + GetStatusUpRate(Refer.Status.AtkUp)));
                defence.DefenseValue = (int)(baseDefenseValue * (1 + defUpRate + GetStatusUpRate(Refer.Status.DefUp)));
                Hit = baseHit;
                Agi = baseAgi;                
            }
        } else {
                AttackValue = (int)(baseAttackValue * (1 + atkUpRate + GetStatusUpRate(Refer.Status.AtkUp)));
                defence.DefenseValue = (int)(baseDefenseValue * (1 + defUpRate + GetStatusUpRate(Refer.Status.DefUp)));
                Hit = baseHit;
                Agi = baseAgi;
        }
    }

    /// <summary>
    /// 攻撃を当てたときにSPを加算
    /// </summary>
    /// <param name='damage'>
    /// Damage.
    /// </param>
    /// <param name='damageValue'>
    /// ダメージ値.
    /// </param>
    public void AddSpByHitDamage(DamageData damage, int damageValue) {
        // Hits from action skills give no SP.
        if (IsActionSkill(damage.SkillId)) {
            return;
		}

        int addActionSkillPoint = 0;
        // Each hit gives 3% of MaxSp, truncated, with a minimum of 1: MaxSp 150 gives 4, and MaxSp
        // 20 gives 1.
        addActionSkillPoint = (int)(MaxSp * 0.03f);
		if (addActionSkillPoint < 1) {
			addActionSkillPoint = 1;
		}
        // The SP-full effect plays only when this hit makes an action skill affordable for the
        // first time.
        bool preCanActionSkill = CanUseSkill();
        Sp += addActionSkillPoint;
        if (!preCanActionSkill  &&  CanUseSkill()) {
            EffectController effect = EffectManager.I.Create((int)StageLoader.BuildinEffectType.SpFull, myTransform);
            if (effect != null) {
                effect.Parent = myTransform;
            }
        }
        // Clamped after the check above, so the effect logic sees the unclamped value.
        if (Sp >= MaxSp) {
			Sp = MaxSp;
		}
    }

    /// <summary>
    /// ダメージを当ててきたオブジェクトから受けたダメージを求める
    /// </summary>
    /// <param name='damage'>
    /// Damage.
    /// </param>
    protected override int EvaluateDamageData(DamageData damage) {
        int value = base.EvaluateDamageData(damage);
        if (damage.Attacker != null) {
            // A share of the damage taken is sent back: 200 at CounterRate 0.15 deals 30 to the
            // attacker. The counter is a new Attack using the attacker's own defence.
            int counterDamage = (int)(value * CounterRate);
            // 対近接カウンター処理
            if (counterDamage > 0) {
                AttackCollision.Attack atk = new AttackCollision.Attack();
                atk.AttackValue = counterDamage;
                DamageData counterDamageData = new DamageData();
				counterDamageData.Setup(atk, null, -1, damage.Attacker.defence, null, false, DamageFont.ColorType.ToEnemy);
                damage.Attacker.Damage(counterDamageData);
            }
        }
        // A damage voice plays for every evaluated hit, including ones with no counter.
        PlayDamageVoice();
        return value;
    }

    /// <summary>
    /// 被ダメージボイス再生
    /// </summary>
    private void PlayDamageVoice() {
        // Three nearly equal buckets: 0–32, 33–65 and 66–99 give 33%, 33% and 34%.
        int random = Random.Range(0, 100);
        if (random < 33) {
            PlayVoice(SoundManager.VoiceType.Damage1);
        } else if (random < 66) {
            PlayVoice(SoundManager.VoiceType.Damage2);
        } else {
            PlayVoice(SoundManager.VoiceType.Damage3);
        }
    }

	/// <summary>
	/// 自動回復処理
	/// </summary>
	private void UpdateHpRegeneration() {
		// The timer builds up even at a zero rate. Every 10 seconds or more of 3D time it heals Hp
		// times the rate, truncated: 800 at 0.02 gives 16.
		hpRegenerationRateTimer += TimeManager.I.DeltaTime3D;
        // 回復パッシブスキル
		if (hpRegenerationRateTimer > 10f) {
            hpRegenerationRateTimer = 0f;
            int regenerationHpValue = (int)(Hp * hpRegenerationRate);
			if (regenerationHpValue > 0f) {
                HealData healData = new HealData(regenerationHpValue, true, Refer.AttackTarget.Myself);
	            Heal(healData);
			}
		}
	}
	
	/// <summary>
	/// ダメージ無効設定
	/// </summary>
	/// <param name="time">無敵時間(秒)</param>
	public void SetNoDamage(float time) {
		// Turns invulnerability on for the given number of seconds.
		IsNoDamage = true;
		NoDamageTimer = time;
	}

	/// <summary>
	/// ダメージ無効時間更新
	/// </summary>
	private void UpdateNoDamage() {
		// The countdown only runs while the timer is positive. SetNoDamage(0) leaves IsNoDamage
		// set.
		if (IsNoDamage  &&  NoDamageTimer > 0f) {
			NoDamageTimer -= TimeManager.I.DeltaTime3D;
			if (NoDamageTimer < 0f) {
				NoDamageTimer = 0f;
				IsNoDamage = false;
			}
		}
	}

    /// <summary>
    /// コープのイベントパケットを処理
    /// </summary>
    /// <returns>処理できた場合は <c>true</c>, otherwise <c>false</c>.</returns>
    /// <param name="model">コープのイベントパケット</param>
    public override bool HandleCoopEvent(Coop_Model_Base model) {
        // SP packets add their signed value to Sp with no clamp. Other packet types go to the
        // base, and handled packets return true.
        switch (model.packet_type) {
            case PACKET_TYPE.SP:
                Coop_Model_Sp sp = (Coop_Model_Sp)model;
                Sp += sp.SP;
                break;

            default:
                return base.HandleCoopEvent(model);
        }
        return true;
    }
}
