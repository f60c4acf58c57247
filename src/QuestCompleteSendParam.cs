/*
 * Request body of the quest completion: the quest token and the quest's result as the battle
 * counted it (gold, soul, dropped cards, weapons and items, defeated enemies, ...).
 */
public class QuestCompleteSendParam
{
	public string qt = string.Empty;		// QuestToken
	public InGameManager.Result result = new InGameManager.Result();

	public QuestCompleteSendParam(InGameManager.Result result)
	{
		this.result = result;
	}
}
