/*
 * Player movement state (id 2). Setup stores speed, direction and a skill-waiting flag, and
 * OnEnter applies them, faces the direction, and picks a charge-walk, walk or run motion by
 * comparing speed with the walk speed. Start sets IsFirstAttack unless a skill is pending. Update
 * does nothing while a Normal action is in progress, turns toward the move direction while moving,
 * and calls Idle when speed is zero in walk or run. While running, it plays alternating foot
 * effects and footstep sounds every 0.25 s.
 */
using UnityEngine;

public class PlayerStateMove : CharacterState
{
    /// <summary>
    /// Static, so the footstep interval is shared by every instance and carries over between
    /// entries into the state.
    /// </summary>
    private static float runTimer = 0;

    private bool isSkillWaiting;
    public bool IsSkillWaiting { get { return isSkillWaiting; } }

    private float speed;
    public float Speed { get { return speed; } }

    private Vector3 direction;
    public Vector3 Direction { get { return direction; } }

    private bool isRightFoot = true;

    public PlayerStateMove(Player p) : base(p)
    {
    }

    public override int GetID()
    {
        return 2;
    }

    public override bool IsThinkingValid()
    {
        return true;
    }

    public void Setup(float speed, Vector3 direction, bool isSkillWaiting = false)
    {
        this.isSkillWaiting = isSkillWaiting;
        this.speed = speed;
        this.direction = direction;
    }

    public override void OnEnter(IState prevState)
    {
        Player player = (Player)owner;

        player.MoveSpeed = speed;
        player.MoveDirection = direction.normalized;
        // A zero vector has no rotation to look along, so the current target rotation is kept.
        if (direction != Vector3.zero)
        {
            player.TargetRotate = Util.LookRotation(direction);
        }
        // Projects one second of movement ahead; speed 4 gives a point 4 units along the
        // direction.
        player.TargetPosition = player.myTransform.position + player.MoveDirection * player.MoveSpeed;

        if (isSkillWaiting)
        {
            player.MoveState = Character.MoveStateType.Walk;
            Motion.CrossFadeChargeWalk(player.animation, player.EquipWeapon.type, ref player.currentAnimationName);
        }
        else if (speed < player.GetWalkSpeed())
        {
            if (player.MoveState != Character.MoveStateType.Walk)
            {
                player.MoveState = Character.MoveStateType.Walk;
            }

            // The motion only starts when it is not already playing, so re-entering does not
            // restart the walk cycle.
            if (!Motion.IsWalkPlaying(player.animation, player.unit.Card.motionType, player.EquipWeapon.type))
            {
                player.PlayMotionWalk();
            }
        }
        else
        {
            if (player.MoveState != Character.MoveStateType.Run)
            {
                player.MoveState = Character.MoveStateType.Run;
            }

            if (!Motion.IsRunPlaying(player.animation, player.unit.Card.motionType, player.EquipWeapon.type))
            {
                player.PlayMotionRun();
            }
        }
    }

    public override void Start()
    {
        Player player = (Player)owner;

        if (isSkillWaiting)
        {
        }
        else
        {
            // 左速度で移動を始めたので武器それぞれの初撃アニメーションに切り替える
            if (player.MoveState != Character.MoveStateType.Run)
            {
                player.MoveState = Character.MoveStateType.Walk;
            }
            player.IsFirstAttack = true;
        }
    }

    public override IState Update()
    {
        Player player = (Player)owner;

        if (player.ActingAction == Character.ActingActionMode.Normal)
        {
            return this;
        }

        if (player.MoveSpeed > 0)
        {
            player.TargetRotate = Util.LookRotation(player.MoveDirection);

            if (player.MoveState == Character.MoveStateType.Run)
            {
                runTimer += Singleton<TimeManager>.I.DeltaTime3D;
                // After each 0.25 s of running, one foot effect fires and the timer resets; any
                // non-running move resets it, so the first step waits a full interval.
                if (0.25f < runTimer)
                {
                    runTimer = 0.0f;

                    PlayFootEffect();
                }
            }
            else
            {
                runTimer = 0.0f;
            }
        }
        else
        {
            if (player.MoveState == Character.MoveStateType.Walk || player.MoveState == Character.MoveStateType.Run)
            {
                player.Idle();
                return this;
            }
        }

        return this;
    }

    private void PlayFootEffect()
    {
        Player player = (Player)owner;

        EffectController effect = Singleton<EffectManager>.I.Create(2, player.GetFootTransform(isRightFoot));
        // Alternates feet on every call, even if no effect was created.
        isRightFoot = !isRightFoot;
        if (effect != null)
        {
            effect.PlayDefault();
        }
        Singleton<SoundManager>.I.Play(SoundManager.SE.foot, false, 0.0f);
    }
}
