/*
 * Friend top response with current follow and follower counts next to their maximums; all are zero
 * until filled.
 */
using System;

public class FriendTopModel : global::BaseModel
{
	[Serializable]
	public class Param
	{
		public int followNum;

		public int followMaxNum;

		public int followerNum;

		public int followerMaxNum;
	}

	public static string URL = "ajax/friend/top";

	public global::FriendTopModel.Param result = new global::FriendTopModel.Param();
}
