using System;
using System.Collections.Generic;
using UnityEngine;

namespace string_table
{
	/// <summary>
	/// A table of texts (a data asset): each entry gives the text for a key, the key being the name
	/// of the label that shows it (Util.ChangeTextAllChildren).
	/// </summary>
	public class StringTable : ScriptableObject
	{
		[Serializable]
		public class Entry
		{
			public string key = string.Empty;

			public string text = string.Empty;
		}

		public List<Entry> entries = new List<Entry>();

		/// <summary>
		/// The text of key; false when the table has none.
		/// </summary>
		public bool TryGetText(string key, out string text)
		{
			Entry entry = entries.Find(e => e != null && e.key == key);
			text = entry != null ? entry.text : null;
			return entry != null;
		}
	}
}
