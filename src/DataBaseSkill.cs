/*
 * Defines a skill: its type, hit reaction styles and combat stats that grow linearly from level 1,
 * plus a list of passive effects. Passive effect queries keep only entries of the matching kind
 * and target parameter and sum their values at the given level, so several entries on one
 * parameter stack. Static ten-entry tables hold upgrade costs for normal and mercenary use and
 * success chances.
 */
using System;
using System.Collections.Generic;
using static DataBase.Setting;

[System.Serializable]
[Setting("DataBase/Skill/", "dbSkill{0:0000000000}", true, 100000000)]
public class DataBaseSkill : DataBase{	
	public enum Types{
		Action,
		Active,
		Passive
	}

	public enum RaiseStyles{
		None,
		Normal,
		Grab,
		ElonaRaise
	}
	
	public enum BounceStyles{
		None,
		Normal,
		GroundImpact,
		LiftUp
	}

	//Upgrade Skill
	public static int[] upgradeCost = new int[10]{0, 300, 700, 1500, 3100, 6000, 10800, 22000, 35000, 50000};
	/// <summary>
	/// Each of these tables has exactly ten entries, so any index outside 0–9 throws.
	/// </summary>
	public static int[] upgradeCostMercenary = new int[10]{0, 350, 750, 1500, 3000, 5400, 8600, 13000, 16000, 20000};
	public static int[] upgradeChance = new int[10]{100, 100, 100, 100, 100, 100, 100, 50, 25, 12};

	public class UpgradeData{
		public int accessId = 1;
		public List<int> upCost = new List<int>();
		public List<int> upCostMerc = new List<int>();
		public List<int> upChance = new List<int>();
	}

	public Types type;
	public float cooldownBase;
	public float cooldownGrowth;
	public float damagePercentageBase = 100f;
	public float damagePercentageGrowth;
	public int finalDamageBase;
	public int finalDamageGrowth;
	public float ignoreDefPercentageBase;
	public float ignoreDefPercentageGrowth;
	public float addCriticalRateBase;
	public float addCriticalRateGrowth;
	
	public int damageHurt;
	
	public BounceStyles damageBounceStyle;
	public int damageBounce;
	
	public RaiseStyles damageRaiseStyle;
	public int damageRaise;
	
	public bool damageOverrideToUnhurt;
	
	public List<PassiveEffect> passiveEffect = new List<PassiveEffect>();
	
	[System.Serializable]
	public class PassiveEffect{
		public enum Types{ BasicParameterOperation, BattleParameterAdditive }
		public enum Operations{ Increase, Decrease }
		public enum Values{ Point, Percentage }
		public enum BasicParameters{ HP, HPRegeneration, Attack, Defence, CriticalRate, Cooldown }
		public enum BattleParameters{ FinalDamage, IgnoreDefencePercentage }		

		public Types type;
		public BasicParameters basicParameterDefine;
		public BattleParameters battleParameterDefine;
		public Operations operationDefine;
		public Values valueDefine;
		public float value;
		public float constant;
		public float growthConstant;
		
		/// <summary>
		/// Only type is set here; all other fields keep their defaults until assigned.
		/// </summary>
		public PassiveEffect(Types newType){
			type = newType;
		}
		
		/// <summary>
		/// Returns six flags in a fixed order for each passive type. Any other type gets an array
		/// of six false values.
		/// </summary>
		public bool[] GetEffectParameterUsage(){
			if(type == Types.BasicParameterOperation){
				return new bool[6]{true, false, true, true, false, true};
			}else if(type == Types.BattleParameterAdditive){
				return new bool[6]{false, true, false, false, true, true};
			}
			
			return new bool[6];
		}
	}
	
	/// <summary>
	/// Level 1 yields cooldownBase exactly. For example, base 10 with growth -0.5 at level 5 gives
	/// 10 + 4 × -0.5 = 8.
	/// </summary>
	public float GetCooldown(int skillLevel){
		return cooldownBase + (skillLevel - 1) * cooldownGrowth;
	}
	
	/// <summary>
	/// Returns only the change, not baseValue plus the change. Point entries add value plus
	/// growthConstant for each level above 1, negated for Decrease. Percentage entries scale
	/// baseValue by that figure as a percent. For example, a Percentage entry with value 10 and
	/// growth 2 at level 3 on base 200 gives (10 + 4) × 0.01 × 200 = 28.
	/// </summary>
	public float GetPassiveBasicParameterOperationValue(float baseValue, PassiveEffect.BasicParameters parameter, int skilLevel){
		float returnValue = 0f;
		
		for(int i = 0; i < passiveEffect.Count; i++){
			if(passiveEffect[i].type == PassiveEffect.Types.BasicParameterOperation && passiveEffect[i].basicParameterDefine == parameter){
				if(passiveEffect[i].valueDefine == PassiveEffect.Values.Point){
					returnValue += (passiveEffect[i].value + ((skilLevel - 1) * passiveEffect[i].growthConstant)) * (passiveEffect[i].operationDefine == PassiveEffect.Operations.Increase ? 1 : -1);
				}else{
					returnValue += baseValue * (((passiveEffect[i].value + ((skilLevel - 1) * passiveEffect[i].growthConstant)) * .01f) * (passiveEffect[i].operationDefine == PassiveEffect.Operations.Increase ? 1 : -1));
				}	
			}
		}
		
		return returnValue;
	}
	
	/// <summary>
	/// Uses constant rather than value and ignores operationDefine and valueDefine, so entries only
	/// ever add. For example, constant 5 and growth 1 at level 4 give 8.
	/// </summary>
	public float GetPassiveBattleParameterAdditiveValue(PassiveEffect.BattleParameters parameter, int skilLevel){
		float returnValue = 0f;
		
		for(int i = 0; i < passiveEffect.Count; i++){
			if(passiveEffect[i].type == PassiveEffect.Types.BattleParameterAdditive && passiveEffect[i].battleParameterDefine == parameter){
				returnValue += passiveEffect[i].constant + ((skilLevel - 1) * passiveEffect[i].growthConstant);
			}
		}
		
		return returnValue;
	}
}
