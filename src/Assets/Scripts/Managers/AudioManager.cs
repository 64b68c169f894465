using UnityEngine;

public class AudioManager : Manager {
	private static AudioManager instance;
	public static AudioManager Instance {
		get { return GetInstance<AudioManager>(ref instance); }
		private set {}
	}

	public float musicVolume = 1;
	public float sfxVolume = 1;

	protected override void Init() {}
}
