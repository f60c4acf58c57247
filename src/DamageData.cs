/*
 * Computes the result of one hit of an attack against a defence and then plays its feedback. The
 * first Setup copies the defender's block tables and rolls a critical. It takes the weapon
 * attribute and element from the attacker's weapon or the hit data, then runs SetupHitEfficacy
 * before SetupHitEffect, because the effect and sound are chosen from the efficacy, and only then
 * computes physical and element damage. The second Setup overload fills the public results
 * directly from given values. PlayHitEffect spawns the effect, plays the sound and builds the
 * guard, critical and damage number objects through DrawDamageText.
 */
using UnityEngine;

/// <summary>
/// Per weapon attribute block percentages. GetWeaponAttributeCorrection turns them into a
/// multiplier of 1 - block/100, so a block of 30 gives 0.7 and -50 gives 1.5. SetupHitEfficacy
/// grades the hit from the same values.
/// </summary>
[System.Serializable]
public class WeaponAttributeBlock
{
    public int SlashBlock;
    public int BeatBlock;
    public int StabBlock;
    public int MagicBlock;
}

/// <summary>
/// Per element block percentages, used by GetDefenseElementAttributeCorrection as 1 - block/100 and
/// clamped at -1. FireBlock 40 gives 0.6, and FireBlock 250 gives -1.5, which is clamped to -1.
/// </summary>
[System.Serializable]
public class AttributeBlock
{
    public int FireBlock;
    public int WaterBlock;
    public int ThunderBlock;
}

/// <summary>
/// A true flag makes the element factor for that element 0, whatever its block value.
/// </summary>
[System.Serializable]
public class ElementInvalid
{
    public bool IsFireInvalid;
    public bool IsWaterInvalid;
    public bool IsThunderInvalid;
}

/// <summary>
/// ダメージ情報を管理するクラス
/// </summary>
public class DamageData
{
    /// <summary>
    /// Ordered from strongest to weakest. SetupHitEfficacy picks the value, and SetupHitEffect maps
    /// it to an effect id and a large, small or ineffective sound.
    /// </summary>
    public enum Efficacy
    {
        Excellent = 0,
        Great,
        Normal,
        Bad,
    }
    
    public int        DamageValue        { get; set; }         // 与ダメージ
    public Refer.ElementType Element     { get; private set; } // 属性
    public int        ElementDamageValue { get; set; }         // 属性ダメージ

    public Vector3       AttackerPosition { get; set; }  // 攻撃者位置
    public StageObject   Attacker         { get; set; }  // 攻撃者
    public int           SkillId          { get; set; }  // スキルID（-1は通常攻撃）
    public string        HitObjName       { get; set; }  // 被攻撃者

    public Efficacy       HitEfficacy    { get; private set; } // 被攻撃者は攻撃を受けたときの効力
    public int            HitEffect      { get; private set; } // 攻撃を受けたときのエフェクト
    public SoundManager.SE HitSE          { get; private set; } // 攻撃を受けたときのSE

    public bool      IsCritical   { get; private set; }  // クリティカルかどうかのフラグ
    public bool      IsGuard      { get; set; }          // ガードしていると真
    /// <summary>
    /// Copied from attack.IsFlying by the first Setup.
    /// </summary>
    public bool      IsProjectileWeapon { get; private set; }  // 敵の飛ぶ武器の攻撃かどうかのフラグ
    public bool      IsBow        { get; private set; }  // 弓かどうかのフラグ
    /// <summary>
    /// Set by the first Setup. A back attack raises the critical rate to 100 unless the hit is
    /// guarded.
    /// </summary>
    public bool      IsBackAttack { get; private set; }

    /// <summary>武器属性</summary>
    private Refer.WeaponAttribute attackerWeaponAttribute;
    /// <summary>防御側、武器属性ブロック情報</summary>
    private WeaponAttributeBlock defenderWeaponAttributeBlock;
    /// <summary>防御側、属性ブロック情報</summary>
    private AttributeBlock defenderAttributeBlock;
    /// <summary>防御側、属性無効情報</summary>
    private ElementInvalid elementInvalid;

