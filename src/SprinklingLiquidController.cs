/*
 * Projectile that moves forward only for a short time and is destroyed on touching an opposing
 * character. Its overrides do not call the base Update or trigger handling.
 */
using UnityEngine;

public class SprinklingLiquidController : BulletController
{
    float moveTime;

    protected override void Update()
    {
        // 攻撃エフェクトが射撃エフェクトに遅れて画面に出現するため、射撃後の進行時間を攻撃判定に使う.
        if (moveTime < 0.36667f)
        {
            myTransform.position += myTransform.forward * speed * Singleton<TimeManager>.I.DeltaTime3D;
            moveTime += Singleton<TimeManager>.I.DeltaTime3D;
        }
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        bool isDestroy = false;
        // Only the two action layers are handled here. A bullet on any other layer is not
        // destroyed by contact.
        if (gameObject.layer == LayerMask.NameToLayer("MonsterAction"))
        {
            if (collider.gameObject.layer == LayerMask.NameToLayer("Player") ||
                collider.gameObject.layer == LayerMask.NameToLayer("Friend"))
            {
                isDestroy = true;
            }
        }
        else if(gameObject.layer == LayerMask.NameToLayer("PlayerAction"))
        {
            if (collider.gameObject.layer == LayerMask.NameToLayer("Monster"))
            {
                isDestroy = true;
            }
        }
        
        if(isDestroy == true)
        {
            Destroy(gameObject);
        }
    }
}
