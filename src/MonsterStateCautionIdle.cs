/*
 * Monster state (id 0) that strafes sideways around its target. On entry it stops and plays a
 * stealthy walk. Each update it turns toward the target's weak point on the horizontal plane and
 * moves along its right or left at a set speed, calling Idle once the elapsed 3D time passes the
 * idle time. The constructors differ in how they choose idle time, speed and side: a random range
 * with a fixed speed, a random offset from the run speed, or all values fixed.
 */
using UnityEngine;

public class MonsterStateCautionIdle : CharacterState
{
    private float elapsedTime;
    private float idleTime;
    private bool isRight;
    private float speed;
    private bool isRotationSlerp;

    public float IdleTime { get { return idleTime; } }
    public bool IsRight { get { return isRight; } }
    public float Speed { get { return speed; } }
    public bool IsRotationSlerp { get { return isRotationSlerp; } }

    public MonsterStateCautionIdle(Character p, float minIdleTime, float maxIdleTime, float speed, bool isRotationSlerp = false) : base(p)
    {
        this.idleTime = Random.Range(minIdleTime, maxIdleTime);
        this.speed = speed;
        this.isRotationSlerp = isRotationSlerp;

        // Values 0-49 out of 0-99 give an even chance of strafing right; otherwise isRight stays
        // false and the monster strafes left.
        int lot = Random.Range(0, 100);
        if (lot < 50)
        {
            this.isRight = true;
        }
    }

    /// <summary>
    /// 基準値からランダムにプラスマイナスした値を求める
    /// </summary>
    public MonsterStateCautionIdle(Character p, float minIdleTime, float maxIdleTime,float minOffsetSpeed,float maxOffsetSpeed,bool isRotationSlerp = false) : base(p)
    {
        this.idleTime = Random.Range(minIdleTime, maxIdleTime);
        float randSpeed = Random.Range(minOffsetSpeed, maxOffsetSpeed);
        float currentSpeed = owner.GetRunSpeed();
        // Falls back to the plain run speed when the offset would make the speed zero or negative;
        // with run speed 3, an offset of -4 gives 3 and an offset of -1 gives 2.
        speed = currentSpeed + randSpeed > 0 ? currentSpeed + randSpeed : currentSpeed;
        this.isRotationSlerp = isRotationSlerp;

        int lot = Random.Range(0, 100);
        if (lot < 50)
        {
            this.isRight = true;
        }
    }

    public MonsterStateCautionIdle(Character p, float idleTime, float speed, bool isRight, bool isRotationSlerp) : base(p)
    {
        this.idleTime = idleTime;
        this.speed = speed;
        this.isRight = isRight;
        this.isRotationSlerp = isRotationSlerp;
    }

    public override int GetID()
    {
        return 0;
    }

    public override void OnEnter(IState prev_state)
    {
        owner.currentAttack = null;
        owner.ActingAction = Character.ActingActionMode.None;
        owner.MoveState = Character.MoveStateType.Stop;
        owner.MoveSpeed = 0.0f;
        elapsedTime = 0.0f;

        // The side chosen at construction also selects which walk motion plays.
        owner.PlayWalkStealthily(isRight);
    }

    public override void Start()
    {
    }

    public override IState Update()
    {
        elapsedTime += Singleton<TimeManager>.I.DeltaTime3D;
        if (owner.TargetObject != null)
        {
            Vector3 direction = owner.TargetObject.GetWeakPointTransform().position - owner.myTransform.position;
            // Flattening the direction keeps the monster from pitching up or down toward a raised
            // or lowered weak point.
            direction.y = 0.0f;

            if (isRotationSlerp)
                owner.TargetRotate = Quaternion.Slerp(owner.myTransform.rotation, Util.LookRotation(direction), 0.1f);
            else
                owner.TargetRotate = Quaternion.LookRotation(direction);
        }

        if (isRight)
            owner.MoveDirection = owner.myTransform.right;
        else
            owner.MoveDirection = -owner.myTransform.right;

        owner.MoveSpeed = speed;
        if (elapsedTime > idleTime)
        {
            owner.Idle(false);
        }

        return this;
    }

    public override void OnExit(IState next_state)
    {
    }
}
