/*
 * Plays a daily login bonus through the OpenImp coroutine, keeps the scene light pointing the same
 * way relative to the 3D camera, and destroys the created daily objects on Close.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class UI_DailyBonus : MonoBehaviour
{
	[SerializeField]
	private GameObject objectRoot = null;
	[SerializeField]
	private List<GameObject> dailyObjectRoots = null;
	[SerializeField]
	private Animation dailyAnimation = null;
	[SerializeField]
	private Animation cameraAnimation = null;
	[SerializeField]
	private Camera camera3D = null;

	private GameObject dailyLogoObject = null;
	private List<GameObject> dailyObjects = new List<GameObject>();

	public void Open(DailyBonusModel.LoginBonus info, Action onComplete)
	{
		StartCoroutine(OpenImp(info, onComplete));
	}

	private void Update()
	{
		// ライティング
		if (null != camera3D)
		{
			var dir = new Vector3(-0.45f, 0.25f, -1.00f);
			// Rotating a fixed view-space direction by the camera keeps the lighting constant
			// while the camera animates; w is 0 because the value is a direction.
			dir = camera3D.transform.rotation * dir;
			Singleton<GraphicsManager>.I.lightDirection = new Vector4(dir.x, dir.y, dir.z, 0.0f);
		}
	}

	public void Close()
	{
		foreach (GameObject obj in dailyObjects)
		{
			Destroy(obj);
		}
		dailyObjects.Clear();
	}
}
