using UnityEngine;

/// <summary>
/// Plays the sound effects from Resources/Sounds and keeps the mute settings: MUSIC_MUTE and
/// SOUND_MUTE store 1 for muted.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public AudioSource musicSource;

	void Start()
	{
		ApplyMusicMute();
	}

	/// <summary>
	/// Plays nothing while sound effects are muted or when the clip is missing.
	/// </summary>
	public static void PlaySound(string soundName)
	{
		if (PlayerPrefs.GetInt("SOUND_MUTE", 0) == 1)
		{
			return;
		}

		AudioClip clip = Resources.Load<AudioClip>("Sounds/" + soundName);
		if (clip != null)
		{
			AudioSource.PlayClipAtPoint(clip, Vector3.zero);
		}
	}

	public void ToogleMusicMute()
	{
		PlayerPrefs.SetInt("MUSIC_MUTE", PlayerPrefs.GetInt("MUSIC_MUTE", 0) == 1 ? 0 : 1);
		ApplyMusicMute();
	}

	public void ToogleSoundFxsMute()
	{
		PlayerPrefs.SetInt("SOUND_MUTE", PlayerPrefs.GetInt("SOUND_MUTE", 0) == 1 ? 0 : 1);
	}

	void ApplyMusicMute()
	{
		musicSource.mute = PlayerPrefs.GetInt("MUSIC_MUTE", 0) == 1;
	}
}
