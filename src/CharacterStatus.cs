/*
 * Holds a character's level, experience, resource pools and combat stats, together with its active
 * abnormal states keyed by each state's integer value.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CharacterStatus {
	/// <summary>
	/// Sets levels, maxima and attack to 1; Exp and GP are set to 0, and Hit and the critical
	/// fields keep their default 0.
	/// </summary>
	public CharacterStatus() {
		Level = 1;
		Exp = 0;
		ExpNext = 1;
		Lxp = 1;
		HP = 1;
		HPMax = 1;
		GP = 0;
		GPMax = 1;
		Stamina = 1;
		StaminaMax = 1;
		AtkMin = 1;
		AtkMax = 1;
		Def = 1;
	}
	
	public int Level;
	public int Exp;
	public int ExpNext;
	public int Lxp;
	public int HP;
	public int HPMax;
	public int GP;
	public int GPMax;
	public int Stamina;
	public int StaminaMax;
	public int AtkMin;
	public int AtkMax;
	public int Def;
	public int Hit;
	public int CriticalRate;
	public int CriticalDamage;
	public int CriticalResist;
	public Dictionary<int, AbnormalState> abnormalStates = new Dictionary<int, AbnormalState>();
	public List<int> abnormalStatesList = new List<int>();
	/// <summary>
	/// Returns true at the first listed state found in abnormalStates; an empty array gives false.
	/// </summary>
	public bool abnormalStatesAvailable(AbnormalState.states[] stateList) {
		for (int i=0; i<stateList.Length; i++) {
			if (abnormalStates.ContainsKey((int)stateList[i])) {
				return true;
			}
		}
		return false;
	}
}
