/*
 * Plays ambient audio and keeps its mute state and volume in step with the user's sound-effect
 * settings, updating them every 0.025 seconds from a coroutine started in Start. The volume is the
 * user volume times the per-object volume, the x component of a fade pair and the global
 * environment fade. fadeOut sets the pair's y component to zero after a delay, and each volume
 * read passes the pair through MathX.Fade01.
 */
using UnityEngine;
using System.Collections;

public class EnvironmentSoundControl : MonoBehaviour
{
	public float timeOffset;
	private AudioSource myAudio = null;
	public float volume = 1.0f;
	private Vector2 fadeOutVolume = Vector2.one;
	private float fadeOutSpeed = 1.0f;

	// Use this for initialization
	void Start ()
	{
		myAudio = GetComponent<AudioSource>();
		if(myAudio) {
			// Playback starts timeOffset seconds into the clip.
			myAudio.time = this.timeOffset;
			myAudio.mute = !Config.userConfig.sfxEnabled;
			myAudio.volume = this.getVolume();
			
			// 環境音管理コルーチン.
			StartCoroutine(this.environmentSfxUpdate());
		}
	}
	
	private IEnumerator environmentSfxUpdate ()
	{
		while (true) {
			yield return new WaitForSeconds(0.025f);
			myAudio.mute = !Config.userConfig.sfxEnabled;
			myAudio.volume = this.getVolume();
		}
	}
	
	// 有効音量の取得.
	//=================================================================*/
	private float getVolume ()
	{
		// This runs on every 0.025-second update, so the fade advances once per update and also
		// once at creation and at Start.
		this.fadeOutVolume = MathX.Fade01(this.fadeOutVolume, this.fadeOutSpeed);
		return Config.userConfig.sfxVolume * this.volume * this.fadeOutVolume.x * Process.globalSoundEnvironmentFade.x;
	}

	// フェード要請.
	//=================================================================*/
	public void fadeOut (Vector2 parameter)
	{
		// 再生中のみ処理対象とする.
		if(this.myAudio.isPlaying)
		{
			// parameter.x is the delay in seconds before the fade begins and parameter.y is the
			// speed passed to Fade01.
			this.fadeOutSpeed = parameter.y;
			StartCoroutine(this.fadeOut_Apply(parameter.x));
		}
	}
	private IEnumerator fadeOut_Apply (float delay)
	{
		yield return new WaitForSeconds(delay);
		this.fadeOutVolume.y = 0;
	}
	
	//=================================================================//
	//	環境音生成.
	//	引数：
	//	・[objectName]	オブジェクト名.
	//	・[clip]		再生するクリップ.
	//	・[isLoop]		ループ生成するか。
	//	戻値：
	//	・生成されたオーディオソース.
	//=================================================================*/
	public static AudioSource createAmbient (string objectName, AudioClip clip, bool isLoop)
	{
		// ゲームオブジェクトの生成.
		GameObject createdObject = new GameObject(objectName);
		
		// オーディオソース生成.
		AudioSource createdAudioSource = createdObject.AddComponent<AudioSource>();
		// Playback is held back so that it starts only at the Play call below, after the clip and
		// loop flag are set.
		createdAudioSource.playOnAwake = false;
		
		// 本クラスの生成.
		EnvironmentSoundControl component = createdObject.AddComponent<EnvironmentSoundControl>();
		
		// 再生音Set.
		createdAudioSource.volume = component.getVolume();
		createdAudioSource.clip = clip;
		createdAudioSource.loop = isLoop;
		createdAudioSource.Play();
		
		// 1回再生の場合は自動破壊.
		if(isLoop == false)
			Object.Destroy(createdObject, clip.length + 0.2f);
		
		return createdAudioSource;
	}
}
