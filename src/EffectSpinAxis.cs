/*
 * Spins the object on each physics step by adding spinDirection times spinSpeed degrees to its
 * local Euler angles, starting at once or after delayTime.
 */
using UnityEngine;

[AddComponentMenu("BlastBreaker/Effect/Spin Axis(old)")]
public class EffectSpinAxis : MonoBehaviour {
	
	public Vector3 spinDirection = Vector3.forward;
	public float spinSpeed = 1f;
	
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
			// The rotation is rebuilt from the angles read back from the transform. For example, a
			// direction of (0,0,1) with a speed of 2 gives 2 degrees per step about z.
			thisTransform.localRotation = Quaternion.Euler(new Vector3(thisTransform.localEulerAngles.x + spinDirection.x * spinSpeed , thisTransform.localEulerAngles.y + spinDirection.y * spinSpeed, thisTransform.localEulerAngles.z + spinDirection.z * spinSpeed));
		}
	}
	
	void StartSpin(){
		start = true;
	}
} // class
