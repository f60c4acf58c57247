/*
 * Bullet that turns into a short-lived area hit instead of vanishing. A hit, or the end of the
 * attack collision's lifetime, leads to OnHit. OnHit stops the bullet, plays the burst effect, and
 * widens its box collider for half a second before destroying it.
 */
using UnityEngine;

public class MagicBulletController : BulletController
{
    private bool isBursted = false;
    protected BoxCollider boxCollider;

    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData)
    {
        base.Setup(weaponData);
        attackCollision.isLifeTimeEndDestroy = false;
        attackCollision.onLifeTimeEnd = OnBurst;
    }

    protected override void OnHit(Collider colliHitOther)
    {
        isBursted = true;
        speed = 0;
        rigidbody.velocity = Vector3.zero;
        
        Singleton<EffectManager>.I.Create(weaponData.burstEffectId, transform.position, Quaternion.identity);
        // 数値を広げて攻撃判定を作る
        AttackCollision attack = GetComponent<AttackCollision>();
        boxCollider = attack.GetComponent<BoxCollider>();
        boxCollider.rigidbody.Sleep();
        
        boxCollider.size = GetBurstSize();
        boxCollider.rigidbody.WakeUp();
        Destroy(gameObject, 0.5f);  // 小さな時間後に攻撃判定は消える.
    }

    protected virtual Vector3 GetBurstSize()
    {
        // Height is kept. For burstRange 4 and a box 1 high, the area becomes 4 by 1 by 4.
        return new Vector3(weaponData.burstRange, boxCollider.size.y, weaponData.burstRange);
    }

    private void OnBurst()
    {
        // If the lifetime ends before any hit, the bullet still bursts where it is. If it has
        // already burst, it is removed at once.
        if (!isBursted)
        {
            OnHit(null);
            return;
        }
        
        Destroy(gameObject);
    }
}
