/*
 * Invincibility status that only sets statusId 13 after base.Setup; its Update and OnDestroy add
 * nothing beyond calling the base class.
 */
using UnityEngine;

// 無敵
public class CharacterStatusInvincible : CharacterStatus
{
    public CharacterStatusInvincible()
    {
    }
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 293);

        statusId = 13;
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
