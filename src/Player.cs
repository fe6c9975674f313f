/*
 * Static, process-wide record of the local player: identity and appearance, level and experience,
 * HP, GP and XP, status and battle parameters, abnormal states, equipment, inventory and storage,
 * skills, hotkey setups, emotions, trade and credit counters. Incoming values arrive through the
 * rec methods, which mostly store one value as given. The Exp, HP, GP and XP setters also
 * recompute a derived percentage so it matches whichever half changed. Hotkey cooldowns are
 * addressed by a slot code whose hundreds band selects the active-skill or item arrays. Clear
 * returns equipment, skill, setup and emotion state to empty defaults and leaves level, stats and
 * currency untouched.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player
{
	public static int Id = 0;
	public static string Name = "Tester";
	public static DataBaseCharacter.persons Person = DataBaseCharacter.persons.Alan;
	public static DataBaseCharacter.types type = DataBaseCharacter.types.Swordsman;
	public static string Title = string.Empty;
	public static int Team = 0;
	public static int appearEyeColor = 0;
	public static int appearHairStyle = 0;
	public static int appearHairColor = 0;

	public static int Lv = 1;
	public static int Exp = 1;
	public static int ExpNext = 1;
	/// <summary>
	/// Percentage on a 0 to 100 scale, set by updateExpPercent. It is not capped, so Exp above
	/// ExpNext gives more than 100.
	/// </summary>
	public static float ExpPercent = 0;
	public static float Lxp = 0;

	public static int HP = 1;
	public static int HPMax = 1;
	/// <summary>
	/// Also on a 0 to 100 scale, set by updateHPPercent.
	/// </summary>
	public static float HPPercent = 0;
	public static int GP = 100;
	public static int GPMax = 100;
	/// <summary>
	/// Unlike HPPercent and ExpPercent, this is a 0 to 1 fraction. The default of 1 matches GP 100
	/// of GPMax 100.
	/// </summary>
	public static float GPPercent = 1f;
	public static int XP = 0;
	/// <summary>
	/// XPLevel and XPPercent are derived from XP by updateXPPercent in blocks of 3200 XP.
	/// </summary>
	public static int XPLevel = 0;
	public static float XPPercent = 0;
	public static int Stamina = 0;

	#region [ StatusParameter ]
	public static int statusAttackMin = 1;
	public static int statusAttackMax = 1;
	public static int statusDefence = 1;
	public static int statusHitRate = 1;
	public static int statusCriticalRate = 1;
	public static int statusCriticalDamage = 1;
	public static int statusCriticalResist = 1;
	public static int statusAttackPlus = 0;
	public static int statusDefencePlus = 0;
	public static int statusHitRatePlus = 0;
	public static int statusCriticalRatePlus = 0;
	public static int statusCriticalDamagePlus = 0;
	public static int statusCriticalResistPlus = 0;
	public static int comboStyle_StrongLevel = 3;
	public static int comboStyle_RapidLevel = 3;
	public static int comboStyle_TechLevel = 3;
	#endregion

	#region [ BattleParameter ]
	public static int paramHPMax = 0;
	public static int paramHPBase = 0;
	public static float paramHPBonusPercent = 0;
	public static int paramHPBonusConstant = 0;
	public static int paramHPBonusTotal = 0;
	public static int paramGPMax = 0;
	public static int paramGPBase = 0;
	public static float paramGPBonusPercent = 0;
	public static int paramGPBonusConstant = 0;
	public static int paramGPBonusTotal = 0;
	public static int paramGPRegenRate = 0;
	public static int paramAtkMin = 0;
	public static int paramAtkMax = 0;
	public static int paramAtkBaseMin = 0;
	public static int paramAtkBaseMax = 0;
	public static int paramAtkWpnBase = 0;
	public static float paramAtkWpnBonusPercent = 0;
	public static int paramAtkWpnTotal = 0;
	public static float paramAtkOptBonusPercent = 0;
	public static int paramAtkOptBonusConstant = 0;
	public static int paramAtkOptBonusTotal = 0;
	public static float paramAtkPassiveBonusPercent = 0;
	public static int paramAtkPassiveBonusConstant = 0;
	public static int paramAtkPassiveBonusTotal = 0;
	public static float paramAtkBuffBonusPercent = 0;
	public static int paramAtkBuffBonusConstant = 0;
	public static int paramAtkBuffBonusTotal = 0;
	public static Element.types paramAtkElementType = Element.types.Physical;
	public static int paramAtkElementLevel = 0;
	public static int paramHitRate = 0;
	public static int paramCriticalRate = 0;
	public static float paramCriticalDamage = 0f;
	public static int paramDef = 0;
	public static int paramDefBase = 0;
	public static int paramDefEqmBase = 0;
	public static float paramDefEqmBonusPercent = 0;
	public static int paramDefEqmTotal = 0;
	public static float paramDefOptBonusPercent = 0;
	public static int paramDefOptBonusConstant = 0;
	public static int paramDefOptBonusTotal = 0;
	public static float paramDefPassiveBonusPercent = 0;
	public static int paramDefPassiveBonusConstant = 0;
	public static int paramDefPassiveBonusTotal = 0;
	public static float paramDefBuffBonusPercent = 0;
	public static int paramDefBuffBonusConstant = 0;
	public static int paramDefBuffBonusTotal = 0;
	public static Element.types paramDefElementType = Element.types.Physical;
	public static int paramDefElementLevel = 0;
	public static int paramCriticalResist = 0;
	public static float paramHurtResist = 0f;
	public static float paramBounceResist = 0f;
	public static float paramRaiseResist = 0f;
	public static float paramStamina = 0f;
	public static int dodgeCooldownStart = 0;
	public static int dodgeCooldownEnd = 0;
	public static float dodgeCooldownPercent = 1f;
	#endregion

	#region [ AbnormalState ]
	/// <summary>
	/// Keyed by the int value of an AbnormalState.states member, which is what
	/// abnormalStatesAvailable looks up. abnormalStatesClear replaces this and abnormalStatesList
	/// together.
	/// </summary>
	public static Dictionary<int, AbnormalState> abnormalStates = new Dictionary<int, AbnormalState>();
	public static List<int> abnormalStatesList = new List<int>();
	#endregion

	public static bool showAvatarWeapon = true;
	public static bool showAvatarArmor = true;
	public static bool showAvatarHeadgear = true;
	public static bool showAvatarFairy = true;
	public static bool showAvatarFaceUpper = true;
	public static bool showAvatarFaceLower = true;
	public static bool showAvatarBackpack = true;

	#region [ Equipment ]
	/// <summary>
	/// Seventeen equipment slots, one per index, with -1 marking an empty slot. Clear rebuilds both
	/// arrays with the same length and fill.
	/// </summary>
	public static int[] equipUniqueList = new int[]{ -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
	public static int[] equipBaseList = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
	#endregion

	public static int inventorySlots = 24;
	public static readonly int inventorySlotsMax = 300;

	public static int storageSlots = 20;
	/// <summary>
	/// Five separate lists, one per storage group index 0 to 4.
	/// </summary>
	public static List<int>[] storageGroupSlotList = new List<int>[] {
		new List<int>(),
		new List<int>(),
		new List<int>(),
		new List<int>(),
		new List<int>()
	};

	public static int Beru;
	public static int Cash;

	#region [ Skill ]
	public static Dictionary<int, Skill> skillData = new Dictionary<int, Skill>();
	public static List<int>[] skillList = new List<int>[] { new List<int>(), new List<int>() };
	public static int skillExceedIndex = 100000;
	public static int specialSkillCooldownStart = 0;
	public static int specialSkillCooldownEnd = 0;
	#endregion

	#region [ Setup ] 
	/// <summary>
	/// The limits and the three six-entry arrays below share the count of six. A -1 in a setup slot
	/// means nothing is assigned.
	/// </summary>
	public static int setupSkillPassiveLimit = 6;
	public static int setupSkillActiveLimit = 6;
	public static int setupItemLimit = 6;
	public static int[] setupSkillPassive = new int[] { -1, -1, -1, -1, -1, -1 };
	public static int[] setupSkillActive = new int[] { -1, -1, -1, -1, -1, -1 };
	public static int[] setupItem = new int[] { -1, -1, -1, -1, -1, -1 };
	/// <summary>
	/// Cooldown times per setup slot index 0 to 5. They are written through the slot codes of
	/// recPlayerHotkeyCooldown and zeroed by recPlayerHotkeyCooldownReset.
	/// </summary>
	public static int[] setupSkillActiveCooldownStart = new int[6];
	public static int[] setupSkillActiveCooldownEnd = new int[6];
	public static int[] setupItemCooldownStart = new int[6];
	public static int[] setupItemCooldownEnd = new int[6];
	#endregion

	#region [ Emotion ]
	/// <summary>
	/// Twelve emotion ids, as many as there are slots in emoSetup.
	/// </summary>
	private readonly static int[] emoDefaultList = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };
	public static Dictionary<int, Emotion> emoDatas = new Dictionary<int, Emotion>();
	public static List<int> emoList = new List<int>();
	public static int[] emoSetup = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
	#endregion

	#region [ Trade ]
	public static bool tradePlayer_ConfirmStep1 = false;
	public static bool tradeTarget_ConfirmStep1 = false;
	public static int tradeSen_Beru = 0;
	public static int tradeRec_Beru = 0;
	public static ChaDirector requestTradeWithCharacter = null;
	#endregion

	#region [ NEW _ BATTLE STATISTIC ]
	public static int battleStatistic_HitCount = 0;
	public static int battleStatistic_HitTimeStamp = 0;
	public static int battleStatistic_HitTotalDamage = 0;
	public static int battleStatistic_Score = 0;
	public static int battleStatistic_ScoreTimeStamp = 0;
	public static int battleStatistic_TimeTotal = 0;
	public static int battleStatistic_TimeStart = 0;
	#endregion

	#region [ Credit Game Play Limit ]
	public static int creditContinue_Daily = 0;
	public static int creditContinue_Daily_Max = 0;
	public static int creditContinue_Extra = 0;
	public static int creditContinue_Extra_Max = 0;
	#endregion

	public static int shopItemMagnifyReward = 0;

	#region [ Credit Labyrinth Raid ]
	public static int creditLabyrinth_Daily = 0;
	public static int creditLabyrinth_Daily_Max = 0;
	public static int creditLabyrinth_Extra = 0;
	public static int creditLabyrinth_Extra_Max = 0;
	#endregion

	/// <summary>
	/// Starts as "#", and Clear sets it back to the same value.
	/// </summary>
	static string lastPlayer_initialLocalization = "#";

	#region [ Player Data Synchronize ]
	public static void recId(int value)
	{
		Id = value;
	}

	public static void recName(string value)
	{
		Name = value;
	}

	/// <summary>
	/// Person is derived from the same value, so the character type and the person agree after this
	/// call.
	/// </summary>
	public static void recType(int value)
	{
		type = (DataBaseCharacter.types)value;
		Person = DataBaseCharacter.getPersonByType((DataBaseCharacter.types)value);
	}

	/// <summary>
	/// Stores the localized text returned for the numeric title id, not the id itself.
	/// </summary>
	public static void recTitle(int value)
	{
		Title = Client.getLocalizeCharacterTitle(value);
	}

	public static void recTeam(int value)
	{
		Team = value;
	}

	public static void recEyeColor(int value)
	{
		appearEyeColor = value;
	}

	public static void recHairStyle(int value)
	{
		appearHairStyle = value;
	}

	public static void recHairColor(int value)
	{
		appearHairColor = value;
	}

	public static void recLevel(int value)
	{
		Lv = value;
	}

	/// <summary>
	/// Recomputing here and in recExpNext keeps ExpPercent right whichever of the two values
	/// arrives first.
	/// </summary>
	public static void recExp(int value)
	{
		Exp = value;
		updateExpPercent();
	}

	public static void recExpNext(int value)
	{
		// Values below 1 become 1 so updateExpPercent never divides by zero. A received 0 gives
		// ExpNext 1, so Exp 5 would show 500.
		ExpNext = value < 1 ? 1 : value;
		updateExpPercent();
	}

	public static void updateExpPercent()
	{
		// For example, Exp 30 and ExpNext 120 give 25.
		ExpPercent = ((float)Exp / (float)ExpNext) * 100f;
	}

	public static void recLxp(int value)
	{
		Lxp = value;
	}

	public static void recHP(int value)
	{
		HP = value;
		updateHPPercent();
	}

	public static void recHPMax(int value)
	{
		// Same floor of 1 as ExpNext, protecting the division in updateHPPercent.
		HPMax = value < 1 ? 1 : value;
		updateHPPercent();
	}

	public static void updateHPPercent()
	{
		// HP 45 of HPMax 60 gives 75. HP is not clamped, so values above HPMax give more than 100.
		HPPercent = ((float)HP / (float)HPMax) * 100f;
	}

	/// <summary>
	/// Writes the GP fields; recSPMax clamps GPMax to at least 1 like the other maxima.
	/// </summary>
	public static void recSP(int value)
	{
		GP = value;
		updateGPPercent();
	}

	public static void recSPMax(int value)
	{
		GPMax = value < 1 ? 1 : value;
		updateGPPercent();
	}

	public static void updateGPPercent()
	{
		// A fraction, not a percent: GP 50 of GPMax 200 gives 0.25.
		GPPercent = (float)GP / (float)GPMax;
	}

	public static void recXP(int value)
	{
		XP = value;
		updateXPPercent();
	}

	public static void updateXPPercent()
	{
		// Whole blocks of 3200 give the level, and the remainder gives the progress within it. XP
		// 7000 gives XPLevel 2 and XPPercent 600 / 3200 = 0.1875. Negative XP gives a negative
		// level and a negative remainder; for example, -320 gives -1 and -0.1.
		XPLevel = Mathf.FloorToInt((float)XP / 3200f);
		XPPercent = ((float)XP % 3200f) / 3200f;
	}

	public static void recStamina(int value)
	{
		Stamina = value;
	}

	public static void recStatusAttackMin(int value)
	{
		statusAttackMin = value;
	}

	public static void recStatusAttackMax(int value)
	{
		statusAttackMax = value;
	}

	public static void recStatusDefence(int value)
	{
		statusDefence = value;
	}

	public static void recStatusHitRate(int value)
	{
		statusHitRate = value;
	}

	public static void recStatusCriticalRate(int value)
	{
		statusCriticalRate = value;
	}

	public static void recStatusCriticalDamage(int value)
	{
		statusCriticalDamage = value;
	}

	public static void recStatusCriticalResist(int value)
	{
		statusCriticalResist = value;
	}

	public static void recStatusAttackPlus(int value)
	{
		statusAttackPlus = value;
	}

	public static void recStatusDefencePlus(int value)
	{
		statusDefencePlus = value;
	}

	public static void recStatusHitRatePlus(int value)
	{
		statusHitRatePlus = value;
	}

	public static void recStatusCriticalRatePlus(int value)
	{
		statusCriticalRatePlus = value;
	}

	public static void recStatusCriticalDamagePlus(int value)
	{
		statusCriticalDamagePlus = value;
	}

	public static void recStatusCriticalResistPlus(int value)
	{
		statusCriticalResistPlus = value;
	}

	public static void recPlayerOverallParameter(int index, int value)
	{
	}

	/// <summary>
	/// Returns true as soon as any listed state is a key in abnormalStates. An empty array gives
	/// false, and a null array throws on Length.
	/// </summary>
	public static bool abnormalStatesAvailable(AbnormalState.states[] stateList)
	{
		for (int i = 0; i < stateList.Length; i++)
			if (abnormalStates.ContainsKey((int)stateList[i]))
				return true;
		return false;
	}

	public static void abnormalStatesClear()
	{
		// Uses new instances rather than Clear(), so any code still holding the old collections
		// keeps their contents.
		abnormalStates = new Dictionary<int, AbnormalState>();
		abnormalStatesList = new List<int>();
	}

	public static void recEquip(int equipmentSlot, int uniqueId, int multiSlotOrElement)
	{
		
	}

	public static void recUnEquip(int equipmentSlot, int multiSlot)
	{
		
	}

	/// <summary>
	/// Linear scan of all seventeen slots. Because empty slots hold -1, passing -1 returns true
	/// whenever any slot is empty.
	/// </summary>
	public static bool equipBaseContainId(int equipmentBaseId)
    {
		for(int i = 0; i < equipBaseList.Length; i++)
        {
			if (equipBaseList[i] == equipmentBaseId)
				return true;
        }
		return false;
    }

	public static void recInventorySlotTotal(int value)
	{
		inventorySlots = value;
	}

	public static void recBeru(int value)
	{
		Beru = value;
	}

	public static void recCash(int value)
	{
		Cash = value;
	}

	public static void recStorageSlotTotal(int value)
	{
		
	}

	public static void StorageGroupSlotUpdate(int newStorageSlot)
	{
		
	}

    public static void recSkill(int skillId, System.Collections.Hashtable newServerData)
    {
		
    }

	public static void recPlayerSpecialSkillCooldown(int startTime, int endTime)
    {
		specialSkillCooldownStart = startTime;
		specialSkillCooldownEnd = endTime;
    }

	public static void recPlayerHotkeyAssign(int slotIndex, int assignId)
	{
		
	}

	public static void recPlayerHotkeyRemove(int slotIndex)
	{
		
	}

	/// <summary>
	/// Slot codes pick the array by hundreds. Codes below 100 or from 300 up do nothing; 100 to 199
	/// write the active-skill cooldowns at code minus 100, and 200 to 299 write the item cooldowns
	/// at code minus 200. Code 203 writes item slot 3, and only 100 to 105 and 200 to 205 fall
	/// within the six-entry arrays.
	/// </summary>
	public static void recPlayerHotkeyCooldown(int slotIndex, int startTime, int endTime)
    {
		if (slotIndex < 100)
			return;
		else if (slotIndex < 200)
        {
			setupSkillActiveCooldownStart[slotIndex - 100] = startTime;
			setupSkillActiveCooldownEnd[slotIndex - 100] = endTime;
        }
		else if (slotIndex < 300)
        {
			setupItemCooldownStart[slotIndex - 200] = startTime;
			setupItemCooldownEnd[slotIndex - 200] = endTime;
        }
    }

	/// <summary>
	/// Same slot-code mapping as recPlayerHotkeyCooldown, setting both times to 0.
	/// </summary>
	public static void recPlayerHotkeyCooldownReset(int slotIndex)
    {
		if (slotIndex < 100)
			return;
		else if (slotIndex < 200)
        {
			setupSkillActiveCooldownStart[slotIndex - 100] = 0;
			setupSkillActiveCooldownEnd[slotIndex - 100] = 0;
		}
		else if (slotIndex < 300)
        {
			setupItemCooldownStart[slotIndex - 200] = 0;
			setupItemCooldownEnd[slotIndex - 200] = 0;
		}
    }

	/// <summary>
	/// Duplicate ids are ignored, so each emotion is stored once. The id is cast to Emotion.Types
	/// for the new Emotion.
	/// </summary>
	public static void recEmotionData(int newEmoType)
    {
		if(!emoDatas.ContainsKey(newEmoType))
        {
            emoDatas.Add(newEmoType, new Emotion((Emotion.Types)newEmoType));
            emoList.Add(newEmoType);
			// Sorting after every insert keeps emoList in ascending id order regardless of arrival
			// order.
			emoList.Sort();
        }
    }
	public static void setEmotionDefault()
    {
	}

	/// <summary>
	/// Calls updateName on every stored Emotion.
	/// </summary>
	public static void emoUpdateLocalize()
    {
		foreach (KeyValuePair<int, Emotion> emoData in emoDatas)
        {
			emoData.Value.updateName();
        }
    }

	public static void recPlayerEmotionAssign(int slotIndex, int assignId)
    {
		
    }

	public static void recPlayerEmotionRemove(int slotIndex)
    {
		
    }

	public static void recTradeRequest(int characterId)
    {
		
    }

	static void tradeDataReset()
    {
		
    }

	/// <summary>
	/// Records the other side's first confirmation and the Beru it offers only when characterId
	/// matches the uniqueId of requestTradeWithCharacter. Any other id changes nothing.
	/// </summary>
	public static void recTradeConfirmStep1(int characterId, int beruAmount)
    {
		
        if (requestTradeWithCharacter.uniqueId == characterId)
        {
            tradeTarget_ConfirmStep1 = true;
			tradeRec_Beru = beruAmount;
        }
    }

	public static void recScore(int totalScore, int addScore)
	{
		
	}

	public static void playerCredit_UpdateDisplay()
    {
		
    }
	#endregion

	/// <summary>
	/// Resets only the weapon, armor and headgear visibility flags; the fairy, face and backpack
	/// flags keep their values.
	/// </summary>
	public static void Clear()
    {
		showAvatarWeapon = true;
		showAvatarArmor = true;
		showAvatarHeadgear = true;

		//Equipment....
		equipUniqueList = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
		equipBaseList = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };

		// Clearing before replacing means code still holding the old dictionary sees it empty
		// rather than stale. The same is done for emoDatas and emoList below.
		skillData.Clear();
		skillData = new Dictionary<int, Skill>();
		skillList = new List<int>[] { new List<int>(), new List<int>() };
		// Back to the starting value used in the field declaration.
		skillExceedIndex = 100000;

		//Setup
		setupSkillPassive = new int[] { -1, -1, -1, -1, -1, -1 };
		setupSkillActive = new int[] { -1, -1, -1, -1, -1, -1 };
		setupItem = new int[] { -1, -1, -1, -1, -1, -1 };

		//Emotion
		emoSetup = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
		emoDatas.Clear();
		emoDatas = new Dictionary<int, Emotion>();
		emoList.Clear();
		emoList = new List<int>();
		// Called after emoDatas and emoList are emptied, so it starts from no emotions.
		setEmotionDefault();

		//Localize
		lastPlayer_initialLocalization = "#";
	}

	public static void Reset() { }

	public static void initialLocalization(bool forceUpdate)
    {
		
	}
}
