/*
 * Keeps the target particle system moving while timeScale is zero by simulating it with unscaled
 * frame time.
 */
using UnityEngine;

public class ParticleUnscaledTime : MonoBehaviour {

	public ParticleSystem target;
	void Update () {
		if (Time.timeScale == 0) {
			// Simulate includes child systems and does not restart the system, so playback
			// continues from where it is.
			target.Simulate (Time.unscaledDeltaTime, true, false);
		}
	}
}
