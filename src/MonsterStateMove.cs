/*
 * Wander state (id 2) for monsters. Start tries up to five random headings, each projected walk
 * speed times moving time ahead, and accepts the first whose nearest path node has a penalty of at
 * most 32768. If none passes, it stops and calls Idle; otherwise it walks along that heading.
 * Update keeps moving forward and returns a new CharacterStateIdle after MovingTime seconds.
 */
using UnityEngine;

public class MonsterStateMove : StateBase<Monster>
{
    private float elapsedTime = 0.0f;
    private float? movingTime = null;
    private float? startCheckY = null;

    public MonsterStateMove(Monster m) : base(m) { }
    public MonsterStateMove(Monster m,float minMovingTime,float maxMovingTime) : base(m)
    {
        movingTime = Random.Range(minMovingTime, maxMovingTime);
    }

    public override int GetID()
    {
        return 2;
    }

    /// <summary>
    /// Rolls 1 to 3 seconds on first read unless a range was given or a value was set.
    /// </summary>
    public float MovingTime 
    {
        get
        {
            if (!movingTime.HasValue)
            {
                movingTime = Random.Range(1f, 3f);
            }
            return movingTime.Value;
        }
        set
        {
            movingTime = value;
        } 
    }

    public float StartCheckY
    {
        get
        {
            if (!startCheckY.HasValue)
            {
                // Integer Random.Range, so the heading is a whole degree from 0 to 359.
                startCheckY = Random.Range(0, 360);
            }
            return startCheckY.Value;
        }
        set
        {
            startCheckY = value;
        }
    }

    public override void Start()
    {
        elapsedTime = 0.0f;

        if (owner.stageEnemyData != null)
        {
            owner.MoveSpeed = owner.GetWalkSpeed();
        }

        const int MaxCheckWalk = 5;
        int i = 0;
        for (i = 0; i < MaxCheckWalk; ++i)
        {
            // The first try uses any preset StartCheckY; later tries clear it so the getter rolls
            // a new heading.
            if (i > 0) startCheckY = null;
            owner.TargetRotate = Quaternion.Euler(0, StartCheckY, 0);
            // For example, walk speed 2 and moving time 3 test a point 6 units ahead.
            Vector3 toTargetPositionVector = owner.myTransform.position + owner.TargetRotate * Vector3.forward * owner.GetWalkSpeed() * MovingTime;

            if(Singleton<PathFindingManager>.I.path.GetNearest(toTargetPositionVector).node.Penalty<=32768)
            {
                break;
            }            
        }

        // i only equals MaxCheckWalk when no heading passed, because break leaves it below 5.
        if(i==MaxCheckWalk)
        {
            owner.MoveSpeed = 0;
            owner.Idle(false);
            return;
        }

        owner.MoveDirection = owner.TargetRotate * Vector3.forward;
        owner.MoveState = Character.MoveStateType.Walk;
        owner.PlayMotionWalk();
        
    }

    public override IState Update()
    {
        owner.MoveDirection = owner.myTransform.rotation * Vector3.forward;

        if (elapsedTime < MovingTime)
        {
            elapsedTime += Singleton<TimeManager>.I.DeltaTime3D;
        }
        else
        {
            return new CharacterStateIdle(owner);
        }
        return this;
    }
}
