/*
 * Burning damage-over-time status. Damage per tick is a percentage of the owner's MaxHp, with a
 * minimum of 1, and is applied every 3 seconds of 3D time over a 15-second lifetime while the
 * owner is tinted red. On destroy the tint returns to white. If the owner is then in state id 0,
 * it is sent back to Idle so its motion is set again.
 */
using UnityEngine;

/// <summary>
/// 燃やし攻撃（スキルなど）
/// </summary>
public class CharacterStatusBurning : CharacterStatus
{
    private const float SpaceTime = 3.0f;

    private int damageCount = 0;
    private float spaceTimer;
    private float damageValue;

    public CharacterStatusBurning()
    {
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 231);
        statusId = 16;

        // With stat 1 the percentage comes from statVal1, otherwise from num0; for example MaxHp
        // 800 with 5 gives (int)(800*0.05) = 40.
        if (hit.stat == 1)
        {
            //燃えるダメージは与えた攻撃力の倍率
            damageValue = (int)(owner.MaxHp * (hit.statVal1 / 100.0f));
        }
        else
        {
            // 燃えるダメージは与えた攻撃力の倍率
            damageValue = (int)(owner.MaxHp * (hit.num0 / 100.0f));
        }

        // A small MaxHp or percentage can truncate to 0, so each tick deals at least 1 damage.
        if (damageValue < 1) damageValue = 1;

        owner.StatusColor = Color.red;

        // Overrides the 10-second default set by the base Setup.
        timer = 15.0f;
    }


    /// <summary>
    /// Variant that takes the percentage directly instead of reading it from the hit data.
    /// </summary>
    public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1)
    {
        base.Setup(owner, hit, 231);
        statusId = 16;

        //燃えるダメージは与えた攻撃力の倍率
        damageValue = (int)(owner.MaxHp * (weaponParamStatVal1 / 100.0f));

        if (damageValue < 1) damageValue = 1;

        owner.StatusColor = Color.red;

        timer = 15.0f;
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {

        // 一定時間ごとにダメージを与える
        spaceTimer += Singleton<TimeManager>.I.DeltaTime3D;
        if (spaceTimer >= SpaceTime)
        {
            // 次のダメージの間隔
            spaceTimer = 0;

            // 実際に攻撃を与える前に継続して大丈夫なのか確認を行う
            if (owner.IsPuppet || owner.IsMirror)
            {
                return;
            }

            // 攻撃情報を作成
            AttackCollision.Attack attack = new AttackCollision.Attack();
            attack.AttackValue = (int)damageValue;

            // 上記の情報を反映してダメージ情報を作成
            DamageData damageData = new DamageData();
            damageData.Setup(attack, null, -1, owner.defence, null, false, DamageFont.ColorType.Burning);

            // 対象になんらかのダメージを与える
            owner.Damage(damageData);
        }

        damageCount++;

        base.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        owner.StatusColor = Color.white;

        //倒れ中に炎上毒が切れた場合Motionをセットし直す
        IState state = owner.StateContext.CurrentState;

        if (state != null && state.GetID() == 0)
        {
            owner.Idle(false);
        }
    }
}
