/*
 * Story asset holding an id, a locking flag and a data string.
 */
using UnityEngine;

public class dbStoryData : ScriptableObject {
	public bool locking = false;
	public int id = -1;
	public string data = string.Empty;
}
