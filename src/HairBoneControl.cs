/*
 * Physics hair bone whose local position is pinned near targetLocalPosition while its Rigidbody
 * rotates freely under torque. Callers push it with AddTorque, which scales and softly caps the
 * torque before applying it. They can put it to sleep with Stop or shut its physics off with
 * Disable.
 */
using UnityEngine;

[RequireComponent(typeof(ConfigurableJoint))]
[RequireComponent(typeof(Rigidbody))]
public class HairBoneControl : MonoBehaviour {

	private Transform thisTransform;
	private Rigidbody myRigidbody;
	
	public float swingForcePower = 1;
	public static readonly float swingForceMaximum = 4;
	
	public Vector3 targetLocalPosition = Vector3.zero;
	private Vector3 swingForceTotal = Vector3.zero;

	// Use this for initialization
	void Start () {
		this.thisTransform = this.transform;
		this.myRigidbody = this.GetComponent<Rigidbody>();
	}

	void FixedUpdate(){
		// Snaps back only when the bone has drifted more than about 0.087 units (a squared
		// distance of 0.0075), leaving small joint movements alone.
		if((this.thisTransform.localPosition - this.targetLocalPosition).sqrMagnitude > 0.0075){
			this.thisTransform.localPosition = this.targetLocalPosition;
		}
	}

	public void AddTorque(Vector3 torquePower, ForceMode forceMode){
		if(this.myRigidbody != null){
			if(this.myRigidbody.IsSleeping()){
				this.myRigidbody.WakeUp();
			}
			this.swingForceTotal.x = torquePower.x * this.swingForcePower * 0.8f;
			this.swingForceTotal.y = torquePower.y * this.swingForcePower * 0.8f;
			this.swingForceTotal.z = torquePower.z * this.swingForcePower * 0.8f;

			// Components at or above 4 are compressed to 4 plus 5% of the excess; for example,
			// torque 10 with power 1 gives 8, then 4 + 4*0.05 = 4.2. Negative components are not
			// limited.
			this.swingForceTotal.x = this.swingForceTotal.x < swingForceMaximum ? this.swingForceTotal.x : swingForceMaximum + (this.swingForceTotal.x - swingForceMaximum)*0.05f;
			this.swingForceTotal.y = this.swingForceTotal.y < swingForceMaximum ? this.swingForceTotal.y : swingForceMaximum + (this.swingForceTotal.y - swingForceMaximum)*0.05f;
			this.swingForceTotal.z = this.swingForceTotal.z < swingForceMaximum ? this.swingForceTotal.z : swingForceMaximum + (this.swingForceTotal.z - swingForceMaximum)*0.05f;
			this.myRigidbody.AddTorque(this.swingForceTotal, forceMode);
		}
	}

	public void Stop(){
		if(!this.myRigidbody.IsSleeping()){
			this.myRigidbody.Sleep();
		}
	}
	public void Disable(){
		// Fetches the Rigidbody again, so this works even if called before Start has run.
		this.myRigidbody = this.GetComponent<Rigidbody>();
		this.myRigidbody.useGravity = false;
		if(!this.myRigidbody.IsSleeping()){
			this.myRigidbody.Sleep();
		}
		this.myRigidbody.detectCollisions = false;
		this.enabled = false;
	}
}
