/*
 * Turns toward trLookAt after each frame's movement; the field's context menu also runs LookAt.
 */
using UnityEngine;

public class EffectLookAtTr : MonoBehaviour {

	[ContextMenuItem("setLookAt","LookAt")]
	public Transform trLookAt;

	void LateUpdate () {
		LookAt();
	}
	public void LookAt(){
		transform.LookAt(trLookAt);
	}
}
