using System;

[Serializable]
public class DataStateFriend
{
	/// <summary>
	/// -1 means no valid friend entry.
	/// </summary>
	public long ID = -1L;
	public string nickName = "n/a";
}
