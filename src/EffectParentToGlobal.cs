/*
 * Detaches the object from its parent after delay seconds, on Start, on each enable, or both, as
 * the flags select; setting parent keeps its world position.
 */
using UnityEngine;
using System.Collections;
public class EffectParentToGlobal : MonoBehaviour {

	public float delay;

	public bool onEnable, onStart = true;
	void Start () {
		if(onStart){
			StartCoroutine(moveToGlobal(delay));
		}
	}

	void OnEnable(){
		if(onEnable){
			StartCoroutine(moveToGlobal(delay));
		}
	}

	public IEnumerator moveToGlobal(float time){
		yield return new WaitForSeconds(time);
		transform.parent = null;
	}
}
