/*
 * Drives the town camera, which orbits a look point using a Polar of distance d, vertical angle v
 * and horizontal angle h, and maps touch, swipe, drag and pinch gestures to panning a ground
 * target point or changing distance. SetupEditMode, SetupWalkMode and SetupCompleteMode switch the
 * mode, and each sets the field of view, polar targets, enable flags and, for edit and walk, clip
 * planes. In Edit and Complete modes the orbit center is dragEndPos and the reported polar is
 * editPolar; Walk defers both to FieldCamera. Gesture handlers are attached in OnEnable and
 * removed in OnDisable, and each returns early while TownManager regulates the camera. Apply
 * commits the adjusted endPolar and drag point back into editPolar and the look position.
 */
using UnityEngine;

public class TownCamera : FieldCamera
{
	public enum ControlMode
	{
		Edit = 0,
		Walk,
		Complete,
		Max,
	}

	public enum MoveMode
	{
		Idle = 0,
		MoveHorizontal,
		ZoomInOut,
		Walking,
		Max,
	}

	/// <summary>
	/// Selects the horizontal angle limits and whether GetPolarCenterPos and GetCurrentModePolar
	/// use this class's values or the base class's.
	/// </summary>
	public ControlMode controlMode;
	/// <summary>
	/// Touch state driven by the gesture handlers; OnSwiping pans only while this is
	/// MoveHorizontal.
	/// </summary>
	public MoveMode moveMode;

	public static readonly float defaultDistance = 100f;
	public static readonly float kMinDistance = 50f;
	public static readonly float kMaxDistance = 400f;
	public static readonly float defaultFoV = 20.0f;
	public static readonly float defaultRotationV = 50.0f;
	public static readonly float defaultRotationH = 45.0f;
	/// <summary>
	/// Edit mode clamps h to 15..75; other modes use the 20..70 walk range below.
	/// </summary>
	public static readonly float minRotationH = 15.0f;
	public static readonly float maxRotationH = 75.0f;
	public static readonly float minWalkRotationH = 20.0f;
	public static readonly float maxWalkRotationH = 70.0f;

	public Polar EditPolar
	{
		get { return this.editPolar; }
		set { this.editPolar = value; }
	}

	public bool IsEnableWalk{ get; set; }
	public bool IsEnableMove{ get; set; }
	public bool IsEnableZoom{ get; set; }
	public bool IsEnableComplete{ get; set; }

	/// <summary>
	/// Screen point the next swipe pan starts from; OnSwiping pans from it to the new end point and
	/// then stores that end point.
	/// </summary>
	public Vector2 keepPosition = Vector2.zero;
	/// <summary>
	/// -1 means no swipe has been seen since the last touch down, so the next swipe event only
	/// records its index.
	/// </summary>
	public int swipeIndex = -1;
	/// <summary>
	/// Committed edit camera: Apply copies endPolar into it, and SetupEditMode restores the
	/// distance from it.
	/// </summary>
	private Polar editPolar = new Polar();
	private Vector2 keepSwipeVec = new Vector2();

	private Building targetBuilding;
	public Vector3 DragEndPos
	{
		get{ return this.dragEndPos; }
		set{ this.dragEndPos = value; }
	}
	/// <summary>
	/// World-space pan target and orbit center in Edit and Complete modes; MoveAtDrag moves it, and
	/// Update or GetPolarCenterPos overwrite it while a building or character is followed.
	/// </summary>
	private Vector3 dragEndPos = Vector3.zero;

	public bool IsPolarDirect{ get; set; }



	public void Awake()
	{
		IsPolarDirect = false;
		IsEnableMove = true;
		IsEnableZoom = true;
		IsEnableWalk = false;
	}

	///<summary>
	///　処理開始.
	///</summary>
	void Start() {
		SetDefault();
	}

	void Update() {
		// While a building is followed, its position replaces any drag result every frame.
		if (null != targetBuilding)
			dragEndPos = targetBuilding.transform.position;
	}

	/// <summary>
	/// 初期値に戻す.
	/// </summary>
	public void SetDefault()
	{
		endFovY = defaultFoV;
		ApplyFovY();

		endPolar = new Polar(defaultDistance, defaultRotationV, defaultRotationH);
		// editPolar starts from the same default values as endPolar.
		this.editPolar = this.endPolar.Clone() as Polar;
	}

