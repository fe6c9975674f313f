/*
 * Once the object has a parent, multiplies that parent's localScale by Scale; each enable applies
 * it again.
 */
using UnityEngine;
using System.Collections;

public class EffectScaleParent : MonoBehaviour {
	
	public float Scale = 1;

	void OnEnable(){
		StartCoroutine ( waitParent () );
	}

	public IEnumerator waitParent(){
		while ( transform.parent == null) {
			yield return null;
		}
		if ( transform.parent != null) {
			transform.parent.localScale = transform.parent.localScale * Scale;
		}
	}
}
