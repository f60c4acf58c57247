/*
 * Keeps a 3D scene camera and a 2D UI camera: 3D points pass through screen space into 2D world
 * points, screen points become physics rays, and camera distance sizes outlines.
 */
using UnityEngine;

public class CameraManager : Singleton<CameraManager> {
	[SerializeField] private Camera _root3D;
	[SerializeField] private Camera _root2D;

	// 画面上への近似球の半径計算係数
	public float outlineMinDistanceSize = 0.0005f;		// カメラから近い場合の係数
	public float outlineMaxDistanceSize = 0.001f;		// カメラから遠い場合の係数
	public float outlineMinDistance = 20.0f;			// カメラから近い場合の距離
	public float outlineMaxDistance = 100.0f;			// カメラから遠い場合の距離

	public Camera root3D {
		get { return _root3D; }
		set { _root3D = value; }
	}

	public Camera root2D {
		get { return _root2D; }
		set { _root2D = value; }
	}

	protected override void Awake () {
		// A 2D camera set in the inspector is kept; UIManager is only asked when none is assigned.
		if(_root2D == null && Singleton<UIManager>.IsValid()) {
			_root2D = Singleton<UIManager>.I.UICamera.camera;
		}

		if(_root3D != null) {
			_root3D.camera.backgroundColor=Color.black;
		}
	}

	// 2Dカメラから見た3D空間内の位置から2D上の位置を求める
	public Vector3 Get2DPosition(Vector3 position_3d)
	{
		// The 3D camera gives pixel coordinates with depth in z, and the 2D camera maps that pixel
		// back into its own world space at the same z distance.
		return _root2D.camera.ScreenToWorldPoint(_root3D.camera.WorldToScreenPoint(position_3d));
	}

	//3Dカメラから見たときのスクリーン座標からRayを飛ばしてその情報を取得する
	public Ray Get3DRay(Vector2 position_2d)
	{
		return _root3D.camera.ScreenPointToRay(position_2d);
	}

	//hit 衝突クラス の参照
	//screen_posはスクリーン上の座標
	//Rayが当たってくれば true 
	public bool GetHitInfoAtRayCastfromScreen(Vector2 screen_pos,out RaycastHit info,LayerMask layer_mask)
	{
		Ray ray;
		
		ray=Get3DRay(screen_pos);
		info=new RaycastHit();
		
		// Hits count only within 1000 world units and on layers in layer_mask.
		if(Physics.Raycast(ray,out info,1000.0f,layer_mask)){
			return true;
		}
		
		return false;
	}
	
	//hit 衝突クラス の参照
	//screen_posはスクリーン上の座標
	//Rayが当たってくれば true 
	public bool Get3DHitPositionAtRayCastfromScreen(Vector2 screen_pos,ref Vector3 hit_pos,LayerMask layer_mask)
	{
		RaycastHit info;
		
		info=new RaycastHit();
		
		if(GetHitInfoAtRayCastfromScreen(screen_pos,out info,layer_mask)){
			// hit_pos is left unchanged when nothing is hit.
			hit_pos = info.point;
			return true;
		}
		
		return false;
	}

	// カメラからの距離
	public float CameraDist { get; set; }

	// 画面上への近似球の半径計算係数を求める
	public float GetOutlineSize()
	{
		// Lerp clamps t to 0..1, so with the default fields a CameraDist of 60 gives t 0.5 and
		// 0.00075, while anything under 20 stays 0.0005.
		float OutlineSize = Mathf.Lerp(outlineMinDistanceSize, outlineMaxDistanceSize,
			(CameraDist - outlineMinDistance) / (outlineMaxDistance - outlineMinDistance));

		// FOVの大きい場合はサイズに修正を行う
		if (Singleton<CameraManager>.I.root3D != null)
		{
			// A 60-degree field of view leaves the size unchanged; 90 degrees scales it by 1.5.
			OutlineSize *= Singleton<CameraManager>.I.root3D.fieldOfView / 60.0f;
		}
		
		return OutlineSize;
	}
}
