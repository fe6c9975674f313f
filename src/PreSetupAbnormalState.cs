/*
 * Component whose Start and Update are empty; it holds no data and does nothing at runtime.
 */
using UnityEngine;

public class PreSetupAbnormalState : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
