/*
 * Describes a usable item as serializable data: a cooldown, a stack size and a list of effects.
 * Each effect turns its fields into short text, and getAttributeDesc joins these texts into one
 * description. GetBoostValue adds up every boost effect of one kind, mixing flat points with
 * percentages of a base value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;


	[Serializable]
	[DataBase.Setting ("DataBase/ItemUse/", "dbItemUse{0:000000}", false, 1)]
public class DataBaseItemUsable: DataBaseItem{

	public float cooldown;

	public int stack = 1;

	public List<Effect> effects = new List<Effect>();

	#region BackwardCompatibility
	[System.Serializable]
	public class Effect{
		[System.Serializable]
		public enum Times{Once, PerSecond}
		[System.Serializable]
		public enum Values{Point, Percentage}
		public static class ValueDefine{ public const Values Absolute = Values.Point, Direct = Values.Point; }
		public static class TimeDefine{ public const Times Direct = Times.Once; }
		[System.Serializable]
		public enum Types{HPRecovery, ImmuneToDamage, BoostStatus, StaminaRecovery, Heal = HPRecovery, ChangeHitPoint = HPRecovery}
		[System.Serializable]
		public enum Boosts{Exp, HP, Attack, Defence, CriticalRate, OverdriveGauge, ChargeDamage}

		public Types effectType;
		public Values valueDefine;
		public float value;
		public Times timeDefine;
		public float time;
		public float duration;
		public Boosts boosterDefine;

		private String getValueDefineAtb()
		{
			if (valueDefine == Values.Percentage) {
				return "%";
			}
			return string.Empty;
		}
		/// <summary>
		/// The result depends on the effect type. For example, HPRecovery with value 5, Percentage
		/// and PerSecond with time 3 gives "5% for 3s". ImmuneToDamage reads only duration, and
		/// BoostStatus gives text such as "Boost Attack 10%". StaminaRecovery gets an empty
		/// builder.
		/// </summary>
		public StringBuilder getAttribteString()
		{
			StringBuilder sb = new StringBuilder(50);
			if (effectType == Types.HPRecovery) {
				sb.Append (value).Append (getValueDefineAtb ());
				if (timeDefine == Times.PerSecond) {
					sb.Append(" for ").Append(time).Append("s");
				}
				return sb;
			} else if(effectType == Types.ImmuneToDamage){
				sb.Append ("Immune damage ").Append (duration).Append ("s");
				return sb;
			} else if (effectType == Types.BoostStatus) {
				sb.Append ("Boost ").Append (getBoostString (boosterDefine)).Append (" ").Append (value).Append (getValueDefineAtb ());
				return sb;
			}
			return sb.Append (string.Empty);
		}

		string getBoostString(Boosts boost)
		{
			switch (boost)
			{
			case Boosts.Exp:
			return "Exp";
			case Boosts.HP:
			return "HP";
			case Boosts.Attack:
			return "Attack";
			case Boosts.Defence:
			return "Defend";
			case Boosts.CriticalRate:
			return "Critical";
			case Boosts.OverdriveGauge:
			return "Overdrive Gauge";
			case Boosts.ChargeDamage:
			return "Charge Damage";
			default:
			return string.Empty;
			}
		}
		/// <summary>
		/// The flags line up with value, time, duration and boosterDefine, matching the fields each
		/// type's text reads. Unknown types get four false entries.
		/// </summary>
		public bool[] GetEffectParameterUsage()
		{
			if (effectType == Types.HPRecovery) {
				return new bool[] {true, true, false, false};
			}
			else if(effectType == Types.ImmuneToDamage){
				return new bool[]{false, false, true, false };
			}
			else if (effectType == Types.BoostStatus) {
				return new bool[]{true, false, false, true };
			} else if (effectType == Types.StaminaRecovery) {
				return new bool[]{true, true, false, false};

			}
			return new bool[4];
		}
		#endregion
	}
	/// <summary>
	/// A separator goes only between entries, so an empty list gives "". Effects whose text is
	/// empty still add ", ".
	/// </summary>
	public string getAttributeDesc()
	{
		StringBuilder sb = new StringBuilder (200);
		for (int i = 0; i < effects.Count; i++) {
			sb.Append (effects [i].getAttribteString ());
			if (i < effects.Count - 1) {
				sb.Append (", ");
			}
		}
		return sb.ToString ();
	}

	/// <summary>
	/// Returns only the bonus, or zero if nothing matches. For example, baseValue 200 with a
	/// 10-point and a 5-percent Attack boost gives 10 + 200*0.05 = 20.
	/// </summary>
	public float GetBoostValue(float baseValue, Effect.Boosts boostType)
	{
		float result = 0f;;
		for (int i = 0; i < effects.Count; i++) {
			if (effects[i].effectType == Effect.Types.BoostStatus && effects[i].boosterDefine == boostType) {
				if (effects [i].valueDefine == Effect.Values.Point) {
					result += effects [i].value;
				} else {
					result += baseValue * (effects[i].value * 0.01f);
				}
			}
		}
		return result;
	}
}
