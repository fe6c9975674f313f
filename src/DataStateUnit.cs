/*
 * Serializable base for a player unit: ID, nickname, character slots and owned equipment, with
 * lookups for the playing character and for an equipment item.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DataStateUnit
{
	public long uniqueID;
	public int chaPlayingSlot;
	public string NickName = "Unnamed";
	public int chaSlotTotal = 1;
	public List<DataStateCharacter> dataCharacters = new List<DataStateCharacter>();
	public List<DataStateItemEquipment> dataItemEquipment = new List<DataStateItemEquipment>();

	public DataStateCharacter getCurrentCharacter()
	{
		// A slot past the end of the list and a character not in Active state both give null, so
		// callers must handle a missing current character.
		if (this.chaPlayingSlot < this.dataCharacters.Count)
		{
			if (this.dataCharacters[this.chaPlayingSlot].State == DataStateCharacter.States.Active)
			{
				return this.dataCharacters[this.chaPlayingSlot];
			}
			return null;
		}
		else
		{
			return null;
		}
	}

	public DataStateItemEquipment getItemEquipment(int uniqueId)
	{
		// Matches on uid, not the base item id, and returns the first match or null.
		for (int i = 0; i < this.dataItemEquipment.Count; i++)
		{
			if (this.dataItemEquipment[i].uid == uniqueId)
			{
				return this.dataItemEquipment[i];
			}
		}
		return null;
	}
}
