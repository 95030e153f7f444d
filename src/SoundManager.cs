using UnityEngine;

/// <summary>
/// Keeps the music and sound-effect switches. True means the channel is off, as the options
/// checkboxes show it; both are saved so they hold at the next launch.
/// </summary>
internal sealed class SoundManager : MonoBehaviour
{
	private static SoundManager instance;

	[SerializeField]
	private AudioSource music;

	internal static SoundManager Instance
	{
		get
		{
			if (instance != null)
				return instance;
			
			instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
			
			if (instance != null)
				return instance;
			
			GameObject singletonObject = new GameObject("SoundManager");
			instance = singletonObject.AddComponent<SoundManager>();
			
			return instance;
		}
	}

	internal AudioSource Music
	{
		get { return music; }
		set { music = value; }
	}

	private void Start()
	{
		SetMusicVolume(IsMusicOff());
	}

	internal bool IsMusicOff()
	{
		return PlayerPrefs.GetInt("MusicOff", 0) == 1;
	}

	internal bool IsSoundFxOff()
	{
		return PlayerPrefs.GetInt("SoundFxOff", 0) == 1;
	}

	internal void SetMusicVolume(bool isOff)
	{
		PlayerPrefs.SetInt("MusicOff", isOff ? 1 : 0);
		
		// Sound effects are silenced by their callers, which ask IsSoundFxOff before each sound;
		// only the music is muted here.
		if (Music != null)
			Music.mute = isOff;
	}

	internal void SetSoundFxVolume(bool isOff)
	{
		PlayerPrefs.SetInt("SoundFxOff", isOff ? 1 : 0);
	}
}
