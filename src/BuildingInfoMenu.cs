/*
 * Builds and shows a pop-up that describes a building at its current level. Open looks up that
 * level's data row and fills in the title and description. It then picks at most one status block
 * (a cap increase, weapon bonus percentages, or money production) by testing the row's fields in a
 * fixed order. If the building allows it, Open places the storage button, and it sizes the frame
 * from the height it has added up. The image loads asynchronously while the dialog scales in.
 * Close hides the menu, calls the stored callback with false, and clears both the target and the
 * callback.
 */
using UnityEngine;
using System;


public class BuildingInfoMenu : MonoBehaviour
{
	// Serialize Class
	[Serializable]
	public class MaxStatus
	{
		/// <summary>
		/// Container for the cap-increase block; SetupMaxStatus activates it and then shows only
		/// one of its Deck, Follow or Weapon rows with its value label.
		/// </summary>
		public GameObject BaseObject;

		public GameObject	DeckObject;
		public UILabel		DeckValueLabel;
		public GameObject	FollowObject;
		public UILabel		FollowValueLabel;
		public GameObject	WeaponObject;
		public UILabel		WeaponValueLabel;
	}

	[Serializable]
	public class WeaponStatus
	{
		public GameObject BaseObject;
		public UILabel AtkValueLabel;
		public UILabel DefValueLabel;
		public UILabel AgiValueLabel;
		public UILabel HitValueLabel;
	}

	[Serializable]
	public class ProductionStatus
	{
		public GameObject BaseObject;
		public UILabel ProductionValue;
		public UISlider ProductionSlider;
		public UILabel ProductionSliderValue;
	}

	
	// Private Class Section
	private enum MaxStatusType
	{
		/// <summary>
		/// Selects the row SetupMaxStatus shows; None matches no switch case, so all three rows
		/// stay hidden.
		/// </summary>
		None	= 0,
		Deck	= 1,
		Follow	= 2,
		Weapon	= 3
	}


	/// <summary>
	/// Records which status block was set up; Update only acts when this is Production.
	/// </summary>
	private enum StatusType
	{
		None		= 0,
		Max			= 1,
		Weapon		= 2,
		Production	= 3
	}


	// Serialize Section
	[SerializeField] private GameObject		dialogObject = null;
	[SerializeField] private UISprite		dialogFrameSprite = null;
	[SerializeField] private UISprite		titleSprite = null;
	[SerializeField] private UILabel		titleLabel = null;
	[SerializeField] private UISprite		detailSprite = null;
	[SerializeField] private UILabel		detailLabel = null;
	[SerializeField] private UITexture		buildingTexture = null;
	[SerializeField] private UIPanel		statusPanel = null;
	[SerializeField] private MaxStatus		maxStatusObject = null;
	[SerializeField] private WeaponStatus	weaponStatusObject = null;
	[SerializeField] private ProductionStatus productionStatusObject = null;
	[SerializeField] private UIButton		storageButton = null;
	[SerializeField] private UISprite		storageSprite = null;

	// Private Members
	private StatusType statusType = StatusType.None;
	/// <summary>
	/// Set by Open and cleared by Close; Update and the storage request read it.
	/// </summary>
	private Building targetBuilding = null;
	/// <summary>
	/// Called once by Close with false and then set to null, so a later Close without a new Open
	/// calls nothing.
	/// </summary>
	private Action<bool> completeCallback = null;


	// Public Methods
	public void Open(Building target, Action<bool> onComplete)
	{
		// 인자 저장
		this.targetBuilding		= target;
		this.completeCallback	= onComplete;

		// Level row whose bLevel equals the current level; Open reads its fields directly, so such
		// a row must exist.
		var info = target.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == target.Level);

		// 세로 사이즈 계산
		var height = 60;

		// 타이틀 사이즈 계산
		titleLabel.text = target.Data.name + "(" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + target.Level + ")";
		detailLabel.text = target.Data.description;
		// Height grows by a 10-unit gap plus each section's height; with the base of 60, the title
		// brings it to 70 + titleSprite.height.
		height += 10 + titleSprite.height;

		// 설명 사이즈 계산
		height += 10 + detailSprite.height;

		// 상태 컨트롤 초기화
		maxStatusObject.BaseObject.SetActive(false);
		// All three blocks are hidden first so only the one chosen below is visible.
		weaponStatusObject.BaseObject.SetActive(false);
		productionStatusObject.BaseObject.SetActive(false);

