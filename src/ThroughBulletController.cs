/*
 * Bullet that passes through characters and is destroyed only on touching the Stage or StageObject
 * layers.
 */
using UnityEngine;

public class ThroughBulletController : BulletController
{
    protected override void OnTriggerEnter(Collider collider)
    {
        // ステージ、ステージオブジェクトに当ったとき消滅するようにする.
        if (collider.gameObject.layer == LayerMask.NameToLayer("Stage") ||
            collider.gameObject.layer == LayerMask.NameToLayer("StageObject"))
        {
            Destroy(gameObject);
        }
    }
}
