/// <summary>
/// Response data with the player's name, rank and maximum stamina.
/// </summary>
public class PlayerRankModel : BaseModel
{
	// レスポンス内容
	public Param result;

	// プレイヤーランクデータ
	public class Param
	{
		public string name = string.Empty;
		public int rank;
		public int stamina_max;
	}
}
