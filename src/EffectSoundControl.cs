/*
 * Whenever it is enabled, restarts its AudioSource at timeOffset and can delay playback. Every
 * 0.025 seconds it resets the volume to 1, or with fadeIn to fadeInCurve evaluated at the seconds
 * since enabling.
 */
using UnityEngine;
using System.Collections;

public class EffectSoundControl : MonoBehaviour {
	public float timeOffset;
	public bool fadeIn;
	public AnimationCurve fadeInCurve = new AnimationCurve();
	private float startTime;
	public float delay;
	private AudioSource myAudio;

	void Start () {
		myAudio		= this.GetComponent<AudioSource>();
		Initialize();
	}
	void OnEnable () {
		myAudio		= this.GetComponent<AudioSource>();
		Initialize();
	}

	void Initialize(){
		startTime		= Time.time;
		if((bool)myAudio){
			myAudio.time		= this.timeOffset;
			myAudio.mute		= false;
			myAudio.volume		= 1;
			// Elapsed time is zero here, so the curve's value at time 0 sets the starting volume.
			myAudio.volume		*= this.fadeIn ? fadeInCurve.Evaluate(Time.time-startTime) : 1;
			if(delay > 0){
				this.Invoke("startSFX", this.delay);
			}
			StartCoroutine(sfxUpdate());
		}
	}
	private IEnumerator sfxUpdate(){
		while(true){
			yield return new WaitForSeconds(0.025f);
			myAudio.mute	= false;
			myAudio.volume		= 1;
			myAudio.volume		*= this.fadeIn ? fadeInCurve.Evaluate(Time.time-startTime) : 1;
		}
	}
	void startSFX(){
		// Play is skipped if the object is no longer active in the hierarchy when the delay ends.
		if(gameObject.activeInHierarchy){
			myAudio.Play();
		}
	}
	void OnDisable(){
		StopAllCoroutines();
	}
}
