// Stand-in for the Unity engine: audio (silent). A source plays for its clip's length, or until
// stopped when it loops; clips carry a length.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public sealed class AudioClip : Object
	{
		public float length { get; private set; } = 1f;
		internal AudioClip() { }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		bool playing;
		float startedAt;
		float position;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public float spatialBlend { get; set; }
		public AudioRolloffMode rolloffMode { get; set; }
		public bool bypassEffects { get; set; }
		public bool bypassListenerEffects { get; set; }
		public bool bypassReverbZones { get; set; }
		// The playback position; audio runs on the unscaled clock.
		public float time
		{
			get { return this.playing ? Time.unscaledTime - this.startedAt : this.position; }
			set { if (this.playing) { this.startedAt = Time.unscaledTime - value; } else { this.position = value; } }
		}
		public bool isPlaying
		{
			get { return this.playing && this.clip != null && (this.loop || Time.unscaledTime - this.startedAt < this.clip.length); }
		}
		public void Play() { this.playing = true; this.startedAt = Time.unscaledTime - this.position; this.position = 0f; }
		public void Stop() { this.playing = false; this.position = 0f; }
		/// <summary>
		/// Does nothing in this stub, unlike Unity, which plays the clip once at the given volume
		/// scale alongside whatever the source is playing.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		/// <summary>
		/// Silent here, unlike Unity, which plays the clip from a temporary object at that point.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
