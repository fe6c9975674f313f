/*
 * Turns the object on each physics step by the Euler rotation spinDirection, in degrees, applied
 * on top of its current local rotation, starting at once or after delayTime.
 */
using UnityEngine;

[AddComponentMenu("BlastBreaker/Effect/Spin Euler")]
public class EffectSpinEuler : MonoBehaviour {
	
	public Vector3 spinDirection = Vector3.forward;
	
	public float delayTime;
	private bool start;
	private Transform thisTransform;

	void Start () {	
		thisTransform = transform;
		if(delayTime > 0f){
			Invoke("StartSpin", delayTime);
		} else {
			start = true;
		}
	}

	void FixedUpdate () {
		if(start){
			// The rotation is applied in local axes, so (0,0,5) adds 5 degrees about local z on
			// every step.
			thisTransform.localRotation *= Quaternion.Euler(spinDirection);
		}
	}
	
	void StartSpin(){
		start = true;
	}
} // class
