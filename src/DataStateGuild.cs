/*
 * Serializable guild record with a member list, plus a tally of the members' qualifying characters
 * for guild ranking.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DataStateGuild
{
	public int ID = -1;
	public long guildLeader = -1L;
	public string guildName = "n/a";
	public List<DataStateGuildMember> guildMember = new List<DataStateGuildMember>();

	/// <summary>
	/// Each member is resolved to unit data, either as the local account or through the cached
	/// guild unit list; members found in neither are skipped. A character qualifies when Active, at
	/// level 10 or more, and with a battle Wave of 3 or more. The average uses Mathf.RoundToInt,
	/// which rounds halves to even, so levels 10 and 13 average 11.5 and report 12. With no
	/// qualifying characters, all three outputs are 0.
	/// </summary>
	public void getActiveCharacterData(ref int activeCharacterTotal, ref int activeCharacterAverageLevel, ref int activeCharacterTotalScore)
	{
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		bool flag = false;
		DataStateUnit dataStateUnit = null;
		for (int i = 0; i < this.guildMember.Count; i++)
		{
			flag = false;
			if (this.guildMember[i].ID == DataManager.dataAccount.uniqueID)
			{
				dataStateUnit = DataManager.dataAccount;
				flag = true;
			}
			else if (DataManager.unitData_Guild.Count > 0)
			{
				for (int j = 0; j < DataManager.unitData_Guild.Count; j++)
				{
					if (this.guildMember[i].ID == DataManager.unitData_Guild[j].uniqueID)
					{
						dataStateUnit = DataManager.unitData_Guild[j];
						flag = true;
						break;
					}
				}
			}
			if (flag)
			{
				for (int k = 0; k < dataStateUnit.dataCharacters.Count; k++)
				{
					DataStateBattle.Parameter parameter = dataStateUnit.dataCharacters[k].dataBattle.getParameter();
					if (dataStateUnit.dataCharacters[k].State == DataStateCharacter.States.Active && dataStateUnit.dataCharacters[k].lv >= 10 && parameter.Wave >= 3)
					{
						num++;
						num2 += dataStateUnit.dataCharacters[k].lv;
						num3 += dataStateUnit.dataCharacters[k].getGuildRankScoreByEvent(this.ID, DataManager.rankGuildData.timeStart, DataManager.rankGuildData.timeEnd);
					}
				}
			}
		}
		activeCharacterTotal = num;
		activeCharacterAverageLevel = ((num != 0) ? Mathf.RoundToInt((float)num2 / (float)num) : 0);
		activeCharacterTotalScore = num3;
	}
}
