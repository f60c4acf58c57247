/*
 * Three-phase down state for monsters. Start plays the down-start motion and stops movement.
 * Update waits for that motion to finish, then holds the down motion until downTime seconds of 3D
 * time pass. It then plays the down-end motion and calls Idle once that finishes. downTime is
 * either random between two bounds or given directly.
 */
using UnityEngine;

public class MonsterStateDown : CharacterStateDown
{
    private enum DowMode
    {
        DownStart,
        Down,
        DownEnd,
    };

    private DowMode downMode = DowMode.DownStart;
    private float elapsedTime = 0.0f;
    private float downTime = 0.0f;

    public MonsterStateDown(Character p, float minDownTime, float maxDownTime) : base(p)
    {
        this.downTime = Random.Range(minDownTime, maxDownTime);
    }

    public MonsterStateDown(Character p, float dt) : base(p)
    {
        this.downTime = dt;
    }

    public float DownTime { get { return downTime; } }

    public override void Start()
    {
        owner.PlayMotionDownStart();
        owner.MoveSpeed = 0.0f;
        downMode = DowMode.DownStart;
    }

    public override IState Update()
    {
        switch (downMode)
        {
            case DowMode.DownStart:
                // The phase only advances after the current animation stops, so motion length sets
                // how long the start and end phases last.
                if (!Motion.IsPlaying(owner.animation, owner.currentAnimationName))
                {
                    downMode = DowMode.Down;
                    owner.PlayMotionDown();
                }
                break;

            case DowMode.Down:
                // elapsedTime only counts time spent in the Down phase, not the start motion.
                elapsedTime += Singleton<TimeManager>.I.DeltaTime3D;
                if (elapsedTime > downTime)
                {
                    downMode = DowMode.DownEnd;
                    owner.PlayMotionDownEnd();
                }
                break;

            case DowMode.DownEnd:
                if (!Motion.IsPlaying(owner.animation, owner.currentAnimationName))
                {
                    owner.Idle(false);
                }
                break;
        }

        return this;
    }

    public override void OnExit(IState next_state)
    {
    }
}
