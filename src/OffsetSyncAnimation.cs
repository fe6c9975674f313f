/*
 * Sets the default clip's time each frame to Time.time times synceNormalizeSpeed, wrapped to the
 * clip length, so all instances stay in step.
 */
using UnityEngine;

public class OffsetSyncAnimation : MonoBehaviour {

	Animation anim;
	public float synceNormalizeSpeed = 1;

	// Use this for initialization
	void Start () {
		this.anim = GetComponent<Animation>();
	}

	void LateUpdate(){
		anim[anim.clip.name].time	= Mathf.Repeat(Time.time*this.synceNormalizeSpeed, this.anim[anim.clip.name].length);
	}
}
