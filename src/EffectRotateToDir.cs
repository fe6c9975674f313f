/*
 * Faces the object along its movement since the last frame via ExMethode.DirectionYto0; frames
 * without movement keep the rotation.
 */
using UnityEngine;

public class EffectRotateToDir : MonoBehaviour {
	Vector3 PrevPos;
    Vector3 dir;
    void Start () {
		PrevPos = this.transform.position;
	}

	void LateUpdate () {

		dir = ExMethode.DirectionYto0(PrevPos, this.transform.position );

		if( dir != Vector3.zero)
		this.transform.rotation = Quaternion.LookRotation( dir, Vector3.up ) ;

		PrevPos = this.transform.position;
	}
}