    /// <summary>ヒットエフェクトを表示するフォントの色</summary>
    public DamageFont.ColorType FontColorType { get; set; }

    /// <summary>
    /// ヒット数
    /// </summary>
    public int HitNum { get; set; }

    /// <summary>属性攻撃力</summary>
    private int ElementAttack { get; set; }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public DamageData()
    {
        // A fresh instance is a normal, unguarded, non-critical hit with no element. HitEffect and
        // HitSE stay at their type defaults until SetupHitEffect or the second Setup assigns them.
        this.DamageValue = 0;
        this.AttackerPosition = Vector3.zero;
        this.Attacker = null;
        this.SkillId = -1;
        this.HitObjName = string.Empty;
        this.HitEfficacy = Efficacy.Normal;
        this.IsCritical = false;
        this.IsGuard = false;
        this.IsProjectileWeapon = false;
        this.IsBow = false;
        this.IsBackAttack = false;
        this.Element = Refer.ElementType.None;
        this.ElementAttack = 0;
        this.FontColorType = DamageFont.ColorType.ToEnemy;
        this.HitNum = 0;
    }

    /// <summary>
    /// Each point of defence reduces attack by 1/2 up to 130, by 1/3.5 from 130 to 200, and by 1/5
    /// beyond that.
    /// </summary>
    const float lowDefenceCoeff = 2.0f;  // 初期耐久（130まで）
    const float midDefenceCoeff = 3.5f;  // 中耐久（200まで）
    const float highDefenceCoeff = 5.0f; // 高耐久（それ以上）

    const float th1 = 130.0f;
    const float th2 = 200.0f;

    /// <summary>
    /// 基底となるダメージを算出
    /// </summary>
    private float CalcBaseDamage(
        float attackerBaseAttack,
        float defenderBaseDefense)
    {
        // The 65 and 20 below are the reductions already reached at each threshold (130/2 and
        // 70/3.5). Defence 250 gives c = 65 + 20 + 50/5 = 95, so attack 300 yields (300 - 95)/2 =
        // 102.5.
        float a = attackerBaseAttack;
        float b = defenderBaseDefense;
        float c = 0.0f;

        if (b < th1)
        {
            c = b / lowDefenceCoeff;
        }
        else
        {
            c += 65.0f;
            b -= th1;
            // 70 is the width of the middle band, th2 - th1.
            if (b < 70.0f)
            {
                c += b / midDefenceCoeff;
            }
            else
            {
                c += 20.0f;
                b -= 70.0f;
                c += b / highDefenceCoeff;
            }
        }

        // A critical halves the reduction. With the numbers above, c = 47.5, which gives (300 -
        // 47.5)/2 = 126.25.
        if (IsCritical)
        {
           c /= 2.0f;
        }
        
        // The floor of 1 keeps a weak attack at one point before the attribute and random
        // multipliers are applied.
        return Mathf.Max(1.0f, (a - c) / 2.0f);
    }

    /// <summary>
    /// クリティカルが発生するかの判定
    /// </summary>
    /// <returns>クリティカルが発生するとき真</returns>
    private bool CheckCriticalOccur(int ciriticalRate, bool isBackAttack)
    {
        // Random.Range(0, 100) returns 0 to 99, so a rate of 100 always crits and a rate of 1
        // crits 1% of the time. A guarded hit never crits.
        int c = ciriticalRate;
        if (isBackAttack)
            c = 100;
        bool isCritical = IsGuard ? false : (Random.Range(0, 100) < c);
        return isCritical;
    }

    /// <summary>
    /// ヒットエフェクトの設定
    /// </summary>
    private void SetupHitEfficacy()
    {
        // A critical counts as Excellent whatever the defender's block is.
        if (IsCritical)
        {
            HitEfficacy = Efficacy.Excellent;
            return;
        }

        // Block -50 or lower is Excellent, -49 to -10 is Great, -9 to 20 is Normal, and above 20
        // is Bad. No weapon attribute gives 0, which is Normal.
        int blockValue = GetGuardValue(attackerWeaponAttribute);
        if (blockValue <= -50)
        {
            HitEfficacy = Efficacy.Excellent;
        }
        else if (blockValue <= -10)
        {
            HitEfficacy = Efficacy.Great;
        }
        else if (blockValue <= 20)
        {
            HitEfficacy = Efficacy.Normal;
        }
        else
        {
            HitEfficacy = Efficacy.Bad;
        }
    }

