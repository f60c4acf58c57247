using UnityEngine;

/// <summary>
/// #703 #706
/// ボスに負けた後のローリング待機
/// </summary>
public class KingCrabStateKnockDown : CharacterState
{
	float timer = 0f;

	Monster_2000 kcrab;
	
	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="p"></param>
	public KingCrabStateKnockDown(Character p) : base(p) { }
	
	/// <summary>
	/// ID取得。
	/// </summary>
	/// <returns></returns>
	public override int GetID()
	{
		return (int)Tag.KnockDown;
	}
	
	/// <summary>
	/// 開始時に呼び出し。
	/// </summary>
	public override void Start()
	{
		owner.MoveSpeed = 0f;
		owner.animation.cullingType = AnimationCullingType.AlwaysAnimate;
		kcrab = (Monster_2000)owner;
		kcrab.PlayMotionKnockDown();
		owner.ActingAction = Character.ActingActionMode.Normal;
	}
	
	/// <summary>
	/// 更新。
	/// </summary>
	/// <returns>遷移先ステート。</returns>
	public override IState Update()
	{
		timer += Singleton<TimeManager>.I.DeltaTime3D;

		if (timer > 1f)
		{
			if (!owner.animation.isPlaying)
			{
				owner.Idle(false);
			}
		}
		return this;
	}
	
	/// <summary>
	/// 終了の際に呼び出し。
	/// </summary>
	/// <param name="next_state">次のステート。</param>
	public override void OnExit(IState next_state)
	{
		owner.animation.cullingType = AnimationCullingType.BasedOnRenderers;
	}
}
