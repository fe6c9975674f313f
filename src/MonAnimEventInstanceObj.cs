/*
 * Spawns a copy of each prefab in Obj, either parented to snapTranform at a local offset or placed
 * at its world position plus offset; snapTranform defaults to this object.
 */
using UnityEngine;

public class MonAnimEventInstanceObj : MonoBehaviour {
	public GameObject[] Obj;
	public bool follow = false;
	public Transform snapTranform;
	public Vector3 offset = Vector3.zero;
	public void InstantiateObj(){
		for(int i = 0 ; i < Obj.Length ; i++){
			GameObject clone = GameObject.Instantiate(Obj[i]);
			if(snapTranform == null){ snapTranform = transform; }
			if(follow){
				clone.transform.parent = snapTranform;
				clone.transform.localPosition = offset;
				clone.transform.localRotation = Quaternion.identity;
			}else{
				clone.transform.position = snapTranform.position + offset;
			}
		}
	}
}
