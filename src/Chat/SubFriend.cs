/*
 * Holds a chat list: ChatModel wraps a Param whose chatInfo list carries one ChatInfo per entry.
 * Neither param nor the list is created here, so both start null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Chat
{
	public class ChatModel : global::BaseModel
	{
		public class Param
		{
			public List<global::Chat.ChatInfo> chatInfo;
		}

		public global::Chat.ChatModel.Param param;
	}

	[System.Serializable]
	public class ChatInfo
	{
		public int LeaderChara;

		public string Name;

		public string Message;

		public int Level;

		public int Date;

		public int Talking;
	}
}
