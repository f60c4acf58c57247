/*
 * Runs the shop as a small state machine over Step. Open shows the category menu; choosing a
 * category creates a ShopBuildingList prefab. Choosing an entry either lifts an existing building
 * straight onto the map (Storage and Decoration) or first opens the build confirmation and then
 * creates a new level-1 building. Close tears both menus down, deactivates the shop and calls the
 * completion callback once, saying whether a building was placed. The tutorial flag is stored and
 * handed to each new list and to the confirmation menu.
 */
using System;
using System.Collections;
using UnityEngine;
using Constant = Refer;
using UIText = Message.Common_msg;

/// <summary>
/// ショップメニュークラス.
/// </summary>
public class ShopMenu : MonoBehaviour 
{

	/// <summary>
	/// ステップ
	/// </summary>
	private enum Step
	{
		/// <summary>
		/// Category is set by SetupCategoryMenu, Item by SetupBuildingMenu, Construct when a build
		/// completes, and Cancel before closing from the category menu; Destroy resets it to None.
		/// </summary>
		None = 0,
		Category,	// カテゴリーメニュー
		Item,		// アイテムメニュー
		Construct,	// 建物設置メニュー
		Cancel,		// キャンセル
		Max,
	}

	/// <summary>
	/// 建物カテゴリ
	/// </summary>
	public enum Category
	{
		House = 0,	// 施設
		Laboratory,	// 研究所
		Training,	// 訓練場
		Resource,	// 建物
		Decoration,	// 装飾品
		Storage,	// 倉庫
	}

	/// <summary>
	/// メニューステップ
	/// </summary>
	private Step step = Step.None;

	/// <summary>
	/// カテゴリーメニュー
	/// </summary>
	/// 
	[SerializeField]
	private UI_ShopCategory caetgoryMenu = null;

	/// <summary>
	/// 建物リスト
	/// </summary>
	private ShopBuildingList shopBuildingList = null;

	/// <summary>
	/// 終了コールバック
	/// </summary>
	private Action<bool> callbackComplete = null;

	/// <summary>
	/// 建物カテゴリ
	/// </summary>
	private ShopMenu.Category buildingCategory;

	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="onComplete">閉じた後のコールバック</param>
    public void Open(Action<bool> onComplete)
    {
        this.callbackComplete = onComplete;

		this.gameObject.SetActive(true);

		this.SetupCategoryMenu();
    }

    /// <summary>
    /// 閉じる
    /// </summary>
	/// <param name="decision">決定したか</param>
	public void Close(bool decision = false)
	{
		this.Destroy();

        // The callback is cleared after it runs, so repeated Close calls invoke it at most once.
        if (null != this.callbackComplete)
        {
            this.callbackComplete(decision);
        }
        this.callbackComplete = null;
    }

	/// <summary>
	/// ビュー再ロード
	/// </summary>
	public void UpdateDisplay()
	{
		// カテゴリー時はカテゴリーメニューを再取得
		if (this.step == Step.Category)
		{
			// Only the menu for the current step is rebuilt; in None or Construct nothing happens.
			this.CleanupCategoryMenu();
			this.SetupCategoryMenu();
		}
		// アイテム時は建物メニューを再取得
		else if (this.step == Step.Item)
		{
			this.CleanupBuildingMenu();
			// buildingCategory keeps the last chosen category so the list can be rebuilt with the
			// same content.
			this.SetupBuildingMenu(this.buildingCategory);
		}
	}//UpdateDisplay

    /// <summary>
    /// メニューを消去
    /// </summary>
	public void Destroy()
	{
		this.CleanupBuildingMenu();
		this.CleanupCategoryMenu();

		this.gameObject.SetActive(false);

		this.step = Step.None;
	}

	/// <summary>
	/// カテゴリーメニュー作成
	/// </summary>
	private void SetupCategoryMenu()
	{
		// The category menu calls SetupBuildingMenu with the chosen category.
		this.caetgoryMenu.Open(this.SetupBuildingMenu);
		
		this.step = Step.Category;
	}

