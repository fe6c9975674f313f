/*
 * Stores mission entries. Each entry pairs event points with prefabs in two parallel lists, which
 * stay the same length because items are added and removed at matching indexes.
 */
using UnityEngine;
using System.Collections.Generic;

public class dbMissionData : ScriptableObject {
	public Vector2 editorScrollPosition = new Vector2(0.0f, 0.0f);
	public List<dbMissionElement> MissionDatas = new List<dbMissionElement>();
}

[System.Serializable]
public class dbMissionElement{
	public bool toggle;
	public int id = -1;
	public List<int> EventPoint = new List<int>();
	public List<GameObject> Prefabs = new List<GameObject>();

	public void addNewMissionObj(){
		this.EventPoint.Add(0);
		this.Prefabs.Add(null);
	}

	public void removeMissionObj(int index){
		this.EventPoint.RemoveAt(index);
		this.Prefabs.RemoveAt(index);
	}
}
