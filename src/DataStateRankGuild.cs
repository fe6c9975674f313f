/*
 * Serializable guild leaderboard row; data holds ID, score and member count at indexes 0 to 2.
 */
using System;

[Serializable]
public class DataStateRankGuild
{
	public int no;
	public string name = string.Empty;
	public int[] data = new int[4];

	public int getID()
	{
		return this.data[0];
	}

	public int getScore()
	{
		return this.data[1];
	}

	public int getMember()
	{
		return this.data[2];
	}
}