	/// <summary>
	/// カテゴリーメニュー消去
	/// </summary>
	private void CleanupCategoryMenu()
	{
		this.caetgoryMenu.Close();
	}

	/// <summary>
	/// 建物メニュー作成
	/// </summary>
	private void SetupBuildingMenu(ShopMenu.Category category)
	{
		// カテゴリーメニュー消去
		this.CleanupCategoryMenu();

		this.buildingCategory = category;

		// A new list prefab is created for every category choice, placed at this menu's origin
		// with identity rotation and unit scale.
		this.shopBuildingList = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Town/UI_ShopList"))).GetComponent<ShopBuildingList>();
		this.shopBuildingList.transform.parent = this.transform;
		this.shopBuildingList.transform.localPosition = Vector3.zero;
		this.shopBuildingList.transform.localRotation = Quaternion.identity;
		this.shopBuildingList.transform.localScale = Vector3.one;

		// This GameObject is passed so the list's close button message reaches OnShopListClose
		// here.
		this.shopBuildingList.CreateShopBuildingList(this.gameObject, category, this.OnClickBuildingItem);
		this.shopBuildingList.Open();

		// チュートリアルの有効/無効を設定
		this.shopBuildingList.SetTutorial( this.IsTutorialEnable );

		this.step = Step.Item;
	}

	/// <summary>
	/// 建物メニュー削除
	/// </summary>
	private void CleanupBuildingMenu()
	{
		// Returns without doing anything when no list exists, for example when Destroy runs from
		// the category step.
		if (null == this.shopBuildingList)
		{
			return;
		}
		this.shopBuildingList.Close();
		this.shopBuildingList.DestroyShopBuildingList();
		UnityEngine.Object.Destroy(this.shopBuildingList.gameObject);
		this.shopBuildingList = null;

	}

	/// <summary>
	/// ショップ閉じた
	/// </summary>
	private void OnShopListClose()
	{
		// In the Item step the close button returns to the category menu; in the Category step it
		// closes the shop. Other steps ignore it.
		switch (this.step)
		{
			case Step.Category:
				this.step = Step.Cancel;
				// 閉じる
				this.Close();
				break;
			case Step.Item:
				// リストを消して
				this.CleanupBuildingMenu();
				// カテゴリーメニューへ戻る
				this.SetupCategoryMenu();
				break;
		}
	}//OnShopListClose

    /// <summary>
    /// カテゴリーアイテムが選択されたときの処理
    /// </summary>
    /// <param name="category">カテゴリー</param>
	private void OnClickCategoryItem(ShopMenu.Category category)
	{
		// カテゴリーメニュー消去
		this.CleanupCategoryMenu();

		// 建物メニュー作成
		this.SetupBuildingMenu(category);
	}

