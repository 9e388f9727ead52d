using UnityEngine;

/// <summary>
/// The weapon in hand: its type, its pointer image, its animation and its sounds.
/// </summary>
public class WeaponClass : MonoBehaviour
{
	public enum WEAPON_TYPES
	{
		HAND,
		OBJECT
	}

	public WEAPON_TYPES weaponType;
	public Sprite imagePointer;
	public GameObject model;
	public Animator animator;
	public AudioSource audioSource;
	public AudioClip[] sounds;

	public void SwipeLeft()
	{
		ShowWeapon("SwipeLeft");
	}

	public void SwipeRight()
	{
		ShowWeapon("SwipeRight");
	}

	void ShowWeapon(string animationName)
	{
		model.SetActive(true);
		animator.Play(animationName);
		EmitRandomSound();
	}

	public void HideWeapon()
	{
		model.SetActive(false);
	}

	/// <summary>
	/// Plays one of the weapon's clips; a weapon without clips stays silent.
	/// </summary>
	public void EmitRandomSound()
	{
		if (sounds.Length == 0 || PlayerPrefs.GetInt("SOUND_MUTE", 0) == 1)
		{
			return;
		}
		audioSource.clip = sounds[Random.Range(0, sounds.Length)];
		audioSource.Play();
	}
}
