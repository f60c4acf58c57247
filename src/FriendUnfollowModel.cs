/*
 * Unfollow response whose Param is empty, so result holds no data.
 */
using System;

public class FriendUnfollowModel : global::BaseModel
{
	[Serializable]
	public class Param
	{
	}

	public static string URL = "ajax/friend/unfollow";

	public global::FriendUnfollowModel.Param result = new global::FriendUnfollowModel.Param();
}
