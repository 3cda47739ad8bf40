using UnityEngine;

/// <summary>
/// Sound effects, silent while the sound option is off (SfxOn, from the "SoundOn" pref).
/// </summary>
public static class AudioUtils {
	
	public static bool SfxOn = true;
	
	public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
		if (SfxOn && clip) {
			AudioSource.PlayClipAtPoint(clip, position);
		}
	}
	
	public static void PlayClipAtPointWithPitchAndVolume(AudioClip clip, Vector3 position, float pitch, float volume) {
		if (SfxOn && clip) {
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.pitch = pitch;
			source.volume = volume;
			source.Play();
			Object.Destroy(go, clip.length / Mathf.Abs(pitch));
		}
	}
	
	/// <summary>
	/// Plays over whatever the source is playing.
	/// </summary>
	public static void PlaySoundClip(AudioSource source, AudioClip clip) {
		if (SfxOn && clip) {
			source.PlayOneShot(clip);
		}
	}
	
	/// <summary>
	/// Loops the clip on the source; a call while it loops leaves it running.
	/// </summary>
	public static void PlayLoopingSound(AudioSource source, AudioClip clip) {
		if (SfxOn && clip && !(source.isPlaying && source.clip == clip)) {
			source.clip = clip;
			source.loop = true;
			source.Play();
		}
	}
	
	/// <summary>
	/// Stops the source if it loops this clip.
	/// </summary>
	public static void StopLoopingSound(AudioSource source, AudioClip clip) {
		if (source.clip == clip) {
			source.Stop();
			source.loop = false;
		}
	}
}
