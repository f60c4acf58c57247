/*
 * Stealth status that passes 0 as the third base.Setup argument and sets statusId 14; nothing else
 * is added.
 */
using UnityEngine;

public class CharacterStatusStealth : CharacterStatus
{
    public CharacterStatusStealth()
    {
    }
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 0);

        statusId = 14;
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
