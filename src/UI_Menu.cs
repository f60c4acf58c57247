using UnityEngine;
using System.Collections.Generic;
using Message;
using App.Network;

public class UI_Menu : UIController
{
	public UI_Finger m_TutorialFinger { get; private set; }

	// ---------------------------------------------
	[SerializeField]
	UI_TopMenu	m_TopMenu;

	[SerializeField]
	GameObject	m_TopMenuStatus;
	[SerializeField]
	GameObject	m_TopMenuBoost;

	[SerializeField]
	UIButton	m_TopMenuItemButton;
	[SerializeField]
	UIButton	m_TopMenuMenuButton;

	// ---------------------------------------------
	[SerializeField]
	GameObject	m_BottomMenu;

	[SerializeField]
	List<UIAnchor>	m_BottomButtonAnchors;

	[SerializeField]
	UIButton	m_ButtonBottomQuest;
	[SerializeField]
	UIButton	m_ButtonBottomTown;
	[SerializeField]
	UIButton	m_ButtonBottomInn;
	[SerializeField]
	UIButton	m_ButtonBottomPortal;
	[SerializeField]
	UIButton	m_ButtonBottomGacha;
	[SerializeField]
	UIButton	m_ButtonBottomShop;


	[SerializeField]
	UISprite	m_SpriteBottomQuest;
	[SerializeField]
	UISprite	m_SpriteBottomTown;
	[SerializeField]
	UISprite	m_SpriteBottomInn;
	[SerializeField]
	UISprite	m_SpriteBottomPortal;
	[SerializeField]
	UISprite	m_SpriteBottomGacha;
	[SerializeField]
	UISprite	m_SpriteBottomShop;

	[SerializeField]
	UISprite	m_SpriteBottomQuestLabel;
	[SerializeField]
	UISprite	m_SpriteBottomTownLabel;
	[SerializeField]
	UISprite	m_SpriteBottomInnLabel;
	[SerializeField]
	UISprite	m_SpriteBottomPortalLabel;
	[SerializeField]
	UISprite	m_SpriteBottomGachaLabel;
	[SerializeField]
	UISprite	m_SpriteBottomShopLabel;

	[SerializeField]
	UITexture	m_SpriteBottomQuestSelectingLight;
	[SerializeField]
	UITexture	m_SpriteBottomTownSelectingLight;
	[SerializeField]
	UITexture	m_SpriteBottomInnSelectingLight;
	[SerializeField]
	UITexture	m_SpriteBottomPortalSelectingLight;
	[SerializeField]
	UITexture	m_SpriteBottomGachaSelectingLight;

	// ---------------------------------------------
	[SerializeField]
	GameObject	m_CommonMenu;

	[SerializeField]
	UIButton	m_CommonMenuButtonSerial;
	[SerializeField]
	UIButton	m_CommonMenuButtonFriend;
	[SerializeField]
	UIButton	m_CommonMenuButtonPresent;
	[SerializeField]
	UIButton	m_CommonMenuButtonProfile;

	[SerializeField]
	UI_InputSerial	m_SerialInput;

	[SerializeField]
	UIBadge		m_BadgeFriend;
	[SerializeField]
	UIBadge		m_BadgePresent;

	// ---------------------------------------------
	UI_UserStatus		m_UserStatus;
	UI_Option			m_Option;
	UI_ItemList			m_ItemList;
	UI_Present			m_Present;
	[SerializeField]
	UI_AreaTalkReadReward		m_AreaTalkReadReward;
	public UI_AreaTalkReadReward AreaTalkReadReward { get { return m_AreaTalkReadReward; } }
	
	UI_BrigadeStatus	m_BrigadeStatus;

	UI_UnitDetail		m_UnitDetail;
	UI_CardDetail		m_CardDetail;
	
	[SerializeField]
	UISprite	m_SpriteIconAchievement_ios;
	[SerializeField]
	UISprite	m_SpriteIconAchievement_ggl;
	

