using UnityEngine;


public class CharacterStateSkillWaiting : CharacterState
{
	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="p"></param>
	public CharacterStateSkillWaiting(Character p) : base(p) { }

	/// <summary>
	/// IDを返却。
	/// </summary>
	/// <returns></returns>
	public override int GetID()
	{
		return (int)CharacterState.Tag.SkillWaiting;
	}

	/// <summary>
	/// 開始時に呼び出し。
	/// </summary>
	public override void Start()
	{
		owner.PlayMotionSkillWaiting();
	}

	/// <summary>
	/// 更新。
	/// </summary>
	/// <returns>遷移先ステート。</returns>
	public override IState Update()
	{
		return this;
	}

	public override void OnExit(IState next_state)
	{
	}
}
