/*
 * Stops the character and turns it toward a preset rotation. It idles once the owner's rotation is
 * within margin degrees of that rotation. When IsStopWhenLookToTarget is set, it also idles once
 * the forward vector points within margin of the target object.
 */
using UnityEngine;

/// <summary>
/// 回転ステート。
/// </summary>
public class CharacterStateRotate : CharacterState
{
	/// <summary>
	/// 目標の向きを向いたときに終了するか。
	/// </summary>
	private bool isStopWhenLookToTarget = false;

	/// <summary>
	/// Copied to the owner only in Start, so setting it later does not change the current turn.
	/// </summary>
	private Quaternion targetRotate = Quaternion.identity;

	/// <summary>
	/// 回転を終了する角度の誤差。
	/// デフォルトは10度。
	/// </summary>
	private float margin = 10.0f;

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="p"></param>
	public CharacterStateRotate(Character p) : base(p) { }

	/// <summary>
	/// ID取得。
	/// </summary>
	/// <returns></returns>
	public override int GetID()
	{
		return (int)CharacterState.Tag.Rotate;
	}
	
	public Quaternion TargetRotate
	{
		get{return targetRotate;}
		set{targetRotate = value;}
	}

	public bool IsStopWhenLookToTarget
	{
		get{return isStopWhenLookToTarget;}
		set{isStopWhenLookToTarget = value;}
	}

	/// <summary>
	/// 回転を終了する角度の誤差。
	/// </summary>
	public float Margin
	{
		get { return margin; }
		set { margin = value; }
	}
	
	/// <summary>
	/// 開始時に呼び出し。
	/// </summary>
	public override void Start()
	{
		owner.ActingAction = Character.ActingActionMode.None;
		
		// 動きを止める
		owner.MoveState = Character.MoveStateType.Stop;
		// Speed is zeroed so the owner turns in place.
		owner.MoveSpeed = 0;

		owner.TargetRotate = TargetRotate;
	}
	
	/// <summary>
	/// 更新。
	/// </summary>
	/// <returns>遷移先ステート。</returns>
	public override IState Update()
	{
		// 自分と目的方向との角度が指定角度未満になったら終了
		if (Mathf.Abs(Quaternion.Angle(owner.myTransform.rotation, owner.TargetRotate)) < margin)
		{
			// With the default margin of 10, a remaining difference of 9 degrees ends the turn.
			owner.Idle(false);
		}

		if (isStopWhenLookToTarget)
		{
			if (owner.TargetObject != null)
			{
				// This angle uses the full 3D direction, so the target's height difference counts
				// toward the margin.
				Vector3 dir = owner.TargetObject.myTransform.position - owner.myTransform.position;
				
				if (Mathf.Abs(Vector3.Angle(owner.myTransform.forward, dir)) < margin)
				{
					owner.Idle(false);
				}
			}
		}

		// Idle is only requested here; this state is still returned.
		return this;
	}

	/// <summary>
	/// 終了時に呼び出し。
	/// </summary>
	public override void OnExit(IState next_state)
	{
	}
}