	void Awake()
	{
		foreach(var anchor in m_BottomButtonAnchors)
			anchor.uiCamera = Singleton<UIManager>.I.SystemGUICamera.camera;
		
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitDetail")) as GameObject;
		obj.transform.parent = this.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.position = Vector3.back;
		m_UnitDetail = obj.GetComponent<UI_UnitDetail>();
		
		GameObject obj2 = Instantiate(Resources.Load("UI/Prefabs/UI_CardDetail")) as GameObject;
		obj2.transform.parent = this.transform;
		obj2.transform.localScale = Vector3.one;
		obj2.transform.position = Vector3.back;
		m_CardDetail = obj2.GetComponent<UI_CardDetail>();
		
		SetupPlatform();
		
		CloseAll();
	}
	
	void SetupPlatform()
	{
		if (m_SpriteIconAchievement_ggl != null)
			m_SpriteIconAchievement_ggl.gameObject.SetActive(false);
		if (m_SpriteIconAchievement_ios != null)
			m_SpriteIconAchievement_ios.gameObject.SetActive(false);
#if UNITY_ANDROID
		if (m_SpriteIconAchievement_ggl != null)
			m_SpriteIconAchievement_ggl.gameObject.SetActive(true);
#else
		if (m_SpriteIconAchievement_ios != null)
			m_SpriteIconAchievement_ios.gameObject.SetActive(true);
#endif
	}

	TweenColor GetOrAddTweenColor(GameObject target)
	{
		TweenColor tween = target.GetComponent<TweenColor>();
		if (tween == null)
			tween = target.AddComponent<TweenColor>();
		return tween;
	}

	public void CloseAll()
	{
		CloseTopMenu();
		CloseBottomMenu();

		m_CommonMenu.SetActive(false);
		m_SerialInput.Close();
		
		m_CommonMenuButtonSerial.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Player.info.codeDispFlag);

		if (m_UserStatus != null)
		{
			Destroy(m_UserStatus.gameObject);
			m_UserStatus = null;
		}

		if (m_Option != null)
		{
			Destroy(m_Option.gameObject);
			m_Option = null;
		}

		if (m_ItemList != null)
		{
			Destroy(m_ItemList.gameObject);
			m_ItemList = null;
		}

		if (m_Present != null)
		{
			Destroy(m_Present.gameObject);
			m_Present = null;
		}

		if (null != m_BrigadeStatus)
		{
			Destroy(m_BrigadeStatus.gameObject);
			m_BrigadeStatus = null;
		}

