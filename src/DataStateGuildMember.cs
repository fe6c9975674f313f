/*
 * Serializable guild member entry: account ID, -1 by default, and nickname.
 */
using System;

[Serializable]
public class DataStateGuildMember
{
	public long ID = -1L;
	public string nickName = string.Empty;
}
