/*
 * Each frame, places this sprite over a target that may be seen by a different camera. It projects
 * the target's position to screen space through the target's camera, then back to world space
 * through this object's camera.
 */
using UnityEngine;

public class UI_Finger : MonoBehaviour 
{
	public int Depth {
		get {
			return m_SpriteFinger.depth;
		}
		set {
			m_SpriteFinger.depth = value;
		}
	}

	[SerializeField]
	private GameObject m_FingerTweenTarget;
	[SerializeField]
	private UISprite m_SpriteFinger;

	// 制約条件
	// Target（GameObject,Worldなもの）に２次元上で追従する
	// wwhen target is destroyed : if m_IsAutoDestroy is true, destroy to this gameobject.
	public bool m_IsAutoDestroy = false;
	public GameObject m_ConstTarget = null;

	public Vector3 m_ConstOffset = Vector3.zero;
	public Vector3 m_ConstPrevOffset = Vector3.zero;
	public Camera m_ConstTargetCamera = null;
	public Camera m_MyCamera = null;

	void OnEnable()
	{
	}

	void Start()
	{
		if( transform.parent != null ) {
			// Adopts the parent's layer so the camera search matches this object's layer.
			gameObject.layer = transform.parent.gameObject.layer;
		}
		UpdateCconstraint();
	}

	void Update()
	{
		UpdateCconstraint();
	}

	private void UpdateCconstraint()
	{
		// ターゲット無しならDestroy(Auto)
		if( m_ConstTarget == null ) {
			if( m_IsAutoDestroy ) {
				Destroy( gameObject );
			}

			return;
		}

		// カメラ設定
		if( m_ConstTargetCamera == null || m_MyCamera == null ) {
			Camera[] cams = FindObjectsOfType<Camera>();
			if( cams != null && cams.Length > 0 ) {
				foreach( var cam in cams) {
					// The first camera in FindObjectsOfType order whose culling mask includes the
					// layer is cached; the search repeats only while one is still missing.
					if( m_ConstTargetCamera == null && (cam.cullingMask & (1<<m_ConstTarget.gameObject.layer) ) != 0 ) {
						m_ConstTargetCamera = cam;
					}
					if( m_MyCamera == null && (cam.cullingMask & (1<<gameObject.layer) ) != 0 ) {
						m_MyCamera = cam;
					}
				}
			}
		}

		if( m_ConstTargetCamera == null || m_MyCamera == null ) {
			return;
		}

		// m_ConstPrevOffset shifts the target in world space, while m_ConstOffset shifts in screen
		// space, where its z adds to the distance from the camera.
		Vector3 screenpos = m_ConstTargetCamera.WorldToScreenPoint( m_ConstTarget.transform.position + m_ConstPrevOffset );
		transform.position = m_MyCamera.ScreenToWorldPoint( screenpos + m_ConstOffset ); 
	}


}
