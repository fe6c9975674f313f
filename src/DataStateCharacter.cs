/*
 * Serializable per-character save state: class, level, appearance, equipment and skill slots,
 * daily quests, battle records and guild ranking. The helpers read these arrays and lists and use
 * -1 throughout as the empty-slot marker. Equipment queries consult the item database, and quest
 * queries use the time helpers and bit checks on questUnlock.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DataStateCharacter
{
	public DataStateCharacter.States State;
	public string Name = "Unnamed";
	public DataBaseCharacter.types classType = DataBaseCharacter.types.Swordsman;
	public int lv = 1;
	public int exp;
	public int stv;
	public long stt;
	public int storyProgress;
	public int hairStyle;
	public int hairColor;
	public int questUnlock;
	public int boostIndex;
	public int boostState;
	/// <summary>
	/// Six equipment slots, each -1 when empty.
	/// </summary>
	public int[] equipmentSet = new int[]
	{
		-1,
		-1,
		-1,
		-1,
		-1,
		-1
	};
	public int[] equipmentSetBase = new int[]
	{
		-1,
		-1,
		-1,
		-1,
		-1,
		-1
	};
	public List<DataStateSkill> dataSkill = new List<DataStateSkill>();
	public int[] skillActiveSet = new int[]
	{
		-1,
		-1
	};
	public int[] skillPassiveSet = new int[]
	{
		-1,
		-1,
		-1
	};
	public int itemSet = -1;
	public int questTime = -1;
	public List<DataStateQuest> dataQuests = new List<DataStateQuest>();
	public int mercSkillActiveSet = -1;
	public int mercSkillPassiveSet = -1;
	public DataStateBattle dataBattle = new DataStateBattle();
	public DataManager.BattleSave saveBattle = new DataManager.BattleSave();
	public long markID = -1L;
	public int markIndex = -1;
	/// <summary>
	/// Holds guild ID, score and timestamp at indexes 0 to 2, read through the getGuildRank
	/// methods; the ID starts at -1.
	/// </summary>
	public long[] guildRank = new long[]
	{
		-1L,
		0L,
		0L
	};

	public bool equipmentAvatarAvailable()
	{
		// Only the first three base slots are checked; each non-empty slot is looked up in the
		// item database, and the first avatar item found makes this true.
		return (this.equipmentSetBase[0] != -1 && DataBase.AccessData<DataBaseItemEquipment>(this.equipmentSetBase[0]).isAvatar) || (this.equipmentSetBase[1] != -1 && DataBase.AccessData<DataBaseItemEquipment>(this.equipmentSetBase[1]).isAvatar) || (this.equipmentSetBase[2] != -1 && DataBase.AccessData<DataBaseItemEquipment>(this.equipmentSetBase[2]).isAvatar);
	}

	public int GetSkillLevel(int skillID)
	{
		for (int i = 0; i < this.dataSkill.Count; i++)
		{
			if (this.dataSkill[i].id == skillID)
			{
				// A stored level of 1 or below, or a skill missing from the list, reports level 1.
				return (this.dataSkill[i].lv <= 1) ? 1 : this.dataSkill[i].lv;
			}
		}
		return 1;
	}

	public bool isQuestAvailable()
	{
		return this.questTime > 0 && this.dataQuests.Count != 0;
	}

	/// <summary>
	/// Refresh is needed when there are no quests or questTime falls on a different day than now.
	/// </summary>
	public bool ChkRefreshQuest()
	{
		if (!this.isQuestAvailable())
		{
			return true;
		}
		// Compares the formatted date-month strings from TimeX rather than elapsed seconds, so any
		// difference between the two strings triggers a refresh.
		string dateMonthFromUnix = TimeX.GetDateMonthFromUnix(this.questTime);
		string dateMonthFromUnix2 = TimeX.GetDateMonthFromUnix(TimeX.GetUnixTimestamp());
		return dateMonthFromUnix != dateMonthFromUnix2;
	}

	public int getActiveQuest()
	{
		int num = 0;
		if (this.isQuestAvailable())
		{
			// Walks three quest slots. When slot i has param[4] equal to 1 and bit i of
			// questUnlock is set, the follow-up quest at i + 3 is checked instead, so the list
			// then needs at least six entries. A slot counts when the chosen quest's param[4] is
			// not 1. Example: quests 0 and 2 at param[4] 0, and quest 1 at 1 with its bit clear,
			// give 2.
			for (int i = 0; i < 3; i++)
			{
				bool flag = false;
				DataStateQuest dataStateQuest;
				if (this.dataQuests[i].param[4] == 1 && MathX.checkIntBit(this.questUnlock, i))
				{
					dataStateQuest = this.dataQuests[i + 3];
					flag = true;
				}
				else
				{
					dataStateQuest = this.dataQuests[i];
				}
				if (!flag)
				{
					if (dataStateQuest.param[4] != 1)
					{
						num++;
					}
				}
				else if (dataStateQuest.param[4] != 1)
				{
					num++;
				}
			}
		}
		return num;
	}

	public bool saveBattleAvailable()
	{
		return this.saveBattle.wave > 0;
	}

	public void saveBattleClear()
	{
		this.saveBattle = new DataManager.BattleSave();
	}

	public int getGuildRankID()
	{
		return (int)this.guildRank[0];
	}

	public int getGuildRankScore()
	{
		return (int)this.guildRank[1];
	}

	public long getGuildRankTimeStamp()
	{
		return this.guildRank[2];
	}

	public int getGuildRankScoreByEvent(int requireGuildID, long requireEventTimeStart, long requireEventTimeEnd)
	{
		// Returns the stored score only when the guild ID matches and the timestamp lies inside
		// the inclusive window; with a window of 100 to 200, timestamp 200 counts and 201 returns
		// 0.
		if (requireGuildID != this.getGuildRankID())
		{
			return 0;
		}
		if (requireEventTimeStart <= this.getGuildRankTimeStamp() && requireEventTimeEnd >= this.getGuildRankTimeStamp())
		{
			return this.getGuildRankScore();
		}
		return 0;
	}

	public enum States
	{
		Empty,
		Active
	}
}
