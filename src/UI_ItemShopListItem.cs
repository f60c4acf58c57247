/*
 * Fills one shop row from its entry and reports clicks on its background to the handler in
 * m_OnButton. Open writes name, text and crystal price, hides the image, and shows it once the
 * async load returns the texture.
 */
using App;
using App.Network;
using System;
using UnityEngine;

public class UI_ItemShopListItem : MonoBehaviour
{
	[SerializeField] UILabel m_LabelName;
	[SerializeField] UILabel m_LabelDetail;
	[SerializeField] UILabel m_LabelPrice;
	[SerializeField] UITexture m_TextureImage;			// 画像アイテム出力位置

	public System.Action<UI_ItemShopListItem> m_OnButton;
	public ItemShopListModel.Param m_Info;

	public void Open(ItemShopListModel.Param info)
	{
		this.m_Info = info;
		this.m_LabelName.text = info.iName;
		this.m_LabelDetail.text = info.itext;
		this.m_LabelPrice.text = info.crystal.ToString();

		this.m_TextureImage.mainTexture = null;
		// The image stays hidden until the load finishes, so no earlier texture shows.
		m_TextureImage.gameObject.SetActive(false);

		ResourceManager.I.LoadAsyncRequest(
			ItemModel.GetImagePath(info.iId), this,
			asset =>
			{
				// Unity's null check skips the update if the texture component was destroyed
				// before the load finished.
				if (m_TextureImage)
				{
					m_TextureImage.mainTexture = asset.asset as Texture2D;
					m_TextureImage.gameObject.SetActive(true);
				}
			},
			true, false);
	}

	/// <summary>
	/// ボタン.
	/// </summary>
	/// <param name="buttonObj"></param>
	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			// Only the background button forwards the click, passing this row so the shop can read
			// m_Info.
			case "Button BG":
				if (this.m_OnButton != null)
				{
					this.m_OnButton(this);
				}
				break;
		}
	}

}
