/*
 * Fills and drives one shop list entry. One Setup overload takes a master building id: it shows
 * built count against the allowed count and the required level, and enables the entry only when
 * both limits allow it. The other takes an existing player building: it shows that building's
 * level and is always enabled. Both load the picture asynchronously and refresh the New badge,
 * which can also write save data. The build button passes this entry's GameObject to the callback
 * from Setup, and the warning button explains why the entry is locked. SetTutorialEnable overrides
 * the button state, so it must run after Setup.
 */
using System;
using UnityEngine;

/// <summary>
/// 建物リストアイテムクラス
/// </summary>
public class ShopBuildingListItem : MonoBehaviour
{
	/// <summary>
	/// 建物ID
	/// </summary>
	private int buildingId;

	/// <summary>
	/// 無効にする際に表示する半透過画像
	/// </summary>
	[SerializeField] private GameObject disableSprite;

	/// <summary>
	/// 建築ボタン
	/// </summary>
	[SerializeField] private UIButton buildButton;

	/// <summary>
	/// New表示 ※所持している場合は表示しない
	/// </summary>
	[SerializeField] private GameObject newObject;

	/// <summary>
	/// 建物画像
	/// </summary>
	[SerializeField] private UITexture imageTexture;

	/// <summary>
	/// アイテムタイトル
	/// </summary>
	[SerializeField] private UILabel itemTitle;
	/// <summary>
	/// アイテム詳細
	/// </summary>
	[SerializeField] private UILabel itemDetail;

	/// <summary>
	/// 建物数ラベル
	/// </summary>
	[SerializeField] private UILabel buildLabel;
	/// <summary>
	/// 建物数表示
	/// </summary>
	[SerializeField] private UILabel buildNum;

	/// <summary>
	/// 建物建設に必要な宮殿レベルラベル
	/// </summary>
	[SerializeField] private UILabel levelLabel;
	/// <summary>
	/// 建物建設に必要な宮殿レベル
	/// </summary>
	[SerializeField] private UILabel lavelValueLabel;

	/// <summary>
	/// クリックした際に呼び出される処理
	/// </summary>
	private Action<GameObject> onNotifyClick = null;
	/// <summary>
	/// 建物の建設制限を超えているかどうかを判定するフラグ
	/// </summary>
	private bool isValidLevel = false;

	/// <summary>
	/// UI_Finger
	/// </summary>
	private UI_Finger m_Finger = null;


	/// <summary>
	/// チュートリアルかどうか
	/// </summary>
	private bool isTutorial;

	/// <summary>
	/// 建物IDを返す
	/// </summary>
	public int BuildingId
	{
		// Set only by the id overload; entries set up from an existing building keep the default
		// 0.
		get { return this.buildingId; }
	}//BuildingId

	/// <summary>
	/// ストレージ内建物情報を返す
	/// </summary>
	public TownModel.BuiltBuildingInfo BuiltBuilding
	{
		// Set only by the existing-building overload; it stays null for master entries.
		get;
		private set;
	}//BuiltBuilding

	/// <summary>
	/// リスト種別を返す
	/// </summary>
	public ShopMenu.Category Category
	{
		get;
		private set;
	}//Category

	/// <summary>
	/// リストアイテムセットアップ
	/// </summary>
	/// <param name="id">建物ID</param>
	/// <param name="category">リスト種別</param>
	/// <param name="onNotify">建物選択時のコールバック</param>
	public void Setup(int id, ShopMenu.Category category, Action<GameObject> onNotify)
	{
		this.buildingId = id;
		this.Category = category;
		this.onNotifyClick = onNotify;

		// The level-1 row supplies the picture, matching the level-1 build that ShopMenu starts
		// for master entries.
		BuildingModel.Param param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find((o) => { return o.bId == this.buildingId; });
		BuildingModel.BuildingInfo info = param.cityBuildlingLevelMasterArr.Find((o) => { return o.bLevel == 1; });
		// The active buildable gives the allowed count bNum, and the lower buildable gives the
		// required level.
		TownMasterModel.Buildable buildable = Singleton<TownManager>.I.GetActiveBuildableInfo(id);
		TownMasterModel.Buildable dependBuilidingInfo = Singleton<TownManager>.I.GetLowerBuildableInfo(id);
		int num = Singleton<TownManager>.I.GetBuildingCount(this.buildingId);

		// UpdateNew reads Category and buildingId, so it must come after they are set above.
		this.UpdateNew();
		this.itemTitle.text = param.name;
		this.itemDetail.text = param.description;

		this.buildLabel.gameObject.SetActive(true);
		this.buildNum.gameObject.SetActive(true);
		this.buildLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_BUILD_COUNT);
		// For example, 2 built with bNum 3 shows "2/3".
		this.buildNum.text = num.ToString() + "/" + buildable.bNum;

