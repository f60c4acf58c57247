/*
 * The emotion mark over one talk character (left, centre or right in UI_Talk). Emote shows the
 * mark of the given emotion, one child object per UI_Talk.EmoType, and NONE hides them all.
 * SetPositionByCharaType moves the mark to the place set for the kind of character picture.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_TalkEmoItem : MonoBehaviour
{
	// UI_Talk.EmoType 順 (NONE は null)
	[SerializeField]
	private List<GameObject> m_Emotions = new List<GameObject>();
	// UI_Talk.TalkCharaType 順
	[SerializeField]
	private List<Vector3> m_PositionByCharaType = new List<Vector3>();

	public void Emote(UI_Talk.EmoType emoType)
	{
		for (int i = 0; i < m_Emotions.Count; i++)
		{
			if (m_Emotions[i] != null)
			{
				m_Emotions[i].SetActive(i == (int)emoType && emoType != UI_Talk.EmoType.NONE);
			}
		}
	}

	public void SetPositionByCharaType(UI_Talk.TalkCharaType charaType)
	{
		if ((int)charaType < m_PositionByCharaType.Count)
		{
			transform.localPosition = m_PositionByCharaType[(int)charaType];
		}
	}
}
