/*
 * Static battle rules that turn stats into damage, apply that damage to the character's or a
 * monster's state in DataManager, and pass each result to ClientManager.main. Incoming and
 * outgoing hits each build a fresh DamageCalculator, fill its attacker and defender fields, call
 * GetDamage once and read isCriticalDamage afterwards. The characterGetParameter_* methods build a
 * stat from level growth, then add flat bonuses from equipment, passive skills, the mercenary's
 * passive and boosters. A killing blow on a boss calls battleCheckProgress, which clears the field
 * through monsterEliminateAll. Counters and gauges live in DataManager statics shared across
 * calls.
 */
using UnityEngine;
using System.Collections.Generic;


public class ProcessManager
{

	/// <summary>
	/// Multiplies damage the character or mercenary deals in monsterDamage, and only when
	/// Application.isEditor is true; the default 1 leaves damage unchanged.
	/// </summary>
	public static int testDmgMultiplier_Cha = 1;
	/// <summary>
	/// Multiplies damage monsters deal to the character in characterDamage, again only in the
	/// editor.
	/// </summary>
	public static int testDmgMultiplier_Mon = 1;

	/// <summary>
	/// Rolls one hit: set every attacker_ and defender_ field, call GetDamage, then read
	/// isCriticalDamage, which holds the result of the latest roll. The callers here create a new
	/// instance for each hit, so no value carries over between hits.
	/// </summary>
	public class DamageCalculator
	{
		public int attacker_AttackPower;
		/// <summary>
		/// Percent of attack power the hit uses: 150 means 1.5 times attack.
		/// </summary>
		public float attacker_AttackMultiplierPercentage;
		/// <summary>
		/// Percent chance of a critical, compared against a roll from 0 to 100; a value of 100 or
		/// more always crits.
		/// </summary>
		public float attacker_CriticalPercentage;
		public int attacker_AdditionalDamage;
		/// <summary>
		/// Percent of the defender's defence removed before mitigation: 100 removes it all and 0
		/// keeps it all.
		/// </summary>
		public float attacker_IgnoreDefencePercentage;

		public int defender_DefencePower;
		/// <summary>
		/// Output of GetDamage rather than an input; it is rewritten on every call.
		/// </summary>
		public bool isCriticalDamage;
		public DamageCalculator()
		{

		}

		/// <summary>
		/// Scales attack by the multiplier, rolls within ±10%, reduces by defence/(defence+650),
		/// adds flat damage, then may apply the 1.5x critical. Example: attack 1000 at 150% gives
		/// 1500, a roll from 1350 to 1650; defence 650 with nothing ignored gives 650/1300 = 0.5,
		/// so a mid roll lands near 750. A crit makes that 1125. Zero defence reduces nothing, and
		/// higher defence approaches full reduction without reaching it.
		/// </summary>
		public int GetDamage()
		{
			float _defaultDmg = attacker_AttackPower * (attacker_AttackMultiplierPercentage * 0.01f);
			float _dmgMin = _defaultDmg * 0.9f;
			float _dmgMax = _defaultDmg * 1.1f;
			float _defendTuned = defender_DefencePower * (1f - attacker_IgnoreDefencePercentage * 0.01f);
			float _defensePerc = _defendTuned / (_defendTuned + 650f);
			// Additional damage is added after the defence reduction, so defence never lowers it,
			// and before the critical multiplier, so a crit scales it too.
			float _damage = Random.Range(_dmgMin,_dmgMax) * (1f - _defensePerc) + attacker_AdditionalDamage;

			if(Random.Range(0f,100f) <= attacker_CriticalPercentage)
			{
				//critical
				_damage *= 1.5f;
				isCriticalDamage = true;
			}
			else
			{
				isCriticalDamage = false;
			}

			// Rounds down, so 1125.9 becomes 1125.
			return Mathf.FloorToInt(_damage);
		}
	}
	#region //#########################################数据修改#################################################
	/// <summary>
	/// Applies a monster's action to the player character. The monster's state must already exist
	/// in DataManager.monsterState under monsterUniqueId, and actionID selects the action from the
	/// monster's base data. Monster hits always use 0 flat damage and 0 ignored defence. The hit is
	/// reported to ClientManager before HP is reduced.
	/// </summary>
	public static void characterDamage(int monsterBaseId,int monsterUniqueId,int actionID,float damageScrollDirection)
	{

		DamageCalculator _damageCalculator = new DamageCalculator();
		DataStateMonster _state = DataManager.monsterState[monsterUniqueId];
		DataBaseMonster _dataMonster = DataBase.AccessData<DataBaseMonster>(monsterBaseId);
		// actionID must be valid for monAllAtkID; the multiplier and the monster's critical rate
		// come from here and from statSettingData.
		DataBaseMonster.ActionData _actionData = _dataMonster.monAllAtkID[actionID];

		_damageCalculator.attacker_AttackPower = _state.Attack;
		_damageCalculator.attacker_AttackMultiplierPercentage = _actionData.stat_DmgMultiply;
		_damageCalculator.attacker_CriticalPercentage = _dataMonster.statSettingData.CriticalRate;
		_damageCalculator.attacker_AdditionalDamage = 0;
		_damageCalculator.attacker_IgnoreDefencePercentage = 0f;
		// The character's live battle defence, not a freshly computed stat, is what mitigates the
		// hit.
		_damageCalculator.defender_DefencePower = DataManager.characterBattleParameter.Defence;

		//clac
		int _damagePoint = _damageCalculator.GetDamage();

		if(Application.isEditor)
		{
			_damagePoint *= testDmgMultiplier_Mon;
		}

		// Must follow GetDamage, because the critical flag that chooses between the two display
		// types is set there. The element is always Physical.
		ClientManager.main.characterDamage(monsterUniqueId,actionID,damageScrollDirection,Element.types.Physical,_damagePoint,(_damageCalculator.isCriticalDamage)? ClientManager.damagePointTypes.playerCriticalDamage : ClientManager.damagePointTypes.playerDamage,true,0);
		//subtract hp
		if(DataManager.characterBattleParameter.HP - _damagePoint <= 0)
		{
			// HP is clamped instead of going negative: 100 HP taking 150 damage ends at 0, not
			// -50.
			DataManager.characterBattleParameter.HP = 0;
			// The knock is requested only while ChaDirector.main.isDead is false, so a character
			// already marked dead is not knocked again by later hits.
			if(!ChaDirector.main.isDead)
			{
				ClientManager.main.recCharacterKnock(true,true,1);
			}
		}
		else
		{
			DataManager.characterBattleParameter.HP -= _damagePoint;
		}
	}
	#endregion

