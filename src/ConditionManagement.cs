using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ConditionManagement : ScriptableObject
{
	/// <summary>
	/// None is -1 so Int starts at 0.
	/// </summary>
	public enum paramType {None=-1,Int,CharType,Element,UnitState,AbnormalStat,ActionUse,conditionType}
	
	[System.Serializable]
	public class conditonDraw
	{
		public paramType[] pType = new paramType[4];
		public string[] pLabel = new string[4];
		public string dropPath = string.Empty;
		public AICondition.Conditions conVal = AICondition.Conditions.none;
		public AICondition.Results resVal = AICondition.Results.none;
		public conditonDraw(){
			dropPath = string.Empty;
			// The constructor replaces the 4-slot arrays with 3 slots, so pLabel index 3 does not
			// exist for objects built here.
			pType = new paramType[3];
			pLabel = new string[3];
		}
	}
 
	public List<conditonDraw> IF = new List<conditonDraw>();
	public List<conditonDraw> DO = new List<conditonDraw>();
	public string getDescript (AICondition.Conditions c, int[] cP){
		string desc = string.Empty;
		// Find returns null when no entry matches c.
		conditonDraw curData = IF.Find (
				delegate(conditonDraw data)
				{
					return data.conVal==c;
				} 
			); 
		if(curData == null)
			return desc;
		desc = curData.conVal+" ";
		// Starts at 1, past the condition type in cP[0], and walks the remaining label slots; cP
		// needs at least as many values as there are labels.
		for(int i=1; i<curData.pLabel.Length; i++)
		{
				desc += curData.pLabel[i]+" "+cP[i]+" ";
		}
		return desc;
	}
}
