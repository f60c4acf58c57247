/*
 * Shows a player profile: name, comment, medal rank, rank level and BP with progress sliders,
 * invite code, and a leader image loaded on demand. Open fills everything from the given info and
 * status and keeps both for the brigade info button. The name and comment buttons open editor
 * panels as children; the labels are updated from their results before the panels are destroyed.
 * The back button only calls the close callback.
 */
using UnityEngine;

public class UI_UserStatus : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelName;

	[SerializeField]
	private UILabel m_LabelComment;

	[SerializeField]
	private UILabel m_LabelLastLogin;

	[SerializeField]
	private UITexture m_TextureLeader;

	[SerializeField]
	private UILabel m_LabelBpRankName;

	[SerializeField]
	private UILabel m_LabelRank;

	[SerializeField]
	private UISlider m_SliderRank;

	[SerializeField]
	private UILabel m_LabelRankAt;

	[SerializeField]
	private UILabel m_LabelBpTotal;

	[SerializeField]
	private UISlider m_SliderBP;

	[SerializeField]
	private UILabel m_LabelBpAt;

	[SerializeField]
	private UILabel m_LabelBpWeekly;

	[SerializeField]
	private UILabel m_LabelStatusCardMax;

	[SerializeField]
	private UILabel m_LabelInviteCode;

	[SerializeField]
	private UILabel m_LabelUserID;

	[SerializeField]
	private GameObject m_GroupMyself;

	[SerializeField]
	private GameObject m_GroupFriend;

	[SerializeField]
	private GameObject m_GroupInvite;
	
	private System.Action m_OnClose;

	private UserInfoModel.Param m_UserInfo;

	private UserStatusModel.Param m_UserStatus;

	/// <summary>
	/// Path of the leader image last shown; a repeat Open with the same leader skips the reload.
	/// </summary>
	private string m_LastPath = string.Empty;

	[SerializeField]
	GameObject m_InvitationBoxPrefab = null;

	GameObject m_InvitationBox;

	public void Open(CardModel.Param leader, UserInfoModel.Param userInfo, UserStatusModel.Param userStatus, System.Action onClose)
	{
		m_OnClose = onClose;
		m_UserInfo = userInfo;
		m_UserStatus = userStatus;

		m_LabelName.text = userInfo.name;
		m_LabelComment.text = userInfo.comment;

		// 勲章
		m_LabelBpRankName.text = userStatus.bpName;
		m_LabelBpTotal.text = userStatus.bp.ToString("#,0");
		m_LabelInviteCode.text = userInfo.inviteCode;
		// ランク
		m_LabelRank.text = userStatus.level.ToString();
		// Amount still needed for the next rank; for example, expNext 1500 and exp 1200 shows 300.
		m_LabelRankAt.text = (userStatus.expNext - userStatus.exp).ToString("#,0");
		m_SliderRank.value = userStatus.ExpProgress01;

		// BP
		m_LabelBpAt.text = (userStatus.bpNext - userStatus.bp).ToString("#,0");
		m_SliderBP.value = userStatus.BpProgress01;

		string path = leader.GetImagePath(CardModel.Param.ImageKind.Bust);
		// The old image is hidden before the new one loads, so the previous leader is never shown
		// while loading.
		if (m_LastPath != path)
		{
			m_TextureLeader.mainTexture = null;
			m_TextureLeader.gameObject.SetActive(false);

			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, asset =>
			{
				var texture = asset.asset as Texture2D;
				if (texture == null)
				{
					return;
				}
				// The label may already be destroyed by the time the load finishes, so it is
				// checked before use.
				if (m_TextureLeader != null)
				{
					m_TextureLeader.mainTexture = texture;
					m_TextureLeader.gameObject.SetActive(true);
				}
				// Updated only when a texture arrives, so a failed load is tried again on the next
				// Open.
				m_LastPath = path;
			});
		}

		//ゲーム内招待コードを表示するかどうか
		m_GroupInvite.SetActive(Singleton<GlobalDataManager>.I.m_Player.info.codeDispFlag);
	}

	public void CreateInvitationBox()
	{
		// Each call creates a new box under this panel and keeps only the latest one in
		// m_InvitationBox.
		m_InvitationBox = (GameObject)MonoBehaviour.Instantiate(m_InvitationBoxPrefab);
		m_InvitationBox.transform.parent = this.transform;
		m_InvitationBox.transform.localPosition = Vector3.zero;
		m_InvitationBox.transform.localScale = Vector3.one;
	}
	
	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Back":
				if (m_OnClose != null)
				{
					m_OnClose();
				}
				break;

			case "Button Name Edit":
				GameObject updateNameObj = (Instantiate(Resources.Load("UI/Prefabs/UI_UpdateName")) as GameObject);
				updateNameObj.transform.parent = this.transform;
				updateNameObj.transform.localPosition = Vector3.zero;
				updateNameObj.transform.localScale = Vector3.one;
				updateNameObj.transform.localRotation = Quaternion.identity;
				UI_UpdateName updateName = updateNameObj.GetComponent<UI_UpdateName>();
				// The callback runs on both OK and Back, so the name label is reread from the
				// player data either way.
				updateName.Open(() =>
				{
					// 変更を反映
					m_LabelName.text = Singleton<GlobalDataManager>.I.m_Player.info.name;
					Destroy(updateNameObj);
				});
				break;

			case "Button Comment Edit":
			case "Frame Comment":
				GameObject updateCommentObj = (Instantiate(Resources.Load("UI/Prefabs/UI_UpdateComment")) as GameObject);
				updateCommentObj.transform.parent = this.transform;
				updateCommentObj.transform.localScale = Vector3.one;
				// Unlike the name editor, this sets the world position rather than the local
				// position, and it leaves rotation unchanged.
				updateCommentObj.transform.position = Vector3.zero;

				UI_UpdateComment updateComment = updateCommentObj.GetComponent<UI_UpdateComment>();
				updateComment.Setup(m_LabelComment.text);
				// A null result means the edit was cancelled, so the label keeps its text.
				updateComment.m_OnClose = (ret) =>
				{
					if (ret != null)
					{
						m_LabelComment.text = ret.comment;
					}
					Destroy(updateComment.gameObject);
				};
				break;

			case "Button Brigade Info":
				// The brigade info menu belongs to the out-game manager; without it the press does
				// nothing.
				if(!Singleton<OutGameManager>.IsValid())
				{
					return;
				}
				// アウトゲーム下部機能メニューに飛ぶ
				var playerParam = new PlayerModel.Param();
				playerParam.info = m_UserInfo;
				playerParam.status = m_UserStatus;
				Singleton<OutGameManager>.I.Menu.OpenBrigadeInfo(playerParam);
				break;
			case "Button Invite":
				CreateInvitationBox();	//招待コードを表示するボックスの作成
				break;
		}
	}
}
