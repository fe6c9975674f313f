using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle in progress: its data record, the wave and group progress, the monsters' states and
/// the battle stats of the player and the mercenary.
/// </summary>
public partial class DataManager : MonoBehaviour
{
	public static DataBaseBattle battleData;
	public static DataManager.BattleProgress battleProgress = new DataManager.BattleProgress();
	public static DataManager.CharacterBattleParameter characterBattleParameter = new DataManager.CharacterBattleParameter();
	public static DataManager.MercenaryBattleParameter mercenaryBattleParameter = new DataManager.MercenaryBattleParameter();
	public static Dictionary<int, DataStateMonster> monsterState = new Dictionary<int, DataStateMonster>();
	/// <summary>
	/// Damage dealt so far to each living monster, by monster unique id.
	/// </summary>
	public static Dictionary<int, int> monsterDamageScore = new Dictionary<int, int>();
	/// <summary>
	/// Set by the lobby when the player resumes the character's saved battle.
	/// </summary>
	public static bool battleLoadSaveFlag;

	private static int monsterGenerateIDLast;

	/// <summary>
	/// The ad boost level by DataStateCharacter.boostIndex. The level is also the booster id
	/// (1 small, 2 large) and adds 10 seconds per level to each group's time.
	/// </summary>
	private static readonly int[] boostLevel = new int[] { 1, 1, 2 };

	/// <summary>
	/// A new battle over battleData, or the character's saved one when battleLoadSaveFlag is set.
	/// </summary>
	public static void battleParameterInitialize()
	{
		DataStateCharacter cha = DataManager.dataAccount.getCurrentCharacter();
		float timeAdditional = (cha.boostState == 1) ? (10f * DataManager.boostLevel[cha.boostIndex]) : 0f;
		DataManager.battleProgress = new DataManager.BattleProgress(timeAdditional, DataManager.battleLoadSaveFlag ? cha.saveBattle : null);
		DataManager.battleLoadSaveFlag = false;
		DataManager.monsterDamageScore = new Dictionary<int, int>();
		DataManager.monsterGenerateIDLast = 0;
	}

	public static void characterBattleParameterInitialize()
	{
		DataManager.characterBattleParameter = new DataManager.CharacterBattleParameter(DataManager.dataAccount.getCurrentCharacter());
	}

	/// <summary>
	/// The mercenary chosen in the lobby joins the battle; without one the battle has none.
	/// </summary>
	public static void mercenaryBattleParameterInitialize()
	{
		DataManager.mercenaryEnabled = DataManager.mercenary != null;
		if (DataManager.mercenaryEnabled)
		{
			DataManager.mercenaryBattleParameter = new DataManager.MercenaryBattleParameter(DataManager.mercenary);
		}
		else
		{
			DataManager.mercenaryBattleParameter = new DataManager.MercenaryBattleParameter();
		}
	}

	/// <summary>
	/// A new unique id for each monster of the battle.
	/// </summary>
	public static int monsterGenerateID()
	{
		DataManager.monsterGenerateIDLast++;
		return DataManager.monsterGenerateIDLast;
	}

	/// <summary>
	/// Draws the next minion of the current group by the spawn rates; -1 when the group has spawned
	/// all its waves or has nothing to draw.
	/// </summary>
	public static int battleSpawnMonsterID()
	{
		DataBaseBattle.WaveGroup group = DataManager.battleData.groups[DataManager.battleProgress.groupDataCurrentIndex];
		if (DataManager.battleProgress.spawnTotalWaveInGroup >= Mathf.Max(1, group.spawnWaveTotal))
		{
			return -1;
		}
		DataBaseBattle.SpawnData[] spawnData = group.GetSpawnMonsterData();
		float roll = UnityEngine.Random.value;
		for (int i = 0; i < spawnData.Length; i++)
		{
			if (roll < spawnData[i].spawnRate)
			{
				return spawnData[i].monsterID;
			}
		}
		return -1;
	}

