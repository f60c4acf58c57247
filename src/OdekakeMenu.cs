/*
 * Fills and shows a town-visit panel from a FriendInfo, then loads the friend's card icon
 * asynchronously; its buttons leave for home or toggle walking mode.
 */
using UnityEngine;

public class OdekakeMenu : MonoBehaviour
{
	[SerializeField] private UITexture faceTexture;
	[SerializeField] private UILabel townNameLabel;
	[SerializeField] private UILabel townLevelLabel;

	public OdekakeMenu ()
	{
	}

	public void Open (FriendInfo info)
	{
		this.townNameLabel.text = "";
		this.townLevelLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.CMN_LV) + "." + info.userStatus.level;

		this.gameObject.SetActive (true);

		// Stays hidden until the load callback assigns a texture, so a null asset leaves no face
		// shown.
		this.faceTexture.gameObject.SetActive (false);

		StartCoroutine (Singleton<ResourceManager>.I.LoadAsync (info.card.GetImagePath (CardModel.Param.ImageKind.Icon), this, delegate(AssetModel asset) {
			if (asset == null)
				return;

			var tex = asset.asset as Texture2D;

			if (this.faceTexture != null) {
				this.faceTexture.mainTexture = tex;
				this.faceTexture.gameObject.SetActive (true);
			}
		}, true, false));
	}

	public void Close ()
	{
		this.gameObject.SetActive (false);
	}

	private void OnClickGoHome ()
	{
		Singleton<TownManager>.I.ChangeScene (TownManager.NextScene.ResetSaveData);
	}

	private void OnClickWalk ()
	{
		// Walking mode counts as on when a player character exists: set it up if absent, otherwise
		// clean it up.
		if (Singleton<CharacterManager>.I.myChara == null) {
			Singleton<TownManager>.I.SetupWalkingMode ();
		} else {
			Singleton<TownManager>.I.CleanupWalkingMode ();
		}
	}
}