		m_UnitDetail.gameObject.SetActive(false);
		m_CardDetail.gameObject.SetActive(false);
	}

	// ---------------------------------------------
	void OpenLockedMessage()
	{
		var message = Singleton<MessageManager>.I.GetMessage(Common_msg.MENU_WARN_LOCKED);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result ret) => {});
	}

	// ---------------------------------------------

	public void OpenTopMenu()
	{
		SetupPlatform();
		m_TopMenu.Refresh();
		m_TopMenu.gameObject.SetActive(true);
	}

	public void CloseTopMenu()
	{
		m_TopMenu.gameObject.SetActive(false);
	}
	
	public bool IsActiveTopMenu()
	{
		return m_TopMenu.gameObject.activeSelf;
	}

	public bool IsActiveBottomMenu()
	{
		return m_BottomMenu.gameObject.activeSelf;
	}
	
	// ---------------------------------------------
	public void ShowTopBoost(bool bShow)
	{
		m_TopMenuBoost.SetActive(bShow);
	}

	public void ScreenInTopMenu(float time = 1.0f)
	{
		iTween.StopByName(m_TopMenuStatus.gameObject, "ScreenAnimation");
		iTween.StopByName(m_TopMenuItemButton.gameObject, "ScreenAnimation");
		iTween.StopByName(m_TopMenuMenuButton.gameObject, "ScreenAnimation");
		
		if (time == 0.0f)
		{
			m_TopMenuStatus.transform.localPosition		= Vector3.zero;
			m_TopMenuItemButton.transform.localPosition		= Vector3.zero;
			m_TopMenuMenuButton.transform.localPosition		= Vector3.zero;
		}
		else
		{
			m_TopMenuStatus.transform.localPosition		= new Vector3(0, 200);
			m_TopMenuItemButton.transform.localPosition		= new Vector3(-400, 0);
			m_TopMenuMenuButton.transform.localPosition		= new Vector3(400, 0);
			
			iTween.MoveTo(m_TopMenuStatus.gameObject, iTween.Hash("name", "ScreenAnimation", "y", 0, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
			iTween.MoveTo(m_TopMenuItemButton.gameObject, iTween.Hash("name", "ScreenAnimation", "x", 0, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
			iTween.MoveTo(m_TopMenuMenuButton.gameObject, iTween.Hash("name", "ScreenAnimation", "x", 0, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
		}
	}

	public void ScreenOutTopMenu(float time = 1.0f)
	{
		iTween.StopByName(m_TopMenuStatus.gameObject, "ScreenAnimation");
		iTween.StopByName(m_TopMenuItemButton.gameObject, "ScreenAnimation");
		iTween.StopByName(m_TopMenuMenuButton.gameObject, "ScreenAnimation");
		
		if (time == 0.0f)
		{
			m_TopMenuStatus.transform.localPosition		= new Vector3(0, 200);
			m_TopMenuItemButton.transform.localPosition		= new Vector3(-400, 0);
			m_TopMenuMenuButton.transform.localPosition		= new Vector3(400, 0);
		}
		else
		{
			m_TopMenuStatus.transform.localPosition		= Vector3.zero;
			m_TopMenuItemButton.transform.localPosition		= Vector3.zero;
			m_TopMenuMenuButton.transform.localPosition		= Vector3.zero;
			
			iTween.MoveTo(m_TopMenuStatus.gameObject, iTween.Hash("name", "ScreenAnimation", "y", 200, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
			iTween.MoveTo(m_TopMenuItemButton.gameObject, iTween.Hash("name", "ScreenAnimation", "x", -400, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
			iTween.MoveTo(m_TopMenuMenuButton.gameObject, iTween.Hash("name", "ScreenAnimation", "x", 400, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
		}
	}

	public void ScreenInItemAndMenu(float time = 1.0f)
	{
		iTween.StopByName(m_TopMenuItemButton.gameObject, "ScreenAnimation");
		iTween.StopByName(m_TopMenuMenuButton.gameObject, "ScreenAnimation");
		
		if (time == 0.0f)
		{
			m_TopMenuItemButton.transform.localPosition		= Vector3.zero;
			m_TopMenuMenuButton.transform.localPosition		= Vector3.zero;
		}
		else
		{
			m_TopMenuItemButton.transform.localPosition		= new Vector3(-400, 0);
			m_TopMenuMenuButton.transform.localPosition		= new Vector3(400, 0);
			
			iTween.MoveTo(m_TopMenuItemButton.gameObject, iTween.Hash("name", "ScreenAnimation", "x", 0, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
			iTween.MoveTo(m_TopMenuMenuButton.gameObject, iTween.Hash("name", "ScreenAnimation", "x", 0, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
		}
	}

	public void ScreenOutItemAndMenu(float time = 1.0f)
	{
		iTween.StopByName(m_TopMenuItemButton.gameObject, "ScreenAnimation");
		iTween.StopByName(m_TopMenuMenuButton.gameObject, "ScreenAnimation");
		
		if (time == 0.0f)
		{
			m_TopMenuItemButton.transform.localPosition		= new Vector3(-400, 0);
			m_TopMenuMenuButton.transform.localPosition		= new Vector3(400, 0);
		}
		else
		{
			m_TopMenuItemButton.transform.localPosition		= Vector3.zero;
			m_TopMenuMenuButton.transform.localPosition		= Vector3.zero;
			
			iTween.MoveTo(m_TopMenuItemButton.gameObject, iTween.Hash("name", "ScreenAnimation", "x", -400, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
			iTween.MoveTo(m_TopMenuMenuButton.gameObject, iTween.Hash("name", "ScreenAnimation", "x", 400, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
		}
	}
	
	public void RefreshTopMenu()
	{
		m_TopMenu.Refresh();
	}

	// ---------------------------------------------
	public void OpenBottomMenu()
	{
		m_BottomMenu.SetActive(true);

		if (Singleton<OutGameManager>.IsValid())
		{
			m_SpriteBottomQuest.spriteName	= Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableQuest()	? "btn_bottom_quest"        : "btn_bottom_quest_off";
			m_SpriteBottomTown.spriteName	= Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown()	? "btn_bottom_town"			: "btn_bottom_town_off";
			m_SpriteBottomInn.spriteName	= Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInn()   ? "btn_bottom_deck"         : "btn_bottom_deck_off";
			m_SpriteBottomPortal.spriteName	= Singleton<GlobalDataManager>.I.m_Tutorial.IsEnablePortal() ? "btn_bottom_portal" : "btn_bottom_portal_off";
			m_SpriteBottomGacha.spriteName	= Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGacha() ? "btn_bottom_gacha" : "btn_bottom_gacha_off";
			m_SpriteBottomShop.spriteName	= "btn_bottom_shop_off";
		}
		
		
		m_ButtonBottomQuest.collider.enabled	= m_ButtonBottomQuest.isEnabled		= Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableQuest();
		m_ButtonBottomTown.collider.enabled 	= m_ButtonBottomTown.isEnabled		= Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown();
		m_ButtonBottomInn.collider.enabled		= m_ButtonBottomInn.isEnabled		= Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInn();
		m_ButtonBottomPortal.collider.enabled	= m_ButtonBottomPortal.isEnabled	= Singleton<GlobalDataManager>.I.m_Tutorial.IsEnablePortal();
		m_ButtonBottomGacha.collider.enabled	= m_ButtonBottomGacha.isEnabled		= Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGacha();

		m_SpriteBottomQuestLabel.gameObject.SetActive( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableQuest() );
		m_SpriteBottomTownLabel.gameObject.SetActive( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown() );
		m_SpriteBottomInnLabel.gameObject.SetActive( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInn() );
		m_SpriteBottomPortalLabel.gameObject.SetActive( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnablePortal() );
		m_SpriteBottomGachaLabel.gameObject.SetActive( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGacha() );

		if (m_TutorialFinger != null)
		{
			Destroy(m_TutorialFinger.gameObject);
			m_TutorialFinger = null;
		}
		System.Func<GameObject, UI_Finger> CreateFinger = (parent) =>
		{
			if (m_TutorialFinger != null)
			{
				Destroy(m_TutorialFinger.gameObject);
				m_TutorialFinger = null;
			}
			
			GameObject obj = Instantiate( Resources.Load("UI/Prefabs/UI_Finger") ) as GameObject;
			obj.transform.parent		= parent.transform;
			obj.transform.localScale	= Vector3.one;
			obj.transform.localPosition	= Vector3.up * 75.0f;
			m_TutorialFinger			= obj.GetComponent<UI_Finger>();
			
			return m_TutorialFinger;
		};
		
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() || Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToWorldTutorial())
		{
			if (Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Area)
			{
				CreateFinger(m_ButtonBottomQuest.gameObject);
			}
		}
		
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTownTutorial() && Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown() &&
		    Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Town)
		{
			CreateFinger(m_ButtonBottomTown.gameObject);
		}
		
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsInnTutorial() && Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Inn)
		{
			CreateFinger(m_ButtonBottomInn.gameObject);
		}
		
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsPortalTutorial() && Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Portal)
		{
			CreateFinger(m_ButtonBottomPortal.gameObject);
		}
		
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaTutorial() && Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Gacha)
		{
			CreateFinger(m_ButtonBottomGacha.gameObject);
		}
		
		// ---------------------------------------------
		m_SpriteBottomQuestSelectingLight.gameObject.SetActive(false);
		m_SpriteBottomTownSelectingLight.gameObject.SetActive(false);
		m_SpriteBottomInnSelectingLight.gameObject.SetActive(false);
		m_SpriteBottomPortalSelectingLight.gameObject.SetActive(false);
		m_SpriteBottomGachaSelectingLight.gameObject.SetActive(false);
		
		TweenColor light = null;
		
		switch (Singleton<OutGameManager>.I.GetCurrentScene())
		{
		case OutGameManager.Scene.Area:
			m_SpriteBottomQuestSelectingLight.gameObject.SetActive(true);
			light = GetOrAddTweenColor(m_SpriteBottomQuestSelectingLight.gameObject);
			break;
		case OutGameManager.Scene.Town:
			m_SpriteBottomTownSelectingLight.gameObject.SetActive(true);
			light = GetOrAddTweenColor(m_SpriteBottomTownSelectingLight.gameObject);
			break;
		case OutGameManager.Scene.Inn:
			m_SpriteBottomInnSelectingLight.gameObject.SetActive(true);
			light = GetOrAddTweenColor(m_SpriteBottomInnSelectingLight.gameObject);
			break;
		case OutGameManager.Scene.Portal:
			m_SpriteBottomPortalSelectingLight.gameObject.SetActive(true);
			light = GetOrAddTweenColor(m_SpriteBottomPortalSelectingLight.gameObject);
			break;
		case OutGameManager.Scene.Gacha:
			m_SpriteBottomGachaSelectingLight.gameObject.SetActive(true);
			light = GetOrAddTweenColor(m_SpriteBottomGachaSelectingLight.gameObject);
			break;
		}
		
		if (light != null)
		{
			light.from		= new Color(1.0f, 1.0f, 1.0f, 1.0f);
			light.to		= new Color(1.0f, 1.0f, 1.0f, 0.0f);
			light.duration	= 1.0f;
			light.style		= UITweener.Style.PingPong;
		}
	}

	public void CloseBottomMenu()
	{
		m_BottomMenu.SetActive(false);
	}

	public void ScreenInBottomMenu(float time = 1.0f)
	{
		foreach(var anchor in m_BottomButtonAnchors)
		{
			var ve = anchor.gameObject.transform.localPosition;
			ve.y = 0.0f;
			anchor.gameObject.transform.localPosition = ve;
		}
		
		if (time == 0.0f)
		{
			m_BottomMenu.transform.localPosition		= Vector3.zero;
		}
		else
		{
			m_BottomMenu.transform.localPosition		= new Vector3(0, -200);
			iTween.MoveTo(m_BottomMenu.gameObject, iTween.Hash("y", 0, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
		}
	}

	public void ScreenOutBottomMenu(float time = 1.0f)
	{
		foreach(var anchor in m_BottomButtonAnchors)
		{
			var ve = anchor.gameObject.transform.localPosition;
			ve.y = 0.0f;
			anchor.gameObject.transform.localPosition = ve;
		}
		
		if (time == 0.0f)
		{
			m_BottomMenu.transform.localPosition		= new Vector3(0, -200);
		}
		else
		{
			m_BottomMenu.transform.localPosition		= Vector3.zero;
			iTween.MoveTo(m_BottomMenu.gameObject, iTween.Hash("y", -200, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
		}
	}

	// ---------------------------------------------
	public void OpenBrigadeInfo(PlayerModel.Param player)
	{
		if (null != m_BrigadeStatus)
		{
			Destroy(m_BrigadeStatus.gameObject);
			m_BrigadeStatus = null;
		}
		
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_BrigadeStatus")) as GameObject;
		obj.transform.parent		= this.transform;
		obj.transform.localPosition	= Vector3.zero;
		obj.transform.localScale	= Vector3.one;
		m_BrigadeStatus				= obj.GetComponent<UI_BrigadeStatus>();
		m_BrigadeStatus.Open(player, ()=> {
			Destroy(m_BrigadeStatus.gameObject);
			m_BrigadeStatus = null;
			
			RefreshBadge();
		});
	}
	
	// ---------------------------------------------
	public void OpenUnitDetail(UnitModel.Param unit, System.Action onComplete = null)
	{
		m_UnitDetail.gameObject.SetActive(true);
		m_UnitDetail.Open(unit, Dialog.Type.OK, (UI_UnitDetail i, bool d)=> {
			m_UnitDetail.gameObject.SetActive(false);
			if(onComplete != null) onComplete();

			RefreshBadge();
		});
	}
	
	// ---------------------------------------------
	public void OpenCardDetail(CardModel.Param card, System.Action onComplete = null)
	{
		m_CardDetail.gameObject.SetActive(true);
		m_CardDetail.Open(card, (UI_CardDetail item)=> {
			m_CardDetail.gameObject.SetActive(false);
			if(onComplete != null) onComplete();

			RefreshBadge();
		} );
	}
	
	// ---------------------------------------------
	public void OpenUserStatus(CardModel.Param leader, UserInfoModel.Param userInfo, UserStatusModel.Param userStatus)
	{
		if (m_UserStatus != null)
			Destroy(m_UserStatus.gameObject);
		
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UserStatus")) as GameObject;
		obj.transform.parent = this.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		m_UserStatus = obj.GetComponent<UI_UserStatus>();
		m_UserStatus.Open(leader, userInfo, userStatus, () => { 
			Destroy(m_UserStatus.gameObject); 
			m_UserStatus = null;
			
			RefreshBadge();
		} );
	}

	// ---------------------------------------------
	public void OpenItemList()
	{
		if (m_ItemList != null)
			Destroy(m_ItemList.gameObject);

		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ItemList")) as GameObject;
		obj.transform.parent = this.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		m_ItemList = obj.GetComponent<UI_ItemList>();
		
		m_ItemList.Open(Singleton<GlobalDataManager>.I.m_Player.stockItems);
		m_ItemList.m_OnClose = () =>
		{
			Destroy(m_ItemList.gameObject); m_ItemList = null;
			RefreshBadge();
		};
	}
	
	void OnButtonPouch(GameObject buttonObj)
	{
		OpenItemList();
		
		RefreshBadge();
	}

	void OnButtonPresent(GameObject buttonObj)
	{
		if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
		{
			if (m_Present != null)
				Destroy(m_Present.gameObject);

			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Present")) as GameObject;
			obj.transform.parent = this.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_Present = obj.GetComponent<UI_Present>();
			
			m_Present.Open(() => { Destroy(m_Present.gameObject); m_Present = null; RefreshBadge(); });
		}
		else
		{
			OpenLockedMessage();
		}
	}
	
	void OnButtonUserStatus(GameObject buttonObj)
	{
		if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
		{
			OpenUserStatus( Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card,
						   Singleton<GlobalDataManager>.I.m_Player.info,
						   Singleton<GlobalDataManager>.I.m_Player.status );
			RefreshBadge();
		}
		else
		{
			OpenLockedMessage();
		}
	}

	void OnButtonOption(GameObject buttonObj)
	{
		if (m_Option != null)
			Destroy(m_Option.gameObject);

		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Option")) as GameObject;
		obj.transform.parent = this.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		m_Option = obj.GetComponent<UI_Option>();
		m_Option.Open(false, () => { Destroy(m_Option.gameObject); m_Option = null; RefreshBadge(); } );
	}

	void RefreshBadge()
	{
		if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
		{
			m_BadgeFriend.SetNum( Singleton<GlobalDataManager>.I.m_Player.status.noReadNum );
			m_BadgePresent.SetNum( Singleton<GlobalDataManager>.I.m_Player.status.presentNum );
		}
		else
		{
			m_BadgeFriend.SetNum(0);
			m_BadgePresent.SetNum(0);
		}
	}

	// ------------------------------------
	void OnButton(GameObject buttonObj)
	{
		RefreshBadge();

		switch(buttonObj.name)
		{
		case "Button Menu":
			m_CommonMenu.SetActive(true);
		break;

		case "Button Pouch":
			m_CommonMenu.SetActive(true);
		break;

		case "Button Status":
			// ステータスへの常時アクセスポイント(案１)：常時マイプロフィール表示
			OnButtonUserStatus(buttonObj);
		break;
					
		case "Button (btn_bottom_quest)":
			SceneManager.ChangeOutGame( OutGameManager.Scene.Area );
		break;
					
		case "Button (btn_bottom_simcity)":
			SceneManager.ChangeOutGame( OutGameManager.Scene.Town );
		break;

		case "Button (btn_bottom_deck)":
			SceneManager.ChangeOutGame( OutGameManager.Scene.Inn );
		break;
						
		case "Button (btn_bottom_portal)":
			SceneManager.ChangeOutGame( OutGameManager.Scene.Portal );
		break;
					
		case "Button (btn_bottom_gacha)":
			SceneManager.ChangeOutGame( OutGameManager.Scene.Gacha );
		break;

		case "Button (Back) CommonMenu":
			m_CommonMenu.SetActive(false);
		break;
		
		case "Button (News) CommonMenu":
			{
				Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_News);
			}
		break;
		
		case "Button (Friend) CommonMenu":
			if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
			{
				SceneManager.ChangeOutGame( OutGameManager.Scene.Friend );
				m_CommonMenu.SetActive(false);
			}
			else
			{
				OpenLockedMessage();
			}
		break;

		case "Button (Story) CommonMenu":
			// ストーリー
			GameObject story = Instantiate(Resources.Load("UI/Prefabs/UI_Test")) as GameObject;
			story.transform.parent		= this.transform;
			story.transform.localScale	= Vector3.one;
			story.transform.localPosition = Vector3.zero;
		break;

		case "Button (Help) CommonMenu":
			{
				Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Help);
			}
		break;

		case "Button (Serial) CommonMenu":
			if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
			{
				m_SerialInput.Open(()=>{});
			}
			else
			{
				OpenLockedMessage();
			}
		break;

		case "Button (Achievement) CommonMenu":
			// アチーブメント
			if (Singleton<GlobalDataManager>.I.m_CommonSaveData.isGameCenterSignedin)
			{
				if (NetworkNative.isAchievementServicesConnected())
				{
					UnityEngine.Social.ShowAchievementsUI();
				}
				else
				{
					UnityEngine.Social.localUser.Authenticate((bool success) => { UnityEngine.Social.ShowAchievementsUI(); });
				}
			}
			else
			{
				if (NetworkNative.isAchievementServiceAvailable())
				{
					UnityEngine.Social.localUser.Authenticate
					(
						(bool success) =>
						{
							if(success) Singleton<GlobalDataManager>.I.m_CommonSaveData.isGameCenterSignedin = true;
						}
					);
				}
			}
		break;

		case "Button (Title) CommonMenu":
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, "タイトル画面に戻りますか？", (Dialog.Result sel)=> {
				if (sel == Dialog.Result.Yes)
				{
					Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Title, true);
				}
			});
		break;

		case "Button (Send) Serial":
			if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
			{
				m_SerialInput.Open(()=>{});
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "（未実装）", null);
			}
			else
			{
				OpenLockedMessage();
			}
		break;
		}
	}
}
