/*
 * Reply to posting a co-op deck change to URL; its result carries no data.
 */
using UnityEngine;

public class CoopUpdateDeck : BaseModel 
{
	// URL
	public static string URL = "ajax/coop/updatedeck";

	// リザルト
	public Param result = new Param();

	[System.Serializable]
	public class Param
	{
		public Param(
			)
		{
		}
	}
}
