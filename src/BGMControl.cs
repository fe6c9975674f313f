/*
 * Plays background music by cross-fading between two lazily created, scene-persistent
 * AudioSources. playBGM loads the requested track onto whichever source is not current and marks
 * each source to fade in (1), fade out (0) or be silenced (-1); clearBGM marks the current source
 * to fade out. ClearProcess then cancels any earlier fade and stops silenced sources, and
 * crossfadeBGM steps the stored volumes in real time. The coroutine only changes
 * sourceControlVolume, never AudioSource.volume.
 */
using UnityEngine;
using System.Collections;

public class BGMControl : MonoBehaviour {
	public static BGMControl main;
	
	public enum Tracks{
		None = 0,
		Track01 = 1,
		Track02 = 2,
		Track05 = 5,
		Track06 = 6,
		Track07 = 7,
		Track09 = 9,
		Track10 = 10,
		Track11 = 11,
		Track13 = 13,
		Track14 = 14,
		Track40 = 40,
	}
	
	/// <summary>
	/// Index of the source holding the current track; -1 before the first track and after clearBGM.
	/// </summary>
	public static int				activeSourceControl = -1;
	public static AudioSource[]		sourceControl		= new AudioSource[0];
	public static float[]			sourceControlVolume	= new float[0] ;
	/// <summary>
	/// Per-source fade plan read by crossfadeBGM and ClearProcess: 1 fades in, 0 fades out, -1
	/// stops immediately.
	/// </summary>
	private static int[]			sourceControlProcess	= new int[2]{-1,-1};

	void Awake(){
		main = this;
	}
	void Start () {
	
	}
	public void playBGM(Tracks BGMTrack, float crossFadeLength){
		AudioClip targetAudio				= null;
		if(BGMTrack == Tracks.Track01){
			targetAudio				= Resources.Load<AudioClip>("Sound/BGM/bgmTrack01_Login");
		}else if(BGMTrack == Tracks.Track40){
			targetAudio				= Resources.Load<AudioClip>("Sound/BGM/bgmTrack40_Reward");
		}else if(BGMTrack != Tracks.None){
			// Track01 and Track40 load from Resources; other tracks come from
			// ClientManager.getBGM, and None leaves targetAudio null.
			targetAudio				= ClientManager.getBGM(BGMTrack);
		}
		if(sourceControl.Length == 0){
			sourceControl			= new AudioSource[2];
			sourceControlVolume		= new float[2];
			for(int c=0;c<2;c++){
				GameObject newAudioNode				= new GameObject("BGM Source Control "+(c+1));
				newAudioNode.transform.SetParent(transform);
				newAudioNode.transform.position			= Vector3.zero;
				DontDestroyOnLoad(newAudioNode);
				
				sourceControl[c]				= newAudioNode.AddComponent<AudioSource>();
				sourceControl[c].bypassEffects				= true;
				sourceControl[c].bypassListenerEffects		= true;
				sourceControl[c].bypassReverbZones				= true;
				sourceControl[c].volume				= 0;
				sourceControlVolume[c]			= 0;
				sourceControl[c].spatialBlend		= 0;
				sourceControl[c].loop					= true;
			}
		}
		// A null clip stops both sources at once, with no fade, and leaves activeSourceControl and
		// any running fade as they were.
		if(targetAudio == null){
			sourceControl[0].Stop();
			sourceControl[1].Stop();
		}else{
			if(activeSourceControl == -1){
				sourceControlProcess		= new int[]{1, -1};
				sourceControl[0].clip				= targetAudio;
				sourceControlVolume[0]			= 0;
				sourceControl[0].Play();
				
				activeSourceControl					= 0;
				// Track40 plays once; every other track loops.
				sourceControl[0].loop				= (BGMTrack != Tracks.Track40);
			}else if(activeSourceControl == 0){
				// The old source fades out only if it is still playing. Otherwise it is marked -1
				// and ClearProcess stops it.
				sourceControlProcess		= new int[]{sourceControl[0].isPlaying? 0 : -1, 1};
				sourceControl[1].clip				= targetAudio;
				sourceControlVolume[1]			= 0;
				sourceControl[1].Play();
				
				activeSourceControl					= 1;
				sourceControl[1].loop				= (BGMTrack != Tracks.Track40);
			}else{
				sourceControlProcess		= new int[]{1, sourceControl[1].isPlaying? 0 : -1};
				sourceControl[0].clip				= targetAudio;
				sourceControlVolume[0]			= 0;
				sourceControl[0].Play();
				
				activeSourceControl					= 0;
				sourceControl[0].loop				= (BGMTrack != Tracks.Track40);
			}
			// Cancels any running fade and silences any source that is not fading in or out.
			ClearProcess();
			StartCoroutine(crossfadeBGM(crossFadeLength));
		}
	}
	public void clearBGM(float fadeLength){
		if(sourceControl.Length == 0)return;
		// When activeSourceControl is 1, or is already -1, the else branch fades source 1.
		if(activeSourceControl == 0){
			sourceControlProcess		= new int[]{sourceControl[0].isPlaying? 0 : -1, -1};
			activeSourceControl					= -1;
		}else{
			sourceControlProcess		= new int[]{-1, sourceControl[1].isPlaying? 0 : -1};
			activeSourceControl					= -1;
		}
		ClearProcess();
		StartCoroutine(crossfadeBGM(fadeLength));
	}
	private IEnumerator crossfadeBGM(float crossFadeLength){
		float	startTime			= Time.realtimeSinceStartup;
		float	endTime				= startTime + crossFadeLength;
		// Volume change per 0.05-second step, so the fade spans about crossFadeLength; for
		// example, 2 seconds gives 40 steps of 0.025. With a length of 0, the end check below
		// passes on the first pass and volumes jump straight to their final values.
		float	volumeSplit			= 1f/(crossFadeLength/0.05f);
		while(true){
			// At the end, volumes are set exactly to 0 or 1, which removes any drift from the
			// steps, and fading-out sources are stopped.
			if(Time.realtimeSinceStartup >= endTime){
				for(int c=0;c<2;c++){
					if(sourceControlProcess[c] == 0){
						sourceControlVolume[c]		= 0;
						sourceControl[c].Stop();
					}else if(sourceControlProcess[c] == 1 ){
						sourceControlVolume[c]		= 1;
					}
				}
				break;
			}
			for(int c=0;c<2;c++){
				if(sourceControlProcess[c] == 0){
					sourceControlVolume[c]		-= volumeSplit;
				}else if(sourceControlProcess[c] == 1 ){
					sourceControlVolume[c]		+= volumeSplit;
				}
			}
			// WaitForSecondsRealtime keeps fades running even while Time.timeScale is zero.
			yield return new WaitForSecondsRealtime(0.05f);
		}
	}
	private void ClearProcess(){
		StopAllCoroutines();
		for(int c=0;c<2;c++){
			if(sourceControlProcess[c] == -1){
				sourceControlVolume[c] = 0;
				sourceControl[c].Stop();
			}
		}
	}
}
