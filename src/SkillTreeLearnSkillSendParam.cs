/// <summary>
/// Learnskill request body: card ucId, skill number, crystal-use flag and current crystal count.
/// </summary>
public class SkillTreeLearnSkillSendParam
{
	public string ucId = string.Empty;		// ユーザーのカード情報を一意に特定するためのID
	public int no;						// 当該スキルのナンバー
	public int useCrystalFlag;			// 所持しているクリスタルを消費する場合は1（必然的にユーザーが所持しているクリスタルが減る）
	public int nowCrystal;				// 現在持っているクリスタル数
}
