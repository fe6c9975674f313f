/*
 * Swinging prop bone that turns movement of motionReferenceNode into torque impulses on its
 * Rigidbody each physics step. LateUpdate pins its local position to targetLocalPosition.
 */
using UnityEngine;

[RequireComponent(typeof(ConfigurableJoint))]
[RequireComponent(typeof(Rigidbody))]
[AddComponentMenu("BlastBreaker/Prop/Swing Bone Control")]
public class SwingBoneControl : MonoBehaviour {

	public Transform motionReferenceNode;
	private Rigidbody myRig;
	private Vector3 motionReferenceNodeLastPos = Vector3.zero;
	
	public float swingForcePower = 1;
	public static readonly float swingForceMaximum = 4;
	
	public Vector3 targetLocalPosition = Vector3.zero;

	// Use this for initialization
	void Start () {
		this.motionReferenceNodeLastPos = this.motionReferenceNode.position;
		this.myRig				= GetComponent<Rigidbody>();
	}

	void LateUpdate(){
		this.transform.localPosition				= this.targetLocalPosition;
	}
	void FixedUpdate(){
		Vector3 distortion = this.motionReferenceNode.position-motionReferenceNodeLastPos;
		// Displacement since the previous step, scaled by swingForcePower and 4. Each component is
		// capped at 4 from above only; for example, a 0.5 move on X with power 1 gives 2.
		Vector3 snd = distortion*this.swingForcePower*swingForceMaximum;
		myRig.AddTorque(Mathf.Min(snd.x,swingForceMaximum),Mathf.Min(snd.y,swingForceMaximum),Mathf.Min(snd.z,swingForceMaximum),ForceMode.Impulse);
		this.motionReferenceNodeLastPos = this.motionReferenceNode.position;
	}

	[ContextMenu("Get Local Position")]
	public void getLocalPos(){
		this.targetLocalPosition = transform.localPosition;
	}
	[ContextMenu("Get this Transform")]
	public void getTrans(){
		this.motionReferenceNode = transform;
	}
}