	/// <summary>
	/// What a battle save and a battle reward send to the server.
	/// </summary>
	public static DataManager.BattleSave battleGetSaveData()
	{
		return new DataManager.BattleSave
		{
			wave = DataManager.battleProgress.clearGroupTotal,
			group = DataManager.battleProgress.groupDataCurrentIndex,
			score = DataManager.battleProgress.getTotalScore(),
			time = Mathf.FloorToInt(DataManager.battleProgress.getTotalUsageTime()),
			reward = DataManager.battleProgress.getTotalReward()
		};
	}

	/// <summary>
	/// A battle kept to resume later; wave 0 means none.
	/// </summary>
	[Serializable]
	public class BattleSave
	{
		/// <summary>
		/// Groups cleared.
		/// </summary>
		public int wave;
		/// <summary>
		/// Index of the group to play next.
		/// </summary>
		public int group;
		public int score;
		/// <summary>
		/// Time used, in milliseconds.
		/// </summary>
		public int time;
		/// <summary>
		/// Beru earned.
		/// </summary>
		public int reward;
	}

	/// <summary>
	/// The server's answer to a battle reward.
	/// </summary>
	[Serializable]
	public class BattleResult
	{
		public int beru;
		public int exp;
		public int score;
		public int time;
		public int wave;
		public bool levelUp;
		public List<DataManager.QuestCompleteNotice> quest = new List<DataManager.QuestCompleteNotice>();
	}

	/// <summary>
	/// Progress through the groups of battleData. A group spawns its waves of minions (spawnPattern
	/// gives how many each wave, one every spawnUnitInterval seconds, spawnWaveInterval seconds
	/// apart); a boss group adds its boss after the first wave and is cleared when the boss falls,
	/// a group without a boss when its waves are cleared. Clearing a group scores it by its number
	/// and the time left, stops spawning and the clock until the next group starts, and moves to
	/// the next group (the last group repeats). Each group has timeStockCap seconds (plus the ad
	/// boost); the battle ends when the time runs out after the group's boss has come.
	/// </summary>
	public class BattleProgress
	{
		public enum Phases
		{
			None,
			Initialize,
			Begin,
			Play,
			End,
			PostProcess
		}

		/// <summary>
		/// Seconds each group allows, without the ad boost.
		/// </summary>
		public static float timeStockCap = 90f;

		public DataManager.BattleProgress.Phases phase;
		public bool battleEnd;
		public bool spawnMonsterEnabled;
		public bool timeCountdownEnabled;
		/// <summary>
		/// By group; a group without a boss counts as having spawned it.
		/// </summary>
		public bool[] bossAlreadySpawn = new bool[0];
		public int groupDataCurrentIndex;
		public int clearGroupTotal;
		public int clearWaveTotal;
		public int spawnMonsterTotal;
		public int spawnMonsterTotalInCurrentPattern;
		public int spawnTotalWaveInGroup;
		public int useBooster;
		public int useOverdrive;
		public int useSkill;
		public int useXceed;
		public float timeStock;
		public float waveClearAtTime;
		public float spawnMonsterLastTime;
		/// <summary>
		/// By group, from battleData.
		/// </summary>
		public float[] spawnUnitInterval = new float[0];
		public float[] spawnWaveInterval = new float[0];

		private int spawnPatternIndex;
		private float timeAdditional;
		private int totalScore;
		private float totalUsageTime;
		private bool groupCleared;

		public BattleProgress()
		{
		}

