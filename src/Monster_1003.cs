/*
 * Mid-sized monster that reads an "IsTackled" flag from its AI runtime controller. Once that flag
 * has stayed true for 2.5 seconds of 3D delta time, it clears the flag and returns to idle. It
 * also sets up its own turning, approach and guard states with fixed values.
 */
using UnityEngine;

public class Monster_1003 : MiddleMonster
{
    public enum StateID : int
    {
        Guard = 20,
        // 警戒
        Max,
    }

    private const float TackleTime = 2.5f;

    private EnemyAIController aiController;
    private AISystem.BoolParameter isTackledParameter;
    /// <summary>
    /// Seconds the IsTackled flag has been true. It grows only while below TackleTime and goes back
    /// to zero when the limit is reached.
    /// </summary>
    private float tackleTimer;

    protected override void Start()
    {
        base.Start();

        aiController = controller as EnemyAIController;
        if (null != aiController
            && null != aiController.aiRuntimeController)
        {
            // The parameter stays null when there is no AI controller or runtime controller, or
            // when the parameter is not a BoolParameter, and Update then skips the tackle timer.
            isTackledParameter = aiController.aiRuntimeController.controller.GetParameter("IsTackled") as AISystem.BoolParameter;
        }
    }

    /// <summary>
    /// 移動回転
    /// </summary>
    public override CharacterStateMoveTurning MoveTurning()
    {
        CharacterStateMoveTurning state = new CharacterStateMoveTurning(this); IStateContext context = this.StateContext;
        state.timer = Random.Range(0.5f, 1.0f);
        state.speed = 1.0f;
        context.SetState(state, true);

        return state;
    }

    /// <summary>
    /// 移動->戻る
    /// </summary>
    public void MoveBack()
    {
        if (TargetObject == null)
        {
            Idle();
            return;
        }
        CharacterStateMoveToPos state = new CharacterStateMoveToPos(this);
        // The goal is 2 units from the current position along the line toward the target. For
        // example, a target 10 units to the east gives a goal 2 units to the east.
        state.goalPosition = myTransform.position + (TargetObject.myTransform.position - myTransform.position).normalized * 2.0f;
        this.StateContext.SetState(state, true);
    }

    public override void Guard()
    {
        base.Guard(5.0f);
    }

    protected override void Update()
    {
        base.Update();

        if (isTackledParameter != null
            && isTackledParameter.Value
            && tackleTimer < TackleTime)
        {
            tackleTimer += Singleton<TimeManager>.I.DeltaTime3D;
            if (tackleTimer >= TackleTime)
            {
                tackleTimer = 0.0f;
                isTackledParameter.Value = false;
                Idle();
            }
        }
    }

}
