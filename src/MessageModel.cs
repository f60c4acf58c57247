/*
 * Paged message detail response: pageNumMax and the MessageInfo entries, held in a list that
 * starts empty.
 */
using System;
using System.Collections.Generic;

public class MessageModel : global::BaseModel
{
	[Serializable]
	public class Param
	{
		public int pageNumMax;

		public List<global::MessageInfo> messageInfoList = new List<global::MessageInfo>();
	}

	public static string URL = "ajax/friend/messagedetaillist";

	public global::MessageModel.Param result = new global::MessageModel.Param();
}
