/*
 * Stores a story as a list of dialogue entries. Each entry has a background colour, sprite and
 * image ids, and one int packing effect flags that are read and written bit by bit. A static
 * switch maps a character class to a story index.
 */
using UnityEngine;
using System.Collections.Generic;
using static DataBase.Setting;

[System.Serializable]
[Setting("DataBase/Story/", "dbStory{0:0000}", false, 1)]
public class DataBaseStory : DataBase{
	public List<DialogueData> dialogueData = new List<DialogueData>();
	
	[System.Serializable]
	public class DialogueData{
		public Color bgColor = Color.black;
		public int efxFlags;
		public int spriteID = -1;
		public int imageID = -1;
		
		/// <summary>
		/// index picks a bit from 0 to 31. For example, setFlagValue(3, true) on 0 makes efxFlags
		/// 8, after which getFlagValue(3) returns true.
		/// </summary>
		public bool getFlagValue(int index){
			return (efxFlags & (1 << index)) == (1 << index);
		}
		
		public void setFlagValue(int index, bool value){
			if(value){
				efxFlags = efxFlags | (1 << index); 
			}else{
				efxFlags = efxFlags & ~(1 << index);
			}
		}
	}
	
	public static int getStoryIndexByClass(DataBaseCharacter.types classType){
		switch(classType){
		case DataBaseCharacter.types.Swordsman:
			return 0;
		case DataBaseCharacter.types.Archer:
			return 1;
		case DataBaseCharacter.types.Magician:
			return 2;
		}
		
		// Any class not listed falls back to index 0, the same as Swordsman.
		return 0;
	}
}
