/*
 * An exclamation icon that pops in with an overshooting scale and then, each frame, follows its
 * parent's screen position with an upward hop under constant gravity. It fades after the hop's
 * peak. It destroys itself once the parent is gone, the parent is behind the camera, or the hop
 * lands.
 */
using UnityEngine;

public class ExclamationIcon : MonoBehaviour
{
	//===============================================

	[SerializeField]
	private UISprite spr;

	//===============================================

	private float velY;
	private float jumpY;

	public Transform parent;

	private bool isAlpha;
	// Use this for initialization
	void Start ()
	{
		velY = 200;

		// やや大げさなくらいにパンチアウト
		spr.transform.localScale = new Vector3(1.0f,0.0f,1.0f);
		iTween.ScaleTo(spr.gameObject,
			iTween.Hash(
				"scale"     , Vector3.one,
				"time"      , 0.75f,
				"easetype"  , iTween.EaseType.easeOutBack)
			);
		transform.localScale = Vector3.one;

	}

	// Update is called once per frame
	void Update ()
	{
		if (!UpdatePosition())
		{ OnCompleteExclamation();}
	}

	private bool UpdatePosition()
	{
		// Every false return ends in OnCompleteExclamation, which destroys the icon.
		if (parent == null){return false;}

		//逆算で頭上の位置を探る


		Vector3 pos = Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(parent.position);

		// A negative z means the point is behind the 3D camera.
		if (pos.z < 0)
		{ return false; }

		// With velY starting at 200 and falling by 500 per second, the peak comes at 0.4 seconds
		// at a height of 200² / (2 × 500) = 40 screen pixels, and the icon lands after about 0.8
		// seconds.
		velY += -500 * Singleton<TimeManager>.I.DeltaTime3D;

		//途中からアルファ値を減衰
		if(!isAlpha && velY <= 0)
		{
			TweenColor tw = spr.gameObject.AddComponent<TweenColor>();
			tw.from = new Color(1,1,1,1);
			tw.to = new Color(1,1,1,0);
			tw.duration = 0.5f;

			isAlpha = true;

		}

		jumpY += velY * Singleton<TimeManager>.I.DeltaTime3D;

		if(jumpY < 0.0f)
		{
			jumpY = 0;
			return false;
		}


		pos += new Vector3(0,jumpY,0);


		// Keeps the icon at least 16 pixels inside every screen edge.
		const float gap = 16.0f;
		if (pos.x < gap)
		{ pos.x = gap; }
		else if (Screen.width - gap < pos.x)
		{ pos.x = Screen.width - gap; }

		if (pos.y < gap)
		{ pos.y = gap ; }
		else if (Screen.height - gap < pos.y)
		{ pos.y = Screen.height - gap; }
		pos.z		              = 0.0f; // そのぐらいの余裕はある
		// The screen point is mapped through the 2D UI camera, so the icon is drawn in UI space
		// over the 3D target.
		transform.position        = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(pos);
		transform.localScale      = Vector3.one;
		return true;
	}

	void OnUpdateExclamation(float value)
	{

	}

	void OnCompleteExclamation()
	{
		Destroy(gameObject);
	}

	//===============================================
}
