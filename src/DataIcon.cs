/*
 * Holds item and skill icon sprites alongside parallel id lists. A lookup finds the id's position
 * in the id list and returns the sprite at that same position, or null if the id is absent. The
 * context-menu action recreates all four lists as empty and enumerates the files in the item and
 * skill icon folders under the data path.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataIcon : ScriptableObject{
	public List<Sprite> item;
	public List<int> itemID;
	public List<Sprite> skill;
	public List<int> skillID;

	[ContextMenu("Get Icon Data")]
	private void getAllData(){
		Debug.Log("get Icon Data");

		var path_item = Application.dataPath + "/Bundles/Icon/Item/";
		var path_skill = Application.dataPath + "/Bundles/Icon/Skill/";
		System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"[^\d]");

		item = new List<Sprite>();
		itemID = new List<int>();
		foreach(string file in System.IO.Directory.GetFiles(path_item)){
			if(!file.EndsWith(".meta") && Application.isEditor){
			}
		}

		skill = new List<Sprite>();
		skillID = new List<int>();
		foreach(string file in System.IO.Directory.GetFiles(path_skill)){
			if(!file.EndsWith(".meta") && Application.isEditor){
			}
		}
	}

	public Sprite getItemIcon(int id){
		// FindIndex returns the first match, so a duplicate id resolves to the earlier sprite. The
		// item list needs at least as many entries as itemID, or the indexing throws.
		tempIndex = itemID.FindIndex((int i) => id == i);
		
		if(tempIndex >= 0){
			return item[tempIndex];
		}else{
			return null;
		}
	}

	public Sprite getSkillIcon(int id){
		tempIndex = skillID.FindIndex((int i) => id == i);
		
		if(tempIndex >= 0){
			return skill[tempIndex];
		}else{
			return null;
		}
	}
	/// <summary>
	/// This scratch index is shared by both lookups and keeps only the most recent result.
	/// </summary>
	private int tempIndex;
}