	#region //#########################################角色数值获取#################################################
	/// <summary>
	/// Convenience overload that reads the equipment ids, base ids and passive skill slots from
	/// characterState; the overload below takes them as separate arrays, so a caller can evaluate
	/// arrays other than those stored on the state.
	/// </summary>
	public static int characterGetParameter_HPMax(bool includeMercPassive,DataBaseCharacter characterData,DataStateCharacter characterState,DataStateItemEquipment[] equipmentState,int[] booster)
	{
		return characterGetParameter_HPMax(includeMercPassive,characterData,characterState,equipmentState,characterState.equipmentSet,characterState.equipmentSetBase,characterState.skillPassiveSet,booster);
	}
	/// <summary>
	/// Level growth forms the base: statusBaseHP + constant*(lv-1) +
	/// floor(statusBaseHP*percent/100*(lv-1)). With base 500, constant 20, percent 5 and lv 11 that
	/// is 500 + 200 + 250 = 950; at lv 1 it is just the base. Equipment, passives, the mercenary
	/// passive and boosters are each floored and added to it. equipmentSet, equipmentSetBase and
	/// equipmentState need at least 6 entries and skillPassiveSet at least 3.
	/// </summary>
	public static int characterGetParameter_HPMax(bool includeMercPassive,DataBaseCharacter characterData,DataStateCharacter characterState,DataStateItemEquipment[] equipmentState,int[] equipmentSet,int[] equipmentSetBase,int[] skillPassiveSet,int[] booster)
	{
		//base
		int _dataBase = characterData.statusBaseHP + characterData.statusGrowthHPConstant * (characterState.lv - 1) + Mathf.FloorToInt(characterData.statusBaseHP * (characterData.statusGrowthHPPercentage * 0.01f) * (characterState.lv - 1));

		//equipment
		int _dataEquipment = 0;
		DataBaseItemEquipment _dataEquipmentTemp;
		int[] _setUpgradeValue = new int[4];
		// Six equipment slots; an entry of -1 or below marks an empty slot. The item's base data
		// is looked up through equipmentSetBase, not equipmentSet.
		for(int i=0;i<6;i++)
		{
			if(equipmentSet[i] > -1)
			{
				_dataEquipmentTemp = DataBase.AccessData<DataBaseItemEquipment>(equipmentSetBase[i]);
				if(_dataEquipmentTemp != null)
				{
					// The equipment effect is given _dataBase, so any bonus it derives from the
					// stat uses the level-based value alone and never the other bonuses.
					_dataEquipment += Mathf.FloorToInt(_dataEquipmentTemp.GetParameterOperationValue(_dataBase,DataBaseItemEquipment.Effect.Parameters.HP));
					// The upgrade bonus counts only when the slot has a state object with uc above
					// 0.
					if(equipmentState[i] != null && equipmentState[i].uc > 0)
					{
						_dataEquipment += Mathf.FloorToInt((float) equipmentState[i].getUpgradeValue(DataBaseItemEquipment.Effect.Parameters.HP));
					}
				}
			}
		}

		//passive skill
		int _dataSkill = 0;
		DataBaseSkill _data_PassiveSkill;
		// Three passive skill slots, each read at the character's own level for that skill; a
		// skill id missing from DataBase adds nothing.
		for(int i=0;i<3;i++)
		{
			if(skillPassiveSet[i] > -1)
			{
				_data_PassiveSkill = DataBase.AccessData<DataBaseSkill>(skillPassiveSet[i]);
				if(_data_PassiveSkill != null)
				{
					_dataSkill += Mathf.FloorToInt(_data_PassiveSkill.GetPassiveBasicParameterOperationValue(_dataBase,DataBaseSkill.PassiveEffect.BasicParameters.HP,characterState.GetSkillLevel(skillPassiveSet[i])));
				}
			}
		}

		//mercenary skill
		int _dataMercSkill = 0;
		// At most one mercenary passive is counted, and only when the caller asks for it and
		// DataManager.mercenaryEnabled is true. The value is assigned, not accumulated.
		if(includeMercPassive && DataManager.mercenaryEnabled)
		{
			if(DataManager.mercenary.mercSkillPassiveSet > -1)
			{
				_data_PassiveSkill = DataBase.AccessData<DataBaseSkill>(DataManager.mercenary.mercSkillPassiveSet);
				if(_data_PassiveSkill != null)
				{
					_dataMercSkill = Mathf.FloorToInt(_data_PassiveSkill.GetPassiveBasicParameterOperationValue(_dataBase,DataBaseSkill.PassiveEffect.BasicParameters.HP,DataManager.mercenary.GetSkillLevel(DataManager.mercenary.mercSkillPassiveSet)));
				}
			}
		}

		//Booster
		int _dataBooster = 0;
		for(int i=0;i<booster.Length;i++)
		{
			// For HP, booster id 1 adds floor(base*0.15) and id 2 adds floor(base*0.25), the 15% and
			// 25% the lobby shows. With base 1000 these add 150 and 250. Any other id is looked up as
			// a usable item.
			if(booster[i] == 1)
			{
				//small
				_dataBooster += Mathf.FloorToInt(_dataBase * 0.15f);
			}
			else if(booster[i] == 2)
			{
				//large
				_dataBooster += Mathf.FloorToInt(_dataBase * 0.25f);
			}
			else
			{
				DataBaseItemUsable _dataBoo = DataBase.AccessData<DataBaseItemUsable>(booster[i]);
				if(_dataBoo != null)
				{
					// The usable item's boost, like the booster ids above, is measured against the
					// level-based value.
					_dataBooster += Mathf.FloorToInt(_dataBoo.GetBoostValue(_dataBase,DataBaseItemUsable.Effect.Boosts.HP));
				}
			}
		}

		// Every part was floored on its own before this sum, so fractions never add up across
		// sources.
		return _dataBase + _dataEquipment + _dataSkill + _dataMercSkill +  _dataBooster;
	}
	/// <summary>
	/// Convenience overload that takes the slot arrays from characterState.
	/// </summary>
	public static int characterGetParameter_Attack(bool includeMercPassive,DataBaseCharacter characterData,DataStateCharacter characterState,DataStateItemEquipment[] equipmentState,int[] booster)
	{
		return characterGetParameter_Attack(includeMercPassive,characterData,characterState,equipmentState,characterState.equipmentSet,characterState.equipmentSetBase,characterState.skillPassiveSet,booster);
	}
	/// <summary>
	/// Same pipeline as HP with Attack growth fields and effect keys. The only difference is
	/// boosters: ids 1 and 2 add nothing here, and only usable-item ids contribute.
	/// </summary>
	public static int characterGetParameter_Attack(bool includeMercPassive,DataBaseCharacter characterData,DataStateCharacter characterState,DataStateItemEquipment[] equipmentState,int[] equipmentSet,int[] equipmentSetBase,int[] skillPassiveSet,int[] booster)
	{
		//base
		int _dataBase = characterData.statusBaseAttack + characterData.statusGrowthAttackConstant * (characterState.lv - 1) + Mathf.FloorToInt(characterData.statusBaseAttack * (characterData.statusGrowthAttackPercentage * 0.01f) * (characterState.lv - 1));

		//equipment
		int _dataEquipment = 0;
		DataBaseItemEquipment _dataEquipmentTemp;
		int[] _setUpgradeValue = new int[4];
		for(int i=0;i<6;i++)
		{
			if(equipmentSet[i] > -1)
			{
				_dataEquipmentTemp = DataBase.AccessData<DataBaseItemEquipment>(equipmentSetBase[i]);
				if(_dataEquipmentTemp != null)
				{
					_dataEquipment += Mathf.FloorToInt(_dataEquipmentTemp.GetParameterOperationValue(_dataBase,DataBaseItemEquipment.Effect.Parameters.Attack));
					if(equipmentState[i] != null && equipmentState[i].uc > 0)
					{
						_dataEquipment += Mathf.FloorToInt((float) equipmentState[i].getUpgradeValue(DataBaseItemEquipment.Effect.Parameters.Attack));
					}
				}
			}
		}

		//passive skill
		int _dataSkill = 0;
		DataBaseSkill _data_PassiveSkill;
		for(int i=0;i<3;i++)
		{
			if(skillPassiveSet[i] > -1)
			{
				_data_PassiveSkill = DataBase.AccessData<DataBaseSkill>(skillPassiveSet[i]);
				if(_data_PassiveSkill != null)
				{
					_dataSkill += Mathf.FloorToInt(_data_PassiveSkill.GetPassiveBasicParameterOperationValue(_dataBase,DataBaseSkill.PassiveEffect.BasicParameters.Attack,characterState.GetSkillLevel(skillPassiveSet[i])));
				}
			}
		}

		//mercenary skill
		int _dataMercSkill = 0;
		if(includeMercPassive && DataManager.mercenaryEnabled)
		{
			if(DataManager.mercenary.mercSkillPassiveSet > -1)
			{
				_data_PassiveSkill = DataBase.AccessData<DataBaseSkill>(DataManager.mercenary.mercSkillPassiveSet);
				if(_data_PassiveSkill != null)
				{
					_dataMercSkill = Mathf.FloorToInt(_data_PassiveSkill.GetPassiveBasicParameterOperationValue(_dataBase,DataBaseSkill.PassiveEffect.BasicParameters.Attack,DataManager.mercenary.GetSkillLevel(DataManager.mercenary.mercSkillPassiveSet)));
				}
			}
		}

		//Booster
		int _dataBooster = 0;
		for(int i=0;i<booster.Length;i++)
		{
			// The flat percentage boosters are skipped for this stat; the loop continues to the
			// next id without a usable-item lookup.
			if(booster[i] == 1)
			{
				//small
				continue;
			}
			else if(booster[i] == 2)
			{
				//large
				continue;
			}
			DataBaseItemUsable _dataBoo = DataBase.AccessData<DataBaseItemUsable>(booster[i]);
			if(_dataBoo != null)
			{
				_dataBooster += Mathf.FloorToInt(_dataBoo.GetBoostValue(_dataBase,DataBaseItemUsable.Effect.Boosts.Attack));
			}
		}

		return _dataBase + _dataEquipment + _dataSkill + _dataMercSkill +  _dataBooster;
	}
	/// <summary>
	/// Convenience overload that takes the slot arrays from characterState.
	/// </summary>
	public static int characterGetParameter_Defend(bool includeMercPassive,DataBaseCharacter characterData,DataStateCharacter characterState,DataStateItemEquipment[] equipmentState,int[] booster)
	{
		return characterGetParameter_Defend(includeMercPassive,characterData,characterState,equipmentState,characterState.equipmentSet,characterState.equipmentSetBase,characterState.skillPassiveSet,booster);
	}
	/// <summary>
	/// Same pipeline as Attack with Defence growth fields and effect keys; booster ids 1 and 2 are
	/// skipped here too.
	/// </summary>
	public static int characterGetParameter_Defend(bool includeMercPassive,DataBaseCharacter characterData,DataStateCharacter characterState,DataStateItemEquipment[] equipmentState,int[] equipmentSet,int[] equipmentSetBase,int[] skillPassiveSet,int[] booster)
	{
		//base
		int _dataBase = characterData.statusBaseDefense + characterData.statusGrowthDefenseConstant * (characterState.lv - 1) + Mathf.FloorToInt(characterData.statusBaseDefense * (characterData.statusGrowthDefensePercentage * 0.01f) * (characterState.lv - 1));

		//equipment
		int _dataEquipment = 0;
		DataBaseItemEquipment _dataEquipmentTemp;
		int[] _setUpgradeValue = new int[4];
		for(int i=0;i<6;i++)
		{
			if(equipmentSet[i] > -1)
			{
				_dataEquipmentTemp = DataBase.AccessData<DataBaseItemEquipment>(equipmentSetBase[i]);
				if(_dataEquipmentTemp != null)
				{
					_dataEquipment += Mathf.FloorToInt(_dataEquipmentTemp.GetParameterOperationValue(_dataBase,DataBaseItemEquipment.Effect.Parameters.Defence));
					if(equipmentState[i] != null && equipmentState[i].uc > 0)
					{
						_dataEquipment += Mathf.FloorToInt((float) equipmentState[i].getUpgradeValue(DataBaseItemEquipment.Effect.Parameters.Defence));
					}
				}
			}
		}

		//passive skill
		int _dataSkill = 0;
		DataBaseSkill _data_PassiveSkill;
		for(int i=0;i<3;i++)
		{
			if(skillPassiveSet[i] > -1)
			{
				_data_PassiveSkill = DataBase.AccessData<DataBaseSkill>(skillPassiveSet[i]);
				if(_data_PassiveSkill != null)
				{
					_dataSkill += Mathf.FloorToInt(_data_PassiveSkill.GetPassiveBasicParameterOperationValue(_dataBase,DataBaseSkill.PassiveEffect.BasicParameters.Defence,characterState.GetSkillLevel(skillPassiveSet[i])));
				}
			}
		}

		//mercenary skill
		int _dataMercSkill = 0;
		if(includeMercPassive && DataManager.mercenaryEnabled)
		{
			if(DataManager.mercenary.mercSkillPassiveSet > -1)
			{
				_data_PassiveSkill = DataBase.AccessData<DataBaseSkill>(DataManager.mercenary.mercSkillPassiveSet);
				if(_data_PassiveSkill != null)
				{
					_dataMercSkill = Mathf.FloorToInt(_data_PassiveSkill.GetPassiveBasicParameterOperationValue(_dataBase,DataBaseSkill.PassiveEffect.BasicParameters.Defence,DataManager.mercenary.GetSkillLevel(DataManager.mercenary.mercSkillPassiveSet)));
				}
			}
		}

		//Booster
		int _dataBooster = 0;
		for(int i=0;i<booster.Length;i++)
		{
			if(booster[i] == 1)
			{
				//small
				continue;
			}
			else if(booster[i] == 2)
			{
				//large
				continue;
			}
			DataBaseItemUsable _dataBoo = DataBase.AccessData<DataBaseItemUsable>(booster[i]);
			if(_dataBoo != null)
			{
				_dataBooster += Mathf.FloorToInt(_dataBoo.GetBoostValue(_dataBase,DataBaseItemUsable.Effect.Boosts.Defence));
			}
		}

		return _dataBase + _dataEquipment + _dataSkill + _dataMercSkill +  _dataBooster;
	}
	/// <summary>
	/// Convenience overload that takes the slot arrays from characterState.
	/// </summary>
	public static int characterGetParameter_CriticalRate(bool includeMercPassive,DataBaseCharacter characterData,DataStateCharacter characterState,DataStateItemEquipment[] equipmentState,int[] booster)
	{
		return characterGetParameter_CriticalRate(includeMercPassive,characterData,characterState,equipmentState,characterState.equipmentSet,characterState.equipmentSetBase,characterState.skillPassiveSet,booster);
	}
	/// <summary>
	/// Critical rate has no level growth: the base is statusBaseCriticalRate, and every equipment,
	/// passive and booster bonus is measured against that flat value. Booster ids 1 and 2 are
	/// skipped.
	/// </summary>
	public static int characterGetParameter_CriticalRate(bool includeMercPassive,DataBaseCharacter characterData,DataStateCharacter characterState,DataStateItemEquipment[] equipmentState,int[] equipmentSet,int[] equipmentSetBase,int[] skillPassiveSet,int[] booster)
	{
		//base
		int _dataBase = characterData.statusBaseCriticalRate;

		//equipment
		int _dataEquipment = 0;
		DataBaseItemEquipment _dataEquipmentTemp;
		int[] _setUpgradeValue = new int[4];
		for(int i=0;i<6;i++)
		{
			if(equipmentSet[i] > -1)
			{
				_dataEquipmentTemp = DataBase.AccessData<DataBaseItemEquipment>(equipmentSetBase[i]);
				if(_dataEquipmentTemp != null)
				{
					_dataEquipment += Mathf.FloorToInt(_dataEquipmentTemp.GetParameterOperationValue(_dataBase,DataBaseItemEquipment.Effect.Parameters.CriticalRate));
					if(equipmentState[i] != null && equipmentState[i].uc > 0)
					{
						_dataEquipment += Mathf.FloorToInt((float) equipmentState[i].getUpgradeValue(DataBaseItemEquipment.Effect.Parameters.CriticalRate));
					}
				}
			}
		}

		//passive skill
		int _dataSkill = 0;
		DataBaseSkill _data_PassiveSkill;
		for(int i=0;i<3;i++)
		{
			if(skillPassiveSet[i] > -1)
			{
				_data_PassiveSkill = DataBase.AccessData<DataBaseSkill>(skillPassiveSet[i]);
				if(_data_PassiveSkill != null)
				{
					_dataSkill += Mathf.FloorToInt(_data_PassiveSkill.GetPassiveBasicParameterOperationValue(_dataBase,DataBaseSkill.PassiveEffect.BasicParameters.CriticalRate,characterState.GetSkillLevel(skillPassiveSet[i])));
				}
			}
		}

		//mercenary skill
		int _dataMercSkill = 0;
		if(includeMercPassive && DataManager.mercenaryEnabled)
		{
			if(DataManager.mercenary.mercSkillPassiveSet > -1)
			{
				_data_PassiveSkill = DataBase.AccessData<DataBaseSkill>(DataManager.mercenary.mercSkillPassiveSet);
				if(_data_PassiveSkill != null)
				{
					_dataMercSkill = Mathf.FloorToInt(_data_PassiveSkill.GetPassiveBasicParameterOperationValue(_dataBase,DataBaseSkill.PassiveEffect.BasicParameters.CriticalRate,DataManager.mercenary.GetSkillLevel(DataManager.mercenary.mercSkillPassiveSet)));
				}
			}
		}


		//Booster
		int _dataBooster = 0;
		for(int i=0;i<booster.Length;i++)
		{
			if(booster[i] == 1)
			{
				//small
				continue;
			}
			else if(booster[i] == 2)
			{
				//large
				continue;
			}
			DataBaseItemUsable _dataBoo = DataBase.AccessData<DataBaseItemUsable>(booster[i]);
			if(_dataBoo != null)
			{
				_dataBooster += Mathf.FloorToInt(_dataBoo.GetBoostValue(_dataBase,DataBaseItemUsable.Effect.Boosts.CriticalRate));
			}
		}

		return _dataBase + _dataEquipment + _dataSkill + _dataMercSkill +  _dataBooster;
	}
	/// <summary>
	/// Effective cooldown of one skill: its base cooldown at the character's level for it, plus the
	/// Cooldown contributions of the three passive slots and of the mercenary passive. The three
	/// passive contributions are summed as floats, while the mercenary's is floored to an int
	/// before the final addition. Equipment and boosters play no part.
	/// </summary>
	public static float characterGetParameter_Cooldown(bool includeMercPassive,DataBaseSkill baseSkillData,DataStateCharacter characterState)
	{
		//base
		float _dataBase = baseSkillData.GetCooldown(characterState.GetSkillLevel(baseSkillData.accessId));

		//passive skill
		float _dataSkill = 0;
		DataBaseSkill _data_PassiveSkill;
		for(int i=0;i<3;i++)
		{
			if(characterState.skillPassiveSet[i] > -1)
			{
				_data_PassiveSkill = DataBase.AccessData<DataBaseSkill>(characterState.skillPassiveSet[i]);
				if(_data_PassiveSkill != null)
				{
					_dataSkill += _data_PassiveSkill.GetPassiveBasicParameterOperationValue(_dataBase,DataBaseSkill.PassiveEffect.BasicParameters.Cooldown,characterState.GetSkillLevel(characterState.skillPassiveSet[i]));
				}
			}
		}

		//mercenary skill
		int _dataMercSkill = 0;
		if(includeMercPassive && DataManager.mercenaryEnabled)
		{
			if(DataManager.mercenary.mercSkillPassiveSet > -1)
			{
				_data_PassiveSkill = DataBase.AccessData<DataBaseSkill>(DataManager.mercenary.mercSkillPassiveSet);
				if(_data_PassiveSkill != null)
				{
					_dataMercSkill = Mathf.FloorToInt(_data_PassiveSkill.GetPassiveBasicParameterOperationValue(_dataBase,DataBaseSkill.PassiveEffect.BasicParameters.Cooldown,DataManager.mercenary.GetSkillLevel(DataManager.mercenary.mercSkillPassiveSet)));
				}
			}
		}

		return _dataBase + (_dataSkill + _dataMercSkill);
	}
	/// <summary>
	/// Flat extra damage comes from passive skills alone, with no base value: the additive
	/// FinalDamage value of each passive, floored, plus the mercenary's when included.
	/// </summary>
	public static int characterGetParameter_AdditionalDamage(bool includeMercPassive,DataStateCharacter characterState)
	{
		//passive skill
		int _dataSkill = 0;
		DataBaseSkill _data_PassiveSkill;
		for(int i=0;i<3;i++)
		{
			if(characterState.skillPassiveSet[i] > -1)
			{
				_data_PassiveSkill = DataBase.AccessData<DataBaseSkill>(characterState.skillPassiveSet[i]);
				if(_data_PassiveSkill != null)
				{
					_dataSkill += Mathf.FloorToInt(_data_PassiveSkill.GetPassiveBattleParameterAdditiveValue(DataBaseSkill.PassiveEffect.BattleParameters.FinalDamage,characterState.GetSkillLevel(characterState.skillPassiveSet[i])));
				}
			}
		}

		//mercenary skill
		int _dataMercSkill = 0;
		if(includeMercPassive && DataManager.mercenaryEnabled)
		{
			if(DataManager.mercenary.mercSkillPassiveSet > -1)
			{
				_data_PassiveSkill = DataBase.AccessData<DataBaseSkill>(DataManager.mercenary.mercSkillPassiveSet);
				if(_data_PassiveSkill != null)
				{
					_dataMercSkill = Mathf.FloorToInt(_data_PassiveSkill.GetPassiveBattleParameterAdditiveValue(DataBaseSkill.PassiveEffect.BattleParameters.FinalDamage,DataManager.mercenary.GetSkillLevel(DataManager.mercenary.mercSkillPassiveSet)));
				}
			}
		}

		return _dataSkill + _dataMercSkill;
	}
	/// <summary>
	/// Percent of defence ignored, summed as floats from the character's passives. The mercenary's
	/// share is floored before it is added.
	/// </summary>
	public static float characterGetParameter_IgnoreDefencePercentage(bool includeMercPassive,DataStateCharacter characterState)
	{
		//passive skill
		float _dataSkill = 0;
		DataBaseSkill _data_PassiveSkill;
		for(int i=0;i<3;i++)
		{
			if(characterState.skillPassiveSet[i] > -1)
			{
				_data_PassiveSkill = DataBase.AccessData<DataBaseSkill>(characterState.skillPassiveSet[i]);
				if(_data_PassiveSkill != null)
				{
					_dataSkill += _data_PassiveSkill.GetPassiveBattleParameterAdditiveValue(DataBaseSkill.PassiveEffect.BattleParameters.IgnoreDefencePercentage,characterState.GetSkillLevel(characterState.skillPassiveSet[i]));
				}
			}
		}

		//mercenary skill
		int _dataMercSkill = 0;
		if(includeMercPassive && DataManager.mercenaryEnabled)
		{
			if(DataManager.mercenary.mercSkillPassiveSet > -1)
			{
				_data_PassiveSkill = DataBase.AccessData<DataBaseSkill>(DataManager.mercenary.mercSkillPassiveSet);
				if(_data_PassiveSkill != null)
				{
					_dataMercSkill = Mathf.FloorToInt(_data_PassiveSkill.GetPassiveBattleParameterAdditiveValue(DataBaseSkill.PassiveEffect.BattleParameters.IgnoreDefencePercentage,DataManager.mercenary.GetSkillLevel(DataManager.mercenary.mercSkillPassiveSet)));
				}
			}
		}

		return _dataSkill + _dataMercSkill;
	}
	/// <summary>
	/// Each per-skill helper grows linearly with level: base + (level-1)*growth. A base of 120 and
	/// growth of 5 at level 4 gives 135; level 1 gives the base unchanged.
	/// </summary>
	public static float characterGetSkill_AttackMultiplierPercentage(DataBaseSkill skillData,int skillLevel)
	{
		return skillData.damagePercentageBase + (skillLevel - 1) * skillData.damagePercentageGrowth;
	}
	public static int characterGetSkill_AdditionalDamage(DataBaseSkill skillData,int skillLevel)
	{
		return skillData.finalDamageBase + (skillLevel - 1) * skillData.finalDamageGrowth;
	}
	public static float characterGetSkill_IgnoreDefencePercentage(DataBaseSkill skillData,int skillLevel)
	{
		return skillData.ignoreDefPercentageBase + (skillLevel - 1) * skillData.ignoreDefPercentageGrowth;
	}
	public static float characterGetSkill_AdditionalCriticalRate(DataBaseSkill skillData,int skillLevel)
	{
		return skillData.addCriticalRateBase + (skillLevel - 1) * skillData.addCriticalRateGrowth;
	}

