// Stand-in for the NGUI plug-in's UICamera (the UI event sender). There is no screen to touch:
// the host calls UICamera.Tap(go) for the object under the finger, and it sends go the messages a
// touch sends, OnPress(true), OnPress(false) and OnClick.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// What the last touch hit; a tap from the host carries no ray, so this stays empty.
	public static RaycastHit lastHit;
	// The object under the finger, set while a tap is being delivered.
	public static GameObject hoveredObject;

	public float rangeDistance = -1f;
	public LayerMask eventReceiverMask = -1;

	// Host hook: a tap on go. An inactive object, or one whose collider is switched off, takes no tap.
	public static void Tap(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return;

		hoveredObject = go;
		try
		{
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (go != null && go.activeInHierarchy)
				go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			hoveredObject = null;
		}
	}
}
