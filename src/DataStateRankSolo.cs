/*
 * Serializable solo leaderboard row that packs account, character slot, level, class, score, time
 * and wave into a seven-long array read by typed getters.
 */
using System;

[Serializable]
public class DataStateRankSolo
{
	public int no;
	public string nname = string.Empty;
	public string cname = string.Empty;
	public long[] data = new long[7];

	public long getAccountID()
	{
		return this.data[0];
	}

	public int getCharacterSlot()
	{
		return (int)this.data[1];
	}

	public int getCharacterLevel()
	{
		return (int)this.data[2];
	}

	public DataBaseCharacter.types getCharacterClass()
	{
		return (DataBaseCharacter.types)this.data[3];
	}

	public int getScore()
	{
		return (int)this.data[4];
	}

	public float getTimeSecond()
	{
		// Scales by 0.001, so a stored 83500 returns 83.5.
		return (float)this.data[5] * 0.001f;
	}

	public int getWave()
	{
		return (int)this.data[6];
	}
}