    /// <summary>
    /// 建物アイテムが選択されたときの処理
    /// </summary>
    /// <param name="obj">選択したオブジェクト</param>
	private void OnClickBuildingItem(GameObject obj)
	{
        // 消すと値が取れなくなるので閉じる
        this.shopBuildingList.Close();

		// The list was only deactivated above, so this component can still be read, and the list
		// can be reopened if the confirmation is cancelled.
		ShopBuildingListItem item = obj.transform.GetComponent<ShopBuildingListItem>();
		// Storage and Decoration entries move an existing building, so no confirmation is shown.
		if (item.Category == ShopMenu.Category.Storage || item.Category == ShopMenu.Category.Decoration)
		{
			// ストレージからの建物を取得
			var param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => { return o.bId == item.BuiltBuilding.bId; });

			// 大工の空きを確認、空き無しで警告を表示
			if ( !Singleton<TownManager>.I.CheckCarpentersFree() ) {
				// With no free carpenter, the shop closes without a decision.
				this.Close();
				return;
			}

			Vector3 build_pos = Vector3.zero;

			// The build position is the ground point under the screen centre, found by a raycast
			// limited to the "Stage" layer; if it misses, the shop closes.
			if (!Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(
				new Vector2(Screen.width / 2, Screen.height / 2),
				ref build_pos,
				1 << LayerMask.NameToLayer("Stage")))
			{
				// RayCast取得失敗
				this.Close();
				return;
			}
			// Falls back to level 1 when the entry has no BuiltBuilding.
			int level = 1;
			if (item.BuiltBuilding != null)
			{
				level = item.BuiltBuilding.bLevel;
			}

			// Build runs as a coroutine on this component and passes the created building to the
			// callback. Setting Info to the existing record makes it that same building being
			// moved, not a new one.
			IEnumerator enumerator = Singleton<TownManager>.I.Build(level, param, 0, 0, (building) =>
				{
					building.Info = item.BuiltBuilding;

					// 自動起動
					building.isStartup = true;

					// 座標設定
					building.SetPosition(build_pos, false);

					// 建設物を強制的に選択する
					Singleton<TownManager>.I.SelectBuilding(building);

					// ストレージ選択から移動、デコレーションは区別
					building.OnMoving(Building.MoveMode.StorageMove);

					// ビルドメニューは非表示
					Singleton<TownManager>.I.BuildingMenu.gameObject.SetActive(false);

					this.step = Step.Construct;
					// Close(true) tells the caller that a building was placed.
					this.Close(true);
				});
			this.StartCoroutine(enumerator);

		}
		else
		{
			// 製造物なら確認画面をキャンセル可にして開く
			string buildingName = UI_BuildingConfirm.GetBuildingItemSaveName(item.BuildingId);
			// Recording the save name here is what stops UpdateNew from showing the New badge for
			// this building next time.
			if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding(buildingName))
			{
				// 建物内になければランダムを消した状態とするために登録
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTownBuilding(buildingName);
			}
			// The confirmation opens for level 1; a false result reopens the same list with its
			// entries intact.
			Singleton<TownManager>.I.BuildingConfirmMenu.Open(item.BuildingId, 1, false,
				(result) =>
				{
					if (result)
					{
						// 建物設置メニュー
						var param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => { return o.bId == Singleton<TownManager>.I.BuildingConfirmMenu.BuildingId; });

						Vector3 build_pos = Vector3.zero;

						if (!Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(
							new Vector2(Screen.width / 2, Screen.height / 2),
							ref build_pos,
							1 << LayerMask.NameToLayer("Stage")))
						{
							// RayCast取得失敗
							this.Close();
							return;
						}

						BuildingModel.BuildingInfo info = param.cityBuildlingLevelMasterArr.Find((o) => { return o.bLevel == 1; });

						// 建物を生成
						IEnumerator enumerator = Singleton<TownManager>.I.Build(1, param, 0, 0, (building) =>
							{
								building.SetPosition(build_pos, false);
								// ビルド中に設定
								building.isStartup = true;
								// 倉庫に登録
								Singleton<TownManager>.I.SetConstructBuilding(building);
								// 建設物を強制的に選択する
								Singleton<TownManager>.I.SelectBuilding(building);
								// 持ち上げた処理を始める
								if (0 < info.crystal)
								{
									building.OnMoving(Building.MoveMode.ConstructCrystalMove);
								}
								else
								{
									building.OnMoving(Building.MoveMode.ConstructMove);
								}
								// ビルドメニューを表示しない
								Singleton<TownManager>.I.BuildingMenu.gameObject.SetActive(false);

								this.step = Step.Construct;
								this.Close(true);
							});
						this.StartCoroutine(enumerator);

					}
					else
					{
						this.shopBuildingList.Open();
					}
				});

			// チュートリアルの有効/無効を設定
			Singleton<TownManager>.I.BuildingConfirmMenu.SetTutorial( this.IsTutorialEnable );
		}
	}


	/// <summary>
	/// チュートリアルが有効かどうかを示します。
	/// </summary>
	private bool IsTutorialEnable { get; set; }

	/// <summary>
	/// チュートリアルの有効/無効を設定します。
	/// </summary>
	/// <param name="isTutorialEnable"></param>
	public void SetTutorial( bool isTutorialEnable ) {
		this.IsTutorialEnable = isTutorialEnable;
	}

}
