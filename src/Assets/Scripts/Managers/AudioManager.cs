/*
 * A manager found or created on demand. PlaySound plays the first clip of that name once on the
 * required AudioSource, at volume times sfxVolume (volume 0.5 with sfxVolume 0.8 plays at 0.4),
 * and warns when no clip matches.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioManager : Manager {
	private static AudioManager instance;
	public static AudioManager Instance {
		get { return GetInstance<AudioManager>(ref instance); }
		private set {}
	}

	public float musicVolume = 1;
	public float sfxVolume = 1;
	public AudioClip[] clips = new AudioClip[0];

	protected override void Init() {}

	public void PlaySound(string name, float volume = 1, params bool[] options) {
		foreach (AudioClip clip in clips) {
			if (clip.name == name) {
				GetComponent<AudioSource>().PlayOneShot(clip, volume * sfxVolume);
				return;
			}
		}
		Debug.LogWarning("No sound named " + name);
	}
}
