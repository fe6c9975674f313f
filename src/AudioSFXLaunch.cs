/*
 * Spawns temporary one-shot 3D audio objects. The component plays each of its clips on Start,
 * while the static launchSFX overloads and launchVoice each create a single source for one clip.
 * Each source takes its volume from the user SFX volume and the caller's volume, sits under
 * Level.parentGroup_Sfx or a given node, and is destroyed once its clip has had time to finish.
 * Nothing is created when SFX are disabled in the user config.
 */
using UnityEngine;

public class AudioSFXLaunch : MonoBehaviour {
	public bool autoDestroy;
	public AudioClip[] audioClips;
	public float volume = 1;


	// Use this for initialization
	void Start () {
		if(Config.userConfig.sfxEnabled){
			for(int c=0; c<this.audioClips.Length;c++){
				GameObject newInstObj		= new GameObject("sfx");
				newInstObj.transform.parent	= Level.parentGroup_Sfx;
				newInstObj.transform.position	= this.transform.position;
				newInstObj.transform.rotation	= Quaternion.identity;
				AudioSource newInstAudio		= newInstObj.AddComponent(typeof(AudioSource)) as AudioSource;
				newInstAudio.clip				= this.audioClips[c];
				newInstAudio.volume				= Config.userConfig.sfxVolume*volume*Process.globalSoundSFXFade.x;
				newInstAudio.minDistance		= 1.5f;
				newInstAudio.maxDistance		= 5f;
				newInstAudio.Play();
				// The object is destroyed after the clip's length in seconds, just as playback
				// finishes.
				Destroy(newInstObj, this.audioClips[c].length);
			}
		}
		// autoDestroy removes this launcher two seconds after Start. The spawned sources are
		// separate objects under the SFX group and live on independently.
		if(autoDestroy){
			Destroy(this.gameObject, 2);
		}
	}

	public static GameObject launchSFX(Transform parentNode, AudioClip clip, float volume, bool autoDestroyObj){
		return launchSFX(Vector3.zero, parentNode, clip, volume, autoDestroyObj);
	}
	public static GameObject launchSFX(Vector3 position, AudioClip clip, float volume, bool autoDestroyObj){
		return launchSFX(position, null, clip, volume, autoDestroyObj);
	}
	public static GameObject launchSFX(Vector3 position, Transform parentNode, AudioClip clip, float volume, bool autoDestroyObj){
		// The shorter overloads funnel here with minDistance 1.5 and maxDistance 5, the same range
		// the component form uses.
		return launchSFX(position, parentNode, clip, volume, autoDestroyObj, 1.5f, 5);
	}
	public static GameObject launchSFX(Vector3 position, Transform parentNode, AudioClip clip, float volume, bool autoDestroyObj, float minDistance, float maxDistance){
		if(Config.userConfig.sfxEnabled){
			GameObject newInstObj	= new GameObject("sfx");
			// With no parent node, the source sits at the given world position. With a parent
			// node, it is attached at the node's origin and the position argument is ignored.
			if(parentNode == null){
				newInstObj.transform.parent			= Level.parentGroup_Sfx;
				newInstObj.transform.position		= position;
				newInstObj.transform.rotation		= Quaternion.identity;
			}else{
				newInstObj.transform.parent			= parentNode;
				newInstObj.transform.localPosition	= Vector3.zero;
				newInstObj.transform.rotation		= Quaternion.identity;
			}
			AudioSource newInstAudio		= newInstObj.AddComponent(typeof(AudioSource)) as AudioSource;
			newInstAudio.clip				= clip;
			newInstAudio.volume				= Config.userConfig.sfxVolume*volume*Process.globalSoundSFXFade.x;
			newInstAudio.rolloffMode		= AudioRolloffMode.Linear;
			newInstAudio.minDistance		= minDistance;
			newInstAudio.maxDistance		= maxDistance;
			newInstAudio.Play();
			// The object is kept 0.1 seconds past the clip length. The method returns it so a
			// caller can move or stop it, or returns null when SFX are disabled.
			Destroy(newInstObj, clip.length + 0.1f);
			return newInstObj;
		}
		return null;
	}
	public static void launchVoice(Vector3 position, AudioClip clip, float volume, bool autoDestroyObj){
		if(Config.userConfig.sfxEnabled){
			GameObject newInstObj	= new GameObject("sfx");
				newInstObj.transform.parent			= Level.parentGroup_Sfx;
				newInstObj.transform.position		= position;
				newInstObj.transform.rotation		= Quaternion.identity;
			AudioSource newInstAudio		= newInstObj.AddComponent(typeof(AudioSource)) as AudioSource;
			newInstAudio.clip				= clip;
			// Voices leave out the Process.globalSoundSFXFade factor that SFX volumes include, so
			// a global SFX fade does not quiet them.
			newInstAudio.volume				= Config.userConfig.sfxVolume*volume;
			newInstAudio.rolloffMode		= AudioRolloffMode.Linear;
			newInstAudio.minDistance		= 1.5f;
			newInstAudio.maxDistance		= 5f;
			newInstAudio.Play();
			Destroy(newInstObj, clip.length + 0.1f);
		}
	}
}
