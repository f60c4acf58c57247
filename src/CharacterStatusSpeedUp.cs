/*
 * Speed-up status that raises MoveSpeedCoefficient above 1 and rewrites it after each base Update
 * until removal resets it to 1.
 */
using UnityEngine;

// 速度アップ
public class CharacterStatusSpeedUp : CharacterStatus
{
    private float baseSpeed;
    public CharacterStatusSpeedUp()
    {
    }
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 26);

        statusId = 4;
        if (hit.stat != 0)
        {
            // The percent is added to 1, so a statVal1 or num0 of 30 gives 1.3.
            owner.MoveSpeedCoefficient = baseSpeed = 1f + (((float)hit.statVal1) * 0.01f);
        }
        else
        {
            owner.MoveSpeedCoefficient = baseSpeed = 1f + (((float)hit.num0) * 0.01f);
        }
    }

    protected override void Update()
    {
        base.Update();
        owner.MoveSpeedCoefficient = baseSpeed;    // 元移動速度
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        owner.MoveSpeedCoefficient = 1f;
    }
}
