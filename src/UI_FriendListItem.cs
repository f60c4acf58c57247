/*
 * Shows one friend row. CreateItem copies the FriendInfo's name, level, comment and last login
 * into labels, calls UpdateView, and adds a unit icon whose click opens the unit detail. OnButton
 * routes taps by the tapped object's name to m_OnButton or m_OnButtonBG, which the owning list
 * assigns. UpdateView toggles the button and follow icons for the current DispType and must be run
 * again after m_FriendInfo's follow flags change.
 */
using UnityEngine;
using System;
using Message;

/// <summary>
/// Friend list item.
/// フレンドリスト項目
/// </summary>
public class UI_FriendListItem : MonoBehaviour
{
	// 表示タイプ
	public enum DispType {
		FOLLOW,			// フォロー
		FOLLOWER,		// フォロワー
		SEARCH,			// 検索
		MESSAGE,		// メッセージ
		SELECT,			// 選択
		SELECT_NPC,		// NPC選択(フレンド、NPC)
		PORTAL,			// ポータル
		/// <summary>
		/// These aliases share the values of SELECT and SELECT_NPC, so a switch handles them
		/// through those cases.
		/// </summary>
		HelperList = SELECT,	// クエストのヘルパー選択
		NpcList = SELECT_NPC,	// クエストのNPC選択
	}
	
	[SerializeField] private UILabel	m_LabelName;			// 名前
	[SerializeField] private UILabel	m_LabelRank;			// ランク
	[SerializeField] private UILabel	m_LabelComment;			// ひとこと
	[SerializeField] private UISprite	m_SpriteFooter;			// 足元
	[SerializeField] private UILabel	m_LabelDateTitle;		// 日時タイトル
	[SerializeField] private UILabel	m_LabelDate;			// 日時
	[SerializeField] private UILabel	m_LabelBP;				// BP
	[SerializeField] private UISprite	m_SpriteFollowing;		// フォローアイコン
	[SerializeField] private UISprite	m_SpriteFollower;		// フォロワーアイコン
	[SerializeField] private UISprite	m_SpriteMutually;		// フォローフォロワーアイコン
	[SerializeField] public  UIButton	m_Button;				// ボタン
	
	[SerializeField] private GameObject m_UnitIconParent;       // ユニットアイコン親
	[SerializeField] private UILabel	m_LabelLevel;			// Lv
	[SerializeField] private GameObject m_LabelDateObject;      // 日時オブジェクト
	[SerializeField] private GameObject m_LabelBPObject;        // BPオブジェクト
	[SerializeField] private GameObject m_PageName;             // 画面外に消える名前のページ
	[SerializeField] private GameObject m_PageComment;          // 画面外に消えるコメントのページ
	
	public FriendInfo m_FriendInfo;
	public UnitModel.Param m_Unit;
	public DispType m_DispType;
	
	public Action<UI_FriendListItem> m_OnButton;
	public Action<UI_FriendListItem> m_OnButtonBG;
	public Action<int, int, bool> m_OpenMessageDetailPage;
	
	public UI_UnitListItem Icon { get { return m_UnitListItem; } }
	private UI_UnitListItem m_UnitListItem;
	
	public void CreateItem(FriendInfo friendInfo, DispType dispType)
	{
		m_FriendInfo = friendInfo;
		m_DispType = dispType;
		m_LabelName.text = friendInfo.userInfo.name;
		// The rank label shows the user's level, while the unit's level goes to m_LabelLevel, e.g.
		// "Lv12".
		m_LabelRank.text = friendInfo.userStatus.level.ToString();
		m_LabelComment.text = friendInfo.userInfo.comment;
		m_LabelDateTitle.text = Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_LAST_LOGIN);
		m_LabelDate.text = friendInfo.userInfo.lastLogin;
		m_LabelLevel.text = string.Format("Lv{0}", m_FriendInfo.Unit.Level);
		
		// Runs before the icon exists, so it depends only on the labels and FriendInfo.
		UpdateView();
		
