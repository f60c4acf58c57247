/*
 * Fills one row of the unlocked-building list: the icon stays hidden until the image for
 * info.modelId loads, and the message text is set right away. OpenBuildingInfo holds the id and
 * the message.
 */
using UnityEngine;

public class UI_ResultOpenBuildingListItem : MonoBehaviour
{
	[SerializeField] private UITexture m_TextureIcon;
	[SerializeField] private UILabel m_LabelMessage;

	public void SetItem(OpenBuildingInfo info)
	{		
		string path = BuildingModel.BuildingInfo.GetImagePath(info.modelId);

		m_TextureIcon.gameObject.SetActive(false);
		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) => {
			// The row may be destroyed before the load finishes; Unity then reports the component
			// as null.
			if (m_TextureIcon != null)
			{
				m_TextureIcon.gameObject.SetActive(true);
				m_TextureIcon.mainTexture = asset.asset as Texture2D;
			}
		}, true, false);

		m_LabelMessage.text = info.message;

	}

	public class OpenBuildingInfo
	{
		public string modelId;
		public string message;
	}
}
