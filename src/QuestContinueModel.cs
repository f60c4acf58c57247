/*
 * Continue response with a crystal count and a one-time continue token. URL_ALL and URL_ONE each
 * pick the co-op or solo path by IsCoop on every read.
 */
using System;

public class QuestContinueModel : BaseModel
{
	#region API
	public static string URL_ALL {
		get { return	Singleton<CoopManager>.I.IsCoop ? "ajax/coop/continueall" : "ajax/quest/continueall"; }
	}

	public static string URL_ONE {
		get { return	Singleton<CoopManager>.I.IsCoop ? "ajax/coop/continueone" : "ajax/quest/continueone"; }
	}
	#endregion

	[Serializable]
	public class Param
	{
		public int crystal;
		public string ct	= string.Empty;		// コンティニュー用ワンタイムトークン
	}

	public Param result = new Param();
}
