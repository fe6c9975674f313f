using UnityEngine;

/// <summary>
/// Ranking settings, from Resources/Config/ConfigRanking.json. solo and guild are the number of
/// places shown. The RankPos cut-offs are ascending: a place below [0] is GOLD, below [1]
/// SILVER, below [2] BRONZE, otherwise IRON. The reward tables hold one value per tier, [0] GOLD
/// to [3] IRON.
/// </summary>
[System.Serializable]
public class ConfigRanking
{
	public int solo;
	public int guild;

	public int[] soloRankPos = new int[0];
	public int[] guildRankPos = new int[0];

	public int[] soloReqWave = new int[0];
	public int[] soloBaseReward = new int[0];
	public int[] soloBonusReward = new int[0];

	public int[] guildReqScore = new int[0];
	public int[] guildBaseReward = new int[0];
	public int[] guildBonusReward = new int[0];

	/// <summary>
	/// The guild bonus added per active member (0.05 = 5%).
	/// </summary>
	public float guildMemberMultiplier;

	private static ConfigRanking data;

	public static ConfigRanking GetData()
	{
		if (ConfigRanking.data == null)
		{
			TextAsset file = (TextAsset)Resources.Load("Config/ConfigRanking", typeof(TextAsset));
			ConfigRanking.data = JsonUtility.FromJson<ConfigRanking>(file.text);
		}
		return ConfigRanking.data;
	}

	/// <summary>
	/// rankType 0 is the solo ranking and 1 the guild ranking; position is the zero-based place.
	/// </summary>
	public static string getRankNameFromPosition(int rankType, int position)
	{
		ConfigRanking cfg = ConfigRanking.GetData();
		int[] rankPos = (rankType == 0) ? cfg.soloRankPos : cfg.guildRankPos;
		if (position < rankPos[0])
		{
			return "GOLD";
		}
		else if (position < rankPos[1])
		{
			return "SILVER";
		}
		else if (position < rankPos[2])
		{
			return "BRONZE";
		}
		return "IRON";
	}

	public float getGuildMemberMultiplier()
	{
		return this.guildMemberMultiplier;
	}
}
