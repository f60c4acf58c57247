using UnityEngine;

public class QuestListSendParam
{
	public int hard;		// 難易度

	public int wid = 1;	// ワールドID
	public int aid = 1;	// エリアID
}
