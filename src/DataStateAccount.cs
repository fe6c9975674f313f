/*
 * Serializable account state that extends the shared unit data with token and beru counts,
 * inventory size, usable items, mail, friends and guild membership, plus lookups over those lists.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DataStateAccount : DataStateUnit
{
	public DataStateAccount.AccountTypes accountType;
	public DataStateAccount.VerifiedTypes verifiedType;
	public int token;
	public string accName = "n/a";
	public int beru = 100;
	public int inventorySlot = 60;
	public List<DataStateItemUsable> dataItemUsable = new List<DataStateItemUsable>();
	public List<DataStateMail> dataMails = new List<DataStateMail>();
	public List<DataStateFriend> dataFriend = new List<DataStateFriend>();
	public DataStateGuild dataGuild = new DataStateGuild();

	public int GetItemUsable_Quantity(int baseID)
	{
		// Sums quan over every usable-item entry with this id, so duplicate stacks add up; an
		// unknown id yields 0.
		int num = 0;
		for (int i = 0; i < this.dataItemUsable.Count; i++)
		{
			if (baseID == this.dataItemUsable[i].id)
			{
				num += this.dataItemUsable[i].quan;
			}
		}
		return num;
	}

	public bool isFriend(long unitID)
	{
		for (int i = 0; i < this.dataFriend.Count; i++)
		{
			if (unitID == this.dataFriend[i].ID)
			{
				return true;
			}
		}
		return false;
	}

	public bool isGuildLeader()
	{
		// An ID of -1 marks no guild, so a guildless account is never reported as leader, even if
		// uniqueID equals guildLeader's -1 default.
		return this.dataGuild.ID != -1 && this.uniqueID == this.dataGuild.guildLeader;
	}

	public enum AccountTypes
	{
		Guest,
		Verified,
		/// <summary>
		/// Unregistered shares value 0 with Guest, so the two compare equal and a stored 0 matches
		/// either.
		/// </summary>
		Unregistered = Guest
	}

	public enum VerifiedTypes
	{
		None,
		Facebook
	}
}
