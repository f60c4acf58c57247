/// <summary>
/// Continue API 送信データ
/// </summary>
public class QuestContinueSendParam
{
	/// <summary>
	/// The current crystal count, sent with the quest token and the continue token.
	/// </summary>
	public int nowCrystal;
	public string qt = string.Empty;	// クエストアクセス用ワンタイムトークン
	public string ct = string.Empty;	// コンティニュー用ワンタイムトークン
}
