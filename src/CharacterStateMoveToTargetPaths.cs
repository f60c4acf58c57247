/*
 * Runs a character through the paths waypoints in order at run speed, facing each one on the
 * horizontal plane. A waypoint counts as reached when this frame's step would get there or when
 * the leg's estimated travel time runs out. After the last waypoint the state invokes onComplete,
 * sets IsMoveEnd and idles. paths must hold at least one point before Start, which reads
 * paths[pathId].
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PathFinderを利用して目標地点まで
/// 移動するステート。
/// </summary>
public class CharacterStateMoveToTargetPaths : CharacterState
{
	/// <summary>
	/// Invoked at the final waypoint, before IsMoveEnd is set and the owner idles. A null value is
	/// skipped.
	/// </summary>
	public Action onComplete;
	public List<Vector3> paths = new List<Vector3>();
    /// <summary>
    /// 経由地点インデックス
    /// </summary>
    private int pathId = 0;
    /// <summary>
    /// Estimated seconds left on the current leg: distance divided by run speed. For example, a
    /// 6-unit leg at speed 3 gives 2 seconds; once it reaches zero, the waypoint counts as reached.
    /// </summary>
    private float time;

    /// <summary>
    /// コンストラクタ。
    /// </summary>
    /// <param name="p"></param>
    public CharacterStateMoveToTargetPaths(Character p) : base(p) { }

    /// <summary>
    /// IDを返却。
    /// </summary>
    /// <returns></returns>
    public override int GetID()
    {
        return (int)CharacterState.Tag.WalkPaths;
    }

	/// <summary>
	/// 開始時に呼び出し。
	/// </summary>
    public override void Start()
    {
        owner.IsMoveEnd = false;

        owner.PlayMotionRun();

        owner.ActingAction = Character.ActingActionMode.IsCancelable;

        owner.MoveState = Character.MoveStateType.Run;
        time = (owner.myTransform.position - paths[pathId]).magnitude / owner.GetRunSpeed();
    }

	/// <summary>
	/// 更新。
	/// </summary>
	/// <returns>遷移先ステート。</returns>
	public override IState Update()
	{
		// ターゲットの位置を算出する。
		Vector3 target = paths[pathId];

		// 移動方向や距離を計算。
		Vector3 distance = target - owner.myTransform.position;
		// This distance includes height, while the facing direction below ignores it.
		float sqrdistance = distance.sqrMagnitude;
		float speed = 0;

		// 必要な速度を取得
		speed = owner.GetRunSpeed();
		owner.MoveState = Character.MoveStateType.Run;
		owner.PlayMotionRun();

		// 方向転換
		Vector3 dt = paths[pathId] - owner.myTransform.position;
		// Height is zeroed so the character only turns around the vertical axis.
		dt.y = 0.0f;
		owner.TargetRotate = Util.LookRotation(dt);

		// 移動処理
		owner.MoveDirection = owner.myTransform.forward;
		owner.MoveSpeed = speed;

		// 移動すべき距離を計算
		float moveAmount = speed * Singleton<TimeManager>.I.DeltaTime3D;
		// The strict < test means a frame that lands exactly one step away does not yet advance.
		// The timer condition advances even if the character never gets within one step.
		if (sqrdistance < (moveAmount * moveAmount) || (time <= 0f))
		{
			// ターゲットに当たった。
			++pathId;
			if(pathId >= paths.Count)
			{
                if (this.onComplete != null) {
                    this.onComplete();
                }
                owner.IsMoveEnd = true;

                owner.Idle(false);
                return this;
			}
            // The next leg's time is measured between the two waypoints, not from the owner's
            // actual position.
            time = (paths[pathId - 1] - paths[pathId]).magnitude / owner.GetRunSpeed();
		}
        else
        {
            time -= Singleton<TimeManager>.I.DeltaTime3D;
        }

		return this;
	}

	public override void OnExit(IState next_state)
	{
	}
}
