/*
 * Shock status, id 19, built like freeze without base.Setup: owner is set directly, with timer 3
 * and ground effect 401, then Idle(false) is called on the owner.
 */
using UnityEngine;

// 感電
public class CharacterStatusShock : CharacterStatus
{
    public CharacterStatusShock()
    {
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        this.owner = owner;
        statusId = 19;

        timer = 3f;

        int dataId = 401;
        if (dataId > 0)
        {
            effectId = dataId;
            PlayEffectGround(dataId);
        }
        this.owner.Idle(false);
    }
}
