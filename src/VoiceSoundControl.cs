/*
 * Plays a voice clip and keeps its mute state and volume tied to the user's sound-effect settings,
 * updating them every 0.025 seconds. Start and OnEnable both reset startTime and reapply the
 * settings, then play at once or schedule startVoice after the delay. A clip whose name contains
 * "@" is replaced by the one Client returns for the text before the "@" plus "@".
 */
using UnityEngine;
using System.Collections;

public class VoiceSoundControl : MonoBehaviour
{
	public float timeOffset;
	public bool fadeIn;
	public AnimationCurve fadeInCurve = new AnimationCurve();
	private float startTime = 0;
	public float delay = 0;
	private AudioSource myAudio = null;
	
	// Use this for initialization.
	void Start ()
	{
		myAudio = GetComponent<AudioSource>();
		this.initialize();
		if(this.delay == 0)
			this.startVoice();
		if(myAudio) {
			// ボイス管理コルーチン.
			StartCoroutine(voiceUpdate());
		}
	}
	
	private IEnumerator voiceUpdate ()
	{
		while (true) {
			yield return new WaitForSeconds(0.025f);
			myAudio.mute = !Config.userConfig.sfxEnabled;
			// With fadeIn, the curve is read at the seconds since the last initialize, so 0.5
			// seconds after enabling it uses fadeInCurve at 0.5.
			myAudio.volume = Config.userConfig.sfxVolume * (this.fadeIn ? this.fadeInCurve.Evaluate(Time.time - this.startTime) : 1);
		}
	}

	private void startVoice ()
	{
		if(myAudio)
			myAudio.Play();
	}
	
	void OnEnable ()
	{
		this.initialize();
		if(this.delay == 0)
			this.startVoice();
		if(myAudio)
			StartCoroutine(voiceUpdate());
	}

	private void initialize ()
	{
		this.startTime = Time.time;
		if(myAudio) {
			// Clip差し替え.
			if(myAudio.clip.name.Contains("@"))
				myAudio.clip = Client.getVoiceUnit(myAudio.clip.name.Split('@')[0] + "@");
			
			myAudio.time = this.timeOffset;
			myAudio.mute = !Config.userConfig.sfxEnabled;
			myAudio.volume = Config.userConfig.sfxVolume * (this.fadeIn ? this.fadeInCurve.Evaluate(Time.time - this.startTime) : 1);
			
			// OnEnable時遅延が入る場合.
			if(this.delay > 0)
				this.Invoke("startVoice", this.delay);
		}
	}
}
