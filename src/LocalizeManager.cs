using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One group of localised texts for one language, stored as the asset
/// DataBase/Localize/localize&lt;Group&gt;@&lt;Language&gt; and loaded through
/// ClientManager.loadLocalize. Keys are "&lt;id&gt;&gt;&lt;field&gt;", e.g. "000123&gt;name".
/// </summary>
public class LocalizeManager : ScriptableObject
{
	[System.Serializable]
	public class Content
	{
		public string key = string.Empty;
		public string text = string.Empty;
	}

	public List<LocalizeManager.Content> contents = new List<LocalizeManager.Content>();

	[System.NonSerialized]
	private Dictionary<string, LocalizeManager.Content> contentTable;

	/// <summary>
	/// Callers read .text straight away, so a key missing from the group gives a content whose
	/// text is the key itself.
	/// </summary>
	public LocalizeManager.Content getContent(string key)
	{
		if (this.contentTable == null)
		{
			this.contentTable = new Dictionary<string, LocalizeManager.Content>();
			for (int i = 0; i < this.contents.Count; i++)
			{
				this.contentTable[this.contents[i].key] = this.contents[i];
			}
		}

		LocalizeManager.Content content;
		if (this.contentTable.TryGetValue(key, out content))
		{
			return content;
		}
		return new LocalizeManager.Content() { key = key, text = key };
	}

	public string getText(string key)
	{
		return this.getContent(key).text;
	}
}
