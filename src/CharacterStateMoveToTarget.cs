/*
 * Moves a character toward its target, either with Seeker and AIPath pathfinding components on the
 * owner or by turning it toward the target every frame. Start adds or removes those components.
 * When there is no target object, Start also creates a helper GameObject placed at the owner's
 * target position, which AIPath can follow. Update keeps that helper at the target position,
 * switches between walk and run by horizontal distance, and idles once this frame's step would
 * reach the target. OnExit removes the pathfinding components and destroys the helper. The
 * components are removed immediately when the next state is another pathfinding move of this
 * class.
 */
using UnityEngine;

/// <summary>
/// 目標地点まで移動するステート。
/// </summary>
public class CharacterStateMoveToTarget : CharacterState
{
	/// <summary>
	/// 経路探索用クラス。
	/// </summary>
	private Seeker seeker = null;

	/// <summary>
	/// 経路探索用クラス。
	/// </summary>
	private AIPath aip = null;

	/// <summary>
	/// Helper object placed at owner.GetTargetPosition(). It becomes the AIPath target when no
	/// target object exists, and Update moves it while no active target object is present.
	/// </summary>
	private GameObject positionTarget = null;

	/// <summary>
	/// 走り続けるかの判定。
	/// </summary>
	private bool isForcedRun;

	/// <summary>
	/// 最初に移動する位置。
	/// NULLの場合は自身の側、その先にターゲットがあるか単純に目標地点に移動する。
	/// </summary>
	private Vector3? targetPosition = null;

	/// <summary>
	/// 経路探索使用フラグ。
	/// </summary>
	private bool isUsePathFinding = true;

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="p"></param>
	public CharacterStateMoveToTarget(Character p) : base(p) { }

	/// <summary>
	/// IDを返却。
	/// </summary>
	/// <returns></returns>
	public override int GetID()
	{
		return (int)CharacterState.Tag.Walk;
	}

	/// <summary>
	/// 経路探索使用フラグ。
	/// </summary>
	public bool IsUsePathFinding
	{
		get { return isUsePathFinding; }
		set { isUsePathFinding = value; }
	}

	/// <summary>
	/// When true, Update always uses run speed and motion. When false, Update picks walk or run
	/// from the remaining distance.
	/// </summary>
	public bool IsForcedRun
	{
		get{return isForcedRun;}
		set{isForcedRun = value;}
	}

	/// <summary>
	/// Reads as Vector3.zero until a value is set. Setting it makes OnEnter copy the value onto the
	/// owner.
	/// </summary>
	public Vector3 TargetPosition
	{
		get { return targetPosition != null ? (Vector3)targetPosition : Vector3.zero; }
		set { targetPosition = value; }
	}

	public override void OnEnter(IState prev_state)
	{
		// The owner's target position is overridden only when a position was set on this state.
		// Otherwise the owner keeps its current one.
		if (targetPosition != null)
			owner.TargetPosition = TargetPosition;
	}

	/// <summary>
	/// 開始時に呼び出し。
	/// </summary>
	public override void Start()
	{
		// Cleared here and set back to true only when Update detects arrival.
		owner.IsMoveEnd = false;

		owner.PlayMotionWalk();

		if (isUsePathFinding)	// 経路探索を使う場合
		{
			// An existing component is reused before a new one is added, and it is re-enabled in
			// case it was left disabled.
			seeker = owner.gameObject.GetComponent<Seeker>();
			if (seeker == null)
				seeker = owner.gameObject.AddComponent<Seeker>();
			seeker.enabled = true;

			aip = owner.gameObject.GetComponent<AIPath>();
			if (aip == null)
				aip = owner.gameObject.AddComponent<AIPath>();
			aip.enabled = true;
		}
		else		// 経路探索を使わない場合
		{
			// もしステートのキャンセルがなかった場合を考えて、コンポーネントがあったら削除する。
			CleanupPathFinding(false);

			// An existing helper is reused. It is parented to the owner's parent so it shares the
			// owner's hierarchy space.
			if (positionTarget == null)
				positionTarget = new GameObject("TargetPosition");
			positionTarget.transform.parent = this.owner.myTransform.parent;
			positionTarget.transform.position = this.owner.GetTargetPosition();
		}

		// With a target object, AIPath homes on that object's weak point transform. Otherwise it
		// follows the helper object at the target position.
		if (aip != null)
		{
			if (owner.TargetObject != null)
			{
				aip.target = owner.TargetObject.GetWeakPointTransform();

			}
			else
			{
				// ターゲットが存在したい場合は位置を返すだけのオブジェクトを生成。
				positionTarget = new GameObject("TargetPosition");
				positionTarget.transform.parent = this.owner.myTransform.parent;
				positionTarget.transform.position = this.owner.GetTargetPosition();
				aip.target = this.positionTarget.transform;
			}
		}
	
		// Always starts at walk. Update promotes this to run when the target is farther than 2
		// units, and forced run overrides it right away.
		owner.MoveState = Character.MoveStateType.Walk;
		owner.ActingAction = Character.ActingActionMode.IsCancelable;

		if (isForcedRun)
			owner.MoveState = Character.MoveStateType.Run;
	}

