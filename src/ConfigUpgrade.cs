using UnityEngine;

/// <summary>
/// Equipment upgrade settings, from Resources/Config/ConfigUpgrade.json. The prmv tables hold four
/// values per upgrade count uc (from row uc * 4): minimum and maximum of the first stat, then of
/// the second; prmt names those two stats as DataBaseItemEquipment.Effect.Parameters numbers. The
/// cost tables and chance are indexed by uc.
/// </summary>
[System.Serializable]
public class ConfigUpgrade
{
	/// <summary>
	/// The upgrade screen's tabs. The weapon tab asks for Weapon and UIX lists weapons under ALL,
	/// so both name the same group.
	/// </summary>
	public enum CategoryGroup
	{
		ALL = 0,
		Weapon = 0,
		Equipment = 1,
		Accessory = 2
	}

	public int maxUpgrade;
	public int[] chance = new int[0];

	public int[] prmtWeapon = new int[0];
	public int[] prmtArmor = new int[0];
	public int[] prmtHeadgear = new int[0];
	public int[] prmtAccessory = new int[0];

	public int[] prmvWeapon = new int[0];
	public int[] prmvArmor = new int[0];
	public int[] prmvHeadgear = new int[0];
	public int[] prmvAccessory = new int[0];

	public int[] costWeapon = new int[0];
	public int[] costArmor = new int[0];
	public int[] costHeadgear = new int[0];
	public int[] costAccessory = new int[0];

	private static ConfigUpgrade data;

	public static ConfigUpgrade GetData()
	{
		if (ConfigUpgrade.data == null)
		{
			TextAsset file = (TextAsset)Resources.Load("Config/ConfigUpgrade", typeof(TextAsset));
			ConfigUpgrade.data = JsonUtility.FromJson<ConfigUpgrade>(file.text);
		}
		return ConfigUpgrade.data;
	}

	/// <summary>
	/// The beru cost of an upgrade attempt at upgradeLevel. Types are grouped by value as the
	/// guest upgrade in NetworkManager groups them: below 50 weapons, below 70 armor, Headgear,
	/// above 79 accessories; any other type costs nothing.
	/// </summary>
	public static int getUpgradeBeruCost(DataBaseItemEquipment.Types type, int upgradeLevel)
	{
		ConfigUpgrade cfg = ConfigUpgrade.GetData();
		if ((int)type < 50)
		{
			return cfg.costWeapon[upgradeLevel];
		}
		else if ((int)type < 70)
		{
			return cfg.costArmor[upgradeLevel];
		}
		else if (type == DataBaseItemEquipment.Types.Headgear)
		{
			return cfg.costHeadgear[upgradeLevel];
		}
		else if ((int)type > 79)
		{
			return cfg.costAccessory[upgradeLevel];
		}
		return 0;
	}
}