	/// <summary>
	/// Revives the character: asks ClientManager to wake it, refills HP to HPMax, then bounces
	/// nearby monsters away.
	/// </summary>
	public static void characterContinue()
	{
		ClientManager.main.recCharacterAwake();
		DataManager.characterBattleParameter.HP = DataManager.characterBattleParameter.HPMax;
		//give monster a jump back me
		foreach (var item in ClientManager.monsters)
		{
			if(item.Value != null)
			{
				// A monster is bounced when its x is at most 3 units past the character's, which
				// includes every monster on the lower-x side. Null entries in
				// ClientManager.monsters are skipped.
				if(ChaDirector.main.thisTransform.position.x + 3f >= item.Value.thisTransform.position.x)
				{
					item.Value.recBounce(1f,false,false,0);
				}
			}
		}
	}
	#endregion

	#region //#########################################Damage#################################################

	/// <summary>
	/// Applies a character or mercenary skill hit to a monster. characterUniqueId selects the
	/// attacker: above -1 is the current character, exactly -1 is the mercenary. After the roll
	/// come the charge bonus, hit and overdrive bookkeeping, the unhurt window, reaction checks,
	/// the client report, the per-monster damage tally and the HP loss. A lethal hit then runs the
	/// defeat handling.
	/// </summary>
	public static void monsterDamage(int monsterUniqueId,int characterUniqueId,int actionID,float damageScrollDirection,int damageOnPartIndex)
	{
		DamageCalculator _damageCalculator = new DamageCalculator();

		DataBaseSkill _data_Skill = null;

		if(characterUniqueId > -1)
		{
			//character skill
			DataStateCharacter _current_char = DataManager.dataAccount.getCurrentCharacter();
			// The skill level comes from the account's current character, while attack and the
			// other battle values come from DataManager.characterBattleParameter.
			int _current_skillLevel = _current_char.GetSkillLevel(actionID);

			_data_Skill = DataBase.AccessData<DataBaseSkill>(actionID);

			_damageCalculator.attacker_AttackPower = DataManager.characterBattleParameter.Attack;
			_damageCalculator.attacker_AttackMultiplierPercentage = characterGetSkill_AttackMultiplierPercentage(_data_Skill,_current_skillLevel);
			// Each battle stat gets the skill's own bonus at that level added to it, via the
			// characterGetSkill_* helpers.
			_damageCalculator.attacker_CriticalPercentage = DataManager.characterBattleParameter.CriticalRate + characterGetSkill_AdditionalCriticalRate(_data_Skill,_current_skillLevel);
			_damageCalculator.attacker_AdditionalDamage = DataManager.characterBattleParameter.FinalDamage + characterGetSkill_AdditionalDamage(_data_Skill,_current_skillLevel);
			_damageCalculator.attacker_IgnoreDefencePercentage = DataManager.characterBattleParameter.IgnoreDefencePercentage + characterGetSkill_IgnoreDefencePercentage(_data_Skill,_current_skillLevel);
		}
		else if(characterUniqueId == -1)
		{
			//mercenary skill
			int _current_skillLevel = DataManager.mercenary.GetSkillLevel(actionID);

			_data_Skill = DataBase.AccessData<DataBaseSkill>(actionID);

			// The mercenary branch reads mercenaryBattleParameter but uses the same skill helpers
			// and formulas.
			_damageCalculator.attacker_AttackPower = DataManager.mercenaryBattleParameter.Attack;
			_damageCalculator.attacker_AttackMultiplierPercentage = characterGetSkill_AttackMultiplierPercentage(_data_Skill,_current_skillLevel);
			_damageCalculator.attacker_CriticalPercentage = DataManager.mercenaryBattleParameter.CriticalRate + characterGetSkill_AdditionalCriticalRate(_data_Skill,_current_skillLevel);
			_damageCalculator.attacker_AdditionalDamage = DataManager.mercenaryBattleParameter.FinalDamage + characterGetSkill_AdditionalDamage(_data_Skill,_current_skillLevel);
			_damageCalculator.attacker_IgnoreDefencePercentage = DataManager.mercenaryBattleParameter.IgnoreDefencePercentage + characterGetSkill_IgnoreDefencePercentage(_data_Skill,_current_skillLevel);
		}

		DataStateMonster _state = DataManager.monsterState[monsterUniqueId];
		DataBaseMonster _dataMonster = DataBase.AccessData<DataBaseMonster>(_state.baseId);
		// Defence is the monster's current state value; its base data is kept for the resist
		// checks further down.
		_damageCalculator.defender_DefencePower = _state.Defence;

		//clac
		int _damagePoint = _damageCalculator.GetDamage();
		// The charge bonus reads characterBattleParameter even on mercenary hits. With 3 stacks at
		// 10 per stack, 1000 damage gains floor(1000*0.3) = 300, giving 1300.
		_damagePoint += Mathf.FloorToInt(_damagePoint * (DataManager.characterBattleParameter.damageChargeStack * DataManager.characterBattleParameter.damageChargePerStack * 0.01f));

		if(Application.isEditor)
		{
			_damagePoint *= testDmgMultiplier_Cha;
		}

		// Hit count and last-hit time are updated for every hit, whether the character or the
		// mercenary made it.
		DataManager.characterBattleParameter.hitCount ++;
		DataManager.characterBattleParameter.hitLastTime = Time.time;

		//check if this is an Overdrive skill, no OD point reward
		int _act_filter = actionID % 1000000;
		if(_act_filter < 50000 || _act_filter >= 400000)
		{
			// Gain is the per-hit value times the multiplier, floored, then clamped so the total
			// never exceeds overdrivePointMax.
			DataManager.characterBattleParameter.overdrivePointCurrent += Mathf.FloorToInt(DataManager.characterBattleParameter.overdrivePointGainPerHit * DataManager.characterBattleParameter.overdrivePointGainMultiplier);
			if(DataManager.characterBattleParameter.overdrivePointCurrent > DataManager.characterBattleParameter.overdrivePointMax)
			{
				DataManager.characterBattleParameter.overdrivePointCurrent = DataManager.characterBattleParameter.overdrivePointMax;
			}
			float _od_effective = (float)DataManager.characterBattleParameter.overdrivePointCurrent / (float)DataManager.characterBattleParameter.overdrivePointMax;
			// The gauge is the filled fraction times overdriveGaugeMax, floored: 450 of 1000
			// points with 3 gauges gives 0.45/(1/3) = 1.35, so 1.
			int _od_ceiling = Mathf.FloorToInt(_od_effective / (1f / (float)DataManager.characterBattleParameter.overdriveGaugeMax));
			if(DataManager.characterBattleParameter.overdriveGauge != _od_ceiling)
			{
				DataManager.characterBattleParameter.overdriveGauge = _od_ceiling;
			}
		}

		//evaluate if this monster is hurt
		bool _isUnhurt = Time.time < _state.UnhurtEndTime;
		if(_isUnhurt)
		{
			_state.DamagedTime = 0;
		}
		else
		{
			_state.DamagedTime ++;

			if(_state.DamagedTime > 4)
			{
				_isUnhurt = true;
				_state.UnhurtEndTime = Time.time + DataStateMonster.UnhurtDuration;
			}
		}


		// Skills flagged damageOverrideToUnhurt close the window and reset the counter, so this
		// hit still causes reactions.
		if(_data_Skill.damageOverrideToUnhurt && _isUnhurt)
		{
			_state.UnhurtEndTime = 0f;
			_state.DamagedTime = 0;
			_isUnhurt = false;
		}

		//check if hurt, bounce, raise style override
		bool _isHurt = false;
		DataBaseSkill.BounceStyles _bounceStyle = DataBaseSkill.BounceStyles.None;
		int _raiseStyle = 0;
		// Reactions need the skill's value to be strictly greater than the monster's resist; equal
		// values cause no hurt, bounce or raise. An unhurt monster gets none of the three.
		if(!_isUnhurt)
		{
			_isHurt = _data_Skill.damageHurt > _dataMonster.statSettingData.HurtResist;
			_bounceStyle = (_data_Skill.damageBounce > _dataMonster.statSettingData.BounceResist)? _data_Skill.damageBounceStyle : DataBaseSkill.BounceStyles.None;
			_raiseStyle = (int)((_data_Skill.damageRaise > _dataMonster.statSettingData.RaiseResist)? _data_Skill.damageRaiseStyle : DataBaseSkill.RaiseStyles.None);
		}

		//recDamage
		ClientManager.main.monsterDamage(monsterUniqueId,actionID,characterUniqueId,Element.types.Physical,_damagePoint,(_damageCalculator.isCriticalDamage)? ClientManager.damagePointTypes.monsterCriticalDamage : ClientManager.damagePointTypes.monsterDamage,damageScrollDirection,1,damageOnPartIndex,_isHurt,_raiseStyle);

		// Damage is tallied per monster across hits, so the full total can be split into defeat
		// effects when the monster falls.
		if(DataManager.monsterDamageScore.ContainsKey(monsterUniqueId))
		{
			DataManager.monsterDamageScore[monsterUniqueId] += _damagePoint;
		}
		else
		{
			DataManager.monsterDamageScore.Add(monsterUniqueId,_damagePoint);
		}

		//show boss gauge shake
		if(_state.isBoss)
		{
			// Keeps the boss gauge shaking for 0.24 seconds from now; each boss hit pushes the end
			// time forward.
			UIPlay.main.battleInfoBossGaugeShakeEndTime = Time.time + 0.24f;
		}

		//subtract hp
		_state.Hp -= _damagePoint;

		// HP may go negative here, and any value of 0 or less counts as a knock.
		bool _isKnocked = _state.Hp <= 0;
		if(_isKnocked)
		{
			ClientManager.main.recMonsterKnock(monsterUniqueId,damageScrollDirection,true,true,DataBaseSkill.BounceStyles.Normal);
			//add score
			int _damageAmount = DataManager.monsterDamageScore[monsterUniqueId];
			battleCheckProgress(_state.isBoss,0,0f);
			DataManager.monsterDamageScore.Remove(monsterUniqueId);

			//recDefeat Efx to digitalize score
			int _damageBreakPart = (_state.isBoss)? Random.Range(16,20): Random.Range(2,4);
			int _damagePerEfx = _damageAmount / _damageBreakPart;
			// The remainder goes to the last effect so the pieces add up to the tally: 1000 in 3
			// pieces gives 333, 333 and 334.
			int _damageRemain = _damageAmount % _damageBreakPart;
			float _timeRewardPerEfx = 0f;
			if(_state.isBoss)
			{
				// The group's time reward is read from the current battle group and divided evenly
				// across the pieces.
				_timeRewardPerEfx = DataManager.battleData.groups[DataManager.battleProgress.groupDataCurrentIndex].timeRewardBoss / _damageBreakPart;
			}
			else
			{
				_timeRewardPerEfx = DataManager.battleData.groups[DataManager.battleProgress.groupDataCurrentIndex].timeRewardUnit / _damageBreakPart;
			}
				
			for(int i=0;i<_damageBreakPart;i++)
			{
				ClientManager.main.monsterDefeatEfx(monsterUniqueId,_damagePerEfx + ((i == _damageBreakPart - 1)? _damageRemain: 0),_timeRewardPerEfx);
			}
		}
		else if(_bounceStyle != DataBaseSkill.BounceStyles.None)
		{
			// A monster that survives is knocked only when the bounce check chose a style.
			ClientManager.main.recMonsterKnock(monsterUniqueId,damageScrollDirection,false,false,_bounceStyle);
		}
	}
	#endregion

