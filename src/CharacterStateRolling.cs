using UnityEngine;


/// <summary>
/// ローリングするステート。
/// </summary>
public class CharacterStateRolling : CharacterState
{
	/// <summary>
	/// ローリング時間。
	/// </summary>
	float rollingTime;

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="p"></param>
	public CharacterStateRolling(Character p) : base(p) { }

	/// <summary>
	/// IDを返却。
	/// </summary>
	/// <returns></returns>
	public override int GetID()
	{
		return (int)CharacterState.Tag.Rolling;
	}

	/// <summary>
	/// 開始時に呼び出し。
	/// </summary>
    public override void Start()
    {
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 10f;		// ダミーキャラ対策
		owner.PlayMotionRolling();
    }

    /// <summary>
    /// 更新。
    /// </summary>
    /// <returns>遷移先ステート。</returns>
    public override IState Update()
    {
		if (rollingTime < 0.1f)
		{
			rollingTime += Singleton<TimeManager>.I.DeltaTime3D;
		}
		else
		{
			owner.Idle(false);
		}
        return this;
    }

    public override void OnExit(IState next_state)
    {
    }
}