		/// <summary>
		/// Starts at the first group, or where the save left off.
		/// </summary>
		public BattleProgress(float newTimeAdditional, DataManager.BattleSave save)
		{
			List<DataBaseBattle.WaveGroup> groups = DataManager.battleData.groups;
			this.phase = DataManager.BattleProgress.Phases.Initialize;
			this.bossAlreadySpawn = new bool[groups.Count];
			this.spawnUnitInterval = new float[groups.Count];
			this.spawnWaveInterval = new float[groups.Count];
			for (int i = 0; i < groups.Count; i++)
			{
				this.bossAlreadySpawn[i] = !groups[i].spawnBossEnabled;
				this.spawnUnitInterval[i] = groups[i].spawnUnitInterval;
				this.spawnWaveInterval[i] = groups[i].spawnWaveInterval;
			}
			this.timeAdditional = newTimeAdditional;
			if (save != null)
			{
				this.groupDataCurrentIndex = Mathf.Min(save.group, groups.Count - 1);
				this.clearGroupTotal = save.wave;
				this.totalScore = save.score;
				this.totalUsageTime = save.time;
			}
			this.resetTimeForNextGroup();
			this.spawnMonsterEnabled = true;
			this.timeCountdownEnabled = true;
		}

		/// <summary>
		/// Spawning and the clock start again for the next group.
		/// </summary>
		public void startBattlePhase()
		{
			this.spawnMonsterEnabled = true;
			this.timeCountdownEnabled = true;
			this.waveClearAtTime = Time.time;
			this.groupCleared = false;
		}

		/// <summary>
		/// Called when a wave has ended and every monster is gone: a group without a boss is
		/// cleared once all its waves are done.
		/// </summary>
		public void setNextGroup()
		{
			if (this.groupCleared)
			{
				return;
			}
			DataBaseBattle.WaveGroup group = DataManager.battleData.groups[this.groupDataCurrentIndex];
			if (!group.spawnBossEnabled && this.spawnTotalWaveInGroup < group.spawnWaveTotal)
			{
				return;
			}
			this.groupClear();
		}

		public void bossDefeated()
		{
			if (!this.groupCleared)
			{
				this.groupClear();
			}
		}

		private void groupClear()
		{
			List<DataBaseBattle.WaveGroup> groups = DataManager.battleData.groups;
			this.groupCleared = true;
			this.clearGroupTotal++;
			this.totalScore += ProcessManager.getWaveScore(this.clearGroupTotal, Mathf.FloorToInt(this.timeStock * 1000f));
			this.spawnMonsterEnabled = false;
			this.timeCountdownEnabled = false;
			if (this.groupDataCurrentIndex < groups.Count - 1)
			{
				this.groupDataCurrentIndex++;
			}
			else
			{
				this.bossAlreadySpawn[this.groupDataCurrentIndex] = !groups[this.groupDataCurrentIndex].spawnBossEnabled;
			}
			this.spawnTotalWaveInGroup = 0;
			this.spawnMonsterTotalInCurrentPattern = 0;
			this.spawnPatternIndex = 0;
		}

		public void moveNextPattern()
		{
			this.spawnPatternIndex = (this.spawnPatternIndex + 1) % DataManager.battleData.groups[this.groupDataCurrentIndex].spawnPattern.Length;
		}

		public void resetTimeForNextGroup()
		{
			this.timeStock = DataManager.BattleProgress.timeStockCap + this.timeAdditional;
		}

		/// <summary>
		/// Spends time from the stock, which stops at 0; the time spent counts as used.
		/// </summary>
		public void DeleteTimeStock(float time)
		{
			float spent = Mathf.Min(time, this.timeStock);
			this.timeStock -= spent;
			this.totalUsageTime += spent * 1000f;
		}

		/// <summary>
		/// How many minions the current wave spawns.
		/// </summary>
		public int getSpawnPatternAmount()
		{
			return DataManager.battleData.groups[this.groupDataCurrentIndex].spawnPattern[this.spawnPatternIndex];
		}

		public int getMonsterRandomLevel()
		{
			int[] range = DataManager.battleData.groups[this.groupDataCurrentIndex].spawnMonsterRandomLevel;
			return UnityEngine.Random.Range(range[0], range[1] + 1);
		}

		public int getBossRandomLevel()
		{
			int[] range = DataManager.battleData.groups[this.groupDataCurrentIndex].spawnBossRandomLevel;
			return UnityEngine.Random.Range(range[0], range[1] + 1);
		}

