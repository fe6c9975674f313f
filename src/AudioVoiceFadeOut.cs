/*
 * Voice counterpart of the SFX fade component: its volume follows the fade value and the user SFX
 * volume, without the global SFX fade. Playback can be delayed, or faded out with
 * self-destruction.
 */
using UnityEngine;
using System.Collections;

public class AudioVoiceFadeOut : MonoBehaviour {

	private AudioSource myAudio;
	public Vector2 fade = Vector3.one;

	void Start () {
		this.myAudio	= this.GetComponent<AudioSource>();
	}
	void FixedUpdate(){
		this.fade	= MathX.Fade01(fade, 4);
		if(Config.userConfig.sfxEnabled){
			this.myAudio.mute	= false;
			this.myAudio.volume	= fade.x*Config.userConfig.sfxVolume;
		}else{
			this.myAudio.mute	= true;
		}
	}

	public IEnumerator Play(float delayTime){
		yield return new WaitForSeconds(delayTime);
		this.myAudio.Play();
	}
	void fadeOut(){
		this.fade.y	= 0;
		Destroy(gameObject, 2);
	}
}