    /// <summary>
    /// 与ダメージの算出
    /// </summary>
    private int CalculateDamage(
       AttackCollision.Attack attack,
       StageObject.Defence defense,
       Refer.ValueType? damageValueType,
       int? damageValue
   )
    {
        int damageValueResult = 0;  // 最終ダメージ

        // A guarded hit returns 0 before any multiplier or damage-up is applied.
        if (IsGuard)
        {
            // ガードした場合は与ダメージ0
            return damageValueResult;
        }

        if (damageValueType.HasValue
            &&
            damageValue.HasValue)
        {
            // Base damage 102.5 with SlashBlock -20 gives 102.5 × 1.2 = 123, which is scaled by
            // 0.95 to 1.05 and then truncated.
            float baseDamage = this.CalcBaseDamage(attack.AttackValue, defense.DefenseValue) *
                (1 + GetWeaponAttributeCorrection()) *   // 武器属性
                Random.Range(0.95f, 1.05f);    // ランダム補正
            damageValueResult = (int)baseDamage;

            // Rate treats the value as a percentage of the base damage. Base 120 with value 150
            // gives 180, and value 0 gives 0, which is raised to 1.
            if (damageValueType.Value == Refer.ValueType.Rate)
            {
                damageValueResult = (int)((float)damageValueResult * (float)damageValue.Value / 100.0f);
                if (damageValueResult <= 0)
                {
                    damageValueResult = 1;
                }
            }
            else if (damageValueType.Value == Refer.ValueType.Fixed)
            {
                // 固定ダメージ
                damageValueResult = damageValue.Value;
            }
            else
            {
                // For an unknown type the base damage is kept unscaled. The project's own
                // Debug.LogError has an empty body.
                Debug.LogError("Unknown Value Type!!!");
            }
        }
        else
        {
            // スキルの指定がないときはattackのダメージ値に
            damageValueResult = attack.AttackValue;
        }

        // ダメージアップ
        damageValueResult += (int)(damageValueResult * attack.DamageUpRate);

        // The damage-up added above applies to every unguarded path, including fixed damage. For
        // example, 100 with a rate of 0.25 becomes 125.
        return damageValueResult;
    }

    /// <summary>
    /// 属性ダメージの算出
    /// </summary>
    private int CalculateElementDamage(AttackCollision.Attack attack, StageObject.Defence defense)
    {
        // ElementAttack 50 against FireBlock 40 gives 50 × 0.6 = 30. A negative factor gives
        // negative element damage, which PlayHitEffect does not display.
        int elementDamageResult = (int)(this.ElementAttack * GetDefenseElementAttributeCorrection(Element)); ;  // 属性技ダメージ
        return elementDamageResult;
    }