		/// <summary>
		/// Beru earned so far.
		/// </summary>
		public int getTotalReward()
		{
			return ProcessManager.getWaveReward(this.totalScore);
		}

		public int getTotalScore()
		{
			return this.totalScore;
		}

		/// <summary>
		/// Time used so far, in milliseconds.
		/// </summary>
		public float getTotalUsageTime()
		{
			return this.totalUsageTime;
		}
	}

	/// <summary>
	/// The six equipment slots of a character, each looked up in the owner's items; empty slots stay null.
	/// </summary>
	private static DataStateItemEquipment[] getEquipmentState(DataStateUnit owner, DataStateCharacter cha)
	{
		DataStateItemEquipment[] equipmentState = new DataStateItemEquipment[6];
		for (int i = 0; i < 6; i++)
		{
			if (cha.equipmentSet[i] > -1)
			{
				equipmentState[i] = owner.getItemEquipment(cha.equipmentSet[i]);
			}
		}
		return equipmentState;
	}

	/// <summary>
	/// The player's stats for a battle: ProcessManager's totals over the character, its equipped
	/// gear, passive skills, the mercenary's passive and the boosters; its two active skills and
	/// battle item; the hit combo, the damage charge and the overdrive gauge.
	/// </summary>
	public class CharacterBattleParameter
	{
		public int HP;
		public int HPMax;
		public int Attack;
		public int Defence;
		public int FinalDamage;
		public float CriticalRate;
		public float IgnoreDefencePercentage;
		/// <summary>
		/// The part of HPMax healed every second.
		/// </summary>
		public float HPRegenerationRate;
		public int[] SkillID = new int[] { -1, -1 };
		public float[] SkillCooldown = new float[2];
		public float[] SkillCooldownEnd = new float[2];
		public int ItemID = -1;
		/// <summary>
		/// How many of the item the account holds; ItemUsage counts those used in this battle.
		/// </summary>
		public int ItemStock;
		public int ItemUsage;
		public float ItemCooldown;
		public float ItemCooldownEnd;
		/// <summary>
		/// Booster ids: 1 and 2 are the ad boost levels, others are usable items.
		/// </summary>
		public List<int> boosterList = new List<int>();
		/// <summary>
		/// Free continues; the ad boost gives 3.
		/// </summary>
		public int continueCredit;
		public int hitCount;
		public float hitCountLevel;
		public float hitLastTime;
		public int damageChargeStack;
		public int damageChargePerStack;
		public int overdriveGauge;
		public int overdriveGaugeMax = 3;
		public int overdrivePointCurrent;
		public int overdrivePointMax = 300;
		public float overdrivePointGainPerHit;
		public float overdrivePointGainMultiplier = 1f;
		/// <summary>
		/// Set when a full gauge was spent on an Xceed; the next chain then plays the Xceed combo.
		/// </summary>
		public bool overdriveApplyXceed;

		private const float overdrivePointGainPerHitBase = 3f;
		/// <summary>
		/// Hits needed for each hit count level.
		/// </summary>
		private static readonly int[] hitCountLevelHits = new int[] { 10, 30, 50, 100 };
		/// <summary>
		/// Overdrive points gained per hit rise by this part for each hit count level.
		/// </summary>
		private const float overdrivePointGainPerLevel = 0.25f;

		private DataBaseCharacter characterData;
		private DataStateCharacter characterState;
		private DataStateItemEquipment[] equipmentState;

		public CharacterBattleParameter()
		{
		}

