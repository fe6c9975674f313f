using System.Collections;

/// <summary>
/// Reader of the legacy ".local" localisation files under LocalData, used only by the Client
/// loaders that nothing starts. That file format is not part of this source and is not decoded
/// here: both loaders return null ("no data found"), as when an entry is missing.
/// </summary>
public static class LocalizeSerializer
{
	public enum DecodeMethods
	{
		Object1Level
	}

	/// <summary>
	/// Would return the entry stored under key; always null (format not decoded, see above).
	/// </summary>
	public static Hashtable loadObjFrom_File(string path, string key, LocalizeSerializer.DecodeMethods method)
	{
		return null;
	}

	/// <summary>
	/// Would return the text stored under key; always null (format not decoded, see above).
	/// </summary>
	public static string loadTextFrom_File(string path, string key)
	{
		return null;
	}
}
