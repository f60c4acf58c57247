/*
 * Slow status that scales the owner's MoveSpeedCoefficient to a percentage and tints it cyan. It
 * reapplies the value after every base Update and restores 1 and white on removal.
 */
using UnityEngine;

// 速度ダウン
// 行動と速度
// 状態異常武器
public class CharacterStatusSpeedDown : CharacterStatus
{
    private float baseSpeed;    // 元移動速度
    public CharacterStatusSpeedDown()
    {
    }
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 27);

        statusId = 5;
        if (hit.stat != 0)
        {
            // The percent becomes the coefficient itself, so 60 gives 0.6; baseSpeed keeps it so
            // Update can write it back.
            owner.MoveSpeedCoefficient = baseSpeed = (((float)hit.statVal1) * 0.01f);
        }
        else
        {
            owner.MoveSpeedCoefficient = baseSpeed = (((float)hit.num0) * 0.01f);
        }
        owner.StatusColor = Color.cyan;
    }

    /// <summary>マスタ情報からステータスを生成する場合
    /// </summary>
    public override void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1)
    {
        base.Setup(owner, hit, 27);

        statusId = 5;
        // Same as the hit-data version, but the weapon value is used directly, e.g. 40 gives 0.4.
        owner.MoveSpeedCoefficient = baseSpeed = (((float)weaponParamStatVal1) * 0.01f);
        owner.StatusColor = Color.cyan;
    }

    protected override void Update()
    {
        base.Update();
        owner.MoveSpeedCoefficient = baseSpeed;    // 行動で移動速度が上書きされてしまうため
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        owner.MoveSpeedCoefficient = 1f;
        owner.StatusColor = Color.white;
    }
}
