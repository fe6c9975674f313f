/*
 * Holds player progression data: a base and curve for experience, plus 120-entry per-level tables
 * for experience and stamina growth. GetStaminaMax adds up the growth entries and puts staminaBase
 * on top.
 */
using UnityEngine;
using static DataBase.Setting;

[System.Serializable]
[Setting("DataBase/Player/", "dbPlayer{0:0}", false, 1)]
public class DataBasePlayer : DataBase{
	public int expBase;
	public AnimationCurve expCurve = new AnimationCurve();
	public int expGrowthMax = 100;
	public int staminaBase;

	public int[] exp = new int[120];
	public int[] staminaGrowth = new int[120];

	[System.Serializable]
	public class ExpData{
		public int exp = 0;
		public int accessId = -1;
	}

	[System.Serializable]
	public class StaminaData{
		public int stm = 0;
		public int accessId = -1;
	}

	public int GetStaminaMax(int level){
		int stamina = 0;
		// Sums from the given level down to 0 inclusive, so level must be 0–119. For example,
		// level 2 gives staminaBase + staminaGrowth[2] + [1] + [0].
		for(int lv = level; lv >= 0; lv --){
			stamina += staminaGrowth[lv];
		}

		return staminaBase + stamina;
	}
}
