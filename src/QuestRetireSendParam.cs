using UnityEngine;
using MiniJSON;

public class QuestRetireSendParam
{
	public string qt = string.Empty;		// QuestToken
}
