/*
 * Magic bullet that ignores trigger contacts and bursts only on dropping below the ground,
 * snapping to y 0 first. Its burst box spans burstRange in x and y, and 5 in z.
 */
using UnityEngine;

public class MeteorStrike : MagicBulletController
{
    protected override void OnTriggerEnter(Collider collider)
    { }

    protected override void Update()
    {
        base.Update();
        if (myTransform.position.y < 0f)
        {
            myTransform.position = new Vector3(myTransform.position.x, 0f, myTransform.position.z);
          
            OnHit(null);
        }
    }

    protected override Vector3 GetBurstSize()
    {
        return new Vector3(weaponData.burstRange, weaponData.burstRange, 5f);
    }
}