	#region //#########################################Monster Item Util#################################################
	/// <summary>
	/// Scratch holder reused across iterations and calls; after a call it still refers to the last
	/// monster visited.
	/// </summary>
	private static DataStateMonster monsterEliminateTemp;
	/// <summary>
	/// Knocks every monster in ClientManager.monsters that is also tracked in
	/// DataManager.monsterState and still has HP above 0. It then sets HP to 0 for every tracked
	/// one, so monsters already at negative HP end at exactly 0.
	/// </summary>
	public static void monsterEliminateAll()
	{
		int _eliminateAmount = 0;
		foreach(var item in ClientManager.monsters)
		{
			if(DataManager.monsterState.ContainsKey(item.Key))
			{
				monsterEliminateTemp = DataManager.monsterState[item.Key];
				if(monsterEliminateTemp.Hp > 0)
				{
					ClientManager.main.recMonsterKnock(item.Key,1f,true,true,DataBaseSkill.BounceStyles.Normal);

					_eliminateAmount ++;
				}
				monsterEliminateTemp.Hp = 0;
			}
		}
	}
	/// <summary>
	/// Scratch holder for monsterMinionEliminateAll, with the same reuse as monsterEliminateTemp.
	/// </summary>
	private static DataStateMonster minionEliminateTemp;
	/// <summary>
	/// Living non-boss monsters are knocked and every tracked non-boss monster has its HP set to 0;
	/// bosses are left as they are.
	/// </summary>
	public static void monsterMinionEliminateAll()
	{
		int _eliminateAmount = 0;
		foreach(var item in ClientManager.monsters)
		{
			if(DataManager.monsterState.ContainsKey(item.Key))
			{
				minionEliminateTemp = DataManager.monsterState[item.Key];
				if(minionEliminateTemp.Hp > 0 && !minionEliminateTemp.isBoss)
				{
					ClientManager.main.recMonsterKnock(item.Key,1f,true,true,DataBaseSkill.BounceStyles.Normal);

					_eliminateAmount ++;
				}
				if(!minionEliminateTemp.isBoss)
				{
					minionEliminateTemp.Hp = 0;
				}
			}
		}
	}
	/// <summary>
	/// Asks each monster's AI to stop moving and then disables it. Every entry in
	/// ClientManager.monsters must be non-null with a monAI.
	/// </summary>
	public static void monsterStopAll()
	{
		foreach(var item in ClientManager.monsters)
		{
			item.Value.monAI.reqStopMove("");
			item.Value.monAI.EnableAI = false;
		}
	}
	#endregion

