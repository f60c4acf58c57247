// Stand-in for the NGUI plug-in's layout helpers (UIRoot, UIAnchor, UIGrid, UIScrollView,
// SpringPanel, UICenterOnChild, UISpriteAnimation): UIGrid lays its active children out in a row
// of cells, UICenterOnChild reports its first active child as centred; the others keep what is set.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera;
}

public class UIGrid : UIWidgetContainer
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	public void Reposition()
	{
		int cell = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf) continue;
			child.localPosition = new Vector3(cellWidth * cell, 0f, child.localPosition.z);
			cell++;
		}
	}
}

public class UIScrollView : UIWidgetContainer
{
	// Content never leaves bounds here: nothing to restrict or reset.
	public bool RestrictWithinBounds(bool instant) { return false; }
	public void ResetPosition() { }
}

public class SpringPanel : MonoBehaviour
{
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onStart;

	// Nothing scrolls here, so the list stays on its first active child.
	public GameObject centeredObject
	{
		get
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				if (child.gameObject.activeSelf) return child.gameObject;
			}
			return null;
		}
	}
}

public class UISpriteAnimation : MonoBehaviour
{
	// Frames are not drawn: restarting the animation has nothing to rewind.
	public void Reset() { }
}