		// A new icon is loaded and parented on each call, so calling CreateItem twice on the same
		// row adds a second icon.
		GameObject obj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
		obj.transform.parent = m_UnitIconParent.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		m_UnitListItem = obj.GetComponent<UI_UnitListItem>();
		m_UnitListItem.Open(m_FriendInfo.Unit, UI_UnitListItem.ParamShowType.None, false);
		m_UnitListItem.m_OnClick = OnShowDetail;
	}
	
	public void OnShowDetail(UI_UnitListItem item)
	{
		Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null);
	}
	
	/// <summary>
	/// ボタン押されたとき
	/// </summary>
	/// <param name="buttonObj">Button object.</param>
	public void OnButton(GameObject buttonObj)
	{
		// The cases must match GameObject names in the prefab; taps on objects with other names
		// are ignored.
		switch (buttonObj.name) {
		case "Button":
			if (m_OnButton != null) {
				m_OnButton(this);
			}
			// Disabled even without a callback, so each tap is taken once; ExecFollow re-enables
			// it only after a follow-limit error.
			m_Button.isEnabled = false;
			break;
		case "Root":
		case "Sprite Name Frame":
			if (m_OnButtonBG != null) {
				// The sound plays only when a background action is set.
				Singleton<SoundManager>.I.Play(SoundManager.SE.decide, false, 0.0f);
				m_OnButtonBG(this);
			}
			break;
		}
	}

	/// <summary>
	/// UIの見た目を更新する
	/// </summary>
	public void UpdateView()
	{
		switch (m_DispType) {
		case DispType.FOLLOW:
		case DispType.FOLLOWER:
			m_Button.gameObject.SetActive(false);
			m_SpriteFooter.gameObject.SetActive(true);
			m_SpriteFollowing.gameObject.SetActive(false);
			m_SpriteFollower.gameObject.SetActive(false);
			// Follow lists show only the mutual icon, and only when both flags are set.
			m_SpriteMutually.gameObject.SetActive(m_FriendInfo.following && m_FriendInfo.follower);
			m_LabelBPObject.SetActive(false);
			break;
		case DispType.SEARCH:
			// The follow button shows only while not following, so a successful follow that sets
			// following and calls UpdateView hides it.
			m_Button.gameObject.SetActive(!m_FriendInfo.following);
			m_SpriteFooter.gameObject.SetActive(false);
			m_SpriteFollowing.gameObject.SetActive(false);
			m_SpriteFollower.gameObject.SetActive(false);
			m_SpriteMutually.gameObject.SetActive(false);
			m_LabelBPObject.gameObject.SetActive(false);
			break;
		case DispType.MESSAGE:
			// Message and portal rows leave m_SpriteFooter as it is; the select and portal cases
			// leave m_LabelBPObject as it is.
			m_Button.gameObject.SetActive(false);
			m_SpriteFollowing.gameObject.SetActive(false);
			m_SpriteFollower.gameObject.SetActive(false);
			m_SpriteMutually.gameObject.SetActive(false);
			m_LabelBPObject.gameObject.SetActive(false);
			break;
		case DispType.SELECT_NPC:
			m_Button.gameObject.SetActive(false);
			m_SpriteFooter.gameObject.SetActive(false);
			// At most one of the three icons is on: following only, follower only, or both.
			m_SpriteFollowing.gameObject.SetActive(m_FriendInfo.following && !m_FriendInfo.follower);
			m_SpriteFollower.gameObject.SetActive(!m_FriendInfo.following && m_FriendInfo.follower);
			m_SpriteMutually.gameObject.SetActive(m_FriendInfo.following && m_FriendInfo.follower);
			break;
		case DispType.SELECT:
			m_Button.gameObject.SetActive(false);
			m_SpriteFooter.gameObject.SetActive(true);
			m_SpriteFollowing.gameObject.SetActive(m_FriendInfo.following && !m_FriendInfo.follower);
			m_SpriteFollower.gameObject.SetActive(!m_FriendInfo.following && m_FriendInfo.follower);
			m_SpriteMutually.gameObject.SetActive(m_FriendInfo.following && m_FriendInfo.follower);
			break;
		case DispType.PORTAL:
			m_Button.gameObject.SetActive(false);
			m_SpriteFollowing.gameObject.SetActive(false);
			m_SpriteFollower.gameObject.SetActive(false);
			m_SpriteMutually.gameObject.SetActive(false);
			
			// Disables the BoxCollider on the child named "Root", the object OnButton otherwise
			// handles as a background tap.
			BoxCollider collider = this.gameObject.transform.FindChild("Root").GetComponent<BoxCollider>();
			collider.enabled = false;
			break;
		}
	}
}
