/*
 * Retire request body: only the quest token qt, which starts empty.
 */
using UnityEngine;

public class QuestRetireSendParam
{
	public string qt = string.Empty;		// QuestToken
}
