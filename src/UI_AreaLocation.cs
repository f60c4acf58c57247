/*
 * Drives one quest marker on the area map. Open chooses sprite or texture display depending on
 * whether a texture is passed, and points the distance-scale and billboard components at the given
 * camera. It then sets the status badge, the icon name and the BP lock from the quest status, the
 * secret flag, the saved difficulty and the player's BP level. Two looping iTween scale animations
 * can run on the marker: a squash-and-bounce for New quests and a slow pulse started by
 * PlayAnimation. Each animation is tagged by name so it can be stopped and restarted. Taps go to
 * the callback given to Open, and a tutorial finger can be created once and then toggled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_AreaLocation : MonoBehaviour
{
	#region SerializeField
	[SerializeField] private UISprite m_UISprite;
	[SerializeField] private UITexture m_UITexture;
	[SerializeField] private UISprite m_SpriteMarkSprite;
	[SerializeField] private UISprite m_SpriteMarkTexture;
	[SerializeField] private UISpriteAnimation m_SpriteMarkSpriteShine;
	[SerializeField] private UISpriteAnimation m_SpriteMarkTextureShine;
	[SerializeField] private CameraDistanceScale m_CameraDistanceScale;
	[SerializeField] private List<BillBoard> m_BillBoards = new List<BillBoard>();
	#endregion

	#region member
	public LocationModel.Param m_Location;
	[SerializeField]private UISprite lockIcon;
	private QuestModel.Param.Status m_Status;
	private bool m_IsSecret;
	private bool m_IsTextureMode;
	[SerializeField]private bool m_IsEventIcon;
	private Action<UI_AreaLocation> m_OnButton;
	private GameObject m_FingerObj;
	[HideInInspector]
	public bool isLock = false;
	#endregion

	public bool IsEventLocation { get { return m_IsEventIcon; } }

	private void OnEnable()
	{
		// Re-enabling the object restarts the New bounce with its initial 1 s delay.
		NewAnimation();
	}

	public void Open(LocationModel.Param location, QuestModel.Param.Status status, bool isSecret, Texture2D tex, Camera cam, Action<UI_AreaLocation> onButton = null)
	{
		m_OnButton = onButton;

		m_Location = location;
		m_Status = status;
		m_IsSecret = isSecret;
        // Texture mode depends only on whether the texture is non-null. It decides which of each
        // sprite/texture pair is shown, both here and in the badge, animation and finger code
        // below.
        m_IsTextureMode = tex != null;

		m_UITexture.mainTexture = tex;
        m_UITexture.gameObject.SetActive(m_IsTextureMode);
        m_UISprite.gameObject.SetActive(!m_IsTextureMode);
		m_CameraDistanceScale.m_Camera = cam;
		foreach(BillBoard billBoard in m_BillBoards)
		{
			billBoard.m_Camera = cam;
		}


		if (m_IsTextureMode)
		{
			Vector3 localPos = transform.localPosition;
			// In texture mode the marker is lowered by half the texture height; for example, a
			// height of 128 moves it down 64 units.
			localPos.y -= m_UITexture.localSize.y / 2.0f;
			transform.localPosition = localPos;
		}

		// Lock and Normal show no badge. New and both cleared states show the badge and its shine,
		// on the sprite side or the texture side depending on the mode.
		switch(m_Status)
        {
			case QuestModel.Param.Status.Lock:
			case QuestModel.Param.Status.Normal:
                m_SpriteMarkSprite.gameObject.SetActive(false);
                m_SpriteMarkSpriteShine.gameObject.SetActive(false);
				m_SpriteMarkTexture.gameObject.SetActive(false);
				m_SpriteMarkTextureShine.gameObject.SetActive(false);
				break;
            case QuestModel.Param.Status.New:
			case QuestModel.Param.Status.ClearedHalfway:
			case QuestModel.Param.Status.ClearedComplete:
                m_SpriteMarkSprite.gameObject.SetActive(!m_IsTextureMode);
                m_SpriteMarkSpriteShine.gameObject.SetActive(!m_IsTextureMode);
				m_SpriteMarkTexture.gameObject.SetActive(m_IsTextureMode);
				m_SpriteMarkTextureShine.gameObject.SetActive(m_IsTextureMode);
				break;
		}

		
		UISprite sprite = m_SpriteMarkTexture;
		// The badge name is chosen in this order: full clear, then partial clear, then secret,
		// then new. For example, a secret quest that is ClearedHalfway gets txt_cleared_question.
		// Both badge sprites get the same name.
		string str = (m_Status == QuestModel.Param.Status.ClearedComplete ? "txt_cleared" : m_Status == QuestModel.Param.Status.ClearedHalfway ? "txt_cleared_question" : m_IsSecret ? "txt_secret" : "txt_new");
		m_SpriteMarkSprite.spriteName = str;
		sprite.spriteName = str;
		if (!m_IsTextureMode)
		{
			// Both cleared statuses use the same cleared icon, so the secret icon appears only for
			// statuses other than the two cleared ones.
			m_UISprite.spriteName = (m_Status == QuestModel.Param.Status.ClearedComplete ? "icn_questsign_cleared" : m_Status == QuestModel.Param.Status.ClearedHalfway ? "icn_questsign_cleared" : m_IsSecret ? "icn_questsign_secret" : "icn_questsign_new");

			//難易度変更によって変化
			if (Singleton<GlobalDataManager>.I.m_CurrentArea.AreaStatus == AreaModel.Param.Status.Cleared && Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard == true)
			{
				// The hard variant is the base icon name plus _hard, sized 48 by 48. It is used
				// only when the current area is cleared and hard was the last difficulty chosen.
				m_UISprite.spriteName += "_hard";
				m_UISprite.width = 48;
				m_UISprite.height = 48;
			}
		}

		//BPの確定判定
		if (m_Location != null && Singleton<GlobalDataManager>.I.m_Player.status.bpLevel < m_Location.lockBpLv)
		{
			// Open only ever sets isLock to true, when the location's lockBpLv is above the
			// player's BP level; a null location leaves isLock as it was.
			isLock = true;
		}

		if (lockIcon != null)
		{
			lockIcon.gameObject.SetActive (isLock);
		}

		NewAnimation ();
	}

	public void SetButtonEnable(bool enable)
	{
		UIButton uiBtn = m_UISprite.GetComponent<UIButton>();
		// The collider and UIButton state are set together on both the sprite and the texture,
		// whichever one is visible, so both need a UIButton component.
		m_UISprite.collider.enabled = uiBtn.isEnabled = enable;

		uiBtn = m_UITexture.GetComponent<UIButton>();
		m_UITexture.collider.enabled = uiBtn.isEnabled = enable;
	}

	public void SetTutorialFingerEnable(bool enable)
	{
		if (m_FingerObj != null)
		{
			m_FingerObj.SetActive(enable);
		}
	}

	public void NewAnimation()
	{
		// Only New quests get the bounce, and its first cycle waits 1 s.
		if (m_Status == QuestModel.Param.Status.New)
		{
			NewAnimation(m_IsTextureMode ? m_SpriteMarkTexture.gameObject : m_SpriteMarkSprite.gameObject, m_IsTextureMode ? m_SpriteMarkTextureShine : m_SpriteMarkSpriteShine, 1.0f);
		}
	}

	public void PlayAnimation()
	{
		PlayBaseAnimation(m_IsTextureMode ? m_UITexture.gameObject : m_UISprite.gameObject);
	}

	public void StopAnimation()
	{
		StopBaseAnimation(m_IsTextureMode ? m_UITexture.gameObject : m_UISprite.gameObject);
	}

	/// <summary>
	/// Loops with no end: 3 s of linear growth to 1.1 by 1.1, then a snap to that scale and 3 s
	/// back to 1, a 6 s cycle restarted from the inner oncomplete. Stopping first keeps a second
	/// chain from stacking on the first.
	/// </summary>
	private void PlayBaseAnimation(GameObject obj)
	{
		StopBaseAnimation(obj);
		Vector3 startScale = new Vector3(1.1f, 1.1f, 1.0f);
		Action onCompFirst = () =>
		{
			Action onCompSecond = () =>
			{
				PlayBaseAnimation(obj);
			};

			obj.transform.localScale = startScale;
			iTween.ScaleTo(obj, iTween.Hash(
				"name",		"BaseAnimation",
				"scale",	Vector3.one,
				"islocal",	true,
				"time",		3.0f,
				"easetype", iTween.EaseType.linear,
				"oncomplete", onCompSecond
			));
		};

		iTween.ScaleTo(obj, iTween.Hash(
			"name",		"BaseAnimation",
			"scale",	startScale,
			"islocal",	true,
			"time",		3.0f,
			"easetype", iTween.EaseType.linear,
			"oncomplete", onCompFirst
		));
    }

	private void StopBaseAnimation(GameObject obj)
	{
		// Only the BaseAnimation tween is stopped, so a NewAnimation tween on the same object
		// keeps running; the scale is then reset to 1.
		iTween.StopByName(obj, "BaseAnimation");
		obj.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Each cycle resets the shine, waits delay seconds, snaps in 0.01 s to a 1.25 by 0.5 squash,
	/// and springs back to 1 over 0.75 s with elastic easing. It then repeats with a 1.75 s delay,
	/// so each cycle after the first lasts about 2.5 s.
	/// </summary>
	public void NewAnimation(GameObject obj, UISpriteAnimation spriteAnimation, float delay)
	{
		spriteAnimation.Reset();
		iTween.StopByName(obj, "NewAnimation");
		Vector3 startScale = new Vector3(1.25f, 0.5f, 1.0f);
		Action onCompFirst = () =>
		{
			Action onCompSecond = () =>
			{
				NewAnimation(obj, spriteAnimation, 1.75f);
			};

			obj.transform.localScale = startScale;
			iTween.ScaleTo(obj, iTween.Hash(
				"name",		"NewAnimation",
				"scale",	Vector3.one,
				"islocal",	true, 
				"time",		0.75f,
				"easetype",	iTween.EaseType.easeOutElastic,
				"oncomplete", onCompSecond
			));
		};

		iTween.ScaleTo(obj, iTween.Hash(
			"name",		"NewAnimation",
			"scale",	startScale,
			"islocal",	true,
			"time",		0.01f,
			"delay",	delay,
			"oncomplete", onCompFirst
		));
	}

	public GameObject CreateTutorialFinger(GameObject parent, int depth)
	{
		// The finger is created once and reused while it exists. It follows this marker, 64 units
		// higher in texture mode, at the given depth.
		if (m_FingerObj == null)
		{
			m_FingerObj = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
			m_FingerObj.transform.parent		= parent.transform;
			m_FingerObj.transform.localScale	= Vector3.one;

			UI_Finger finger = m_FingerObj.GetComponent<UI_Finger>();
			finger.m_ConstTarget				= gameObject;
			finger.m_ConstOffset				= m_IsTextureMode ? Vector3.up * 64.0f : Vector3.zero;
			finger.m_IsAutoDestroy				= true;

			finger.Depth						= depth;
		}

		return m_FingerObj;
	}

	// ボタン決定
	private void OnButton(GameObject buttonObj)
	{
		if (m_OnButton != null)
		{
			m_OnButton(this);
		}
	}
}
