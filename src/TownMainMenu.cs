/*
 * The main menu of my town: the shop, walk and visit buttons, slid in and out with the other town
 * menus. The shop button opens the ShopMenu (with its tutorial on, and a finger on the button,
 * while the building tutorial runs); the walk button switches the walking mode; the visit button
 * asks for the friend list (city/friendlist), shows it as the friend screen does (a page at a time)
 * and goes to the town of the friend chosen in it; its back button goes nowhere.
 */
using UnityEngine;

public class TownMainMenu : MonoBehaviour
{
	// 画面外に出し入れするボタン群
	[SerializeField]
	private GameObject menuObject;

	// ショップボタン
	[SerializeField]
	private UIButton shopButton;

	// ショップメニュー
	[SerializeField]
	private ShopMenu shopMenu;

	// 歩くボタン（編集中は「歩く」、歩いている間は「戻る」を表示）
	[SerializeField]
	private UIButton walkButton;
	[SerializeField]
	private GameObject walkObject;
	[SerializeField]
	private GameObject editObject;

	// おでかけボタン
	[SerializeField]
	private UIButton odekakeButton;

	// おでかけ先のフレンド一覧（戻るボタンつき）
	[SerializeField]
	private GameObject friendListObject;

	private UI_FriendList friendList;

	private UI_Finger m_Finger;

	public void Open()
	{
		gameObject.SetActive(true);
		ShowWalkButton(true, true);
		UpdateDisplay();
		TutorialProc();
	}

	public void Close()
	{
		DestroyFinger();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Closes the menu together with its shop.
	/// </summary>
	public void Destroy()
	{
		shopMenu.Destroy();
		Close();
	}

	public void ScreenIn(float time = 1.0f)
	{
		Slide(new Vector3(300.0f, 0.0f), Vector3.zero, time);
	}

	public void ScreenOut(float time = 1.0f)
	{
		Slide(Vector3.zero, new Vector3(300.0f, 0.0f), time);
	}

	// the buttons slide from one place to the other (time 0: put there at once)
	private void Slide(Vector3 from, Vector3 to, float time)
	{
		menuObject.transform.localPosition = (0 == time) ? to : from;
		if (0 != time)
		{
			iTween.MoveTo(menuObject, iTween.Hash(
				"position", to,
				"islocal", true,
				"time", time,
				"easetype", iTween.EaseType.easeOutExpo
			));
		}
	}

	/// <summary>
	/// Buttons enabled as far as the tutorial allows; an open shop is rebuilt.
	/// </summary>
	public void UpdateDisplay()
	{
		SetButtonEnable(shopButton, Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTownBuild());
		SetButtonEnable(walkButton, Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTownWalk());
		SetButtonEnable(odekakeButton, Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTownWalk());
		if (shopMenu.gameObject.activeSelf)
		{
			shopMenu.UpdateDisplay();
		}
	}

	public void ShowShopButton(bool isShow)
	{
		shopButton.gameObject.SetActive(isShow);
	}

	/// <summary>
	/// isEditMode: the button offers to walk (true) or to go back to editing (false).
	/// </summary>
	public void ShowWalkButton(bool isShow, bool isEditMode)
	{
		walkButton.gameObject.SetActive(isShow);
		walkObject.SetActive(isEditMode);
		editObject.SetActive(!isEditMode);
	}

	/// <summary>
	/// While the building tutorial runs, a finger points at the shop button.
	/// </summary>
	public void TutorialProc()
	{
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildStartTutorial())
		{
			CreateFinger(shopButton.gameObject);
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
			Object.Destroy(m_Finger.gameObject);
			m_Finger = null;
		}
	}

	// ショップ
	private void OnClickShop()
	{
		if (Singleton<TownManager>.I.IsRegulateUI)
		{
			return;
		}
		DestroyFinger();
		Singleton<TownManager>.I.CancelSelectBuilding();
		ScreenOut(0.5f);
		shopMenu.SetTutorial(Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildStartTutorial());
		shopMenu.Open(decision =>
		{
			// 建物を置いたときは選択が終わってから戻る
			if (!decision)
			{
				ScreenIn(0.5f);
				TutorialProc();
			}
		});
	}

	// 歩く・戻る
	private void OnClickWalk()
	{
		if (Singleton<TownManager>.I.IsRegulateUI)
		{
			return;
		}
		if (Singleton<TownManager>.I.IsWalkingMode)
		{
			Singleton<TownManager>.I.CleanupWalkingMode();
		}
		else
		{
			Singleton<TownManager>.I.SetupWalkingMode();
		}
	}

	// おでかけ（フレンドの街へ）: 一覧から選んだフレンドの街へ行く
	private void OnClickOdekake()
	{
		if (Singleton<TownManager>.I.IsRegulateUI)
		{
			return;
		}
		RequestFriendList(0, ret =>
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_FriendList")) as GameObject;
			obj.transform.parent = friendListObject.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			friendList = obj.GetComponent<UI_FriendList>();
			friendList.m_RequestNextPageItems = (list, page) => RequestFriendList(page, next => list.AddListItems(next, page));
			friendList.m_OpenFriendDetailDialog = info =>
			{
				OnClickOdekakeBack();
				Singleton<TownManager>.I.OdekakeFriendInfo = info;
				Singleton<TownManager>.I.ChangeScene(TownManager.NextScene.Odekake);
			};
			friendListObject.SetActive(true);
			friendList.CreateFriendList(ret, UI_FriendList.DispType.FOLLOW);
		});
	}

	// フレンド一覧の1ページを取得する
	private void RequestFriendList(int page, System.Action<FriendModel> onSuccess)
	{
		TownFriendModel.RequestFriendList requestData = new TownFriendModel.RequestFriendList();
		requestData.page = page;
		Singleton<TownManager>.I.InRegulateUI();
		Singleton<NetworkManager>.I.Request<TownFriendModel.RequestFriendList, TownFriendModel>(TownFriendModel.RequestFriendList.path, requestData,
			ret =>
			{
				Singleton<TownManager>.I.OutRegulateUI();
				if (ret.Error != App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
					return;
				}
				FriendModel friendModel = new FriendModel();
				friendModel.result.friendInfoList = ret.result.friendInfoList;
				friendModel.result.pageNumMax = ret.result.pageNumMax;
				onSuccess(friendModel);
			}, string.Empty);
	}

	// おでかけの戻る（一覧を閉じる）
	private void OnClickOdekakeBack()
	{
		if (null != friendList)
		{
			Object.Destroy(friendList.gameObject);
			friendList = null;
		}
		friendListObject.SetActive(false);
	}
}
