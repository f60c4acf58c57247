/*
 * Damage-reflection status set up with effect 293 and status id 12. GetDamageReflectRate returns
 * hit.num0 as a fraction, so 50 gives 0.5.
 */
using UnityEngine;

public class CharacterStatusDamageReflection : CharacterStatus
{
    public CharacterStatusDamageReflection()
    {
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 293);
        statusId = 12;
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public float GetDamageReflectRate()
    {
        return hit.num0 * 0.01f;
    }
}
