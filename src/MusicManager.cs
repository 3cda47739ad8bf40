using System.Collections;
using UnityEngine;

/// <summary>
/// The scene's music, silent while the music option is off (MusicOn, from the "MusicOn" pref).
/// The fades run on real time, as the game is paused during some of them; start them by name.
/// </summary>
public class MusicManager : MonoBehaviour {
	
	public static bool MusicOn = true;
	
	public AudioSource music;
	public float fadeTime = 1f;
	/// <summary>
	/// The music's volume over the pause menu.
	/// </summary>
	public float pauseVolume = 0.3f;
	
	public void StartMusic() {
		if (MusicOn) {
			music.loop = true;
			music.volume = 1f;
			music.Play();
		}
	}
	
	public void StopMusic() {
		music.Stop();
	}
	
	/// <summary>
	/// Brings the music back to full volume: from where it is (fromCurrentVolume, after a pause)
	/// or from silence.
	/// </summary>
	IEnumerator FadeGameplayMusic(bool fromCurrentVolume) {
		if (!MusicOn) {
			yield break;
		}
		if (!fromCurrentVolume || !music.isPlaying) {
			music.volume = 0f;
			music.loop = true;
			music.Play();
		}
		float from = music.volume;
		float start = Time.realtimeSinceStartup;
		while (music.volume < 1f) {
			music.volume = Mathf.Lerp(from, 1f, (Time.realtimeSinceStartup - start) / fadeTime);
			yield return null;
		}
	}
	
	/// <summary>
	/// Turns the music down while the game is paused.
	/// </summary>
	IEnumerator FadePauseMusic() {
		float from = music.volume;
		float start = Time.realtimeSinceStartup;
		while (music.volume > pauseVolume) {
			music.volume = Mathf.Lerp(from, pauseVolume, (Time.realtimeSinceStartup - start) / fadeTime);
			yield return null;
		}
	}
}
