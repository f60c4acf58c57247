/*
 * Follow response; its Param has no fields, so result carries no data.
 */
using System;

public class FriendFollowModel : global::BaseModel
{
	[Serializable]
	public class Param
	{
	}

	public static string URL = "ajax/friend/follow";

	public global::FriendFollowModel.Param result = new global::FriendFollowModel.Param();
}
