/*
 * Stun status, id 3, that idles the owner and sets timer to 5 after base.Setup runs.
 */
using UnityEngine;

// スタン
public class CharacterStatusStun : CharacterStatus
{
    public CharacterStatusStun()
    {
    }
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 25);

        timer = 5f;
        statusId = 3;
        owner.Idle(false);
    }
}
