using UnityEngine;

/// <summary>
/// ジャンプ。
/// </summary>
public class JaggerStateJump : CharacterState
{
	/// <summary>
	/// ステップ。
	/// </summary>
	private enum Step
	{
		Charge,	// チャージ
		Jump,	// ジャンプ
		Stop,	// ピタッと止まるね
	}

	/// <summary>
	/// 現在の段階。
	/// </summary>
	private Step step;

	/// <summary>
	/// 経過時間。
	/// </summary>
	[HideInInspector] public float time;

	/// <summary>
	/// 開始位置。
	/// </summary>
	private Vector3 startPosition;

	/// <summary>
	/// 終了位置。
	/// </summary>
	private Vector3 endPosition;

	/// <summary>
	/// 回転するかどうか。
	/// </summary>
	private bool isRotate;

	/// <summary>
	/// 到達先の方向。
	/// </summary>
	public enum TargetDirection
	{
		Front,
		Back,
		Left,
		Right,
	}

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="p"></param>
	public JaggerStateJump(Character p) : base(p) { }

	/// <summary>
	/// ID取得。
	/// </summary>
	/// <returns></returns>
	public override int GetID()
	{
		return (int)CharacterState.Tag.Jump;
	}

	/// <summary>
	/// 目的地を取得。
	/// </summary>
	public Vector3 TargetPosition
	{
		get { return endPosition; }
	}

	/// <summary>
	/// 回転されるかどうか。
	/// </summary>
	public bool IsRotate
	{
		get { return isRotate; }
	}

	/// <summary>
	/// セットアップ。
	/// </summary>
	/// <param name="targetPosition">目標。</param>
	/// <param name="isRotate">回転するか。</param>
	public void Setup(Vector3 targetPosition, bool isRotate)
	{
		endPosition = targetPosition;
		this.isRotate = isRotate;
	}

	/// <summary>
	/// 開始時に呼び出し。
	/// </summary>
	public override void Start()
	{
		base.Start();

		startPosition = owner.myTransform.position;

		owner.ActingAction = Character.ActingActionMode.Normal;

		owner.animation.Stop();
		this.owner.PlayAnime("anm_11000005");

		step = Step.Charge;
		time = 0.0f;
	}

	/// <summary>
	/// 更新。
	/// </summary>
	/// <returns>遷移先ステート。</returns>
	public override IState Update()
	{
		switch (step)
		{
			case Step.Charge:
				if (time >= 0.25f)
				{
					if(isRotate)
					{
						owner.TargetRotate = Util.LookRotation(this.endPosition - this.owner.myTransform.position);
					}

					Vector3 direction = endPosition - startPosition;

					owner.MoveDirection = direction.normalized;
					owner.MoveSpeed = direction.magnitude / 0.3f;

					step = Step.Jump;
					time = 0.0f;
				}
				break;

			case Step.Jump:
				if (Vector3.Dot(owner.MoveDirection, (endPosition - owner.myTransform.position).normalized) <= 0.0f || time >= 0.3f)
				{
					owner.MoveSpeed = 0;

					time = 0.0f;

					step = Step.Stop;
				}
				break;
			
			case Step.Stop:
				if (time >= 0.25f)
				{
					owner.Idle(false);
				}
				break;
		}

		time += Singleton<TimeManager>.I.DeltaTime3D;

		return this;
	}

	/// <summary>
	/// 終了時に呼び出し。
	/// </summary>
	/// <param name="next_state">次のステート。</param>
	public override void OnExit(IState next_state)
	{
		owner.ActingAction = Character.ActingActionMode.None;
	}
}
