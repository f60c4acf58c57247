using UnityEngine;

/// <summary>
/// The 3D field camera: it circles the point it looks at (the target character, or a fixed
/// position) on polar coordinates that ease toward endPolar, follows the character, pulls back
/// when a target is locked on, turns behind a moving character as the options say, shakes,
/// can be forced to another polar for a while, and zooms on a pinch.
/// </summary>
public class FieldCamera : MonoBehaviour
{
	public enum LookMode
	{
		PolarCenter,	// 回転の中心を見る
		LookTarget,		// 強制注視対象を見る
	}

	public static readonly float defaultZoomLerpTime = 0.3f;
	public static readonly float posLerpTime = 0.2f;
	public static readonly float nearWeaponZoomPower = 0.3f;
	public static readonly float farWeaponZoomPower = 0.6f;

	private const float pinchZoomPower = 0.02f;
	private const float pinchHoldTime = 0.2f;
	private const float hitAttractionLerpTime = 1.0f;
	private const float verticalAvoidanceSpeed = 60f;
	private const float maxVerticalAngle = 85f;

	public Polar endPolar = new Polar(10f, 55f, -20f);
	protected Polar lookPolar = new Polar(10f, 55f, -20f);

	public Vector3 lookPosition = Vector3.zero;
	public Vector3 lookPositionEnd = Vector3.zero;

	public float zoomLerpTime = defaultZoomLerpTime;
	public float endFovY = 60f;
	protected float fovYLerpTime = 0.1f;

	public float minDistance = 5f;
	public float maxDistance = 15f;

	public Vector2 obliqueness = Vector2.zero;

	public LookMode lookMode = LookMode.PolarCenter;
	public StageObject lookTarget;
	public bool isIgnoreShake;
	public bool isVerticalAvoidance = true;
	public bool isAutoZoomOutForTarget = true;
	public float zoomOutPower = nearWeaponZoomPower;
	public float hitAttractionDistance;

	protected Vector3 offset = Vector3.zero;

	private Polar forcedBackupPolar;
	private float forcedBackupZoomLerpTime;
	private Vector3 shakePower;
	private float shakeTime;
	private float shakeTimer;
	private float pinchTimer;

	public Character TargetCharacter { get; set; }
	public StageObject ForcedLookTarget { get; set; }
	public bool IsSlideValid { get; set; }
	public bool IsForced { get; private set; }
	public bool IsOnPinch { get { return pinchTimer > 0f; } }

	public FieldCamera()
	{
		IsSlideValid = true;
	}

	/// <summary>
	/// Sets the character to follow (or none), the polar it is seen at, the distance limits and the
	/// offset of the centre from the character, and puts the camera there at once.
	/// </summary>
	public void Init(Character target, float h, float v, float d, float minDistance, float maxDistance, Vector3 offset)
	{
		TargetCharacter = target;
		this.offset = offset;
		this.minDistance = minDistance;
		this.maxDistance = maxDistance;
		endPolar = new Polar(Mathf.Clamp(d, minDistance, maxDistance), v, h);
		lookPolar = endPolar.Clone() as Polar;
		lookPositionEnd = lookPosition = GetPolarCenterPos();
		IsForced = false;
		hitAttractionDistance = 0f;
		transform.position = lookPosition + GetPolarPos();
		LookAt(lookPosition);
	}

	public void ApplyFovY()
	{
		if (camera != null)
		{
			camera.fieldOfView = endFovY;
		}
	}

	/// <summary>
	/// Shakes the camera by up to power, fading out over time seconds; the shake option scales it.
	/// An ignored shake (isIgnoreShake) still happens when isForce is set.
	/// </summary>
	public void Shake(Vector3 power, float time, bool isForce = false)
	{
		if (isIgnoreShake && !isForce)
		{
			return;
		}
		float scale = 1f;
		if (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Config != null)
		{
			scale = (float)Singleton<GlobalDataManager>.I.m_Config.CameraShake / (float)(ConfigModel.Param.CameraShakeType.Max - 2);
		}
		if (scale <= 0f || time <= 0f)
		{
			return;
		}
		shakePower = power * scale;
		shakeTime = time;
		shakeTimer = time;
	}

