/*
 * Poison status that tints the owner magenta and, every 2 units of DeltaTime3D, deals a fixed
 * damage through owner.Damage in the poison font color. The per-tick damage comes from the hit
 * data, or from a weapon value passed to the second Setup, and is never below 1. On removal the
 * color goes back to white, and an owner whose current state has ID 0 is sent to Idle.
 */
using UnityEngine;

// 毒
public class CharacterStatusPoison : CharacterStatus
{
    private const float SpeceTime = 2f;
    private int damageCount;
    private float spaceTimer;
    private float damageValue;

    public CharacterStatusPoison()
    {
    }
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 23);

        statusId = 1;
        // A nonzero hit.stat selects statVal1; otherwise num0 is the damage.
        if (hit.stat != 0)
        {    // 状態異常ダメージが設定されていたら
            damageValue = hit.statVal1;
        }
        else
        {
            damageValue = hit.num0;
        }
        if (1.0f > damageValue)
        {    // 保険
            damageValue = 1.0f;
        }
        owner.StatusColor = Color.magenta;
    }

    /// <summary>マスタ情報からステータスを生成する場合
    /// </summary>
    public void Setup(Character owner, AttackTable.HitData hit,int weaponParamStatVal1)
    {
        base.Setup(owner, hit, 23);

        statusId = 1;
        damageValue = weaponParamStatVal1;
        if (1.0f > damageValue)
        {
            damageValue = 1.0f;
        }
        owner.StatusColor = Color.magenta;
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        // 継続ダメージ
        spaceTimer += Singleton<TimeManager>.I.DeltaTime3D;
        if (spaceTimer >= SpeceTime)
        {
            // The timer resets before the puppet or mirror check, so those owners still pass
            // through ticks on the same 2 unit cadence without taking damage. Returning here also
            // skips damageCount and base.Update for that frame.
            spaceTimer = 0;
            if (owner.IsPuppet || owner.IsMirror)
            {   // NPCと影へのダメージ無効
                return;
            }
            var atk = new AttackCollision.Attack();
            // The float is truncated, so 12.7 deals 12; the clamp in Setup keeps every tick at
            // least 1.
            atk.AttackValue = (int)damageValue;
            var data = new DamageData();
            data.Setup(atk, null, -1, owner.defence, null, false, DamageFont.ColorType.Poison); // 状態異常により発生するダメージ
            owner.Damage(data);
        }

        damageCount++;
        base.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        owner.StatusColor = Color.white;
        var state = owner.StateContext.CurrentState;
        if (state != null && state.GetID() == 0)
        {    // 立ち状態を解除させることで被ダメージモーションを中断
            owner.Idle(false);
        }
    }
}
