/*
 * Keeps a label over its tree node. Each frame it projects the node through the node's camera into
 * viewport space, maps that back through this label's camera with z set to zero, and scales the
 * label by zoomRate, screen height and scaleEnd.
 */
using UnityEngine;
public class UI_UnitEnhanceTreeItemLabel : MonoBehaviour
{
	public Camera parentCamera;
	public UI_UnitEnhanceTreeItem parent;
	public UISprite bg;
	public UILabel text;

	float zoomRate = 1.0f;
	public float scaleEnd = 1.0f;

	//	===================================================================================
	//	methods

	void Start()
	{
	}
	
	void Update ()
	{

		Vector3 位置視座 = parent.parentCamera.WorldToViewportPoint(parent.transform.position);
		Vector3 世界位置 = parentCamera.ViewportToWorldPoint (位置視座);
		世界位置.z=0f;

		transform.position = 世界位置;

		// Zoom is interpolated from -1.6 to 4. It is then multiplied by a factor of 1 at viewport
		// y ≤ 0.5, falling to 0 at y ≥ 1. For example, a rate of 0.5 gives 1.2, and y 0.75 halves
		// this to 0.6.
		float スケール = Mathf.Lerp (-1.6f, 4.0f,zoomRate);

		位置視座.z = 0f;

		float 画面位置 = 1f-Mathf.Clamp01 ((位置視座.y-0.5f)*2f);

		スケール *= 画面位置;
		スケール *= scaleEnd;

		スケール = Mathf.Max (0f,スケール);

		// A scale that clamps to zero hides the background. Otherwise the background width becomes
		// the text width plus 16.
		if (スケール<=0f) {
			bg.gameObject.SetActive(false);
			transform.localScale = Vector3.one*スケール;
		} else {
			bg.gameObject.SetActive(true);
			bg.width = text.width+16;
			transform.localScale = Vector3.one*スケール;
		}
					
		
	}

	public void SetZoomRate(float rate)
	{
		zoomRate = rate;
	}
	
	public void SetLookPos(Vector3 pos)
	{
	}
}
