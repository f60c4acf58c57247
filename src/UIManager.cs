/*
 * Singleton that holds the UI cameras and shared UI roots. Awake creates the common UI prefab
 * under the system GUI camera, opens it with no callback, and caches the HP-bar panel's size. The
 * properties expose these objects. ScreenWidth scales the physical screen width by the UI root's
 * manual height. ScreenToUIPos turns pixel coordinates into UI units centred on the middle of the
 * screen, and CullingMask merges both cameras' layer masks.
 */
using UnityEngine;

public class UIManager : Singleton<UIManager>
{
	// Private Members
	UIRoot m_UIRoot;

	// Serialize Section
	[SerializeField]
	UICamera		m_UICamera = null;

	[SerializeField]
	UICamera		m_SystemGUICamera = null;

	[SerializeField]
	GameObject		uiHpBars = null;

	[SerializeField]
	UIPanel			uiHpBarsPanel = null;

	[SerializeField]
	GameObject		uiEnvironmentScreenEffect = null;

	[SerializeField]
	GameObject		uiScreenEffect = null;

	[SerializeField]
	GameObject		uiLogoRoot = null;

	// MonoBehavior Methods
	protected override void Awake()
	{
		base.Awake();

		// Loaded from Resources and parented under the system GUI camera, so the common UI renders
		// through that camera.
		var uiCommon = Instantiate(Resources.Load("UI/Prefabs/UI_Common")) as GameObject;
		uiCommon.transform.parent = this.SystemGUIParent.transform;
		uiCommon.transform.localScale = Vector3.one;
		CommonUI = uiCommon.GetComponent<UI_Common>();
		CommonUI.Open(null);

		// Replaces the serialized panel reference with the component taken from uiHpBars before
		// its size is read.
		uiHpBarsPanel = uiHpBars.GetComponent<UIPanel>();
		HPBarsPanelWidth = uiHpBarsPanel.width;
		HPBarsPanelHeight = uiHpBarsPanel.height;
	}


	// Properties
	public UIRoot UIRoot { get { if (null == m_UIRoot) m_UIRoot = GetComponentInChildren<UIRoot>(); return m_UIRoot; } }
	public UI_Common CommonUI { get; private set; }
	public UICamera UICamera { get { return m_UICamera; } }
	public GameObject UIParent { get { return m_UICamera.gameObject; } }
	public UICamera SystemGUICamera { get { return m_SystemGUICamera; } }
	public GameObject SystemGUIParent { get { return m_SystemGUICamera.gameObject; } }
	public GameObject UIHpBars { get { return uiHpBars; } }
	public UIPanel UIHpBarsPanel { get { return uiHpBarsPanel; } }
	public float HPBarsPanelWidth { get; private set; }
	public float HPBarsPanelHeight { get; private set; }
	public GameObject UIEnvironmentScreenEffect { get { return uiEnvironmentScreenEffect; } }
	public GameObject UIScreenEffect { get { return uiScreenEffect; } }
	public GameObject UILogoRoot { get { return uiLogoRoot; } }


	// Properties
	public int ScreenWidth { get { return (int)(Screen.width * ((float)ScreenHeight / (float)Screen.height)); } }
	public int ScreenHeight { get { return UIRoot.manualHeight; } }


	// Public Methods
	public Vector2 ScreenToUIPos(Vector2 spos)
	{
		// Normalises to 0..1, shifts so the screen centre is 0, then scales to UI units;
		// (1920,1080) on that screen becomes (640,360).
		spos.x /= Screen.width;
		spos.y /= Screen.height;

		spos.x -= 0.5f;
		spos.y -= 0.5f;

		spos.x *= ScreenWidth;
		spos.y *= ScreenHeight;

		return spos;
	}


	// Properties
	public int CullingMask
	{
		get
		{
			// Bitwise OR gives every layer drawn by either UI camera.
			int ltmak = 0;
			ltmak |= UICamera.camera.cullingMask;
			ltmak |= SystemGUICamera.camera.cullingMask;

			return ltmak;
		}
	}
}
