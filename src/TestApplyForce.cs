/*
 * Twists a jointed child against its parent's motion, adding z torque of 500 times the parent's x
 * change, opposite in sign.
 */
using UnityEngine;

public class TestApplyForce : MonoBehaviour {
	Vector3 lastParentPos;
	// Use this for initialization
	void Awake () {
	
		ConfigurableJoint aJoint = (ConfigurableJoint)transform.GetComponent(typeof(ConfigurableJoint));
		aJoint.targetRotation = transform.rotation;

		lastParentPos = transform.parent.position;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void FixedUpdate(){
		// A parent step of +0.01 in x gives a torque of -5.
		Vector3 t = (lastParentPos-transform.parent.position)*500;
		GetComponent<Rigidbody>().AddTorque(0,0,t.x);

		lastParentPos = transform.parent.position;
	}

	void LateUpdate(){

	}
}
