/*
 * Periodically spawns a fire bullet prefab under the "obj_00020012fire" child and makes it a
 * sure-hit attack, destroying the previous fire each time.
 */
using UnityEngine;

public class SnakeStoneObject : PlacementObject
{
    [SerializeField]
    private Transform fireRoot;
    private GameObject fireObj;
    private float counter;
    private float spaceTime = 5;

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        // The lookup result replaces any value set on the serialized field.
        fireRoot = myTransform.FindChild("obj_00020012fire");
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    protected override void Update()
    {
        // The counter starts at 0 and is added after this check. With 0.25 per frame it reads
        // exactly 5 after 20 frames, which does not pass, so the first fire spawns on the 22nd
        // frame. Resetting to 0 drops any overshoot.
        if (counter > spaceTime)
        {
            if (fireObj != null)
            {
                Destroy(fireObj);
                fireObj = null;
            }
            counter = 0;

            fireObj = (GameObject)Instantiate(Resources.Load("Weapon/Prefabs/bullet/wep_blt_obj_00020012fire"));
            fireObj.transform.parent = fireRoot;
            fireObj.transform.localPosition = Vector3.zero;
            fireObj.transform.localRotation = Quaternion.identity;
            fireObj.transform.localScale = Vector3.one;

            AttackCollision ac = fireObj.AddComponent<AttackCollision>();
            BoxCollider bc = (BoxCollider)fireObj.GetComponent(typeof(BoxCollider));
            ac.SetCollisionData(4f, bc.center, bc.size, GetAttackValueFromGenerateData(100), 100);
            ac.attacker = this;
            ac.attack.IsSurehit = true;
            ac.hit = AttackTable.Datas[20002000].hitDatas[0];
        }
        counter += Singleton<TimeManager>.I.DeltaTime3D;
        base.Update();
    }
}
