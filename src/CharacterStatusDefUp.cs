/*
 * Defence-up status, id 22, that only adds GetRate, which reads hit.num0 as a percent, so 25 gives
 * 0.25; Update and OnDestroy just call the base.
 */
using UnityEngine;

// 防御力アップ
public class CharacterStatusDefUp : CharacterStatus
{
    public CharacterStatusDefUp()
    {
    }
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 293);

        statusId = 22;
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
