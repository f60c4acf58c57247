/*
 * Request shapes each pair a static endpoint path with the fields sent to it, and the reply lands
 * in result: a lobby with one slot per seat, each seat's user level and equipment, and the host
 * for live play.
 */
using System.Collections.Generic;

public class RoomModel : BaseModel
{
	public class RequestCreate
	{
		public static string path = "ajax/coop/create";
		public int questId;
		public string token;
	};

	public class RequestJoin
	{
		public static string path = "ajax/coop/apply";
		public int questId;
		public string partyNumber;
	}

	public class RequestRoomInfo
	{
		public static string path = "ajax/coop/server";
		public string id;
	}

	public class RequestLeave
	{
		public static string path = "ajax/coop/cancel";
		public string id;
	}

	public class Param
	{
		/// <summary>
		/// room
		/// </summary>
		public UserLobby userLobby;
	}

	public class UserLobby
	{
		public enum Status
		{
			WAITING = 10,
			APPLIED = 20,
			CANCELED = 30,
			PLAYING = 100,
			ENDED = 200
		}

		public string id;
		public int hostUserId;
		public List<SlotInfo> slotInfos;
		/// <summary>
		/// A plain int; compare it with the Status values, as in status == (int)Status.PLAYING for
		/// 100.
		/// </summary>
		public int status;
		public int questId;
		public string wsHost;
		public int expiredAt;
		public string partyNumber;		
	}

	public class SlotInfo
	{
		public enum Status
		{
			WAITING = 10,
			APPLIED = 20
		}

		/// <summary>
		/// Takes SlotInfo.Status numbers, whose 10 and 20 match the lobby's WAITING and APPLIED.
		/// </summary>
		public int status;
		public UserInfo userInfo;
	}

	public class UserInfo
	{
		public int userId;
		public string token;
		public string name;
		public int level;
		public string bpName;
		public Equipment equipment;
		public CardModel.Param card;
		public WeaponModel.Param weapon;
	};

	public class Equipment
	{
		public string eid;
		public string ucid;
		public string uwid;
	}


	/// <summary>
	/// Starts as an empty Param, so result is not null before anything fills it.
	/// </summary>
	public Param result = new Param();
}
