/*
 * The town's confirmation for building or levelling up: Open lays its parts out from the top
 * downwards (title, picture and time, parameter changes, gold or crystal cost, needed items,
 * comment), and the comment's verdict enables the decide button. Decide or close hides the menu
 * and calls back with true or false. In the building tutorial a finger points at decide and close
 * is off.
 */
using System;
using UnityEngine;

public class UI_BuildingConfirm : MonoBehaviour
{
	// 部品の間の余白
	private const float partsMargin = 10.0f;

	[SerializeField] private GameObject dialogObject;
	[SerializeField] private UISprite bgSprite;

	[SerializeField] private UI_BuildingConfirmTitle titleObject;
	[SerializeField] private UI_BuildingConfirmInfo infoObject;
	[SerializeField] private UI_BuildingConfirmParam paramObject;
	[SerializeField] private UI_BuildingConfirmResource resourceObject;
	[SerializeField] private UI_BuildingConfirmItem itemObject;
	[SerializeField] private UI_BuildingConfirmComment commentObject;

	// ボタン
	[SerializeField] private GameObject buttonsObject;
	[SerializeField] private UIButton decideButton;
	[SerializeField] private UIButton closeButton;

	// 表示先のパネル（TownManagerが設定）
	public UIPanel panel;

	// 確認中の建物
	public int BuildingId { get; private set; }
	public int Level { get; private set; }

	private Action<bool> onResult;
	private bool bOpen;
	private bool isTutorial;
	private UI_Finger m_Finger;

	/// <summary>
	/// The save-data name under which a shop entry counts as seen (its New badge off); empty for
	/// a building the shop does not sell.
	/// </summary>
	public static string GetBuildingItemSaveName(int bId)
	{
		BuildingModel.Param data = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == bId);
		if (null == data || data.shop == TownMasterModel.Shop.No)
		{
			return string.Empty;
		}
		return "town_building_" + bId.ToString();
	}

	/// <summary>
	/// Opens the confirmation of building bId at level (isLevelUp: level - 1 to level); onResult
	/// gets true for decide, false for close.
	/// </summary>
	public void Open(int bId, int level, bool isLevelUp, Action<bool> onResult)
	{
		BuildingModel.Param data = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == bId);
		BuildingModel.BuildingInfo info = (null == data) ? null : data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == level);
		if (null == info)
		{
			throw new Exception();
		}
		this.BuildingId = bId;
		this.Level = level;
		this.onResult = onResult;
		this.isTutorial = false;

		gameObject.SetActive(true);

		// 上から順に配置
		float posY = 0.0f;
		titleObject.Setup(ref posY, data, info, isLevelUp);
		infoObject.Setup(ref posY, data, info);
		paramObject.Setup(ref posY, data, info);
		resourceObject.Setup(ref posY, data, info);
		itemObject.Setup(ref posY, data, info);
		bool isEnable = commentObject.Setup(ref posY, data, info, isLevelUp);

		var pos = buttonsObject.transform.localPosition;
		pos.y = posY - partsMargin;
		buttonsObject.transform.localPosition = pos;
		bgSprite.height = (int)(partsMargin - pos.y) + 100;

		SetButtonEnable(decideButton, isEnable);
		SetButtonEnable(closeButton, true);
		UpdateTutorial();
		bOpen = true;

		dialogObject.transform.localScale = Vector3.zero;
		iTween.ScaleTo(dialogObject, iTween.Hash(
			"scale", Vector3.one,
			"islocal", true,
			"time", 0.1f,
			"easetype", iTween.EaseType.linear,
			"oncomplete", new Action(() => {
				if (null != panel)
				{
					panel.Refresh();
				}
			})
		));
	}

	public void Close()
	{
		DestroyFinger();
		dialogObject.transform.localScale = Vector3.one;
		gameObject.SetActive(false);
		bOpen = false;
	}

	/// <summary>
	/// Building tutorial on or off for the open confirmation: a finger on decide, close off.
	/// </summary>
	public void SetTutorial(bool isTutorialEnable)
	{
		this.isTutorial = isTutorialEnable;
		UpdateTutorial();
	}

	private void UpdateTutorial()
	{
		if (isTutorial)
		{
			SetButtonEnable(closeButton, false);
			CreateFinger(decideButton.gameObject);
		}
		else
		{
			DestroyFinger();
		}
	}

	private static void SetButtonEnable(UIButton button, bool isEnable)
	{
		button.isEnabled = isEnable;
		button.collider.enabled = isEnable;
	}

	private UI_Finger CreateFinger(GameObject parent)
	{
		DestroyFinger();
		GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		go.transform.parent = parent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		m_Finger = go.GetComponent<UI_Finger>();
		return m_Finger;
	}

	private void DestroyFinger()
	{
		if (null != m_Finger)
		{
			Destroy(m_Finger.gameObject);
			m_Finger = null;
		}
	}

	private void Result(bool result)
	{
		if (!bOpen)
		{
			return;
		}
		Close();
		Action<bool> callback = onResult;
		onResult = null;
		if (null != callback)
		{
			callback(result);
		}
	}

	// 決定
	private void OnClickDecide()
	{
		Result(true);
	}

	// 閉じる
	private void OnClickClose()
	{
		Result(false);
	}
}