		// 최대치류일 경우
		if (0 < info.costUp)
		{
			// The first matching branch wins, so a level that raises both cost and follow shows
			// only the Deck row; the status panel height is added once.
			SetupMaxStatus(MaxStatusType.Deck, info);
			height += 10 + (int)statusPanel.height;
		}
		else if (0 < info.followUp)
		{
			SetupMaxStatus(MaxStatusType.Follow, info);
			height += 10 + (int)statusPanel.height;
		}
		else if (0 < info.weaponUp)
		{
			SetupMaxStatus(MaxStatusType.Weapon, info);
			height += 10 + (int)statusPanel.height;
		}
		// 무기 강화
		else if (0.0f < info.atkUp || 0.0f < info.agiUp || 0.0f < info.defUp || 0.0f < info.hitUp)
		{
			// The weapon block appears if any one of the four bonuses is positive.
			SetupWeaponStatus(info);
			height += 10 + (int)statusPanel.height;
		}
		// 생산
		else if (0.0f < info.addMoney && 0 < info.addMoneyMax)
		{
			// Production needs both a positive rate and a positive cap; otherwise no status block
			// is shown and no height is added.
			SetupProductionStatus(info);
			height += 10 + (int)statusPanel.height;
		}

		// 창고
		if (0 != target.Data.keep)
		{
			storageButton.gameObject.SetActive(true);

			// The collider and the button state are toggled together so the hidden button cannot
			// be clicked.
			storageButton.collider.enabled = storageButton.isEnabled = true;

			var pos = storageButton.transform.localPosition;
			// Places the button 20 units below everything added so far; for example, a height of
			// 300 gives y = -320.
			pos.y = -(height + 20);
			storageButton.transform.localPosition = pos;

			height += 10 + storageSprite.height;
		}
		else
		{
			storageButton.gameObject.SetActive(false);

			// Keeps the button unclickable while hidden.
			storageButton.collider.enabled = storageButton.isEnabled = false;
		}

		// 전체 프레임 갱신
		dialogFrameSprite.height = height;

		// 조정
		var dpos = dialogObject.transform.localPosition;
		// Moves the dialog up by half the total height; integer division means a height of 301
		// gives y 150.
		dpos.y = height / 2;
		dialogObject.transform.localPosition = dpos;

		// 사용할 오브젝트 활성화
		this.gameObject.SetActive(true);

		// 이미지 텍스쳐 지우기
		buildingTexture.gameObject.SetActive(false);
		// Clears the previous building's image so it does not show while the new one loads.
		buildingTexture.mainTexture = null;

		// 이미지 갱신
		StartCoroutine(ResourceManager.I.LoadAsync(info.GetImagePath(), this, asset =>
		{
			// A failed load leaves the image hidden.
			if (null == asset)
				return;

			var texture = asset.asset as Texture2D;

			// The load can finish after the menu is gone, so the texture reference is checked
			// before use.
			if (null != buildingTexture)
			{
				buildingTexture.mainTexture = texture;
				buildingTexture.gameObject.SetActive(true);
			}
		}));