    /// <summary>
    /// 実際にダメージを与えて良い場合に発生されたヒットデータを設定する
    /// </summary>
    public void Setup(
       AttackCollision.Attack attack, 
       StageObject attacker, 
       int skillId, 
       StageObject.Defence defence,
       AttackTable.HitData hitData,
       bool isBackAttack,
       DamageFont.ColorType fontColorType = DamageFont.ColorType.ToEnemy
   )
    {
        // 基本情報設定
        this.Attacker = attacker;
        // IsGuard must be set before this call, because CheckCriticalOccur, SetupHitEffect and
        // CalculateDamage all read it. HitNum, AttackerPosition and HitObjName are not set here.
        this.SkillId = skillId;
        // These tables are held for GetGuardValue and both correction methods, which read them
        // without null checks.
        this.defenderWeaponAttributeBlock = defence.WeaponAttributeBlock;
        this.defenderAttributeBlock = defence.AttributeBlock;
        this.elementInvalid = defence.ElementInvalid;
        this.FontColorType = fontColorType;
        this.IsBackAttack = isBackAttack;

        this.IsProjectileWeapon = attack.IsFlying;
        // With no defencer no critical is rolled, and IsCritical keeps its earlier value.
        if (defence.defencer != null)
        {
            // The critical rate is HitValue/10 clamped to 1 to 100. HitValue 250 gives 25%, 5
            // gives 1%, and 1500 gives 100%.
            int ciriticalRate = Mathf.Max(attack.HitValue / 10, 1);
            int ciriticalRateN = Mathf.Min(100, ciriticalRate);
            this.IsCritical = this.CheckCriticalOccur(ciriticalRateN, isBackAttack);
        }

        Refer.ValueType? damageValueType = null;
        int? damageValue = null;
        // Without hit data the damage type stays null, so CalculateDamage uses the raw
        // AttackValue. The weapon attribute and element keep their earlier values.
        if (hitData != null)
        {
            // スキルの値で上書き
            Character charSrc = attacker as Character;
            // For an attacker that is not a Character, the attribute and element are left alone,
            // but the hit data's damage type and value still apply.
            if(charSrc != null)
            {
                if (charSrc.EquipWeapon != null)
                {
                    // The weapon attribute always comes from the weapon. An action skill takes its
                    // element from the hit data, and other hits use the weapon's own element.
                    if (charSrc.IsActionSkill(skillId))
                    {
                        this.attackerWeaponAttribute = charSrc.EquipWeapon.WeaponAttribute;
                        this.Element = (Refer.ElementType)hitData.elem;
                        this.ElementAttack = hitData.elemAtk;
                    }
                    else
                    {
                        this.attackerWeaponAttribute = charSrc.EquipWeapon.WeaponAttribute;
                        this.Element = charSrc.EquipWeapon.Element;
                        this.ElementAttack = charSrc.EquipWeapon.ElementAttack;
                    }

                    if (charSrc.EquipWeapon.type == Refer.WeaponType.Bow)
                    {
                        this.IsBow = true;
                    }
                }
                else
                {
                    // Without a weapon, attackerWeaponAttribute is not assigned. Efficacy, sound
                    // and the correction multiplier use whatever value it already holds.
                    this.Element = (Refer.ElementType)hitData.elem;
                    this.ElementAttack = hitData.elemAtk;
                }
            }

            damageValueType = (Refer.ValueType)hitData.type;
            damageValue = hitData.value;
        }

        // Efficacy must be graded before SetupHitEffect, which reads it. Damage is computed last
        // so that it sees the critical rolled above.
        this.SetupHitEfficacy();
        this.SetupHitEffect();
        
        this.DamageValue = CalculateDamage(attack, defence, damageValueType, damageValue);
        this.ElementDamageValue = this.CalculateElementDamage(attack, defence);
    }

    /// <summary>
    /// 実際にダメージを与えて良い場合に発生されたヒットデータを設定する
    /// </summary>
    public void Setup
    (
        int damageValue,
        Refer.ElementType element, 
        int elementDamageValue, 
        Vector3 attackerPosition,
        StageObject attacker,
        int skillId,
        string hitObjName,
        Efficacy hitEfficacy,
        int hitEffect,
		SoundManager.SE hitSE,
		bool isCritical,
		bool isGuard,
		bool isProjectileWeapon,
        bool isBow,
        bool isBackAttack,
        int hitNum,
        DamageFont.ColorType fontColorType
    )
    {
        // Nothing is calculated here. The private block tables, weapon attribute and ElementAttack
        // are left untouched.
        this.DamageValue = damageValue;
        this.Element = element;
        this.ElementDamageValue = elementDamageValue;

        this.AttackerPosition = attackerPosition;
        this.Attacker = attacker;
        this.SkillId = skillId;
        this.HitObjName = hitObjName;

        this.HitEfficacy = hitEfficacy;
        this.HitEffect = hitEffect;
        this.HitSE = hitSE;

        this.IsCritical = isCritical;
        this.IsGuard = isGuard;
        this.IsProjectileWeapon = isProjectileWeapon;
        this.IsBow = isBow;
        this.IsBackAttack = isBackAttack;
        this.FontColorType = fontColorType;
        this.HitNum = hitNum;
    }

