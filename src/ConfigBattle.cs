using UnityEngine;

/// <summary>
/// Battle settings, from Resources/Config/ConfigBattle.json: the stamina a stage costs, the
/// tokens a paid continue costs, and the constants of ProcessManager.getWaveScore and
/// getWaveReward.
/// </summary>
[System.Serializable]
public class ConfigBattle
{
	public int costStamina;
	public int continueCost;

	public float BeruConstant;
	public float BeruWavePercentage;
	public float BeruWaveTimeDigit;
	public int BeruWaveScoreDivider;

	private static ConfigBattle data;

	public static ConfigBattle GetData()
	{
		if (ConfigBattle.data == null)
		{
			TextAsset file = (TextAsset)Resources.Load("Config/ConfigBattle", typeof(TextAsset));
			ConfigBattle.data = JsonUtility.FromJson<ConfigBattle>(file.text);
		}
		return ConfigBattle.data;
	}
}
