using UnityEngine;

/// <summary>
/// The old lady's voice, silent while the voice option is off (VfxOn, from the "VoiceFxOn" pref).
/// </summary>
public static class VoiceManager {
	
	public static bool VfxOn = true;
	
	/// <summary>
	/// A new line cuts off the one she is saying.
	/// </summary>
	public static void PlayLadyVoice(AudioSource source, AudioClip clip) {
		if (VfxOn && clip) {
			source.clip = clip;
			source.loop = false;
			source.Play();
		}
	}
	
	/// <summary>
	/// A taunt plays over the source's own sounds.
	/// </summary>
	public static void PlayLadyTaunt(AudioSource source, AudioClip clip) {
		if (VfxOn && clip) {
			source.PlayOneShot(clip);
		}
	}
}
