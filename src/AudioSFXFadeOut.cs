/*
 * Keeps an AudioSource's volume in step with the user's SFX settings, the global SFX fade and its
 * own fade value. It can play after a delay, or fade out and destroy itself.
 */
using UnityEngine;
using System.Collections;

public class AudioSFXFadeOut : MonoBehaviour {
	private AudioSource myAudio;
	public Vector2 fade = Vector3.one;



	void Start () {
		myAudio		= this.GetComponent<AudioSource>();
	}
	void FixedUpdate(){
		this.fade	= MathX.Fade01(fade, 4);
		if(Config.userConfig.sfxEnabled){
			myAudio.mute	= false;
			this.myAudio.volume	= fade.x*Config.userConfig.sfxVolume*Process.globalSoundSFXFade.x;
		}else{
			myAudio.mute	= true;
		}
	}


	public IEnumerator Play(float delayTime){
		yield return new WaitForSeconds(delayTime);
		myAudio.Play();
		yield return new WaitForSeconds(myAudio.clip.length);
	}
	void fadeOut(){
		fade.y	= 0;
		Destroy(gameObject, 2);
	}
}