	/// <summary>
	/// Moves the camera to polar over time seconds and holds it there until ReturnPolarFromForced.
	/// </summary>
	public void ForcedPolar(Polar polar, float time)
	{
		if (!IsForced)
		{
			forcedBackupPolar = endPolar.Clone() as Polar;
			forcedBackupZoomLerpTime = zoomLerpTime;
		}
		IsForced = true;
		endPolar = polar.Clone() as Polar;
		zoomLerpTime = time;
		if (time <= 0f)
		{
			lookPolar = endPolar.Clone() as Polar;
		}
	}

	/// <summary>
	/// Goes back to the polar held before ForcedPolar, over time seconds (0: at once).
	/// </summary>
	public void ReturnPolarFromForced(float time)
	{
		if (!IsForced)
		{
			return;
		}
		IsForced = false;
		endPolar = forcedBackupPolar;
		zoomLerpTime = forcedBackupZoomLerpTime;
		if (time <= 0f)
		{
			Polar current = GetCurrentModePolar();
			current.d = endPolar.d;
			current.v = endPolar.v;
			current.h = endPolar.h;
		}
	}

	/// <summary>
	/// The polar the camera is placed at now.
	/// </summary>
	public virtual Polar GetCurrentModePolar()
	{
		return lookPolar;
	}

	/// <summary>
	/// The camera's offset from the point it circles.
	/// </summary>
	public Vector3 GetPolarPos()
	{
		return GetCurrentModePolar().ToPosition();
	}

	/// <summary>
	/// The point the camera circles: the followed character (with the offset), else lookPositionEnd.
	/// </summary>
	protected virtual Vector3 GetPolarCenterPos()
	{
		if (TargetCharacter != null)
		{
			return TargetCharacter.transform.position + offset;
		}
		return lookPositionEnd;
	}

	protected virtual ConfigModel.Param.CameraRotateType GetCameraRotateType()
	{
		if (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Config != null)
		{
			return Singleton<GlobalDataManager>.I.m_Config.CameraRotate;
		}
		return ConfigModel.Param.CameraRotateType.None;
	}

	/// <summary>
	/// Turns the camera horizontally by omega degrees.
	/// </summary>
	protected virtual void RotateCameraH(float omega)
	{
		endPolar.h += omega;
	}

	protected virtual void OnEnable()
	{
		Gesture.onPinchE += OnPinch;
	}

	protected virtual void OnDisable()
	{
		Gesture.onPinchE -= OnPinch;
	}

	/// <summary>
	/// Pinching zooms between minDistance and maxDistance (not while the camera is forced).
	/// </summary>
	protected virtual void OnPinch(PinchInfo pi)
	{
		pinchTimer = pinchHoldTime;
		if (IsForced)
		{
			return;
		}
		endPolar.d = Mathf.Clamp(endPolar.d - pi.magnitude * pinchZoomPower, minDistance, maxDistance);
	}

