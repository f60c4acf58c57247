/*
 * Freeze status, id 20, that skips base.Setup: it sets owner itself, a timer of 10 and ground
 * effect 400, then calls Idle(false) on the owner.
 */
using UnityEngine;

// 凍結
public class CharacterStatusFreeze : CharacterStatus
{
    public CharacterStatusFreeze()
    {
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        this.owner = owner;
        statusId = 20;

        timer = 10f;

        int dataId = 400;
        if (dataId > 0)
        {
            effectId = dataId;
            PlayEffectGround(dataId);
        }
        this.owner.Idle(false);
    }
}
