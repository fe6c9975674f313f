/*
 * Serializable equipment instance with a uid for lookup and four per-stat upgrade values.
 */
using System;

[Serializable]
public class DataStateItemEquipment : DataStateItem
{
	public int uid;
	public int uc;
	public int[] up = new int[4];

	public int getUpgradeValue(DataBaseItemEquipment.Effect.Parameters parameter)
	{
		// Maps HP, Attack, Defence and CriticalRate to up indexes 0 to 3; any other parameter
		// reports 0.
		switch (parameter)
		{
		case DataBaseItemEquipment.Effect.Parameters.HP:
			return this.up[0];
		case DataBaseItemEquipment.Effect.Parameters.Attack:
			return this.up[1];
		case DataBaseItemEquipment.Effect.Parameters.Defence:
			return this.up[2];
		case DataBaseItemEquipment.Effect.Parameters.CriticalRate:
			return this.up[3];
		default:
			return 0;
		}
	}
}
