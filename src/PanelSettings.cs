/*
 * Shows and changes the music, sound-effect and notification settings kept in player prefs. Each
 * toggle action changes its setting and then calls InitializePanel, which redraws all three toggle
 * sprites from the stored values. Start first copies the device's notification state into
 * NOTIFICATIONS_ENABLED. RestartTutorial clears the tutorial keys and reloads the Menu scene.
 */
using UnityEngine;
using UnityEngine.UI;


public class PanelSettings : MonoBehaviour {

	public GameObject panel;

	public Sprite toogle_On;
	public Sprite toogle_Off;
	
	public Image bToogle_Music;
	public Image bToogle_SoundFX;
	public Image bToogle_Notifications;

	public AudioManager _audioManager;
	
	public Image icon_coins_inviteFb;

	// Use this for initialization
	void Start () {
		// This overwrites whatever ToogleNotifications stored earlier with the state
		// NotificationsManager reports now.
		CheckNotificationsEnabled();
	}
	
	void CheckNotificationsEnabled()
	{
		if(NotificationsManager.IsNotificationsEnabled())
		{
			PlayerPrefsManager.SetPlayerPrefabInt("NOTIFICATIONS_ENABLED", 1);
		}
		else
		{
			PlayerPrefsManager.SetPlayerPrefabInt("NOTIFICATIONS_ENABLED", 0);
		}
	}

	/// <summary>
	/// Initializes the panel checking sound preferences.
	/// </summary>
	public void InitializePanel()
	{
		// For the mute keys, 1 means muted and shows the Off sprite, and any other value shows On.
		// The notification key works the other way: only 1 shows On.
		if(PlayerPrefsManager.TryGetPlayerPrefabInt("MUSIC_MUTE") == 1)
			bToogle_Music.sprite = toogle_Off;
		else
			bToogle_Music.sprite = toogle_On;

		if(PlayerPrefsManager.TryGetPlayerPrefabInt("SOUND_MUTE") == 1)
			bToogle_SoundFX.sprite = toogle_Off;
		else
			bToogle_SoundFX.sprite = toogle_On;


		if(PlayerPrefsManager.TryGetPlayerPrefabInt("NOTIFICATIONS_ENABLED") == 1)
			bToogle_Notifications.sprite = toogle_On;
		else
			bToogle_Notifications.sprite = toogle_Off;

		// From Player Prefs
		if(PlayerPrefs.HasKey("RewardInvite"))
		{
			// Destroy removes only the Image component, not its GameObject.
			if(icon_coins_inviteFb!=null)
				Destroy(icon_coins_inviteFb);
		}
	}

	public void ToogleMusic()
	{

		AudioManager.PlaySound("Effects/Selection_1");

		_audioManager.ToogleMusicMute();

		InitializePanel();
	}
	
	public void ToogleSoundFxs()
	{
		_audioManager.ToogleSoundFxsMute();
		AudioManager.PlaySound("Effects/Selection_1");

		InitializePanel();
	}

	public void ToogleNotifications()
	{
		AudioManager.PlaySound("Effects/Selection_1");

		// Flips 1 to 0; any other stored value becomes 1.
		if(PlayerPrefsManager.TryGetPlayerPrefabInt("NOTIFICATIONS_ENABLED") == 1)			
			PlayerPrefsManager.SetPlayerPrefabInt("NOTIFICATIONS_ENABLED", 0);
		else
			PlayerPrefsManager.SetPlayerPrefabInt("NOTIFICATIONS_ENABLED", 1);
		
		// The value is read back so the notification services follow the new setting.
		if(PlayerPrefsManager.TryGetPlayerPrefabInt("NOTIFICATIONS_ENABLED") == 1)
		{
			NotificationsManager.InitializePushNotifications();
			NotificationsManager.InitializeNotificationServices();
		}
		else
		{
			NotificationsManager.DisableNotifications();
		}
		

		InitializePanel();
	}

	public void RestartTutorial()
	{
		// The three tutorial keys are removed before Menu loads, so any check there finds them
		// unset.
		PlayerPrefs.DeleteKey("MenuTutorial");
		PlayerPrefs.DeleteKey("InGameTutorial");
		PlayerPrefs.DeleteKey("ShopTutorial");

		SceneLoader.LoadScene("Menu");
	}
}
