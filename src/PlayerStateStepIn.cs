/*
 * Player step-in state (id 17). Start applies a preset forward if one was given, stops, aims at
 * the target if there is one (otherwise keeps facing forward) and plays the step-in motion. Update
 * waits about 0.133 s and then moves at speed 8. After about 0.367 s, a user continues with the
 * next normal attack if one was queued, otherwise resets the combo and idles; non-users simply
 * idle.
 */
using UnityEngine;

public class PlayerStateStepIn : CharacterState
{
    private float stepInTime = 0.0f;
    private bool isInit = false;
    /// <summary>
    /// Nullable so that Start only overrides facing when Forward was set.
    /// </summary>
    private Vector3? forward = null;

    public PlayerStateStepIn(Character p) : base(p)
    {
    }

    public override int GetID()
    {
        return 17;
    }
    
    public Vector3 Forward
    {
        set
        {
            forward = value;
        }
    }

    public override void Start()
    {
        base.Start();

        if (forward.HasValue)
        {
            owner.myTransform.forward = forward.Value;
        }

        owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0f;

        Vector3 cast;
        if (owner.TargetObject != null)
        {
            // ステップイン攻撃
            cast = owner.TargetObject.myTransform.position - owner.myTransform.position;
            owner.TargetRotate = Util.LookRotation(cast);
            owner.MoveDirection = cast.normalized;
        }
        else
        {
            // 通常攻撃
            owner.MoveDirection = owner.myTransform.forward;
        }

        owner.PlayMotionStepIn();
    }

    public override IState Update()
    {
        base.Update();

        // stepInTime is added after the checks, so each threshold takes effect on the update after
        // that time has passed.
        if (!isInit)
        {
            // ブレンドでアニメーションが取れているか余裕を持たせた時間で確認
            // NOTE:演出仕様より
            if (stepInTime > 0.13333f)
            {
                owner.MoveSpeed = 8f;
                isInit = true;
            }
        }
        else if (stepInTime > 0.36666f)
        {
            //NOTE:演出仕込み完了までの時間

            // コントローラとキャラクターの状態を再度確認を行い、連続するモーションを続けるか決める
            if (owner.controller.IsUser())
            {
                UserController uc = owner.controller as UserController;
                if (uc != null)
                {
                    if (uc.IsInvokeNextNormalAttack)
                    {
                        uc.InvokeNormalAttack();
                    }
                    else
                    {
                        // 初期化を行ってステートを待機へ遷移する
                        uc.NormalAttackIndex = 0;
                        owner.Idle(false);
                    }
                }
            }
            else
            {
                owner.Idle(false);
            }
        }

        stepInTime += Singleton<TimeManager>.I.DeltaTime3D;

        return this;
    }

    public override void OnExit(IState next_state)
    {
        base.OnExit(next_state);
    }
}
