/*
 * Packs the status-effect gains of one hit into a packet with short field names and typed
 * properties. The StatusData constructor copies each value and swaps the attacker object for its
 * stage object id. On the receiving side, ConvertToStatusData builds a new StatusData and resolves
 * that id back through StageManager. The eight gain fields default to 0, so a gain that was never
 * set is sent as zero.
 */
using UnityEngine;

public class Coop_Model_Status : Coop_Model_Base
{
    public Vector3 atp    = Vector3.zero;
    public int     aid;
    public int     asl;
    public int     kbg    = 0;
    public int     fag    = 0;
    public int     flg    = 0;
    public int     slg    = 0;
    public int     shg    = 0;
    public int     pog    = 0;
    public int     drg    = 0;
    public int     frg    = 0;
    /// <summary>
    /// atki and hiti have no initializer, so like aid and asl they default to 0.
    /// </summary>
    public int     atki;
    public int     hiti;

    public Coop_Model_Status(){
        packet_type = PACKET_TYPE.STATUS;
    }

    /// <summary>
    /// もともとあるクラスを参照してパケットとして扱いやすく作るコンストラクタ。
    /// もともとあるクラスをコピーして持って移す。
    /// </summary>
    /// <param name='status'>
    /// ステータス情報。
    /// </param>
    public Coop_Model_Status( StatusData status )
    {
        packet_type = PACKET_TYPE.STATUS;

        AttackerPosition     = status.AttackerPosition;
        // The attacker reference becomes a stage object id here. ConvertToStatusData resolves it
        // back with GetStageObject.
        AttackerObjectId     = Singleton<StageManager>.I.GetStageObjectId( status.Attacker );
        AttackSkillId        = status.SkillId;
        KnockBackGain        = status.KnockBackGain;
        FaintGain            = status.FaintGain;
        FlameGain            = status.FlameGain;
        SlowGain             = status.SlowGain;
        ShockGain            = status.ShockGain;
        PoisonGain           = status.PoisonGain;
        DarkGain             = status.DarkGain;
        FreezeGain           = status.FreezeGain;
        AttackId             = status.AttackId;
        HitId                = status.HitId;

    }

    /// <summary>
    /// 攻撃者の位置
    /// </summary>
    public Vector3 AttackerPosition {
        get{ return this.atp; }
        set{ this.atp = value; }
    }
    /// <summary>
    /// 攻撃者のオブジェクトID
    /// </summary>
    public int AttackerObjectId{
        get{ return this.aid; }
        set{ this.aid = value; }
    }
    public int AttackSkillId {
        get{ return this.asl; }
        set{ this.asl = value; }
    }
    public int KnockBackGain {
        get{ return this.kbg; }
        set{ this.kbg = value; }
    }
    public int FaintGain {
        get{ return this.fag; }
        set{ this.fag = value; }
    }
    public int FlameGain {
        get{ return this.flg; }
        set{ this.flg = value; }
    }
    public int SlowGain {
        get{ return this.slg; }
        set{ this.slg = value; }
    }
    public int ShockGain {
        get{ return this.shg; }
        set{ this.shg = value; }
    }
    public int PoisonGain {
        get{ return this.pog; }
        set{ this.pog = value; }
    }
    public int DarkGain {
        get{ return this.drg; }
        set{ this.drg = value; }
    }
    public int FreezeGain {
        get{ return this.frg; }
        set{ this.frg = value; }
    }
    public int AttackId {
        get{ return this.atki; }
        set{ this.atki = value; }
    }
    public int HitId {
        get{ return this.hiti; }
        set{ this.hiti = value; }
    }

    /// <summary>
    /// 現状の各パケットを編集し易い形に、ステータス情報を再構築するメソッド.
    /// </summary>
    /// <returns>
    /// ステータス.
    /// </returns>
    public StatusData ConvertToStatusData()
    {
        StatusData res = new StatusData();
        // The thirteen arguments go in this order: position, attacker, skill id, the eight gains
        // in the same order as the constructor copies them, attack id, then hit id.
        res.Setup(AttackerPosition,
                  Singleton<StageManager>.I.GetStageObject( AttackerObjectId ),
                  AttackSkillId,
                  KnockBackGain,
                  FaintGain,
                  FlameGain,
                  SlowGain,
                  ShockGain,
                  PoisonGain,
                  DarkGain,
                  FreezeGain,
                  AttackId,
                  HitId);
        return res;
    }

}
