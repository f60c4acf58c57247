/*
 * Damage-over-time status that also slows its owner. Every 2 seconds of 3D time it builds an
 * attack with the fixed value from hit.num0 and applies it to the owner. Every update it reapplies
 * a speed coefficient taken from hit.num1 as a fraction. The base timer ends the status, and
 * OnDestroy resets the owner's speed coefficient to 1.
 */
using UnityEngine;

/// <summary>
/// 寄生（スキルなど）
/// </summary>
public class CharacterStatusBeeInfest : CharacterStatus
{
    private int damageCount = 0;
    private float spaceTime;
    private float spaceTimer;
    private float damageValue;
    private float baseSpeed;

    public CharacterStatusBeeInfest()
    {
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 117);
        statusId = 7;

        // 一段分のダメージ
        damageValue = hit.num0;

        // ダメージ間隔
        spaceTimer = spaceTime = 2.0f;

        // 移動速度を落とす
        owner.MoveSpeedCoefficient = baseSpeed = hit.num1 * 0.01f;

        // ステータスがついたときに通知する
        Singleton<SoundManager>.I.Play(SoundManager.SE.se_as_v_00000004, false, 0.0f);
    }

    protected override void Update()
    {

        // 一定時間ごとにダメージを与える
        spaceTimer -= Singleton<TimeManager>.I.DeltaTime3D;
        if (spaceTimer <= 0)
        {
            // 次のダメージの間隔
            spaceTimer = spaceTime;

            // 実際に攻撃を与える前に継続して大丈夫なのか確認を行う
            if (owner.IsPuppet || owner.IsMirror)
            {
                return;
            }

            // 攻撃情報を作成
            AttackCollision.Attack attack = new AttackCollision.Attack();
            attack.AttackValue = (int)damageValue;

            // 上記の情報を反映してダメージ情報を作成
            DamageData damageData = new DamageData();
            damageData.Setup(attack, null, -1, owner.defence, null, false, DamageFont.ColorType.Bee_Infest);

            // 対象になんらかのダメージを与える
            owner.Damage(damageData);
        }

        damageCount++;

        // 移動速度を落とす
        owner.MoveSpeedCoefficient = baseSpeed;

        base.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // 移動速度を戻す
        owner.MoveSpeedCoefficient = 1.0f;
    }
}
