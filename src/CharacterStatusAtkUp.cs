/*
 * Attack-up status set up with effect 292 and status id 21. GetRate turns the hit's num0
 * percentage into a fraction, so 30 becomes 0.3.
 */
using UnityEngine;

public class CharacterStatusAtkUp : CharacterStatus
{
    public CharacterStatusAtkUp()
    {
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 292);
        statusId = 21;
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override float GetRate()
    {
        return hit.num0 * 0.01f;
    }
}
