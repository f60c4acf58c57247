/*
 * Coop room search: both request shapes carry a questId, searchnear adds an option string, and
 * either returns a list of lobbies.
 */
using System.Collections.Generic;

public class RoomListModel : BaseModel
{
	public Param result = new Param();
	public class Param
	{
		public List<RoomModel.UserLobby> lobbies = new List<RoomModel.UserLobby>();
	}

	public class RequestSearch
	{
		public int questId;
		public static string path = "ajax/coop/search";
	}

	public class RequestSearchNear
	{
		public int questId;
		public string option;
		public static string path = "ajax/coop/searchnear";
	}
}
