using UnityEngine;

public class testOntrigger : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Logs every trigger entry without naming the other collider.
	/// </summary>
	void OnTriggerEnter(){
		Debug.Log ("enter");
	}
}
