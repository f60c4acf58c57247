/*
 * Damage-down status set up with effect 293 and status id 11. GetDownRate returns hit.num0 as a
 * fraction, so 25 gives 0.25.
 */
using UnityEngine;

public class CharacterStatusDamageDown : CharacterStatus
{
    public CharacterStatusDamageDown()
    {
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 293);
        statusId = 11;
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public float GetDownRate()
    {
        return hit.num0 * 0.01f;
    }
}
