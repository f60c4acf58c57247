/*
 * Packs one hit's damage data into a network packet with short serialized field names, each
 * exposed through a typed property. The DamageData constructor copies every value and replaces the
 * attacker object with its stage object id. On the receiving side, ConvertToDamageData reverses
 * this by resolving that id back to a stage object and passing all seventeen values to
 * DamageData.Setup. The element, efficacy, sound effect and font color travel as ints and are cast
 * back by their properties, so both ends must share the same enum numbering.
 */
using UnityEngine;

public class Coop_Model_Damage : Coop_Model_Base
{
    /// <summary>
    /// Each short field backs one property below, for example dv backs DamageValue and fc backs
    /// FontColorType.
    /// </summary>
    public int    dv;
    public int    elm;
    public int    edv;
    public Vector3 atp;
    public int    aid;
    public int    asl;
    public string hon;
    public int    hec;
    public int    het;
    public int    hse;
    public bool   icr;
    public bool   igd;
    public bool   ipw;
    public bool   ib;
    public bool   iba;
    public int    hn;
    public int    fc;

    public Coop_Model_Damage()
    {
        // The parameterless form leaves every field at its default. It satisfies the new()
        // constraint of PacketUtils.CreatePacket<T>.
        packet_type = PACKET_TYPE.DAMAGE;
    }
    public Coop_Model_Damage( DamageData damage )
    {
        packet_type = PACKET_TYPE.DAMAGE;

        DamageValue          = damage.DamageValue;
        Element              = damage.Element;
        ElementDamageValue   = damage.ElementDamageValue;
        AttackerPosition     = damage.AttackerPosition;
        // The attacker reference becomes a stage object id here. ConvertToDamageData turns it back
        // with GetStageObject.
        AttackerObjectId     = Singleton<StageManager>.I.GetStageObjectId( damage.Attacker );
        AttackSkillId        = damage.SkillId;
        HitObjName           = damage.HitObjName;
        HitEfficacy          = damage.HitEfficacy;
        HitEffect            = damage.HitEffect;
        HitSE                = damage.HitSE;
        IsCritical           = damage.IsCritical;
        IsGuard              = damage.IsGuard;
        IsProjectileWeapon   = damage.IsProjectileWeapon;
        IsBow                = damage.IsBow;
        IsBackAttack         = damage.IsBackAttack;
        HitNum               = damage.HitNum;
        FontColorType        = damage.FontColorType;
    }

    public int DamageValue {
        get{ return this.dv; }
        set{ this.dv = value; }
    }
    /// <summary>
    /// Stored as an int in elm and cast on every get, so an int with no matching ElementType member
    /// passes through unchanged.
    /// </summary>
    public Refer.ElementType Element {
        get{ return (Refer.ElementType)this.elm; }
        set{ this.elm = (int)value; }
    }
    public int ElementDamageValue {
        get{ return this.edv; }
        set{ this.edv = value; }
    }
    public Vector3 AttackerPosition {
        get{ return this.atp; }
        set{ this.atp = value; }
    }
    public int AttackerObjectId{
        get{ return this.aid; }
        set{ this.aid = value; }
    }
    public int AttackSkillId {
        get{ return this.asl; }
        set{ this.asl = value; }
    }
    public string HitObjName {
        get{ return this.hon; }
        set{ this.hon = value; }
    }
    public DamageData.Efficacy HitEfficacy {
        get{ return (DamageData.Efficacy)this.hec; }
        set{ this.hec = (int)value; }
    }
    public int HitEffect {
        get{ return this.het; }
        set{ this.het = value; }
    }
    public SoundManager.SE HitSE {
        get{ return (SoundManager.SE)this.hse; }
        set{ this.hse = (int)value; }
    }
    public bool IsCritical {
        get{ return this.icr; }
        set{ this.icr = value; }
    }
    public bool IsGuard {
        get{ return this.igd; }
        set{ this.igd = value; }
    }
    public bool IsProjectileWeapon {
        get{ return this.ipw; }
        set{ this.ipw = value; }
    }
    public bool IsBow {
        get{ return this.ib; }
        set{ this.ib = value; }
    }
    public bool IsBackAttack {
        get{ return this.iba; }
        set{ this.iba = value; }
    }
    public int HitNum {
        get{ return this.hn; }
        set{ this.hn = value; }
    }
    public DamageFont.ColorType FontColorType {
        get{ return (DamageFont.ColorType)this.fc; }
        set{ this.fc = (int)value; }
    }

    public DamageData ConvertToDamageData()
    {
        DamageData res = new DamageData();
        // Arguments go in the same order the constructor copies them: value, element, element
        // damage, attacker position, attacker, skill id, hit object name, efficacy, effect, sound,
        // the five flags, hit count and font color.
        res.Setup(DamageValue,
                  Element,
                  ElementDamageValue,
                  AttackerPosition,
                  Singleton<StageManager>.I.GetStageObject( AttackerObjectId ),
                  AttackSkillId,
                  HitObjName,
                  HitEfficacy,
                  HitEffect,
                  HitSE,
                  IsCritical,
                  IsGuard,
                  IsProjectileWeapon,
                  IsBow,
                  IsBackAttack,
                  HitNum,
                  FontColorType );
        return res;
    }
}
