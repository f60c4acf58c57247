using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Holds the game's texts by message id (Message.Common_msg). The texts come from the text asset
/// "Message/Common_msg" (Resources), one "ID,text" a line ("\n" in a text is a line break, lines
/// starting with # and unknown ids are skipped). Without the asset, or for an id it lacks, a
/// message is its id's name. Ready once the asset has been read (or found missing).
/// </summary>
public class MessageManager : Singleton<MessageManager>
{
	public const string MessageAssetPath = "Message/Common_msg";

	Dictionary<Message.Common_msg, string> m_Messages = new Dictionary<Message.Common_msg, string>();

	bool m_IsReady = false;

	protected override void Awake()
	{
		base.Awake();
		Load();
	}

	public bool IsReady()
	{
		return m_IsReady;
	}

	public string GetMessage(Message.Common_msg id)
	{
		string text;
		if (m_Messages.TryGetValue(id, out text))
		{
			return text;
		}
		return id.ToString();
	}

	void Load()
	{
		m_Messages.Clear();

		TextAsset asset = Resources.Load(MessageAssetPath) as TextAsset;
		if (asset != null)
		{
			using (StringReader reader = new StringReader(asset.text))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					int comma = line.IndexOf(',');
					if (comma <= 0 || line.StartsWith("#"))
					{
						continue;
					}
					Message.Common_msg id;
					if (!Enum.TryParse(line.Substring(0, comma).Trim(), out id) || !Enum.IsDefined(typeof(Message.Common_msg), id))
					{
						continue;
					}
					m_Messages[id] = line.Substring(comma + 1).Replace("\\n", "\n");
				}
			}
		}
		else
		{
			Debug.LogWarning("[Message] " + MessageAssetPath + " is not found; messages are their ids' names.");
		}

		m_IsReady = true;
	}
}