	protected virtual void LateUpdate()
	{
		float dt = Time.deltaTime;
		if (pinchTimer > 0f)
		{
			pinchTimer -= dt;
		}

		// 中心位置
		lookPositionEnd = GetPolarCenterPos();
		if (IsSlideValid && TargetCharacter != null)
		{
			lookPositionEnd += GetSlideOffset();
		}
		lookPosition = Vector3.Lerp(lookPosition, lookPositionEnd, LerpRate(posLerpTime, dt));

		// 移動方向への自動回転
		ConfigModel.Param.CameraRotateType rotateType = GetCameraRotateType();
		if (!IsForced && rotateType != ConfigModel.Param.CameraRotateType.None && TargetCharacter != null
			&& TargetCharacter.MoveSpeed > 0f && TargetCharacter.MoveDirection.sqrMagnitude > 0f)
		{
			float yaw = TargetCharacter.transform.rotation.eulerAngles.y;
			float omega = Mathf.DeltaAngle(endPolar.h, yaw) * (float)rotateType * 0.5f;
			RotateCameraH(omega * dt);
		}

		// ズーム
		float distance = endPolar.d;
		if (!IsForced && isAutoZoomOutForTarget && lookTarget != null && TargetCharacter != null)
		{
			Vector3 toTarget = lookTarget.transform.position - TargetCharacter.transform.position;
			toTarget.y = 0f;
			distance = Mathf.Clamp(distance + toTarget.magnitude * zoomOutPower, minDistance, maxDistance);
		}
		hitAttractionDistance = Mathf.Lerp(hitAttractionDistance, 0f, LerpRate(hitAttractionLerpTime, dt));
		distance = Mathf.Max(1f, distance - hitAttractionDistance);

		Polar current = GetCurrentModePolar();
		float rate = LerpRate(zoomLerpTime, dt);
		current.d = Mathf.Lerp(current.d, distance, rate);
		current.v = Mathf.LerpAngle(current.v, endPolar.v, rate);
		current.h = Mathf.LerpAngle(current.h, endPolar.h, rate);

		// 地形に隠れる場合は上から見る
		if (isVerticalAvoidance)
		{
			Vector3 toCamera = GetPolarPos();
			int mask = 1 << LayerMask.NameToLayer("Stage");
			if (Physics.Raycast(lookPosition, toCamera.normalized, toCamera.magnitude, mask))
			{
				current.v = Mathf.Min(current.v + verticalAvoidanceSpeed * dt, maxVerticalAngle);
			}
		}

		// 揺れ
		Vector3 shake = Vector3.zero;
		if (shakeTimer > 0f)
		{
			shakeTimer -= dt;
			float fade = Mathf.Clamp01(shakeTimer / shakeTime);
			shake = new Vector3(
				Random.Range(-1f, 1f) * shakePower.x,
				Random.Range(-1f, 1f) * shakePower.y,
				Random.Range(-1f, 1f) * shakePower.z) * fade;
		}

		transform.position = lookPosition + GetPolarPos() + shake;
		if (lookMode == LookMode.LookTarget && ForcedLookTarget != null)
		{
			LookAt(ForcedLookTarget.GetCenterPosition());
		}
		else
		{
			LookAt(lookPosition + shake);
		}

		Camera cam = camera;
		if (cam != null)
		{
			cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, endFovY, fovYLerpTime);
			cam.ResetProjectionMatrix();
			SetObliqueness(cam, obliqueness.x, obliqueness.y);
		}
	}

	/// <summary>
	/// Shifts the projection so the view centre moves by x and y (in view units).
	/// </summary>
	protected void SetObliqueness(Camera cam, float x, float y)
	{
		Matrix4x4 mat = cam.projectionMatrix;
		mat[0, 2] = x;
		mat[1, 2] = y;
		cam.projectionMatrix = mat;
	}

	/// <summary>
	/// The camera slide option moves the centre ahead of a moving character.
	/// </summary>
	private Vector3 GetSlideOffset()
	{
		if (!Singleton<GlobalDataManager>.IsValid() || Singleton<GlobalDataManager>.I.m_Config == null)
		{
			return Vector3.zero;
		}
		float slide = (float)Singleton<GlobalDataManager>.I.m_Config.CameraSlide * 0.5f;
		Vector3 dir = TargetCharacter.MoveDirection;
		dir.y = 0f;
		if (TargetCharacter.MoveSpeed <= 0f || dir.sqrMagnitude <= 0f)
		{
			return Vector3.zero;
		}
		return dir.normalized * slide;
	}

	private void LookAt(Vector3 position)
	{
		Vector3 toCenter = position - transform.position;
		if (toCenter.sqrMagnitude > 0f)
		{
			transform.rotation = Quaternion.LookRotation(toCenter);
		}
	}

	private static float LerpRate(float time, float dt)
	{
		if (time <= 0f)
		{
			return 1f;
		}
		return Mathf.Clamp01(dt / time);
	}
}