		// 연출
		dialogObject.transform.localScale = Vector3.zero;
		// Grows the dialog from zero to full size over 0.1 s and refreshes every child panel once
		// the scale is final.
		iTween.ScaleTo(dialogObject, iTween.Hash(
			"scale",		new Vector3(1.0f, 1.0f, 1.0f),
			"islocal",		true,
			"time",			0.1f,
			"easetype",		iTween.EaseType.linear,
			"oncomplete",	new Action(() =>
			{
				var panels = dialogObject.GetComponentsInChildren<UIPanel>();

				foreach (var panel in panels)
					panel.Refresh();
			})
		));
	}

	private void SetupMaxStatus(MaxStatusType type, BuildingModel.BuildingInfo info)
	{
		statusType = StatusType.Max;
		maxStatusObject.BaseObject.SetActive(true);
		maxStatusObject.DeckObject.SetActive(false);
		maxStatusObject.FollowObject.SetActive(false);
		maxStatusObject.WeaponObject.SetActive(false);

		switch (type)
		{
			case MaxStatusType.Deck:
				maxStatusObject.DeckObject.SetActive(true);
				// Shows the player's current cap plus the increase; maxCost 50 with costUp 5 reads
				// "50(+5)".
				maxStatusObject.DeckValueLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.maxCost.ToString() + "(+" + info.costUp.ToString() + ")";
				break;
			case MaxStatusType.Follow:
				maxStatusObject.FollowObject.SetActive(true);
				maxStatusObject.FollowValueLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.maxFollow.ToString() + "(+" + info.followUp.ToString() + ")";
				break;
			case MaxStatusType.Weapon:
				maxStatusObject.WeaponObject.SetActive(true);
				maxStatusObject.WeaponValueLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.maxWeapon.ToString() + "(+" + info.weaponUp.ToString() + ")";
				break;
		}
	}

	private void SetupWeaponStatus(BuildingModel.BuildingInfo info)
	{
		weaponStatusObject.BaseObject.SetActive(true);

		// Bonuses are shown as percentages; an atkUp of 2.5 reads "+2.5%".
		weaponStatusObject.AtkValueLabel.text = "+" + info.atkUp.ToString() + "%";
		weaponStatusObject.DefValueLabel.text = "+" + info.defUp.ToString() + "%";
		weaponStatusObject.AgiValueLabel.text = "+" + info.agiUp.ToString() + "%";
		weaponStatusObject.HitValueLabel.text = "+" + info.hitUp.ToString() + "%";
	}

	private void SetupProductionStatus(BuildingModel.BuildingInfo info)
	{
		// Marks the block as Production so Update keeps refreshing it; the call below fills it
		// immediately.
		statusType = StatusType.Production;

		productionStatusObject.BaseObject.SetActive(true);
		UpdateProductionInfo();
	}

	public void Close()
	{
		// Restores full scale in case the opening tween was cut short; Open sets it back to zero
		// anyway.
		dialogObject.transform.localScale = Vector3.one;
		this.gameObject.SetActive(false);

		if (null != completeCallback)
			completeCallback(false);

		targetBuilding = null;
		completeCallback = null;
	}


	// Unity Methods
	void Update()
	{
		// Refreshes every frame only while a target is set and the production block is in use.
		if (targetBuilding && statusType == StatusType.Production)
			UpdateProductionInfo();
	}


	// Private Method
	void UpdateProductionInfo()
	{
		int current = -1;
		int max = -1;

		// GetProductionValue fills current and max; a false result leaves the labels unchanged.
		if (!targetBuilding.GetProductionValue(out current, out max))
			return;

		if (targetBuilding.Data.resourceType == 0)
			return;

		// 사용 데이터
		var info = targetBuilding.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == targetBuilding.Level);
		if (null == info)
			return;

		// 자원 계산
		float value = 0.0f;

		// Only Money produces a value; any other resource type returns and leaves the labels as
		// they were.
		switch ((Refer.BuildingResourceType)targetBuilding.Data.resourceType)
		{
			// 돈
			case Refer.BuildingResourceType.Money:
			{
				if (info.addMoney <= 0.0f) return;
				if (info.addMoneyMax <= 0) return;

				value = info.addMoney;
			}
			break;

			// 생산물
			default:
				return;
		}

		// 변경
		productionStatusObject.ProductionValue.text = value.ToString("F2");

		// 슬라이드 변경
		if (0 < max)
		{
			// Fill fraction; current 30 with max 120 gives 0.25 and the text "30/120". A max of 0
			// or less resets the slider and avoids dividing by zero.
			productionStatusObject.ProductionSlider.value = (float)current / (float)max;
			productionStatusObject.ProductionSliderValue.text = current.ToString() + "/" + max.ToString();
		}
		else
		{
			productionStatusObject.ProductionSlider.value = 0.0f;
			productionStatusObject.ProductionSliderValue.text = string.Empty;
		}
	}


	// UI Event Methods
	void OnClickStorage()
	{
		// The title, including its level suffix, is inserted into the confirmation message.
		var msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWE_STORAGE_CONFIRM), titleLabel.text);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (result) =>
		{
			if (Dialog.Result.Yes == result)
			{
				//Storage Request
				Singleton<TownManager>.I.RequestServerStorageBuilding(targetBuilding);
				// Close runs after the request and calls the completion callback with false.
				Close();
			}
		});
	}

	void OnClickClose()
	{
		Close();
	}
}