		// The picture stays hidden until the load callback sets it. The callback ignores a null
		// asset and checks that imageTexture still exists, since the entry may be destroyed before
		// the load finishes.
		this.imageTexture.gameObject.SetActive(false);
		this.imageTexture.mainTexture = null;
		this.StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(info.GetImagePath(), this, 
			(asset) =>
			{
				if (asset == null) { return; };
				var texture = asset.asset as Texture2D;
				if (this.imageTexture != null)
				{
					this.imageTexture.mainTexture = texture;
					this.imageTexture.gameObject.SetActive(true);
				}
			}, true, false));

		// 所持数が最大数を超えていた場合選択不可グレー画像を表示
		bool isAvailable = true;
		this.buildNum.color = Color.white;
		// Reaching the limit already locks the entry: with 3 built and bNum 3, the count turns
		// red.
		if (buildable.bNum <= num)
		{
			// 色変更
			this.buildNum.color = Color.red;
			isAvailable = false;
		}

		levelLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_NEED_LEVEL );
		lavelValueLabel.text = dependBuilidingInfo.level.ToString();
		// A required level above the player's level locks the entry and clears isValidLevel, which
		// OnButtonWarning uses to choose its message.
		if (dependBuilidingInfo.level > Singleton<GlobalDataManager>.I.m_Player.status.level)
		{
			// 色変更
			isAvailable = false;
			this.isValidLevel = false;
			this.levelLabel.color = Color.red;
			this.lavelValueLabel.color = Color.red;
		}
		else {
			this.isValidLevel = true;
			this.levelLabel.color = Color.white;
			this.lavelValueLabel.color = Color.white;
		}

		// Both the button and its collider are switched, so a locked entry takes no build clicks,
		// and the semi-transparent sprite greys it out.
		if (isAvailable)
		{
			this.disableSprite.gameObject.SetActive(false);
			this.buildButton.enabled = this.buildButton.collider.enabled = true;
		}
		else
		{
			this.disableSprite.gameObject.SetActive(true);
			this.buildButton.enabled = this.buildButton.collider.enabled = false;
		}
	}//Setup

	/// <summary>
	/// リストアイテムセットアップ：ストレージ
	/// </summary>
	/// <param name="built"></param>
	/// <param name="category"></param>
	/// <param name="onNotify"></param>
	public void Setup(TownModel.BuiltBuildingInfo built, ShopMenu.Category category, Action<GameObject> onNotify)
	{
		this.BuiltBuilding = built;
		this.Category = category;
		this.onNotifyClick = onNotify;

		BuildingModel.Param param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find((o) => { return o.bId == built.bId; } );
		// The row for the building's own bLevel is used, so the picture matches its current level.
		BuildingModel.BuildingInfo info = param.cityBuildlingLevelMasterArr.Find((o) => { return o.bLevel == built.bLevel; } );

		this.UpdateNew();
		this.itemTitle.text = param.name;
		this.itemDetail.text = param.description;
		this.buildLabel.gameObject.SetActive(false);
		this.buildNum.gameObject.SetActive(false);
		this.imageTexture.gameObject.SetActive(false);
		this.imageTexture.mainTexture = null;
		this.StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(info.GetImagePath(), this,
			(asset) =>
			{
				if (asset == null) { return; };
				var texture = asset.asset as Texture2D;
				if (this.imageTexture != null)
				{
					this.imageTexture.mainTexture = texture;
					this.imageTexture.gameObject.SetActive(true);
				}
			}, true, false));
		// Here the level label shows the building's level rather than a requirement, and the count
		// labels were hidden above.
		this.levelLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV);
		this.lavelValueLabel.text = built.bLevel.ToString();
		this.lavelValueLabel.color = Color.white;

		// 有効
		this.disableSprite.gameObject.SetActive(false);
		this.buildButton.enabled = this.buildButton.collider.enabled = true;
	}//Setup

	/// <summary>
	/// New表示更新
	/// </summary>
	public void UpdateNew()
	{
		// For Decoration, the first time an ubId is seen it is recorded in save data and the badge
		// is shown, so the badge appears only on that first display. The check reads
		// BuiltBuilding, which only the existing-building overload sets.
		if (ShopMenu.Category.Decoration == this.Category)
		{
			// 保存データのデコレーションリストを検索して存在しなければNew表示を付ける
			if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownDecoration(this.BuiltBuilding.ubId))
			{
				// デコレーション内新規登録
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTownDecoration(this.BuiltBuilding.ubId);
				this.newObject.SetActive(true);
			}
			else
			{
				this.newObject.SetActive(false);
			}
		}
		else if (ShopMenu.Category.Storage != this.Category)
		{
			// Master entries show the badge until their save name has been recorded, which
			// ShopMenu does when the entry is chosen. An empty save name never shows it, and
			// Storage never shows it.
			string saveTxt = UI_BuildingConfirm.GetBuildingItemSaveName(this.buildingId);
			if (String.IsNullOrEmpty(saveTxt))
			{
				this.newObject.SetActive(false);
			}
			else
			{
				if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding(saveTxt))
				{
					this.newObject.SetActive(true);
				}
				else
				{
					this.newObject.SetActive(false);
				}
			}
		}
		else
		{
			this.newObject.SetActive(false);
		}
	}

	/// <summary>
	/// リスト有効かを返す
	/// </summary>
	public bool isEnabled
	{
		// Toggles this component's enabled flag, not the build button.
		get
		{
			return this.enabled;
		}
		set
		{
			this.enabled = value;
		}
	}//isEnabled

	/// <summary>
	/// 建設ボタンが押されたときの処理
	/// </summary>
	private void OnButtonBuild()
	{
		if (null != this.onNotifyClick)
		{
			// The GameObject is passed so the receiver can read Category, BuildingId and
			// BuiltBuilding from it.
			this.onNotifyClick(this.gameObject);
		}
	}//OnButtonBuild

	/// <summary>
	/// ビルド情報ボタンが押された時の反応
	/// </summary>
	private void OnButtonWarning()
	{
		// The tutorial lock is reported first. Otherwise, when the level is met, the lock must
		// come from the count limit; if not, from the level.
		if (this.isTutorial)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_WARN_LOCKED), null);
		}
		else if (isValidLevel) { Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_BUILD_NUM_NOT_KEEP), null); }
		else { Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_BUILD_LEVEL), null); }
	}

	/// <summary>
	/// FingerのGameObjectを作成する
	/// </summary>
	/// <param name="parent"></param>
	/// <returns></returns>
	private UI_Finger CreateFinger( GameObject parent ) {
		// Any earlier finger is destroyed first, so an entry never holds more than one.
		this.DestroyFinger();

		GameObject goFinger = Instantiate( Resources.Load( "UI/Prefabs/UI_Finger" ) ) as GameObject;

		goFinger.transform.parent = parent.transform;
		goFinger.transform.localScale = Vector3.one;
		goFinger.transform.localPosition = Vector3.zero;

		this.m_Finger = goFinger.GetComponent<UI_Finger>();

		return m_Finger;
	}

	/// <summary>
	/// Fingerを破棄します。
	/// </summary>
	private void DestroyFinger() {
		if ( null != this.m_Finger ) {
			Destroy( this.m_Finger.gameObject );
			this.m_Finger = null;
		}
	}

	/// <summary>
	/// チュートリアルの有効フラグを設定します。
	/// </summary>
	/// <param name="bEnable"></param>
	public void SetTutorialEnable( bool bEnable ) {
		this.isTutorial = bEnable;


		if ( bEnable ) {
			// During the tutorial only the entry with id 18 stays usable, with a finger on its
			// build button. Every other entry is greyed out and its button switched off. Turning
			// the tutorial off only removes the finger; the button state set here stays until
			// Setup runs again.
			if ( this.buildingId == 18 ) {

				this.CreateFinger( buildButton.gameObject );

			} else {
				this.DestroyFinger();

				// 残りの建物は一時的に操作不可にしておきます。
				this.newObject.SetActive( false );
				this.disableSprite.gameObject.SetActive( true );
				this.buildButton.enabled = this.buildButton.collider.enabled = false;
			}


		} else {
			this.DestroyFinger();

		}
	}

}
