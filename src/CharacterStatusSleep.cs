/*
 * Sleep status: after base.Setup it sets statusId 2 and calls Idle(false) on the owner.
 */
using UnityEngine;

// 睡眠
public class CharacterStatusSleep : CharacterStatus
{
    public CharacterStatusSleep()
    {
    }
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 24);

        statusId = 2;
        owner.Idle(false);
    }
}