	#region //############################################Battle Checking Util################################
	/// <summary>
	/// Score for a wave: a constant grown by a percentage per wave after the first, plus remaining
	/// time scaled by 0.001 and BeruWaveTimeDigit. With constant 1000, 10 percent, wave 3,
	/// timeRemain 45000 and digit 2: floor(1000*1.2) = 1200, plus floor(45*2) = 90, for 1290. Each
	/// part is floored separately.
	/// </summary>
	public static int getWaveScore(int wave,int timeRemain)
	{

		ConfigBattle _conf = ConfigBattle.GetData();

		int _beru_content = Mathf.FloorToInt( _conf.BeruConstant * ( 1f + (wave - 1) * (_conf.BeruWavePercentage * 0.01f)));
		_beru_content +=  Mathf.FloorToInt( timeRemain * 0.001f * _conf.BeruWaveTimeDigit);

		return _beru_content;
	}

	/// <summary>
	/// Reward is the score divided by BeruWaveScoreDivider, floored: 1290 with a divider of 100
	/// gives 12.
	/// </summary>
	public static int getWaveReward(int score)
	{
		ConfigBattle _conf = ConfigBattle.GetData();

		return Mathf.FloorToInt(score / _conf.BeruWaveScoreDivider);
	}

	/// <summary>
	/// Does nothing once battleProgress.battleEnd is true, and only acts when bossDefeated is true.
	/// The order is: clear the remaining monsters first, then mark the boss defeated on
	/// battleProgress, then tell ClientManager to wait for the boss's death.
	/// </summary>
	public static void battleCheckProgress(bool bossDefeated,int addScore,float addTime)
	{
		if(DataManager.battleProgress.battleEnd)
		{
			
		}
		else
		{
			if(bossDefeated)
			{
				monsterEliminateAll();
				DataManager.battleProgress.bossDefeated();
				ClientManager.main.battleWaitingBossDie();


			}
		}
	}
		#endregion//############################################Battle Checking Util################################
}