    /// <summary>
    /// 敵Character.HitData にダメージを与えるかどうかの判定
    /// </summary>
    public static bool IsHit(int baseHit, int baseAgi)
    {
        // Agiを削った
        bool isHit = true;
        // Returns true whatever the arguments are.
        return isHit;
    }

    /// <summary>防御側のブロック値を取得</summary>
    protected int GetGuardValue(Refer.WeaponAttribute weaponAttribute)
    {
        // defenderWeaponAttributeBlock is null until the first Setup stores it. None and unlisted
        // attributes read 0.
        switch (weaponAttribute)
        {
            case Refer.WeaponAttribute.None:
                return 0;
            case Refer.WeaponAttribute.Slash:
                return defenderWeaponAttributeBlock.SlashBlock;
            case Refer.WeaponAttribute.Beat:
                return defenderWeaponAttributeBlock.BeatBlock;
            case Refer.WeaponAttribute.Stab:
                return defenderWeaponAttributeBlock.StabBlock;
            case Refer.WeaponAttribute.Magic:
                return defenderWeaponAttributeBlock.MagicBlock;
            default:
                return 0;
        }
    }

    /// <summary>
    /// 攻撃結果によるヒットエフェクト設定
    /// </summary>
    protected void SetupHitEffect()
    {
        // Effect 3 is the base value. A guard keeps it, sets the guard sound and returns before
        // efficacy is considered.
        this.HitEffect = 3;
        this.HitSE = SoundManager.SE.None;

        if (IsGuard) {
            this.HitSE = SoundManager.SE.guard;
            return;
        }

        // Excellent maps to effect 10, Great to 4, Normal to 3 and Bad to 9.
        if (HitEfficacy == Efficacy.Excellent) {
            this.HitEffect = 10;
        } else if (HitEfficacy == Efficacy.Great) {
            this.HitEffect = 4;
        } else if (HitEfficacy == Efficacy.Normal) {
            this.HitEffect = 3;
        }
        else
        {
            this.HitEffect = 9;
        }

        // Each weapon attribute plays a large sound for Excellent or Great, a small one for Normal
        // and the ineffective sound for Bad. No attribute plays the generic damage sound.
        switch (attackerWeaponAttribute)
        {
            case Refer.WeaponAttribute.Slash:
                HitSE = SoundManager.SE.sword_hit_small;
                if (HitEfficacy == Efficacy.Excellent || HitEfficacy == Efficacy.Great)
                {
                    HitSE = SoundManager.SE.sword_hit_large;
                }
                else if (HitEfficacy == Efficacy.Bad)
                {
                    HitSE = SoundManager.SE.ineffective;
                }
                break;
            case Refer.WeaponAttribute.Beat:
                HitSE = SoundManager.SE.hammer_hit_small;
                if (HitEfficacy == Efficacy.Excellent || HitEfficacy == Efficacy.Great)
                {
                    HitSE = SoundManager.SE.hammer_hit_large;
                }
                else if (HitEfficacy == Efficacy.Bad)
                {
                    HitSE = SoundManager.SE.ineffective;
                }
                break;
            case Refer.WeaponAttribute.Stab:
                HitSE = SoundManager.SE.lance_hit_small;
                if (HitEfficacy == Efficacy.Excellent || HitEfficacy == Efficacy.Great)
                {
                    HitSE = SoundManager.SE.lance_hit_large;
                }
                else if (HitEfficacy == Efficacy.Bad)
                {
                    HitSE = SoundManager.SE.ineffective;
                }
                break;
            case Refer.WeaponAttribute.Magic:
                HitSE = SoundManager.SE.magic_hit_small;
                if (HitEfficacy == Efficacy.Excellent || HitEfficacy == Efficacy.Great)
                {
                    HitSE = SoundManager.SE.magic_hit_large;
                }
                else if (HitEfficacy == Efficacy.Bad)
                {
                    HitSE = SoundManager.SE.ineffective;
                }
                break;
            default:
                HitSE = SoundManager.SE.damage;
                break;
        }
    }

