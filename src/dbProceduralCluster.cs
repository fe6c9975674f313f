/*
 * Serializable settings for procedural clusters: each cluster has an id, a type, a platform set,
 * and pit and trap flags, and clusters are grouped into sets with boss room trap options.
 */
using UnityEngine;

[System.Serializable]
public class dbProceduralCluster {
	public enum Types{
		Normal = 0,
		SectionGate = 1,
		Central = 2,
	}

	public int clusterId;
	public Types type;
	public int platformSet;
	public bool pitAvailable;
	public bool trapAvailable;

	public dbProceduralCluster(){}
}

[System.Serializable]
public class dbProceduralClusterSet{
	public dbProceduralCluster[] clusters = new dbProceduralCluster[]{};
	public bool bossRoomTrapAvailable;
	public bool bossRoomTrapCasterAvailable;
	public int trapCasterAvailableInSection = -1;

	public dbProceduralClusterSet(dbProceduralCluster[] newClusters){
		this.clusters = newClusters;
	}
}
