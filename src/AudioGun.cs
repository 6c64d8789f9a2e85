/*
 * Plays one-shot clips at a given volume and pitch through the AudioSource of the last AudioGun to
 * run Awake.
 */
using UnityEngine;
public class AudioGun : MonoBehaviour {
	public static AudioGun Instance;
	public AudioClip acButton;
	public AudioSource audioSource;

	void Awake() {
		Instance = this;
	}

	public static void Shoot(AudioClip clip, float volume, float pitch) {
		Instance.audioSource.pitch = pitch;
		Instance.audioSource.PlayOneShot(clip, volume);
	}
}
