/*
 * Evaluates data-driven rules for a monster AI; each rule pairs an IF test against the monster's
 * own stats, its current target or nearby players with a list of DO results. Rules are built
 * either from hashtables of doubles or directly from objects. The list constructor sorts rule
 * indices into buckets by the game event that should re-test them: a received hit, the monster's
 * own attack, an interval or a target change. A caller checks one bucket or the whole list, and
 * each IF keeps edge state between calls to decide whether its check fires. A fired rule applies
 * Dead or UseAtk through the monster's director, and static helpers add a default received-hit
 * rule per difficulty and dump rules as text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AICondition
{
	/// <summary>
	/// Trigger modes read from IF Parameter[0]. Once fires the first time the test is true and then
	/// stays off. Toggle fires on any change of the test. DoWhenChangeToTrue fires only on a
	/// false-to-true change. Every fires on every true evaluation.
	/// </summary>
	public enum ConditionType
	{
		Once,
		Toggle,
		DoWhenChangeToTrue,
		Every
	}

	/// <summary>
	/// Values are powers of two so levels can be combined as bits; _ALL is 1|2|4|8 = 15.
	/// </summary>
	public enum AI_DifficalLevels
	{
		Normal = 1,
		Hard = 2,
		Challenge = 4,
		Exterm = 8,
		_ALL = 15
	}

	/// <summary>
	/// Tests that chkConditionSw can run, numbered in groups of ten with LessThan/MoreThan pairs.
	/// Rule data stores these numbers, so they must not change.
	/// </summary>
	public enum Conditions
	{
		none = -1,
		Self_HP_LessThan = 11,
		Self_Hp_MoreThan = 12,
		Self_Stamina_LessThan = 21,
		Self_Stamina_MoreThan = 22,
		Target_Hp_LessThan = 31,
		Target_Hp_MoreThan = 32,
		Target_Sp_LessThan = 41,
		Target_Sp_MoreThan = 42,
		Target_Stamina_LessThan = 51,
		Target_Stamina_MoreThan = 52,
		Target_Is = 61,
		Target_IsNot = 62,
		Recive_Damage_LessThan = 71,
		Recive_Damage_MoreThan = 72,
		Do_Damage_LessThan = 81,
		Do_Damage_MoreThan = 82,
		Recive_Hit_Random_Chance = 91,
		Recive_DamageElement = 101,
		Target_Stats = 111,
		Target_AbnromalStats = 112,
		Recive_AHit = 121,
		Recive_Hit_LessThan = 122,
		Recive_Hit_MoreThan = 123,
		Recive_ACriHit = 131,
		Recive_CriHit_LessThan = 132,
		Recive_CriHit_MoreThan = 133,
		Recive_AbnormalStat = 141,
		NoPlayer_InDetectRange = 151,
		Player_InDetectRange_LessThan = 152,
		Player_InDetectRange_MoreThan = 153,
		StuckSomething = 161,
		RudeAtk = 162,
		UseSkillStart = 171,
		UseSkillEnd = 172
	}

	/// <summary>
	/// Actions a rule can request; rule data stores these numbers under "result".
	/// </summary>
	public enum Results
	{
		none = -1,
		Change_MonAtk = 11,
		Revert_MonAtk = 12,
		Change_ComboChance = 13,
		Revert_ComboChance = 14,
		UseAtk = 21,
		Change_MonStats = 31,
		Revert_MonStats = 32,
		Change_TargetTo = 41,
		ReqOther_TargetTo = 42,
		MoveTo = 51,
		ReqOtherMoveTo = 52,
		ReciveAbnormal = 61,
		RemoveAbnormal = 62,
		ChangeMode = 71,
		Dead = 81
	}

	public enum Result_monStats
	{
		mon_StaminaRegen = 11,
		mon_HitRate = 21,
		mon_Def = 32,
		mon_CriDef = 41,
		mon_CriDamage = 42,
		mon_HurtResist = 51,
		mon_BounceResitst = 61,
		mon_MoveSpeed = 71,
		mon_MoveSpeedMax = 72,
		mon_Element = 81,
		mon_AtkDelay = 91,
		ai_MoveAble = 101,
		ai_JumpAble = 102,
		ai_PassFloorAble = 103,
		ai_FlyAble = 104,
		ai_MoveMaxAble = 105,
		ai_DetectRange = 111,
		ai_DetectHigh = 112,
		ai_MaxAtkRang = 113,
		atk_Damage = 201,
		atk_StaminaDamage = 202,
		atk_HurtDamage = 203,
		atk_BounceDamage = 204,
		atk_CriMod = 205,
		atk_Chance = 206,
		atk_MoveSpeed = 207,
		atk_Delay = 208,
		atk_CoolDown = 209
	}

	/// <summary>
	/// Target flags selected by Target_Stats through Parameter[1]; each value reads the ChaDirector
	/// boolean of the same name.
	/// </summary>
	public enum Result_chaStats
	{
		isDead = 1,
		isFalling = 2,
		isBouncing = 3,
		isHurting = 4,
		isWaiting = 5,
		isActing = 6,
		isCharging = 7,
		isJumping = 8,
		isMovingMax = 9,
		isMoving = 10,
		isSlipping = 11
	}

	/// <summary>
	/// Events that callers report to CheckAllCondition; the list constructor fills one index bucket
	/// per value.
	/// </summary>
	public enum CheckWhens
	{
		ReciveAtk,
		DoAtk,
		Interval,
		ChangeTarget
	}

	/// <summary>
	/// One rule: its IF decides whether to fire, and its DO lists the results to apply.
	/// </summary>
	[Serializable]
	public class Condition_Class
	{
		public string Name;

		public IF_Class IF;

		public DO_Class DO;

		/// <summary>
		/// Out values of the last IF check, reset before each check; both must be true for results
		/// to run.
		/// </summary>
		private bool chkCon;

		private bool resCon;

		public Condition_Class(string nName, IF_Class nIF, DO_Class nDO)
		{
			Name = nName;
			IF = nIF;
			DO = nDO;
		}

		/// <summary>
		/// Data must hold "if" and "do" hashtables. The name also supplies the condition ID, so
		/// "n900" yields ID 900.
		/// </summary>
		public Condition_Class(string nName, Hashtable Data)
		{
			Name = nName;
			IF = new IF_Class((Hashtable)Data["if"], Name);
			DO = new DO_Class((Hashtable)Data["do"]);
		}

		/// <summary>
		/// Blank rule for an ID: an IF with four zero parameters (type Once) and one DO result of
		/// none.
		/// </summary>
		public Condition_Class(int id)
		{
			IF = new IF_Class(id);
			DO = new DO_Class();
		}

		/// <summary>
		/// Runs the IF check and applies each result only when the check both fired and reported
		/// true. Results with a null Parameter are skipped, Dead included. Only Dead and UseAtk act
		/// here. A Toggle change to false reports ret false, so it applies nothing.
		/// </summary>
		public void checkCondition(MonStats monData, bool SendData)
		{
			chkCon = false;
			resCon = false;
			IF.CheckCondition(monData, SendData, out chkCon, out resCon);
			if (chkCon && resCon)
			{
				DO.Result.ForEach_((Result_Class res) =>
				{
					if (res.Parameter != null)
					{
						if (res.Result == Results.Dead)
						{
							monData.monDirector.DeadExt(false);
						}
						if (res.Result == Results.UseAtk)
						{
							// Hands Parameter[0] of UseAtk, with code 20, to the director's stat
							// update.
							monData.monDirector.recUpdateStat(20, res.Parameter[0], 0, 0);
						}
					}
				});
			}
		}

		/// <summary>
		/// Separate path from checkCondition: for UseAtk it turns the monster ID and Parameter[0]
		/// into an action key and forces that attack on the AI. Other results take no action here.
		/// </summary>
		public void DoResult(MonDirector mondir)
		{
			DO.Result.ForEach_(delegate(Result_Class res)
			{
				switch (res.Result)
				{
				case Results.UseAtk:
					mondir.monAI.OverWrite_ForeceAtk(global::Action.convertMonsterIdToKey(mondir.MonId, res.Parameter[0]));
					break;
				case Results.MoveTo:
					break;
				case Results.ReciveAbnormal:
					break;
				case Results.RemoveAbnormal:
					break;
				}
			});
		}
	}

	/// <summary>
	/// Test half of a rule. Parameter[0] holds the ConditionType and later slots hold the
	/// condition's own arguments, so Parameter needs every slot its condition reads.
	/// </summary>
	[Serializable]
	public class IF_Class
	{
		public int ConditionID;

		public Conditions Condition;

		public int[] Parameter;

		/// <summary>
		/// Test value from the previous evaluation, used to detect changes for Toggle and
		/// DoWhenChangeToTrue.
		/// </summary>
		public bool Prev;

		/// <summary>
		/// Latch for Once: set after the first fired check and never cleared in this class, so that
		/// rule fires at most once per IF instance.
		/// </summary>
		public bool onceTrue;

		/// <summary>
		/// Time of the previous calReciveHitChance call, used to tell whether hits belong to one
		/// run.
		/// </summary>
		private float LastHitTime;

		/// <summary>
		/// Start time of the current hit run. It resets when a gap exceeds 2.5 seconds or after a
		/// successful roll.
		/// </summary>
		private float LastStartHitTime;

		public IF_Class(Conditions nCon, int nID, int[] nParam)
		{
			ConditionID = nID;
			Condition = nCon;
			Parameter = nParam;
		}

		public IF_Class(Hashtable If_Data, string nID)
		{
			// Takes characters 1 to 3 of the name, so the name needs at least four characters;
			// "c012" gives 12.
			ConditionID = Convert.ToInt32(nID.Substring(1, 3));
			// Numbers arrive boxed as doubles, so they are unboxed as double before narrowing to
			// int; fractions are truncated.
			Condition = (Conditions)(int)(double)If_Data["condition"];
			Parameter = new int[(If_Data["parameter"] as ArrayList).Count];
			for (int i = 0; i < Parameter.Length; i++)
			{
				Parameter[i] = (int)(double)(If_Data["parameter"] as ArrayList)[i];
			}
		}

		/// <summary>
		/// Condition keeps its default value 0, which matches no case in chkConditionSw, so the
		/// test is false.
		/// </summary>
		public IF_Class(int ConditionID)
		{
			this.ConditionID = ConditionID;
			Parameter = new int[4];
		}

		/// <summary>
		/// chk says the check fired under the trigger rules, and ret carries the test value at that
		/// moment. Prev is updated whether or not SendData is set, so a call with SendData false
		/// can use up a change that a later call would have fired on.
		/// </summary>
		public void CheckCondition(MonStats monData, bool SendData, out bool chk, out bool ret)
		{
			bool flag = false;
			chk = false;
			ret = false;
			ChaDirector nTarget;
			// The target is null when there is none (-1) or its ID is no longer in
			// Unit.characters; every target test then stays false.
			if (monData.targetID != -1)
			{
				if (Unit.characters.ContainsKey(monData.targetID))
				{
					nTarget = Unit.characters[monData.targetID];
				}
				else
				{
					nTarget = null;
				}
			}
			else
			{
				nTarget = null;
			}
			// CheckDiffical returns true, so evaluation always proceeds.
			if (CheckDiffical())
			{
				switch ((ConditionType)Parameter[0])
				{
				case ConditionType.Once:
					// Once the latch is set, the test is not run at all and Prev stays false.
					if (onceTrue)
					{
						flag = false;
						Prev = flag;
						break;
					}
					flag = chkConditionSw(monData, Condition, nTarget);
					Prev = flag;
					// Without SendData the latch is not set, so a true result here still lets a
					// later call fire.
					if (flag && SendData)
					{
						DebugX.LogWarning("req condition " + ConditionID + ": " + monData.monDirector.MonId + " x " + monData.monDirector.uniqueId + " at time " + Time.time);
						onceTrue = true;
						chk = true;
						ret = flag;
					}
					Prev = flag;
					break;
				case ConditionType.Toggle:
					flag = chkConditionSw(monData, Condition, nTarget);
					// XOR with Prev is true on either change: false to true reports ret true, and
					// true to false reports ret false.
					if ((flag ^ Prev) && SendData)
					{
						DebugX.LogWarning("req condition " + ConditionID + ": " + monData.monDirector.MonId + " x " + monData.monDirector.uniqueId + " at time " + Time.time);
						chk = true;
						ret = flag;
					}
					Prev = flag;
					break;
				case ConditionType.DoWhenChangeToTrue:
					flag = chkConditionSw(monData, Condition, nTarget);
					// Example: evaluations false, true, true, false, true fire on the second and
					// fifth only.
					if (flag)
					{
						if ((flag ^ Prev) && SendData)
						{
							DebugX.LogWarning("req condition " + ConditionID + ": " + monData.monDirector.MonId + " x " + monData.monDirector.uniqueId + " at time " + Time.time);
							chk = true;
							ret = flag;
						}
						Prev = true;
					}
					else
					{
						Prev = false;
					}
					break;
				case ConditionType.Every:
					// Fires on each true evaluation with SendData, with no edge tracking.
					flag = chkConditionSw(monData, Condition, nTarget);
					if (flag && SendData)
					{
						DebugX.LogWarning("req condition " + ConditionID + ": " + monData.monDirector.MonId + " x " + monData.monDirector.uniqueId + " at time " + Time.time);
						chk = true;
						ret = flag;
					}
					Prev = flag;
					break;
				}
			}
		}

		/// <summary>
		/// Evaluates one condition against the monster and its target. A condition without a case,
		/// or a target test with no target, returns false.
		/// </summary>
		private bool chkConditionSw(MonStats monData, Conditions nCon, ChaDirector nTarget)
		{
			bool result = false;
			switch (nCon)
			{
			case Conditions.Self_HP_LessThan:
				// Parameter[1] is a percent of the maximum. For example, 30 with HpMax 1000 is
				// true below 300. Parameter[2] 0 means main HP. A value of n reads HpExtend[n-1]
				// against HpExtendMax[n-1] and is left false if the monster has no extended HP.
				if (Parameter[2] == 0)
				{
					result = (float)monData.Hp < (float)Parameter[1] * 0.01f * (float)monData.HpMax;
				}
				else if (monData.HaveHpExtend)
				{
					result = (float)monData.HpExtend[Parameter[2] - 1] < (float)Parameter[1] * 0.01f * (float)monData.HpExtendMax[Parameter[2] - 1];
				}
				break;
			// Same percent rule and HpExtend slot selection as Self_HP_LessThan, with a strict
			// greater-than.
			case Conditions.Self_Hp_MoreThan:
				if (Parameter[2] == 0)
				{
					result = (float)monData.Hp > (float)Parameter[1] * 0.01f * (float)monData.HpMax;
				}
				else if (monData.HaveHpExtend)
				{
					result = (float)monData.HpExtend[Parameter[2] - 1] > (float)Parameter[1] * 0.01f * (float)monData.HpExtendMax[Parameter[2] - 1];
				}
				break;
			// Example: Parameter[1] 25 with StaminaMax 200 is true below 50.
			case Conditions.Self_Stamina_LessThan:
				result = (float)monData.Stamina < (float)Parameter[1] * 0.01f * (float)monData.StaminaMax;
				break;
			case Conditions.Self_Stamina_MoreThan:
				result = (float)monData.Stamina > (float)Parameter[1] * 0.01f * (float)monData.StaminaMax;
				break;
			case Conditions.Target_Hp_LessThan:
				if (nTarget != null)
				{
					result = (float)nTarget.chaStatus.HP < (float)Parameter[1] * 0.01f * (float)nTarget.chaStatus.HPMax;
				}
				break;
			case Conditions.Target_Hp_MoreThan:
				if (nTarget != null)
				{
					result = (float)nTarget.chaStatus.HP > (float)Parameter[1] * 0.01f * (float)nTarget.chaStatus.HPMax;
				}
				break;
			case Conditions.Target_Sp_LessThan:
				if (nTarget != null)
				{
					result = (float)nTarget.chaStatus.GP < (float)Parameter[1] * 0.01f * (float)nTarget.chaStatus.GPMax;
				}
				break;
			case Conditions.Target_Sp_MoreThan:
				if (nTarget != null)
				{
					result = (float)nTarget.chaStatus.GP > (float)Parameter[1] * 0.01f * (float)nTarget.chaStatus.GPMax;
				}
				break;
			case Conditions.Target_Stamina_LessThan:
				if (nTarget != null)
				{
					result = (float)nTarget.chaStatus.Stamina < (float)Parameter[1] * 0.01f * (float)nTarget.chaStatus.StaminaMax;
				}
				break;
			case Conditions.Target_Stamina_MoreThan:
				if (nTarget != null)
				{
					result = (float)nTarget.chaStatus.Stamina > (float)Parameter[1] * 0.01f * (float)nTarget.chaStatus.StaminaMax;
				}
				break;
			case Conditions.Target_Is:
				if (nTarget != null)
				{
					// Compares the target's chaPerson enum value with Parameter[1] as an integer.
					result = (int)nTarget.chaPerson == Parameter[1];
				}
				break;
			case Conditions.Target_IsNot:
				if (nTarget != null)
				{
					result = (int)nTarget.chaPerson != Parameter[1];
				}
				break;
			case Conditions.Recive_Damage_LessThan:
				// Damage tests compare raw values, not percentages.
				result = monData.ReciveDamage < Parameter[1];
				break;
			case Conditions.Recive_Damage_MoreThan:
				result = monData.ReciveDamage > Parameter[1];
				break;
			case Conditions.Do_Damage_LessThan:
				result = monData.DoDamage < Parameter[1];
				break;
			case Conditions.Do_Damage_MoreThan:
				result = monData.DoDamage > Parameter[1];
				break;
			case Conditions.Recive_Hit_Random_Chance:
				// A start time of -1 or lower means no hit has started, so the random roll is
				// skipped.
				result = monData.ReciveHitStartTime > -1f && calReciveHitChance(monData.ReciveHitStartTime, Time.time, Parameter[1], Parameter[2]);
				break;
			case Conditions.Recive_DamageElement:
				result = (int)monData.ReciveDamageElement == Parameter[1];
				break;
			case Conditions.Target_Stats:
				if (nTarget != null)
				{
					// Parameter[1] selects a Result_chaStats flag; values outside that enum leave
					// the result false.
					switch ((Result_chaStats)Parameter[1])
					{
					case Result_chaStats.isDead:
						result = nTarget.isDead;
						break;
					case Result_chaStats.isFalling:
						result = nTarget.isFalling;
						break;
					case Result_chaStats.isBouncing:
						result = nTarget.isBouncing;
						break;
					case Result_chaStats.isHurting:
						result = nTarget.isHurting;
						break;
					case Result_chaStats.isWaiting:
						result = nTarget.isWaiting;
						break;
					case Result_chaStats.isActing:
						result = nTarget.isActing;
						break;
					case Result_chaStats.isCharging:
						result = nTarget.isCharging;
						break;
					case Result_chaStats.isJumping:
						result = nTarget.isJumping;
						break;
					case Result_chaStats.isMovingMax:
						result = nTarget.isMovingMax;
						break;
					case Result_chaStats.isMoving:
						result = nTarget.isMoving;
						break;
					case Result_chaStats.isSlipping:
						result = nTarget.isSlipping;
						break;
					}
				}
				break;
			case Conditions.Target_AbnromalStats:
				if (nTarget != null)
				{
					// Parameter[1] is an abnormal-state key looked up in the target's table.
					result = nTarget.chaStatus.abnormalStates.ContainsKey(Parameter[1]);
				}
				break;
			case Conditions.Recive_AHit:
				result = monData.ReciveAHit;
				break;
			case Conditions.Recive_Hit_LessThan:
				// Requires a hit in this check and a count from 0 to Parameter[1]-1.
				result = monData.ReciveAHit && monData.ReciveHitCount < Parameter[1] && monData.ReciveHitCount > -1;
				break;
			case Conditions.Recive_Hit_MoreThan:
				result = monData.ReciveAHit && monData.ReciveHitCount > Parameter[1] && monData.ReciveHitCount > -1;
				break;
			case Conditions.Recive_ACriHit:
				result = monData.ReciveACri;
				break;
			case Conditions.Recive_CriHit_LessThan:
				result = monData.ReciveACri && monData.ReciveCriCount < Parameter[1] && monData.ReciveCriCount > -1;
				break;
			case Conditions.Recive_CriHit_MoreThan:
				result = monData.ReciveAHit && monData.ReciveCriCount > Parameter[1] && monData.ReciveCriCount > -1;
				break;
			case Conditions.Recive_AbnormalStat:
				// Same lookup as Target_AbnromalStats, but on the monster's own states.
				result = monData.abnormalStates.ContainsKey(Parameter[1]);
				break;
			case Conditions.NoPlayer_InDetectRange:
				// True when nothing is detected or when no detected player lies within
				// Parameter[1] of the monster.
				if (monData.DetectPlayer.Count == 0)
				{
					result = true;
				}
				else
				{
					int num = 0;
					for (int i = 0; i < monData.DetectPlayer.Count; i++)
					{
						num += (VectorX.stayInRange(monData.DetectPlayer[i].transform.position, monData.transform.position, Parameter[1]) ? 1 : 0);
					}
					result = num == 0;
				}
				break;
			case Conditions.Player_InDetectRange_LessThan:
			{
				// Counts detected players within Parameter[1] and compares the count with
				// Parameter[2]. Example: three detected, two in range and Parameter[2] 2 make
				// LessThan false and MoreThan false too.
				int num = 0;
				for (int i = 0; i < monData.DetectPlayer.Count; i++)
				{
					num += (VectorX.stayInRange(monData.DetectPlayer[i].transform.position, monData.transform.position, Parameter[1]) ? 1 : 0);
				}
				result = num < Parameter[2];
				break;
			}
			case Conditions.Player_InDetectRange_MoreThan:
			{
				int num = 0;
				for (int i = 0; i < monData.DetectPlayer.Count; i++)
				{
					num += (VectorX.stayInRange(monData.DetectPlayer[i].transform.position, monData.transform.position, Parameter[1]) ? 1 : 0);
				}
				result = num > Parameter[2];
				break;
			}
			case Conditions.StuckSomething:
				result = monData.stuck;
				break;
			case Conditions.RudeAtk:
				result = monData.rudeAtk;
				break;
			case Conditions.UseSkillStart:
				DebugX.Log("condition use skill " + Parameter[1]);
				// Both skill conditions only compare the current action ID with Parameter[1], so
				// they stay true for as long as that action is current.
				result = monData.monDirector.actCurrent_Id == Parameter[1];
				break;
			case Conditions.UseSkillEnd:
				result = monData.monDirector.actCurrent_Id == Parameter[1];
				break;
			}
			return result;
		}

		private bool CheckDiffical()
		{
			return true;
		}

		/// <summary>
		/// Maps 0 to 3 to Normal, Hard, Challenge and Exterm; any other value gives Normal.
		/// </summary>
		public AI_DifficalLevels Convert_DifficalLvForAI(int nDif)
		{
			switch (nDif)
			{
			case 0:
				return AI_DifficalLevels.Normal;
			case 1:
				return AI_DifficalLevels.Hard;
			case 2:
				return AI_DifficalLevels.Challenge;
			case 3:
				return AI_DifficalLevels.Exterm;
			default:
				return AI_DifficalLevels.Normal;
			}
		}

		/// <summary>
		/// Decides randomly whether a hit triggers, with odds that grow with the length of the
		/// current hit run. Hits less than 2.5 seconds apart extend the run, and a longer gap
		/// starts a new one. Example: MinTime 2, MaxTime 6, a run started at 10 and a call at 13
		/// give an excess of 1 against a roll in [0,4). That is true one time in four, and a true
		/// result restarts the run.
		/// </summary>
		public bool calReciveHitChance(float StartHitTime, float currentTime, int MinTime, int MaxTime)
		{
			if (currentTime - LastHitTime > 2.5f)
			{
				LastStartHitTime = currentTime;
			}
			LastHitTime = currentTime;
			float num = currentTime - LastStartHitTime - (float)MinTime;
			if (num > 0f)
			{
				float num2 = UnityEngine.Random.value * (float)(MaxTime - MinTime);
				if (num > num2)
				{
					Debug.LogWarning("c " + num * 100f / (float)(MaxTime - MinTime) + "%  last:" + LastHitTime + " start:" + LastStartHitTime);
					LastStartHitTime = currentTime;
					return true;
				}
				return false;
			}
			// Before MinTime has passed, the IF's Prev is cleared.
			Prev = false;
			return false;
		}
	}

	[Serializable]
	public class DO_Class
	{
		public Result_Class[] Result;

		public DO_Class(Hashtable Do_Data)
		{
			// Keys are "r" plus two digits naming the slot, so "r00" goes to index 0. The array is
			// sized by the key count, so keys must run r00, r01 and so on without gaps.
			Result = new Result_Class[Do_Data.Keys.Count];
			foreach (DictionaryEntry Do_Datum in Do_Data)
			{
				Result[Convert.ToInt32(Do_Datum.Key.ToString().Substring(1, 2))] = new Result_Class((Hashtable)Do_Datum.Value);
			}
		}

		public DO_Class(Result_Class[] nResult)
		{
			Result = nResult;
		}

		/// <summary>
		/// One result of type none with four zero parameters.
		/// </summary>
		public DO_Class()
		{
			Result = new Result_Class[1]
			{
				new Result_Class()
			};
		}
	}

	[Serializable]
	public class Result_Class
	{
		public Results Result;

		public int[] Parameter;

		public Result_Class(Results nRe, int[] nParam)
		{
			Result = nRe;
			Parameter = nParam;
		}

		/// <summary>
		/// Same double-to-int conversion as IF_Class; the "result" and "parameter" keys are
		/// required.
		/// </summary>
		public Result_Class(Hashtable Re_Data)
		{
			Result = (Results)(int)(double)Re_Data["result"];
			Parameter = new int[(Re_Data["parameter"] as ArrayList).Count];
			for (int i = 0; i < Parameter.Length; i++)
			{
				Parameter[i] = (int)(double)(Re_Data["parameter"] as ArrayList)[i];
			}
		}

		public Result_Class()
		{
			Result = Results.none;
			Parameter = new int[4];
		}
	}

	/// <summary>
	/// Rules in order; CheckWhen stores indices into this list.
	/// </summary>
	public List<Condition_Class> AI_Condition;

	/// <summary>
	/// Maps each event to a bucket of rule indices; only the list constructor fills it.
	/// </summary>
	public Dictionary<CheckWhens, List<int>> CheckWhen = new Dictionary<CheckWhens, List<int>>();

	public Hashtable RawData = new Hashtable();

	public List<string> RawList = new List<string>();

	/// <summary>
	/// False for the parameterless constructor; the CheckAllCondition overloads return without work
	/// while it is false.
	/// </summary>
	public bool EnableCondition = true;

	/// <summary>
	/// Static routing tables listing the conditions worth re-testing on each event; the static
	/// constructor fills them.
	/// </summary>
	public static List<Conditions> CheckWhen_ReciveAtk;

	public static List<Conditions> CheckWhen_DoAtk;

	public static List<Conditions> CheckWhen_Interval;

	public static List<Conditions> CheckWhen_ChangeTarget;

	/// <summary>
	/// Empty, disabled set: AI_Condition stays null and CheckWhen stays empty.
	/// </summary>
	public AICondition()
	{
		EnableCondition = false;
		RawData = new Hashtable();
		RawList = new List<string>();
	}

	/// <summary>
	/// Puts each rule index into a bucket by its condition. A rule can land in several buckets, as
	/// Target_Stats does in Interval and ChangeTarget, or in none, as StuckSomething, RudeAtk and
	/// the skill tests do. Those are reached only by the whole-list or by-condition checks. The
	/// static lists already exist here because the static constructor runs first.
	/// </summary>
	public AICondition(List<Condition_Class> con)
	{
		EnableCondition = true;
		AI_Condition = con;
		List<int> list = new List<int>();
		List<int> list2 = new List<int>();
		List<int> list3 = new List<int>();
		List<int> list4 = new List<int>();
		for (int i = 0; i < AI_Condition.Count; i++)
		{
			if (CheckWhen_ReciveAtk.Contains(AI_Condition[i].IF.Condition))
			{
				list.Add(i);
			}
			if (CheckWhen_DoAtk.Contains(AI_Condition[i].IF.Condition))
			{
				list2.Add(i);
			}
			if (CheckWhen_Interval.Contains(AI_Condition[i].IF.Condition))
			{
				list3.Add(i);
			}
			if (CheckWhen_ChangeTarget.Contains(AI_Condition[i].IF.Condition))
			{
				list4.Add(i);
			}
		}
		CheckWhen.Add(CheckWhens.ReciveAtk, list);
		CheckWhen.Add(CheckWhens.DoAtk, list2);
		CheckWhen.Add(CheckWhens.Interval, list3);
		CheckWhen.Add(CheckWhens.ChangeTarget, list4);
	}

	static AICondition()
	{
		CheckWhen_ReciveAtk = new List<Conditions>
		{
			Conditions.Self_HP_LessThan,
			Conditions.Self_Hp_MoreThan,
			Conditions.Self_Stamina_LessThan,
			Conditions.Self_Stamina_MoreThan,
			Conditions.Recive_Damage_LessThan,
			Conditions.Recive_Damage_MoreThan,
			Conditions.Recive_Hit_Random_Chance,
			Conditions.Recive_DamageElement,
			Conditions.Recive_AHit,
			Conditions.Recive_Hit_LessThan,
			Conditions.Recive_Hit_MoreThan,
			Conditions.Recive_ACriHit,
			Conditions.Recive_CriHit_LessThan,
			Conditions.Recive_CriHit_MoreThan,
			Conditions.Recive_AbnormalStat
		};
		CheckWhen_DoAtk = new List<Conditions>
		{
			Conditions.Target_Hp_LessThan,
			Conditions.Target_Hp_MoreThan,
			Conditions.Target_Sp_LessThan,
			Conditions.Target_Sp_MoreThan,
			Conditions.Target_Stamina_LessThan,
			Conditions.Target_Stamina_MoreThan,
			Conditions.Do_Damage_LessThan,
			Conditions.Do_Damage_MoreThan
		};
		CheckWhen_Interval = new List<Conditions>
		{
			Conditions.Target_Hp_LessThan,
			Conditions.Target_Hp_MoreThan,
			Conditions.Target_Sp_LessThan,
			Conditions.Target_Sp_MoreThan,
			Conditions.Target_Stats,
			Conditions.Target_AbnromalStats,
			Conditions.Target_Stamina_LessThan,
			Conditions.Target_Stamina_MoreThan,
			Conditions.NoPlayer_InDetectRange,
			Conditions.Player_InDetectRange_LessThan,
			Conditions.Player_InDetectRange_MoreThan
		};
		CheckWhen_ChangeTarget = new List<Conditions>
		{
			Conditions.Target_Is,
			Conditions.Target_IsNot,
			Conditions.Target_Stats,
			Conditions.Target_AbnromalStats
		};
	}

	public static void MockCondition()
	{
	}

	/// <summary>
	/// Re-tests only the rules in this event's bucket; the stored indices stay valid only while
	/// AI_Condition is not reordered or shortened.
	/// </summary>
	public void CheckAllCondition(MonStats monData, CheckWhens nCheckWhen, bool SendData)
	{
		if (EnableCondition)
		{
			for (int i = 0; i < CheckWhen[nCheckWhen].Count; i++)
			{
				AI_Condition[CheckWhen[nCheckWhen][i]].checkCondition(monData, SendData);
			}
		}
	}

	/// <summary>
	/// Re-tests every rule, whatever its bucket.
	/// </summary>
	public void CheckAllCondition(MonStats monData, bool SendData)
	{
		if (!EnableCondition)
		{
			return;
		}
		for (int i = 0; i < AI_Condition.Count; i++)
		{
			AI_Condition[i].checkCondition(monData, SendData);
		}
	}

	public bool CheckHaveConditionID(int ID)
	{
		bool res = false;
		AI_Condition.ForEach(delegate(Condition_Class AI_C)
		{
			if (AI_C.IF.ConditionID == ID)
			{
				res = true;
			}
		});
		return res;
	}

	/// <summary>
	/// Tests every rule with this condition with SendData set, so these checks can fire and apply
	/// results.
	/// </summary>
	public void CheckCondition(MonStats monData, Conditions Con)
	{
		AI_Condition.ForEach(delegate(Condition_Class AI_C)
		{
			if (AI_C.IF.Condition == Con)
			{
				AI_C.checkCondition(monData, true);
			}
		});
	}

	/// <summary>
	/// Reports only whether a rule with this condition exists; nothing is evaluated.
	/// </summary>
	public bool CheckCondition(Conditions Con)
	{
		bool res = false;
		AI_Condition.ForEach(delegate(Condition_Class AI_C)
		{
			if (AI_C.IF.Condition == Con)
			{
				res = true;
			}
		});
		return res;
	}

	public void DoRes(int ConditionID, MonDirector monDir)
	{
		// ConditionID must belong to a rule in the list, because Find yields null when none
		// matches.
		AI_Condition.Find((Condition_Class c) => c.IF.ConditionID == ConditionID).DoResult(monDir);
	}

	/// <summary>
	/// Adds a received-hit rule under "n900" (condition ID 900) to "conditionlist" and returns the
	/// same table; a negative Diff returns null and leaves the table untouched. Hashtable.Add
	/// throws if "n900" is already present.
	/// </summary>
	public static Hashtable AddUnHurtDefualt(Hashtable conditionData, int Diff)
	{
		if (Diff < 0)
		{
			return null;
		}
		(conditionData["conditionlist"] as Hashtable).Add((object)"n900", (object)GetUnhurtHash(Diff));
		return conditionData;
	}

	private static Hashtable GetUnhurtHash(int Diff)
	{
		Hashtable hashtable = new Hashtable();
		// A lower difficulty index gives a larger window: 0 gives 4500 to 12000, and 3 gives 2250
		// to 7500. Other values add no "if" entry.
		switch (Diff)
		{
		case 0:
			hashtable.Add((object)"if", (object)Get_if(4500, 12000));
			break;
		case 1:
			hashtable.Add((object)"if", (object)Get_if(3750, 10500));
			break;
		case 2:
			hashtable.Add((object)"if", (object)Get_if(3000, 9000));
			break;
		case 3:
			hashtable.Add((object)"if", (object)Get_if(2250, 7500));
			break;
		}
		hashtable.Add((object)"do", (object)Get_do());
		if (Diff >= 0)
		{
			return hashtable;
		}
		return null;
	}

	/// <summary>
	/// Builds IF data as doubles, the same shape as parsed data. Condition 91 is
	/// Recive_Hit_Random_Chance, and first parameter 2 is DoWhenChangeToTrue. The two times become
	/// Parameter[1] and Parameter[2], the MinTime and MaxTime of calReciveHitChance.
	/// </summary>
	private static Hashtable Get_if(int minHurtTime, int maxHurtTime)
	{
		Hashtable hashtable = new Hashtable();
		ArrayList value = new ArrayList();
		hashtable.Add((object)"condition", (object)((double)91f));
		value.Add((object)((double)2f));
		value.Add((object)((double)minHurtTime));
		value.Add((object)((double)maxHurtTime));
		hashtable.Add((object)"parameter", (object)value);
		return hashtable;
	}

	/// <summary>
	/// One result, 61 = ReciveAbnormal, keyed "r00" so DO_Class puts it at index 0.
	/// </summary>
	private static Hashtable Get_do()
	{
		Hashtable hashtable = new Hashtable();
		ArrayList value = new ArrayList();
		value.Add((object)((double)99f));
		value.Add((object)((double)1f));
		value.Add((object)((double)4000f));
		hashtable.Add((object)"result", (object)((double)61f));
		hashtable.Add((object)"parameter", (object)value);
		Hashtable hashtable2 = new Hashtable();
		hashtable2.Add((object)"r00", (object)hashtable);
		return hashtable2;
	}

	public AI_DifficalLevels Convert_DifficalLvForAI(int nDif)
	{
		switch (nDif)
		{
		case 0:
			return AI_DifficalLevels.Normal;
		case 1:
			return AI_DifficalLevels.Hard;
		case 2:
			return AI_DifficalLevels.Challenge;
		case 3:
			return AI_DifficalLevels.Exterm;
		default:
			return AI_DifficalLevels.Normal;
		}
	}

	/// <summary>
	/// Text dump. Each rule gets a header, then "c" with a three-digit ID, the condition and its
	/// parameters, then each result as "r" with a three-digit index. Results are joined on one line
	/// with no separator, and a disabled set yields "no condition".
	/// </summary>
	public string GetConditionString()
	{
		string text = string.Empty;
		if (EnableCondition)
		{
			for (int i = 0; i < AI_Condition.Count; i++)
			{
				text = text + "Condition " + i + "\n";
				text = text + "c" + $"{AI_Condition[i].IF.ConditionID:000}";
				text =  text + "\t\t" + AI_Condition[i].IF.Condition + "  ( " + AI_Condition[i].IF.Parameter[0];
				for (int j = 1; j < AI_Condition[i].IF.Parameter.Length; j++)
				{
					text = text + " , " + AI_Condition[i].IF.Parameter[j];
				}
				text += " )\n";
				for (int k = 0; k < AI_Condition[i].DO.Result.Length; k++)
				{
					text = text + "r" + $"{k:000}";
					text = text + "\t\t" + AI_Condition[i].DO.Result[k].Result + " ( ";
					for (int l = 0; l < AI_Condition[i].DO.Result[k].Parameter.Length; l++)
					{
						// The first parameter gets a space and later ones get " , ", giving for
						// example "UseAtk (  5 , 0 )".
						text += ((l <= 0) ? " " : " , ");
						text += AI_Condition[i].DO.Result[k].Parameter[l];
					}
					text += " )";
				}
				text += "\n\n";
			}
		}
		else
		{
			text = "no condition";
		}
		return text;
	}
}