		public CharacterBattleParameter(DataStateCharacter cha)
		{
			this.characterState = cha;
			this.characterData = DataBase.AccessData<DataBaseCharacter>((int)cha.classType);
			this.equipmentState = DataManager.getEquipmentState(DataManager.dataAccount, cha);
			if (cha.boostState == 1)
			{
				this.boosterList.Add(DataManager.boostLevel[cha.boostIndex]);
				this.continueCredit = 3;
			}
			this.updateParameter();
			this.HP = this.HPMax;
			this.FinalDamage = ProcessManager.characterGetParameter_AdditionalDamage(true, cha);
			this.IgnoreDefencePercentage = ProcessManager.characterGetParameter_IgnoreDefencePercentage(true, cha);
			this.HPRegenerationRate = this.getHPRegeneration() * 0.01f;
			for (int i = 0; i < 2; i++)
			{
				this.SkillID[i] = cha.skillActiveSet[i];
				if (this.SkillID[i] > -1)
				{
					this.SkillCooldown[i] = ProcessManager.characterGetParameter_Cooldown(true, DataBase.AccessData<DataBaseSkill>(this.SkillID[i]), cha);
				}
			}
			this.ItemID = cha.itemSet;
			if (this.ItemID > -1)
			{
				this.ItemStock = DataManager.dataAccount.GetItemUsable_Quantity(this.ItemID);
				this.ItemCooldown = DataBase.AccessData<DataBaseItemUsable>(this.ItemID).cooldown;
			}
		}

		/// <summary>
		/// HP, attack, defence, critical rate and overdrive gain, which the boosters change.
		/// </summary>
		private void updateParameter()
		{
			int[] booster = this.boosterList.ToArray();
			this.HPMax = ProcessManager.characterGetParameter_HPMax(true, this.characterData, this.characterState, this.equipmentState, booster);
			this.Attack = ProcessManager.characterGetParameter_Attack(true, this.characterData, this.characterState, this.equipmentState, booster);
			this.Defence = ProcessManager.characterGetParameter_Defend(true, this.characterData, this.characterState, this.equipmentState, booster);
			this.CriticalRate = ProcessManager.characterGetParameter_CriticalRate(true, this.characterData, this.characterState, this.equipmentState, booster);
			this.overdrivePointGainPerHit = DataManager.CharacterBattleParameter.overdrivePointGainPerHitBase;
			for (int i = 0; i < booster.Length; i++)
			{
				// Ids 1 and 2 are the ad boost, not items.
				if (booster[i] > 2)
				{
					DataBaseItemUsable item = DataBase.AccessData<DataBaseItemUsable>(booster[i]);
					if (item != null)
					{
						this.overdrivePointGainPerHit += item.GetBoostValue(DataManager.CharacterBattleParameter.overdrivePointGainPerHitBase, DataBaseItemUsable.Effect.Boosts.OverdriveGauge);
					}
				}
			}
		}

		/// <summary>
		/// The class's regeneration (percent of HPMax a second) with the own and the mercenary's
		/// passives, as ProcessManager adds them for the other stats.
		/// </summary>
		private float getHPRegeneration()
		{
			float baseValue = this.characterData.statusBaseHPRegeneration;
			float value = baseValue;
			for (int i = 0; i < 3; i++)
			{
				if (this.characterState.skillPassiveSet[i] > -1)
				{
					DataBaseSkill skill = DataBase.AccessData<DataBaseSkill>(this.characterState.skillPassiveSet[i]);
					if (skill != null)
					{
						value += skill.GetPassiveBasicParameterOperationValue(baseValue, DataBaseSkill.PassiveEffect.BasicParameters.HPRegeneration, this.characterState.GetSkillLevel(this.characterState.skillPassiveSet[i]));
					}
				}
			}
			if (DataManager.mercenaryEnabled && DataManager.mercenary.mercSkillPassiveSet > -1)
			{
				DataBaseSkill skill = DataBase.AccessData<DataBaseSkill>(DataManager.mercenary.mercSkillPassiveSet);
				if (skill != null)
				{
					value += skill.GetPassiveBasicParameterOperationValue(baseValue, DataBaseSkill.PassiveEffect.BasicParameters.HPRegeneration, DataManager.mercenary.GetSkillLevel(DataManager.mercenary.mercSkillPassiveSet));
				}
			}
			return value;
		}