    /// <summary>
    /// ヒットエフェクトの再生を行う
    /// </summary>
    public DamageFont PlayHitEffect(int value, int elementDamageValue, Vector3 fontStartPosition, Vector3 attackerPosition, StageObject parent, bool isDispFont = true)
    {
        // ダメージによって異なるエフェクトを呼ぶ
        EffectManager.I.Create(HitEffect, parent.myTransform);

        // SE 再生
        if (HitSE != SoundManager.SE.None)
        {
            // IsGuard has a public setter and is checked again here, so a guard set after
            // SetupHitEffect still plays the guard sound. A sound of None skips playback even when
            // guarded.
            if (IsGuard)
            {
                HitSE = SoundManager.SE.guard;
            }

            SoundManager.I.Play(HitSE, false, 0f);
        }

        // With fonts off, only the effect and sound play, and null is returned.
        if (!isDispFont)
        {
            return null;
        }
        // ダメージの表示
        DamageFont damageFont = null;

        if (IsGuard)
        {
            // The 3D position is converted to screen space with the 3D camera, then back to world
            // space with the 2D camera, and z is flattened to 0. A guard returns null because no
            // damage number is made.
            GameObject     guardFont    = (GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/GuardFont"));
            guardFont.transform.parent = InGameManager.I.InGameUI.damageFontRoot;

            Vector3 pos    = CameraManager.I.root2D.camera.ScreenToWorldPoint(CameraManager.I.root3D.camera.WorldToScreenPoint(parent.myTransform.position));
                    pos.z  = 0;
                    guardFont.transform.position = pos;
        }
        else
        {
            if (IsCritical)
            {
                // The critical label is placed at the character's height rather than at its feet.
                GameObject     criticalFont = (GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/CriticalFont"));
                criticalFont.transform.parent = InGameManager.I.InGameUI.damageFontRoot;

                // キャラの体の高さの位置に表示
                Vector3 pos = CameraManager.I.root2D.camera.ScreenToWorldPoint(CameraManager.I.root3D.camera.WorldToScreenPoint(parent.myTransform.position + Vector3.up * parent.Height));
                pos.z = 0;
                criticalFont.transform.position = pos;

                // Forcing Excellent makes the number below use critical styling, and the change
                // stays on this instance.
                HitEfficacy = Efficacy.Excellent;
            }

            // ダメージ表示
            damageFont = this.DrawDamageText(false, value, fontStartPosition, attackerPosition, Vector3.zero, HitEfficacy);
            if (elementDamageValue > 0)
            {
                // The element number sits to the right of the main number, offset by half its
                // width plus 1 in screen units, at 75% scale. Elements other than Fire, Water and
                // Thunder keep the font's default colour.
                DamageFont damageFontElement = this.DrawDamageText(true, elementDamageValue, fontStartPosition, attackerPosition, new Vector3(damageFont.GetWidth() * 0.5f + 1.0f, 0, 0), Efficacy.Normal);
                damageFontElement.transform.localScale = Vector3.one * 0.75f;

                switch (this.Element)
                {
                    case Refer.ElementType.Fire: damageFontElement.SetColor(new Color(1.0f, 110.0f / 255.0f, 71.0f / 255.0f, 1.0f));  break;
                    case Refer.ElementType.Water: damageFontElement.SetColor(new Color(0.2f, 0.75f, 1.0f, 1.0f));  break;
                    case Refer.ElementType.Thunder: damageFontElement.SetColor(new Color(1.0f, 1.0f, 0.5f, 1.0f));  break;
                }
            }
        }
        return damageFont;
    }

    /// <summary>
    /// 指定のダメージやエフェクトを再生する
    /// </summary>
    protected virtual DamageFont DrawDamageText(bool isPlus, int damage_value, Vector3 fontStartPosition, Vector3 attacker_pos, Vector3 offset2D, Efficacy damageEfficacy)
    {
        // 被ダメージエフェクト
        GameObject            damageObj  = (GameObject)Object.Instantiate(Resources.Load("Common/Prefabs/DamageFont"));
        DamageFont            damageFont = damageObj.GetComponent<DamageFont>();
        // The panel width bounds the clamp below. A half-width of 40 on a 640 panel keeps x
        // between 40 and 600, so x = 10 becomes 40.
        float                 screenWidth = InGameManager.I.InGameUI.panelWidth; // ダメージ表示をあるゲーム画面の幅の範囲内に抑える
        damageFont.panelWidth = screenWidth;
        damageObj.transform.parent = InGameManager.I.InGameUI.damageFontRoot;

        Vector3 fontScreenPosition = CameraManager.I.root3D.camera.WorldToScreenPoint(fontStartPosition);
        float fontWidth = damageFont.GetWidth() * 0.5f;

        // 画面をはみ出すかどうかの判定
        if (fontScreenPosition.x < fontWidth)
        {
            fontScreenPosition.x = fontWidth;
        }
        else if (screenWidth - fontWidth < fontScreenPosition.x)
        {
            fontScreenPosition.x = screenWidth - fontWidth;
        }

        // The start position excludes offset2D, while the object itself is placed with the offset.
        // DamageFont.Setup receives both values.
        Vector3 newStartPos = CameraManager.I.root2D.camera.ScreenToWorldPoint(fontScreenPosition);
        newStartPos.z = 0;
        // ここから原点を変更する
        fontScreenPosition = fontScreenPosition + offset2D;
        fontScreenPosition = CameraManager.I.root2D.camera.ScreenToWorldPoint(fontScreenPosition);
        fontScreenPosition.z = 0f;
        damageObj.transform.position = fontScreenPosition;
        damageObj.transform.localScale = Vector3.one;

        damageFont.Setup(isPlus, damage_value, newStartPos, attacker_pos, offset2D, damageEfficacy, FontColorType);

        return damageFont;
    }
    /// <summary>属性攻撃時の防御側の補正値を取得</summary>
    private float GetDefenseElementAttributeCorrection(Refer.ElementType type)
    {
        // None and unlisted elements give a factor of 0, so no element damage is dealt.
        float result = 0.0f;

        switch (type)
        {
            case Refer.ElementType.None:
                result = 0.0f;
                break;
            case Refer.ElementType.Fire:
                if (this.elementInvalid.IsFireInvalid)
                {
                    result = 0.0f;
                }
                else
                {
                    result = 1.0f - (float)this.defenderAttributeBlock.FireBlock / 100.0f;
                }
                break;
            case Refer.ElementType.Water:
                if (this.elementInvalid.IsWaterInvalid)
                {
                    result = 0.0f;
                }
                else
                {
                    result = 1.0f - (float)this.defenderAttributeBlock.WaterBlock / 100.0f;
                }
                break;
            case Refer.ElementType.Thunder:
                if (this.elementInvalid.IsThunderInvalid)
                {
                    result = 0.0f;
                }
                else
                {
                    result = 1.0f - (float)this.defenderAttributeBlock.ThunderBlock / 100.0f;
                }
                break;
            default:
                break;
        }

        // Only the lower end is clamped. A block below 0 gives a factor above 1.
        if (result < -1.0f)
        {
            result = -1.0f;
        }

        return result;
    }

    /// <summary>武器属性攻撃時の威力倍率を取得</summary>
    /// <returns>ダメージ威力倍率＊補正のための特殊値</returns>
    private float GetWeaponAttributeCorrection()
    {
        // CalculateDamage multiplies by 1 + result. SlashBlock 30 gives -0.3, a multiplier of 0.7.
        float result = 0.0f;

        // ブロックは最低でも-50を想定しています
        switch (attackerWeaponAttribute)
        {
            case Refer.WeaponAttribute.None:
                result = 0.0f;
                break;
            case Refer.WeaponAttribute.Slash:
                result = -(float)this.defenderWeaponAttributeBlock.SlashBlock / 100.0f;
                break;
            case Refer.WeaponAttribute.Beat:
                result = -(float)this.defenderWeaponAttributeBlock.BeatBlock / 100.0f;
                break;
            case Refer.WeaponAttribute.Stab:
                result = -(float)this.defenderWeaponAttributeBlock.StabBlock / 100.0f;
                break;
            case Refer.WeaponAttribute.Magic:
                result = -(float)this.defenderWeaponAttributeBlock.MagicBlock / 100.0f;
                break;
            default:
                break;
        }
        return result;
    }
}
