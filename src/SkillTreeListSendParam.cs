/// <summary>
/// Skilltree list request body: just the card's ucId, starting empty.
/// </summary>
public class SkillTreeListSendParam
{
	public string ucId = string.Empty;	// ユーザが保持しているカードを一意に特定するためのID
}
