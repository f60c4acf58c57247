/*
 * Keeps a name label over a stage object. Each frame while shown, it takes a point above the
 * object, raised by 1.2 times the object's Height, and converts it from the 3D camera's viewport
 * into the 2D camera's world space. The label hides itself once the object is destroyed or
 * inactive.
 */
using UnityEngine;

public class UI_Name : MonoBehaviour
{
	public StageObject parent;
    public UILabel nameLabel;
	
	protected bool isDisplay = false;
	protected Vector3 labelOffset = Vector3.up * 1.20f;

	void Start()
	{
		DispOn();
	}
	
	void Update()
	{
		//可視フラグがtrueなら3D座標→2D座標変換を行い描画
		//falseなら非描画にする
		if (isDisplay)
		{
			//親が存在しなくなったら非表示にする
			if (!ReferenceEquals(parent, null) && (parent == null || !parent.gameObject.activeInHierarchy))
			{
				DispOff();
				return;
			}

			if (parent != null)
			{
				Vector3 pos = parent.myTransform.position + (labelOffset * parent.Height);
				if (Singleton<CameraManager>.IsValid())
				{
					Vector3 viewportPos = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(pos);
					if (Singleton<CameraManager>.I.root2D != null)
					{
						viewportPos = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(viewportPos);
						viewportPos.z = 0;
						transform.position = viewportPos;
					}
				}

				if (Singleton<StageManager>.IsValid())
				{
					transform.localScale = new Vector3(Singleton<StageManager>.I.HpBarScale, Singleton<StageManager>.I.HpBarScale, 1);
				}
			}
		}
	}

	private void DispOn()
	{
        isDisplay = true;
		gameObject.SetActive(true);
	}

	private void DispOff()
	{
        isDisplay = false;
		gameObject.SetActive(false);
	}
}
