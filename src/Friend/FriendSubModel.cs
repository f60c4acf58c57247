/*
 * Friend-related shapes in the Friend namespace: PlayerModel carries follow counts and limits
 * through PlayerInfo, and FriendModel carries FriendInfo entries. The names FriendModel and
 * FriendInfo also exist at global scope, so the global:: prefixes here decide which one is meant.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Friend
{
	public class PlayerModel : global::BaseModel
	{
		public class Param
		{
			/// <summary>
			/// Null until assigned, and result itself also starts null.
			/// </summary>
			public List<global::Friend.PlayerInfo> player_info;
		}

		public global::Friend.PlayerModel.Param result;
	}

	[System.Serializable]
	public class PlayerInfo
	{
		public int MaxFollowingNumber;

		public int MaxFollowerNumber;

		public int NowFollowingNumber;

		public int NowFollowerNumberl;
	}

	public class FriendModel : global::BaseModel
	{
		public class Param
		{
			/// <summary>
			/// param is created up front, but this list inside it starts null.
			/// </summary>
			public List<global::Friend.FriendInfo> friendinfo;
		}

		public global::Friend.FriendModel.Param param = new global::Friend.FriendModel.Param();
	}

	[System.Serializable]
	public class FriendInfo
	{
		public int lerder_chara;

		public int lerder_type;

		public string name;

		public int user_level;

		public int follow_mutual;

		public int follow_check;

		public string message;

		public int user_id;

		public int lerder_chara_hp;

		public int lerder_chara_attack;

		public int cheerable_check;

		public int anime;

		public int bunkei;

		public int rikei;

		public int seikatsu;

		public int sports;

		public int geinou;
	}
}
