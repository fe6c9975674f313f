/*
 * Head-gear bone on a joint and Rigidbody. It is held at targetLocalPosition in every LateUpdate
 * while its rotation stays free, and it records the motion reference node's world position and
 * rotation each physics step. Two inspector context items fill targetLocalPosition and
 * motionReferenceNode from the current transform.
 */
using UnityEngine;

[RequireComponent(typeof(ConfigurableJoint))]
[RequireComponent(typeof(Rigidbody))]
public class HeadGearBonePhy : MonoBehaviour {

	[ContextMenuItem("get Current Self Transform"	, "getTrans")]
	public Transform	motionReferenceNode;

	public		Transform	WeightNode;

	private		Rigidbody	myRig;
	public	Vector3		Torq;
	private Vector3 motionReferenceNodeLastPos = Vector3.zero;
	private Quaternion motionReferenceNodeLastQua = Quaternion.identity;
	
	public float swingForcePower = 1;
	public static readonly float swingForceMaximum = 4;

	[ContextMenuItem("get Current Local Pos", "getLocalPos")]
	public Vector3 targetLocalPosition = Vector3.zero;

	// Use this for initialization
	void Start () {
		// motionReferenceNode must be assigned before Start, because its position and rotation are
		// read here.
		this.motionReferenceNodeLastPos = this.motionReferenceNode.position;
		this.motionReferenceNodeLastQua = this.motionReferenceNode.rotation;
		this.myRig				= GetComponent<Rigidbody>();
	}

	void LateUpdate(){
		this.transform.localPosition				= this.targetLocalPosition;
	}
	void FixedUpdate(){
		this.motionReferenceNodeLastPos = this.motionReferenceNode.position;
		this.motionReferenceNodeLastQua = this.motionReferenceNode.rotation;
	}
	
	public void getLocalPos(){
		this.targetLocalPosition = transform.localPosition;
	}
	public void getTrans(){
		this.motionReferenceNode = transform;
	}


	Vector3 getTorq(Quaternion Q1,Quaternion Q2){
		Vector3 ret = Vector3.zero;
		
			// Each Euler angle is folded by PingPong(angle, 180) into 0 to 180, so 270 becomes 90;
			// the difference of the folded values is returned per axis.
			ret.x =		Mathf.PingPong(Q1.eulerAngles.x,180)-Mathf.PingPong(Q2.eulerAngles.x,180);
			ret.y =		Mathf.PingPong(Q1.eulerAngles.y,180)-Mathf.PingPong(Q2.eulerAngles.y,180);
			ret.z =		Mathf.PingPong(Q1.eulerAngles.z,180)-Mathf.PingPong(Q2.eulerAngles.z,180);
		

		return ret;
	}
}
