/*
 * Registers itself as the shared instance and adds an AudioSource at start; PlayIdleSound then
 * loops a given clip on it.
 */
using UnityEngine;

public class CharacterClass : MonoBehaviour 
{
	public AudioSource audioIdle;

	public static CharacterClass _main;

	void Start () 
	{
		_main = this;

		gameObject.AddComponent<AudioSource> ();
		audioIdle = GetComponent<AudioSource> ();
	}

	public void PlayIdleSound (AudioClip clip)
	{
		if (audioIdle != null && clip != null)
		{
			audioIdle.clip = clip;
			audioIdle.loop = true;
			audioIdle.Play ();
		}
	}
}