	protected override void LateUpdate()
	{
		// When IsPolarDirect is set, the base update is skipped and the camera is placed at once
		// from the current mode polar.
		if (IsPolarDirect == false)
		{
			// 制御関係.
			base.LateUpdate();
			// デバッグ.
			SetCameraClipPlane(CameraManager.I.CameraDist);
		}
		else
		{
	        //ここでは位置と向きを決定する便利関数.
			CameraManager.I.CameraDist = GetCurrentModePolar().d;
			// The camera sits at the look position plus the offset from GetPolarPos.
			transform.position = this.lookPosition + GetPolarPos();

			Vector3 toCenter = this.lookPosition - transform.position;
			// A zero-length direction is skipped because no rotation can be derived when the
			// camera coincides with the look point.
			if ( toCenter.sqrMagnitude > 0.0f )
			{
				transform.rotation = Util.LookRotation( toCenter );
			}

		    // The field of view eases toward endFovY by the fraction fovYLerpTime each frame
		    // instead of jumping.
		    camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, endFovY, fovYLerpTime);

		//変更後の視野角を設定。
	        //カメラパースのズレを考慮したProjectionMatrixの計算結果。
	        camera.ResetProjectionMatrix();
	        //斜投影変換。デフォルトではうまく投影されない場合がある。
	        SetObliqueness(camera, obliqueness.x, obliqueness.y);

			// デバッグ.
			SetCameraClipPlane(CameraManager.I.CameraDist);
		}
	}



	/// <summary>
	/// カメラのクリップ距離を設定.
	/// </summary>
	private void SetCameraClipPlane(float distance)
	{
		// Example: distance 100 gives far 2000 and near -700, clamped up to 3; distance 400 gives
		// far 8000, capped at 3000. Near only rises above 3 for distances above 803.
		camera.farClipPlane  = distance * 20f;
		camera.farClipPlane  = ( 3000 < camera.farClipPlane ) ? 3000f : camera.farClipPlane;
		camera.nearClipPlane = distance  - 800f;
		camera.nearClipPlane = ( 3f > camera.nearClipPlane ) ? 3f : camera.nearClipPlane;
	}



	protected override void OnEnable()
	{
		base.OnEnable();

		Gesture.onTouchE += OnTouch;
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onTouchUpE += OnTouchUp;
		Gesture.onSwipingE += OnSwiping;
		// Swipe end uses the same handler, so the last movement of a swipe is still applied.
		Gesture.onSwipeEndE += OnSwiping;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Gesture.onTouchE -= OnTouch;
		Gesture.onTouchDownE -= OnTouchDown;
		Gesture.onTouchUpE -= OnTouchUp;
		Gesture.onSwipingE -= OnSwiping;
		Gesture.onSwipeEndE -= OnSwiping;
	}



	/// <summary>
	/// Switches between pan and zoom as the finger count changes during a gesture; going back to
	/// pan resets swipeIndex so the next swipe re-syncs before moving.
	/// </summary>
	void OnTouch(Vector2 pos)
	{
		if (TownManager.I.IsRegulateCamera)
		{
			return;
		}

		if (moveMode == MoveMode.ZoomInOut)
		{
			if (Input.touchCount == 1)
			{
				keepPosition = pos;
				moveMode = MoveMode.MoveHorizontal;
				swipeIndex = -1;
			}
		}
		else if (moveMode == MoveMode.MoveHorizontal)
		{
			if (Input.touchCount == 2)
			{
				moveMode = MoveMode.ZoomInOut;
			}
		}
	}

	void OnTouchUp(Vector2 pos)
	{
		if (TownManager.I.IsRegulateCamera)
		{
			return;
		}

		// Only lifting the last finger returns to Idle.
		if (Input.touchCount == 0)
		{
			moveMode = MoveMode.Idle;
		}
	}

	void OnTouchDown(Vector2 pos)
	{
		if (TownManager.I.IsRegulateCamera)
		{
			return;
		}

		// One finger starts a pan from this point; two or more start a zoom.
		if (Input.touchCount == 1)
		{
			keepPosition = pos;
			moveMode = MoveMode.MoveHorizontal;
			swipeIndex = -1;
		}
		else if (Input.touchCount > 1)
		{
			moveMode = MoveMode.ZoomInOut;
			keepSwipeVec = pos;
		}
	}

	public void OnSwiping(SwipeInfo sw)
	{
		if (TownManager.I.IsRegulateCamera)
		{
			return;
		}

		if (moveMode != MoveMode.MoveHorizontal)
		{
			return;
		}

		// The first event of a new swipe index is consumed without moving the camera.
		if (this.swipeIndex != sw.index)
		{
			this.swipeIndex = sw.index;
			return;
		}

		// Builds a 16x16 square centered on the swipe start; when TownManager.IsInside reports the
		// end point inside it, the swipe is treated as too small to pan.
		Rect swipeRect = new Rect(sw.startPoint.x - 8.0f, sw.startPoint.y - 8.0f, 16f, 16f);
		Rect touchRect = new Rect(sw.endPoint.x, sw.endPoint.y, 0.1f, 0.1f);
		if (TownManager.IsInside(swipeRect, touchRect))
		{
			return;
		}

		MoveAtDrag(this.keepPosition, sw.endPoint);

		this.keepPosition = sw.endPoint;
	}

	public void OnDragging(DragInfo dg)
	{
		if (TownManager.I.IsRegulateCamera)
		{
			return;
		}

		// Only the first drag index pans, moving from pos to pos plus delta.
		if (dg.index == 0)
		{
			MoveAtDrag(dg.pos, (dg.pos + dg.delta));
		}
	}

	protected override void OnPinch(PinchInfo pi)
	{
		if (TownManager.I.IsRegulateCamera)
		{
			return;
		}

		// Walk mode hands the pinch to the base class; other modes change the orbit distance.
		if (IsEnableWalk == true)
		{
			base.OnPinch(pi);
		}
		else
		{
			ZoomInOut(pi.magnitude);
		}
	}



	protected override ConfigModel.Param.CameraRotateType GetCameraRotateType()
	{
		return ConfigModel.Param.CameraRotateType.None;
	}

	/// <summary>
	/// カメラ水平制御の値制限 最小.
	/// </summary>
	float GetMinRotateCameraH()
	{
		if (controlMode == ControlMode.Edit)
		{
			return TownCamera.minRotationH;
		}
		else
		{
			return TownCamera.minWalkRotationH;
		}
	}

	/// <summary>
	/// カメラ水平制御の値制限 最大.
	/// </summary>
	float GetMaxRotateCameraH()
	{
		if (controlMode == ControlMode.Edit)
		{
			return TownCamera.maxRotationH;
		}
		else
		{
			return TownCamera.maxWalkRotationH;
		}
	}

	protected override void RotateCameraH(float omega )
	{
		if (TownManager.I.IsRegulateCamera)
		{
			return;
		}

		base.RotateCameraH( omega );
		// The base rotation may leave h anywhere, so it is clamped afterwards to the current
		// mode's range.
		endPolar.h = Mathf.Clamp( endPolar.h, this.GetMinRotateCameraH(), this.GetMaxRotateCameraH() );
		return;
	}

	public void SetRotateH( float h )
	{
		endPolar.h = Mathf.Clamp( h, this.GetMinRotateCameraH(), this.GetMaxRotateCameraH() );
		return;
	}



	public void SetDistance(float d)
	{
		// SetupEditMode sets these limits to 50..400.
		endPolar.d = Mathf.Clamp(d, minDistance, maxDistance);
	}



	public void MoveAtDrag(Vector2 start_pos_2d, Vector2 end_pos_2d)
	{
		if (IsEnableMove == false)
		{
			return;
		}

		if (TownManager.I.IsRegulateCamera)
		{
			return;
		}

		// Unless the UI is regulated, touches over a hovered UI object or a UI collider hit are
		// ignored.
		if (TownManager.I.IsRegulateUI == false)
		{
			if (null != UICamera.hoveredObject)
			{
				return;
			}
			if (null != UICamera.lastHit.collider)
			{
				return;
			}
		}

		Rect fieldRect = TownManager.I.GetFieldRect();

		// 目標地点計算.
		Vector3 startPosition = Vector3.zero;
		Vector3 endPosition = Vector3.zero;
		Vector3 movePosition = Vector3.zero;

		// Both screen points are raycast onto the Stage layer; if either misses, dragEndPos is
		// left unchanged.
		if (CameraManager.I.Get3DHitPositionAtRayCastfromScreen(start_pos_2d, ref startPosition, 1 << LayerMask.NameToLayer("Stage")) &&
			CameraManager.I.Get3DHitPositionAtRayCastfromScreen(end_pos_2d, ref endPosition, 1 << LayerMask.NameToLayer("Stage")))
		{
			endPosition -= startPosition;
			// Subtracting the world delta moves the target opposite to the finger, so the ground
			// follows the drag. Example: dragEndPos (10,0,10), start hit (0,0,0), end hit (3,0,0)
			// gives (7,0,10).
			movePosition = this.dragEndPos - endPosition;
			// x is clamped to the field rectangle's x range and z to its y range.
			if (fieldRect.xMin > movePosition.x)
			{
				movePosition.x = fieldRect.xMin;
			}
			if (fieldRect.yMin > movePosition.z)
			{
				movePosition.z = fieldRect.yMin;
			}
			if (fieldRect.xMax < movePosition.x)
			{
				movePosition.x = fieldRect.xMax;
			}
			if (fieldRect.yMax < movePosition.z)
			{
				movePosition.z = fieldRect.yMax;
			}

			this.dragEndPos = movePosition;
		}
	}



	/// <summary>
	/// カメラズーム.
	/// </summary>
	void ZoomInOut(float direction)
	{
		if (IsEnableZoom == false)
		{
			return;
		}

		if (TownManager.I.IsRegulateCamera)
		{
			return;
		}

		if (TownManager.I.IsRegulateUI == false)
		{
			if (null != UICamera.hoveredObject)
			{
				return;
			}

			if (null != UICamera.lastHit.collider)
			{
				return;
			}
		}

		const float zoomPower = 14f;
		// Example: magnitude 1 times 14 with a DeltaTime3D of 0.05 adds 0.7 to the distance, which
		// SetDistance then clamps.
		direction *= zoomPower;

		SetDistance(this.endPolar.d + direction * TimeManager.I.DeltaTime3D);
	}

	#region Mode




	/// <summary>
	/// 街モードセットアップ.
	/// </summary>
	public void SetupEditMode(Vector3 lookat_pos)
	{
		// Resets the angles to their defaults but keeps the distance from editPolar.
		this.controlMode = ControlMode.Edit;
		this.lookTarget = null;
		this.TargetCharacter = null;
		this.targetBuilding = null;
		this.zoomLerpTime = TownCamera.defaultZoomLerpTime;

		this.lookPosition = lookPositionEnd = lookat_pos;

		// FOV.
		this.endFovY = TownCamera.defaultFoV;
		// 値は初期値へ戻す.
		// だけど keep 値は保持したい.
		this.endPolar.v = defaultRotationV;
		this.endPolar.h = defaultRotationH;
		// 制約は解除する.
		this.minDistance = TownCamera.kMinDistance;
		this.maxDistance = TownCamera.kMaxDistance;
		// 距離はキープする.
		this.endPolar.d = this.editPolar.d;

		this.IsEnableMove  = true;
		this.IsEnableZoom  = true;
		this.IsEnableWalk  = false;

		this.SetCameraClipPlane(this.endPolar.d);
	}



	public void SetupWalkMode(Character target_character)
	{
		this.controlMode = ControlMode.Walk;
		this.targetBuilding = null;
		this.zoomLerpTime = TownCamera.defaultZoomLerpTime;

		// Init receives the stored edit horizontal angle together with fixed values.
		Init(target_character, this.editPolar.h, 53f, 7.05f, 4.7f, 9.4f, Vector3.zero);
		// FOV.
		this.endFovY = 60.0f;

		this.IsEnableMove  = false;
		this.IsEnableZoom  = false;
		this.IsEnableWalk  = true;
		this.IsEnableComplete = false;

		// Walk mode sizes the clip planes from lookPolar's distance rather than endPolar's.
		this.SetCameraClipPlane(this.lookPolar.d);
	}



	public void SetupCompleteMode(Building target)
	{
		this.controlMode = ControlMode.Complete;
		this.lookTarget = null;
		this.TargetCharacter = null;
		this.targetBuilding = target;
		this.zoomLerpTime = TownCamera.posLerpTime;
		// target must be non-null, as its model position is read here to start the orbit center on
		// the building.
		this.dragEndPos = targetBuilding.ModelObject.transform.position;

		// FOV.
		this.endFovY = TownCamera.defaultFoV;
		// 値は初期値へ戻す.
		this.endPolar.d = TownCamera.defaultDistance;
		this.endPolar.v = defaultRotationV;
		this.endPolar.h = defaultRotationH;
	}
	#endregion Mode

	/// <summary>
	/// 回転の中心位置を取得する.
	/// </summary>
	protected override Vector3 GetPolarCenterPos()
	{
		if (null != TargetCharacter)
		{
			// A followed character sets the center 0.4 units above its position, overwriting any
			// drag result.
			dragEndPos = Vector3.up * 0.4f + TargetCharacter.transform.position;
		}

		if ( ( controlMode == ControlMode.Edit ) || controlMode == ControlMode.Complete )
		{
			return dragEndPos;
		}
		else
		{
			return base.GetPolarCenterPos();
		}
	}

	/// <summary>
	/// モードに応じたカメラ情報を取得する.
	/// </summary>
	public override Polar GetCurrentModePolar()
	{
		if ( ( controlMode == ControlMode.Edit ) || controlMode == ControlMode.Complete )
		{
			return this.editPolar;
		}
		else
		{
			return base.GetCurrentModePolar();
		}
	}



	/// <summary>
	/// 編集序位置を調整結果で上書き.
	/// </summary>
	public void Apply()
	{
		// Commits the adjusted angles and distance so later mode switches and GetCurrentModePolar
		// use them.
		this.editPolar.d = this.endPolar.d;
		this.editPolar.h = this.endPolar.h;
		this.editPolar.v = this.endPolar.v;

		this.lookPositionEnd = this.DragEndPos;
		// lookPosition is set together with lookPositionEnd, so the look point jumps to the drag
		// point without easing.
		this.lookPosition = this.lookPositionEnd;

		this.ApplyFovY();
	}


}