		public bool ChkBooster(int boosterId)
		{
			return this.boosterList.Contains(boosterId);
		}

		/// <summary>
		/// Boosters bought during the battle take effect at once; HP rises with HPMax.
		/// </summary>
		public void applyBooster(int[] boosterIds)
		{
			for (int i = 0; i < boosterIds.Length; i++)
			{
				if (!this.boosterList.Contains(boosterIds[i]))
				{
					this.boosterList.Add(boosterIds[i]);
				}
			}
			int hpMaxBefore = this.HPMax;
			this.updateParameter();
			this.HP += this.HPMax - hpMaxBefore;
		}

		/// <summary>
		/// The hit count level is how many of hitCountLevelHits the combo has reached.
		/// </summary>
		public void updateHitCountLevel()
		{
			int level = 0;
			for (int i = 0; i < DataManager.CharacterBattleParameter.hitCountLevelHits.Length; i++)
			{
				if (this.hitCount >= DataManager.CharacterBattleParameter.hitCountLevelHits[i])
				{
					level = i + 1;
				}
			}
			this.hitCountLevel = level;
		}

		public void updateOverdrivePointGainMultiplier()
		{
			this.overdrivePointGainMultiplier = 1f + this.hitCountLevel * DataManager.CharacterBattleParameter.overdrivePointGainPerLevel;
		}

		/// <summary>
		/// An overdrive spends one gauge; with three or more it is an Xceed and spends three. The
		/// points go down with the gauges, as ProcessManager counts gauges from the points.
		/// </summary>
		public void overdriveGaugeConsume()
		{
			int consume = 1;
			this.overdriveApplyXceed = this.overdriveGauge >= 3;
			if (this.overdriveApplyXceed)
			{
				consume = 3;
			}
			this.overdriveGauge = Mathf.Max(0, this.overdriveGauge - consume);
			this.overdrivePointCurrent = Mathf.Max(0, this.overdrivePointCurrent - consume * (this.overdrivePointMax / this.overdriveGaugeMax));
		}

		public void damageChargeStackClear()
		{
			this.damageChargeStack = 0;
		}
	}

	/// <summary>
	/// The mercenary's stats: ProcessManager's totals over its own gear and passives (its gear is
	/// held by its owner's unit), and its one active skill.
	/// </summary>
	public class MercenaryBattleParameter
	{
		public int Attack;
		public int FinalDamage;
		public int SkillID = -1;
		public float CriticalRate;
		public float IgnoreDefencePercentage;
		public float SkillCooldown;
		public float SkillCooldownEnd;

		public MercenaryBattleParameter()
		{
		}

		public MercenaryBattleParameter(DataStateCharacter mercenaryState)
		{
			DataBaseCharacter mercenaryData = DataBase.AccessData<DataBaseCharacter>((int)mercenaryState.classType);
			DataStateUnit owner = DataManager.unitData.Find(delegate(DataStateUnit u)
			{
				return u.uniqueID == mercenaryState.markID;
			});
			DataStateItemEquipment[] equipmentState = DataManager.getEquipmentState(owner, mercenaryState);
			int[] booster = new int[0];
			this.Attack = ProcessManager.characterGetParameter_Attack(false, mercenaryData, mercenaryState, equipmentState, booster);
			this.CriticalRate = ProcessManager.characterGetParameter_CriticalRate(false, mercenaryData, mercenaryState, equipmentState, booster);
			this.FinalDamage = ProcessManager.characterGetParameter_AdditionalDamage(false, mercenaryState);
			this.IgnoreDefencePercentage = ProcessManager.characterGetParameter_IgnoreDefencePercentage(false, mercenaryState);
			this.SkillID = mercenaryState.mercSkillActiveSet;
			if (this.SkillID > -1)
			{
				this.SkillCooldown = ProcessManager.characterGetParameter_Cooldown(false, DataBase.AccessData<DataBaseSkill>(this.SkillID), mercenaryState);
			}
		}
	}
}
