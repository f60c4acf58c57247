/*
 * Handles a character held by another object. On entry it shrinks the character to zero scale,
 * notifies the holder through OnCatchTarget, stops movement, and for a user-controlled character
 * disables the controller and input. OnExit restores scale to one, calls OnReleaseTarget, and
 * re-enables the controller and input.
 */
using UnityEngine;

/// <summary>
/// 捕食されているステート。
/// </summary>
public class CharacterStatePredation : CharacterState
{
	/// <summary>
	/// Must be assigned before entry. OnEnter and OnExit call it only when it is not null.
	/// </summary>
	private ICatchable preyingObject;

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="p"></param>
	public CharacterStatePredation(Character p) : base(p) { }

	public ICatchable PreyingObject
	{
		get { return this.preyingObject; }
		set { this.preyingObject = value; }
	}

	/// <summary>
	/// ID取得。
	/// </summary>
	/// <returns></returns>
	public override int GetID()
	{
		return (int)Tag.PreyingByOthers;
	}

	public override void OnEnter(IState prev_state)
	{
		owner.ActingAction = Character.ActingActionMode.Normal;
        // Zero scale hides the owner while it is held.
        owner.myTransform.localScale = Vector3.zero;

		if (this.PreyingObject != null)
			this.PreyingObject.OnCatchTarget(owner);
	}

	/// <summary>
	/// 開始時に呼び出し。
	/// </summary>
	public override void Start()
	{
		owner.ActingAction = Character.ActingActionMode.Normal;

		// 動きを止める
		owner.MoveSpeed = 0;

		// ユーザーの場合は入力を受け付けないように。
		UserController uc = owner.controller as UserController;
		// Only a UserController owner is affected. The virtual stick, its move circle and the
		// skill display are hidden as well.
		if (null != uc)
		{
			uc.NormalAttackIndex = 0;

			// ローリング無効
			uc.IsInvokeNextRolling = false;

			// 動作停止
			uc.enabled = false;

			// 入力無効化
			Singleton<InGameManager>.I.IsValidOperation = false;
			Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
			Singleton<InGameManager>.I.virtualStick.OnTouchUpArrowAction();
			Singleton<InGameManager>.I.virtualStick.HideMoveCircleForced();
			Singleton<InGameManager>.I.virtualStick.powerController.SetSkillVisible(false);
		}
	}

	public override void OnExit(IState next_state)
	{
        // Scale is reset to one, not to any earlier value.
        owner.myTransform.localScale = Vector3.one;
		owner.ActingAction = Character.ActingActionMode.None;

		if (this.PreyingObject != null)
			this.PreyingObject.OnReleaseTarget(owner);

		// ユーザーの場合は操作を再開する
		UserController uc = owner.controller as UserController;
		// Only the controller and IsValidOperation are restored here. The stick display and skill
		// visibility hidden in Start are not.
		if (null != uc)
		{
			// 動作再開
			uc.enabled = true;
			// 入力受付開始
			Singleton<InGameManager>.I.IsValidOperation = true;
		}
	}
}
