/*
 * Starts the default Animation clip at a normalized time offset on Start.
 */
using UnityEngine;

public class OffsetPlayAnimation : MonoBehaviour {
	public float normalizeTimeOffset;

	void Start () {
		Animation anim = GetComponent<Animation>();
		anim[anim.clip.name].normalizedTime = this.normalizeTimeOffset;
	}
}
