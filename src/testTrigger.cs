using UnityEngine;

public class Testtrigger : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Moves right two units per second while held.
		if(Input.GetKey(KeyCode.RightArrow)){
			transform.position += Vector3.right*Time.deltaTime*2;
				}
	}

	void OnTriggerEnter(Collider trig){
		Debug.Log (trig.name);
				}
}
