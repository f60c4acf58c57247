/*
 * Uses the panel's own box collider as a permanent sure-hit attack area and recentres that box
 * each frame on the "needle8" child, so the hit zone follows the needle's animated position.
 */
using UnityEngine;

public class SpikePanel : PlacementObject
{
    public Transform collisionBase;
    public BoxCollider boxCollider;
    public AttackCollision attackCollision;

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        collisionBase = myTransform.FindChild("needle8");
        boxCollider = gameObject.GetComponent<BoxCollider>();
        attackCollision = gameObject.AddComponent<AttackCollision>();
        attackCollision.SetCollisionData(float.PositiveInfinity, boxCollider.center, boxCollider.size, GetAttackValueFromGenerateData(100), 100);
        attackCollision.attacker = this;
        attackCollision.attack.IsSurehit = true;
        attackCollision.hit = AttackTable.Datas[ 20000000 ].hitDatas[0];
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // If the needle child was not found, the box keeps its authored centre.
        if (collisionBase == null)
            return;
        // "needle8" is looked up as a direct child, so its local position is in the same space as
        // the collider centre.
        boxCollider.center = collisionBase.transform.localPosition;
    }
}
