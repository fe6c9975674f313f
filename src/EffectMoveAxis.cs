/*
 * Moves the object along moveDirection in local space on each physics step, starting at once or
 * after delayTime seconds.
 */
using UnityEngine;

public class EffectMoveAxis : MonoBehaviour {
	public Vector3 moveDirection = Vector3.forward;
	public float moveSpeed = 1f;
	
	public float delayTime;
	private bool start;
	public bool useDeltaTime;

	void Start () {	
		if(delayTime > 0f){
			Invoke("StartMove", delayTime);
		} else {
			start = true;
		}
	}
	
	void FixedUpdate () {
		if(start){
			// Without useDeltaTime, the object moves moveSpeed units per fixed step, regardless of
			// the step length.
			transform.localPosition += moveDirection * moveSpeed * (useDeltaTime ? Time.deltaTime : 1f);
		}
	}
	
	void StartMove(){
		start = true;
	}
} // class
