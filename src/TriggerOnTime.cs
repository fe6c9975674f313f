/*
 * Opens a timed window on this object's collider. It is disabled at once, enabled after
 * enableTriggerOnTime seconds (at once if that is zero or less), then disabled again
 * disableTriggerOnTime seconds later; Start and OnEnable both begin this sequence.
 */
using UnityEngine;
using System.Collections;

public class TriggerOnTime : MonoBehaviour {

	public float	enableTriggerOnTime;
	public float	disableTriggerOnTime = 1;

	void Start () {
		GetComponent<Collider>().enabled = false;
		StartCoroutine(triggerProcess());
	}
	
	void OnEnable() {
		GetComponent<Collider>().enabled = false;
		StartCoroutine(triggerProcess());
	}

	IEnumerator triggerProcess() {
		if (enableTriggerOnTime > 0) {
			yield return new WaitForSeconds(enableTriggerOnTime);
		}
		GetComponent<Collider>().enabled = true;
		yield return new WaitForSeconds(disableTriggerOnTime);
		GetComponent<Collider>().enabled = false;
	}
}