	/// <summary>
	/// 更新。
	/// </summary>
	/// <returns>遷移先ステート。</returns>
	public override IState Update()
	{
		if (isUsePathFinding)	// 経路探索を使う場合
		{
			// While the pathfinding component or its target is missing, the owner is asked to idle
			// and this state is still returned.
			if (this.aip == null)		// 経路探索がセットされていなかったら待つ
			{
				owner.Idle(false);
				return this;
			}
			if (this.aip.target == null)	// 経路探索のターゲットがセットされていなかったら待つ
			{
				owner.Idle(false);
				return this;
			}
		}

		// Having no target object and having an inactive one are handled alike. The helper, if
		// any, is moved to the current target position; without a helper the owner idles.
		if (owner.TargetObject == null)	// 目標座標にターゲットがいるかチェック
		{
			// 目標座標に敵は居ない。
			if (positionTarget != null)
				positionTarget.transform.position = owner.GetTargetPosition();	// 座標のみを記録しているオブジェクトがあったらその座標に更新
			else
			{
				owner.Idle(false);
				return this;
			}
		}
		else if (!owner.TargetObject.gameObject.activeInHierarchy)
		{
			// 目標座標にいる敵が不可視の場合
			if (positionTarget != null)
				positionTarget.transform.position = owner.GetTargetPosition();	// 座標のみを記録しているオブジェクトがあったらその座標に更新
			else
			{
				owner.Idle(false);
				return this;
			}
		}

		// Height is zeroed below, so only horizontal distance affects the walk/run switch, the
		// arrival test and the facing.
		Vector3 ttpos = owner.GetTargetPosition();
		Vector3 distance = (ttpos - owner.myTransform.position);
		distance.y = 0;
		float sqrdistance = distance.sqrMagnitude;
		float speed = 0;

		if (isForcedRun)
		{
			speed = owner.GetRunSpeed();
			owner.MoveState = Character.MoveStateType.Run;
			owner.PlayMotionRun();
		}
		else
		{
			// 必要な速度を取得
			speed = owner.GetWalkSpeed();

			if (owner.MoveState == Character.MoveStateType.Walk)
			{
				// The comparison uses squared distance, so 4.0 means 2 units. At 3 units away, 9 >
				// 4 switches walk to run. At 1.5 units, 2.25 <= 4 switches back to walk.
				if (sqrdistance > 4.0f)
				{
					speed = owner.GetRunSpeed();
					owner.MoveState = Character.MoveStateType.Run;
					owner.PlayMotionRun();
				}
			}
			else
			{
				if (sqrdistance <= 4.0f)
				{
					speed = owner.GetWalkSpeed();
					owner.MoveState = Character.MoveStateType.Walk;
					owner.PlayMotionWalk();
				}
				else
				{
					speed = owner.GetRunSpeed();
				}
			}
		}

		// 移動すべき距離を計算
		float moveAmount = speed * Singleton<TimeManager>.I.DeltaTime3D;
		// Arrival is reached when this frame's step would reach or pass the target. At speed 6 and
		// DeltaTime3D 0.05, moveAmount is 0.3, so arrival triggers within 0.3 units (squared
		// 0.09).
		if (sqrdistance <= (moveAmount * moveAmount))
		{
			// ターゲットに当たった。
			owner.IsMoveEnd = true;
			speed = (float)Mathf.Sqrt(sqrdistance);
			owner.Idle(false);
			return this;
		}
		
		if (!isUsePathFinding)	// 経路探索を使わない場合回転
		{
			// Without pathfinding this state sets the rotation itself. Movement always follows the
			// owner's forward vector, so the path bends toward the target as the rotation catches
			// up.
			owner.TargetRotate = Util.LookRotation(distance);
		}
		else
		{
			// 経路探索してるときはキャラクター自身が回転してくれてるのでここで回転はしない
		}

		// 移動処理
		owner.MoveDirection = owner.myTransform.forward;
		owner.MoveSpeed = speed;

		return this;
	}

	/// <summary>
	/// 経路探索のコンポーネントを削除。
	/// </summary>
	/// <param name="is_immediate">即時かどうか。</param>
	public void CleanupPathFinding(bool is_immediate)
	{
		// Immediate destruction lets a following state of this class add fresh components in the
		// same frame, rather than finding ones still pending destruction.
		if (is_immediate)	// UnityObjectを即時に削除。
		{
			GameObject.DestroyImmediate(owner.gameObject.GetComponent<AIPath>());
			GameObject.DestroyImmediate(owner.gameObject.GetComponent<Seeker>());
		}
		else				// フレームの終わりに削除。
		{
			GameObject.Destroy(owner.gameObject.GetComponent<AIPath>());
			GameObject.Destroy(owner.gameObject.GetComponent<Seeker>());
		}

	}

	public override void OnExit(IState next_state)
	{
		// 次の状態も経路探索を使うこのステートだったら経路探索のコンポーネントを即時に削除する。
		// ターゲットを変更したとき用です。
		bool is_immediate = false;
		// Removal is immediate only when the next state is this class with pathfinding on. A null
		// or different next state removes the components at the end of the frame.
		if (next_state != null)
		{
			if (next_state.GetID() == this.GetID())
			{
				CharacterStateMoveToTarget state = next_state as CharacterStateMoveToTarget;
				if (state != null)
					is_immediate = state.IsUsePathFinding;
			}
		}

		// 経路探索コンポーネントを削除。
		CleanupPathFinding(is_immediate);

		// 目標地点にいつつをターゲットとして扱うための小クラスを削除。
		if (positionTarget != null)
		{
			// The helper is destroyed on every exit, so each Start that needs one creates it
			// again.
			GameObject.Destroy(positionTarget);
			positionTarget = null;
		}
		
	}
}
