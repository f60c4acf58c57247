/*
 * Paged friend list response: pageNumMax and the FriendInfo entries for one page.
 */
using System;
using System.Collections.Generic;

public class FriendModel : global::BaseModel
{
	[Serializable]
	public class Param
	{
		public int pageNumMax;

		public List<global::FriendInfo> friendInfoList = new List<global::FriendInfo>();
	}

	public class RequestFriendList
	{
		/// <summary>
		/// One request type serves three list endpoints: the caller picks one of these paths and
		/// sets page.
		/// </summary>
		public static string followPath = "ajax/friend/followlist";

		public static string followerPath = "ajax/friend/followerlist";

		public static string messagePath = "ajax/friend/messagelist";

		public int page;
	}

	public global::FriendModel.Param result = new global::FriendModel.Param();
}
