/*
 * Plays interface sound effects through a small pool of 2D audio sources. Initialize must run once
 * before Play: it loads one clip for every enum value except None into the shared sounds table and
 * builds the sources under the given root, taking volume and mute from the user config. Play then
 * hands each request to the next source in turn, wrapping around.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISound {
	public enum Clips{
		None = 0,
		MainButton = 1,
		SubButton = 2,
		MenuButton = 3,
		TabButton = 4,
		ListButton = 5,
		SlotButton = 6,
		EquipButton = 10,
		UnequipButton = 11,
		RewardBeru = 20,
		Craft = 30,
		Upgrade = 31,
		GetBeru = 35,
		QuestComplete = 40,
		OverdriveStart = 50,
		BossDead = 55,
		Notice = 100
	};
	/// <summary>
	/// Filled only by Initialize; Dictionary.Add throws on a repeated key, so a second Initialize
	/// call fails here. Clips.None has no entry, so Play(None) throws KeyNotFoundException.
	/// </summary>
	public static Dictionary<UISound.Clips ,AudioClip> sounds = new Dictionary<UISound.Clips, AudioClip>();

    private static readonly int audioSourceTotal = 4;
	/// <summary>
	/// Index of the source the next Play uses; it cycles 0, 1, 2, 3, 0 so consecutive sounds are
	/// spread over the pool.
	/// </summary>
	private static int audioSourceCurrent = 0;
	public static AudioSource[] audioSources;

	public static void Initialize(GameObject root){
		// The enum name is appended to the path, so MainButton loads Sound/SFX/sfxUI_MainButton
		// from Resources; a missing asset yields a null clip rather than an exception.
		sounds.Add (UISound.Clips.MainButton, Resources.Load<AudioClip> ("Sound/SFX/sfxUI_" + UISound.Clips.MainButton));
		sounds.Add (UISound.Clips.SubButton, Resources.Load<AudioClip> ("Sound/SFX/sfxUI_" + UISound.Clips.SubButton));
		sounds.Add (UISound.Clips.MenuButton, Resources.Load<AudioClip> ("Sound/SFX/sfxUI_" + UISound.Clips.MenuButton));
		sounds.Add (UISound.Clips.TabButton, Resources.Load<AudioClip> ("Sound/SFX/sfxUI_" + UISound.Clips.TabButton));
		sounds.Add (UISound.Clips.ListButton, Resources.Load<AudioClip> ("Sound/SFX/sfxUI_" + UISound.Clips.ListButton));
		sounds.Add (UISound.Clips.SlotButton, Resources.Load<AudioClip> ("Sound/SFX/sfxUI_" + UISound.Clips.SlotButton));

		sounds.Add (UISound.Clips.EquipButton, Resources.Load<AudioClip> ("Sound/SFX/sfxUI_" + UISound.Clips.EquipButton));
		sounds.Add (UISound.Clips.UnequipButton, Resources.Load<AudioClip> ("Sound/SFX/sfxUI_" + UISound.Clips.UnequipButton));

		sounds.Add (UISound.Clips.RewardBeru, Resources.Load<AudioClip> ("Sound/SFX/sfxUI_" + UISound.Clips.RewardBeru));

		sounds.Add (UISound.Clips.Craft, Resources.Load<AudioClip> ("Sound/SFX/sfxUI_" + UISound.Clips.Craft));
		sounds.Add (UISound.Clips.Upgrade, Resources.Load<AudioClip> ("Sound/SFX/sfxUI_" + UISound.Clips.Upgrade));
		sounds.Add (UISound.Clips.GetBeru, Resources.Load<AudioClip> ("Sound/SFX/sfxUI_" + UISound.Clips.GetBeru));

		sounds.Add (UISound.Clips.QuestComplete, Resources.Load<AudioClip> ("Sound/SFX/sfxUI_" + UISound.Clips.QuestComplete));
		sounds.Add (UISound.Clips.OverdriveStart, Resources.Load<AudioClip> ("Sound/SFX/sfxUI_" + UISound.Clips.OverdriveStart));
		sounds.Add (UISound.Clips.BossDead, Resources.Load<AudioClip> ("Sound/SFX/sfxUI_" + UISound.Clips.BossDead));

		sounds.Add (UISound.Clips.Notice, Resources.Load<AudioClip> ("Sound/SFX/sfxUI_" + UISound.Clips.Notice));

		audioSources = new AudioSource[audioSourceTotal];
		for (int i = 0; i < audioSourceTotal; i++){
			GameObject a = new GameObject("UIsfx"+i);
			a.transform.SetParent(root.transform);
			a.transform.localPosition = Vector3.zero;
			audioSources[i] = a.AddComponent<AudioSource>();
			audioSources[i].bypassEffects = true;
			audioSources[i].bypassListenerEffects = true;
			audioSources[i].bypassReverbZones = true;
			audioSources[i].volume = Config.userConfig.sfxVolume;
			audioSources[i].mute = !Config.userConfig.sfxEnabled;
			// A spatial blend of 0 makes the source fully 2D, so the root's position does not
			// change loudness.
			audioSources[i].spatialBlend = 0;
		}
	}
	public static void Play(UISound.Clips sfxClip){
		// While effects are disabled the sound is skipped and the source index does not advance.
		if(Config.userConfig.sfxEnabled){
			audioSources[audioSourceCurrent].PlayOneShot(sounds[sfxClip], Config.userConfig.sfxVolume);
			audioSourceCurrent ++;
			if(audioSourceCurrent >= audioSourceTotal){ audioSourceCurrent = 0; }
		}
	}
}
