/*
 * Every 8 seconds fires a WindGodBreath bullet from a point 1 unit up and 0.5 forward in its local
 * frame, and marks the bullet's attack as a sure hit.
 */
using UnityEngine;

public class WindGod : PlacementObject
{
    private const int attackId = 20023000;
    /// <summary>
    /// Firing interval in seconds; time is the elapsed counter compared against it.
    /// </summary>
    private float timer = 8.0f;
    private float time = 0.0f;

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        
        // time grows only on frames that do not fire and restarts from 0, so the first shot comes
        // after at least 8 seconds.
        if (time >= timer)
        {
            // When the table lacks this attack, nothing is fired but the timer still resets.
            if (AttackTable.Datas.ContainsKey(attackId))
            {
                // With no rotation the bullet starts at position plus (0, 1, 0.5); the rotation
                // turns that offset with the body.
                var b = Shoot(
                    AttackTable.Datas[attackId].hitDatas[0],
                    Refer.BulletType.WindGodBreath,
                    8.0f,
                    myTransform.position + myTransform.rotation * (Vector3.up * 1.0f + Vector3.forward * 0.5f),
                    transform.rotation,
                    GetAttackValueFromGenerateData(100),
                    100,
                    null);
                var ac = b.GetComponent<AttackCollision>();
                ac.attack.IsSurehit = true;
            }
            time = 0.0f;
        }
        else
        {
            time += Singleton<TimeManager>.I.DeltaTime3D;
        }
    }
}
