/*
 * Holds the character still in the stun idle motion until elapsedTime counts down to zero, then
 * idles. Entry clears the current attack. elapsedTime must be set before the state starts, and a
 * value of zero or less ends the state on the first Update.
 */
using UnityEngine;


public class JaggerStateIdleTired : CharacterState
{
	/// <summary>
	/// 経過時間。
	/// </summary>
	[HideInInspector] public float elapsedTime;

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="p"></param>
	public JaggerStateIdleTired(Character p) : base(p) { }

	/// <summary>
	/// ID取得。
	/// </summary>
	/// <returns></returns>
	public override int GetID()
	{
		return (int)Tag.IdleTired;
	}

	public override void OnEnter(IState prev_state)
	{
		// Any attack in progress is dropped when this state is entered.
		owner.currentAttack = null;
		owner.ActingAction = Character.ActingActionMode.Normal;
		
	}

    /// <summary>
    /// 開始時に呼び出し。
    /// </summary>
    public override void Start()
    {
		owner.ActingAction = Character.ActingActionMode.Normal;

		// 動きを止める
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0;

		owner.PlayMotionIdleStun();
    }

    /// <summary>
    /// 更新。
    /// </summary>
    /// <returns>遷移先ステート。</returns>
    public override IState Update()
    {
		// Although named elapsed, the value counts down as a remaining time. A value of 3 idles
		// after about 3 seconds of DeltaTime3D.
		elapsedTime -= Singleton<TimeManager>.I.DeltaTime3D;
		if ( elapsedTime <= 0f )
		{
			owner.Idle(false);
		}
        return this;
    }

    public override void OnExit(IState next_state)
    {
    }
}
