/*
 * Drives a heavy ball that is pushed every frame along the horizontal direction it was placed
 * facing, and damages whatever its slightly enlarged hit sphere touches. Start records the
 * placement pose and builds the attack collision and shadow. It then either freezes the ball when
 * there is no InGameManager, or snaps it to that pose through Reset. Update sends the ball back
 * once it falls below -5. LateUpdate keeps the shadow flat on the ground beneath it.
 */
using UnityEngine;

public class RockBall : PlacementObject
{
    private GameObject hitCollision;
    public AttackCollision attackCollision;
    public SphereCollider sphereCollider;

    // default position and rotation
    public Vector3 defaultPosition;
    public Quaternion defaultRotation;

    private GameObject shadow;

    /// <summary>
    /// Awake.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        hitCollision = myTransform.Find("HitCollision").gameObject;
        sphereCollider = GetComponent<SphereCollider>();
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        defaultPosition = myTransform.position;
        defaultRotation = myTransform.rotation;

        rigidbody.mass = 100f;

        attackCollision = hitCollision.AddComponent<AttackCollision>();
        // The hit sphere gets 1.1 times the collider radius, e.g. a 0.5 radius gives 0.55, so hits
        // register just before the bodies touch.
        attackCollision.SetCollisionData(float.PositiveInfinity, sphereCollider.center, sphereCollider.radius * 1.1f, GetAttackValueFromGenerateData(100), 100);
        attackCollision.attacker = this;
        attackCollision.attack.IsSurehit = true;
        attackCollision.hit = AttackTable.Datas[ 20012000 ].hitDatas[0];

        // The shadow must exist before Reset below and before LateUpdate, which both use it.
        shadow = SetupShadow(1f);

        if (!Singleton<InGameManager>.IsValid())
        {
            rigidbody.isKinematic = true; // fix position
        }
        else
        {
            Reset();
        }
    }


    /// <summary>
    /// Update this instance.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (!Singleton<InGameManager>.IsValid())
            return;
   
        // Height is dropped before normalizing, so the push stays horizontal at full strength even
        // for a tilted placement; a placement facing straight up gives a zero vector and no push.
        Vector3 forward = defaultRotation * Vector3.forward;
        forward.y = 0;
        forward = forward.normalized;

        rigidbody.AddForce(forward * (30000f * Singleton<TimeManager>.I.DeltaTime3D));


        if (myTransform.position.y < 0.5f)
        {
            if (shadow.activeSelf) shadow.SetActive(false);

            if (myTransform.position.y < -5f)
            {
                Reset();
            }
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        if (shadow.activeSelf)
        {
            shadow.transform.position = new Vector3(transform.position.x, 0.005f, transform.position.z);
        }
    }

    private void Reset()
    {
        myTransform.position = defaultPosition;
        myTransform.rotation = defaultRotation;
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;

        shadow.SetActive(true);
    }

    /// <summary>
    /// Raises the draw gizmos event.
    /// </summary>
    protected override void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawRay(myTransform.position, myTransform.forward * 2.0f);
    }
}
