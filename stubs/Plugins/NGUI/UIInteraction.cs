// Stand-in for the NGUI plug-in's interaction components (UIWidgetContainer, UIButtonColor,
// UIButton, UIButtonMessage, UIButtonScale, UIInput, UIProgressBar, UISlider, UIScrollBar,
// UIPopupList, whose choice shows on its textLabel): they keep their values; a click (see UICamera.Tap) runs UIButton's onClick
// delegates and makes UIButtonMessage send its function to its target.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
	[SerializeField] Color mDefaultColor = Color.white;
	public Color hover = Color.white;

	public Color defaultColor { get { return mDefaultColor; } set { mDefaultColor = value; } }
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	// A button takes touches through its collider; one made without (a placeholder) gets a box.
	void Awake()
	{
		if (collider == null) gameObject.AddComponent<BoxCollider>();
	}

	// A button takes taps while it is enabled and its collider (where it has one) is on.
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = collider;
			return col == null || col.enabled;
		}
		set
		{
			Collider col = collider;
			if (col != null) col.enabled = value;
			else enabled = value;
		}
	}

	void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject receiver = (target != null) ? target : gameObject;
		receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIButtonScale : MonoBehaviour
{
}

public class UIInput : UIWidgetContainer
{
	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText = "";

	public string value { get { return mValue; } set { mValue = value ?? ""; } }
	public string defaultText { get { return mDefaultText; } set { mDefaultText = value ?? ""; } }
}

public class UIProgressBar : UIWidgetContainer
{
	[SerializeField] float mValue = 1f;

	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UIProgressBar
{
}

public class UIPopupList : UIWidgetContainer
{
	public List<string> items = new List<string>();
	[SerializeField] string mSelectedItem = "";
	// the label that shows the chosen item, if any
	public UILabel textLabel;

	// Until something is chosen the list shows its first item.
	public string value
	{
		get { return (string.IsNullOrEmpty(mSelectedItem) && items.Count > 0) ? items[0] : mSelectedItem; }
		set
		{
			mSelectedItem = value;
			if (textLabel != null) textLabel.text = value;
		}
	}
}
