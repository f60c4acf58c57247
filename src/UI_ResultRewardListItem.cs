/*
 * One row of the reward lists (UI_ResultRewardDialog, UI_AreaTalkReadReward): the reward's icon,
 * made from the UI_PresentIcon prefab once and reused, and the banner message naming where the
 * reward came from.
 */
using UnityEngine;

public class UI_ResultRewardListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelMessage = null;
	[SerializeField]
	private GameObject m_PlacePresentIcon = null;

	private UI_PresentIcon m_PresentIcon = null;

	public void SetItem(UI_ResultRewardDialog.ListItemData data)
	{
		m_LabelMessage.text = data.message;

		if (m_PresentIcon == null)
		{
			GameObject prefab = Instantiate(Resources.Load("UI/Prefabs/UI_PresentIcon")) as GameObject;
			prefab.transform.parent = m_PlacePresentIcon.transform;
			prefab.transform.localPosition = Vector3.zero;
			prefab.transform.localScale = Vector3.one;
			m_PresentIcon = prefab.GetComponent<UI_PresentIcon>();
		}
		m_PresentIcon.SetPresent(data.iconInfo);
	}
}
