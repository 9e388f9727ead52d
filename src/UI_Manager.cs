/*
 * Controls the in-game HUD and its overlay panels. Start draws the counters, hides every overlay
 * and starts the tutorial. Later updates read SlapController's mode, weapon type, counts and
 * knock-out values to redraw texts and bars. Opening the shop or back menu sets
 * SlapController.CAN_PLAY false and closing them sets it true; most openers call HideAll first so
 * one overlay shows at a time. GoToMenuCoroutine saves scores and user data before loading the
 * menu scene.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UI_Manager : MonoBehaviour
{
	
	public static UI_Manager _main = null;
	
	//UI Elements for knock out bars
	public Text text_weaponType;
	public Text text_globalSlaps;
	public Text text_slapsPerSecond;
	public Text text_numSlaps_Hate;
	public Text text_numSlaps_Love;
	public Image knockOutMeter_Love;
	public Image knockOutMeter_Hate;
	public Image knockOutMeter_OnlineMe;
	public Image knockOutMeter_OnlineEnemy;
	public Image globalBar_weaponIcon;
	public Sprite icon_Love;
	public Sprite icon_Hate;
	public Sprite sprite_Love;
	public Sprite sprite_Hate;
	public NativeShare sharer;

	//UI Panels
	public GameObject panel_IntroFx;
	public GameObject panel_Screenshot;
	public MenuTutorial panel_Tutorial;
	public PanelRewardResult panel_RewardResult;
	public PanelBackMenu panelBackMenu;
	public GameObject panel_GoMenu;
	public Text text_GoMenu_Hate;
	public Text text_GoMenu_Love;
	public PanelShop panel_Shop;
	public PanelCustomItems panel_CustomItems;
	public GameObject panel_NoGems;

	/// <summary>
	/// Set by ShowKnockOutSafePanel; cleared on start, by ContinueGame and by
	/// HideKnockOutSafePanel.
	/// </summary>
	public static bool isOnEndScreen = false;

	//knockOut Land Vars
	public KnockOutSafeController knockOutSafeController;
	public GameObject knockOutAnimation;

	//Congrats on the knock out!
	public Text[] text_Congrats;
	public Text[] text_EarnedGems;

	//Camera Buttons
	public GameObject bScreenShot,bRecordGif;
	public GameObject bREC;

	//Slapping panels
	public GameObject panelSingleMode;
	public GameObject panelOnlineMode;
	public Text onlineTimerText;
	public Text onlineTimeDownText;
	public Text onlineCoinsCounter;

	// Hide && Show In - game Buttons
	public Animator ButtonsToHideShowOnSlap;

	//Ad reward vars
	public static string videoWhatToDouble;
	public static bool gemWasDoubled;

	/// <summary>
	/// Flipped by ToogleRecordOptions; only the screenshot button follows it.
	/// </summary>
	private bool recOptionsDisplayed = false;

	public int lastOrientationWidth;

	/// <summary>
	/// Counters are drawn before HideAll, the tutorial then decides whether to show, and
	/// NUM_MATCHES grows by one per game scene start.
	/// </summary>
	void Start()
	{
		_main = this;
		
		isOnEndScreen = false;

		UpdateWeaponType ();
		UpdateSlapsCount ();
		UpdateGlobalSlapsCount ();
		HideAll ();
		text_numSlaps_Hate.text = "0";
		text_numSlaps_Love.text = "0";

		panel_Tutorial.InitializeTutorial ();

		PlayerPrefsManager.IncrementPlayerPrefsValue ("NUM_MATCHES", 1);

		ShowSlapButtons ();


		if(panel_IntroFx!=null) panel_IntroFx.SetActive(true);

	}

	public void OpenUIForGameMode()
	{
		if (SlapController.gameMode == SlapController.GameModes.Single)
		{
			panelSingleMode.SetActive(true);
			panelOnlineMode.SetActive(false);
		} 
		else
		{
			panelSingleMode.SetActive(false);
			panelOnlineMode.SetActive(true);
		}
	}

	public void HideUIGame()
	{
		panelSingleMode.SetActive(false);
		panelOnlineMode.SetActive(false);
	}

	/// <summary>
	/// Sets the flag the menu reads to open the arenas panel, then leaves exactly as GoToMenu does.
	/// </summary>
	public void GoToMenuAtOnlineGamePanel()
	{
		MenuUIController.forceOpenOnlineGamePanel = true;

		StopCoroutine ("GoToMenuCoroutine");
		StartCoroutine ("GoToMenuCoroutine");
	}

	public void GoToMenu()
	{
		StopCoroutine ("GoToMenuCoroutine");
		StartCoroutine ("GoToMenuCoroutine");
	}


	/// <summary>
	/// The camera stops first, then frames are waited around a garbage collection and a final
	/// slaps-count update. The stored best becomes the highest of the old best, num_Hates and
	/// num_Loves. For example, with best 50, hates 70 and loves 60, 70 is stored and loves no
	/// longer qualifies. All data is saved and PlayerPrefs flushed before leaderboards report;
	/// online matches disconnect before the scene changes.
	/// </summary>
	public IEnumerator GoToMenuCoroutine()
	{
		if (SlapController._main.isCameraRunning)
		{
			SlapController._main.StopCamera ();
		}

		yield return new WaitForEndOfFrame ();
		GC.Collect();
		SlapController._main.TryToUpdateSlapsCount ();
		yield return new WaitForEndOfFrame ();

		int bestScore = PlayerPrefsManager.TryGetPlayerPrefabInt("BEST_SCORE");
		if (SlapController.num_Hates > bestScore)
		{
			PlayerPrefs.SetInt("BEST_SCORE", SlapController.num_Hates);
			bestScore = SlapController.num_Hates;
		}

		if (SlapController.num_Loves > bestScore)
		{
			PlayerPrefs.SetInt("BEST_SCORE", SlapController.num_Loves);
		}


		AchievementsManager.SaveAchievementsOnLocal();
		Characters.UpdateSelectedCharacter (SlapController.numGlobal_Hates, SlapController.numGlobal_Loves);


		UserManager.SaveUserLocalData ();

		PlayerPrefs.Save ();

		LeadboardsManager.ReportAllLeadboards ();

		if (SlapController.gameMode == SlapController.GameModes.Online)
		{
			PhotonServerController.DisconnectFromServer();
		}

		SceneLoader.LoadScene ("Menu");
	}

	/// <summary>
	/// Deactivates the overlays only; the game-mode panels and panel_IntroFx keep their state.
	/// </summary>
	public void HideAll()

	{

		panel_RewardResult.gameObject.SetActive (false);
		panel_Shop.gameObject.SetActive(false);
		panel_Screenshot.SetActive(false);
		panel_GoMenu.SetActive (false);

		knockOutSafeController.gameObject.SetActive(false);
		knockOutAnimation.SetActive (false);
		panel_CustomItems.gameObject.SetActive (false);
		panel_NoGems.SetActive (false);
	}
	
	public void UpdateWeaponType()
	{
		if (SlapController.weaponType == SlapController.WEAPON_TYPES.HATE)
		{
			globalBar_weaponIcon.sprite = icon_Hate;
			text_numSlaps_Hate.gameObject.SetActive(true);
			text_numSlaps_Love.gameObject.SetActive(false);
		}
		else
		{
			globalBar_weaponIcon.sprite = icon_Love;
			text_numSlaps_Hate.gameObject.SetActive(false);
			text_numSlaps_Love.gameObject.SetActive(true);
		}
		UpdateSlapsCount();
	}
	
	/// <summary>
	/// Fill is the knock-out value divided by knockOutObjective, and the inactive weapon's bar is
	/// emptied; Image clamps fillAmount to 0..1. Online mode leaves both bars unchanged.
	/// </summary>
	public void UpdateKnockOutMeterBar()
	{
		if(SlapController.gameMode == SlapController.GameModes.Single)
		{
			if (SlapController.weaponType == SlapController.WEAPON_TYPES.HATE)
			{
				knockOutMeter_Hate.fillAmount = SlapController.knockOutHate_value/SlapController.knockOutObjective;
				knockOutMeter_Love.fillAmount = 0;
			}
			else
			{
				knockOutMeter_Hate.fillAmount = 0;
				knockOutMeter_Love.fillAmount = SlapController.knockOutLove_value/SlapController.knockOutObjective;
			}
		}
		else
		{
		}
	}
	
	/// <summary>
	/// Online mode shows hates plus loves in one counter. Single mode updates only the active
	/// weapon's text, since UpdateWeaponType hides the other, and then the global count.
	/// </summary>
	public void UpdateSlapsCount()
	{
		if (SlapController.gameMode == SlapController.GameModes.Online)
		{
			onlineCoinsCounter.text = Utils.GetIntFormated(SlapController.num_Hates+SlapController.num_Loves);
		}
		else
		{
			if (SlapController.weaponType == SlapController.WEAPON_TYPES.HATE)
			{
				text_numSlaps_Hate.text = Utils.GetIntFormated(SlapController.num_Hates);
			} 
			else 
			{
				text_numSlaps_Love.text = Utils.GetIntFormated(SlapController.num_Loves);
			}

			UpdateGlobalSlapsCount();
		}

	}
	
	/// <summary>
	/// With bouceIfNeeded and a changed value, the text object is switched off and on, replaying
	/// whatever runs when it is enabled. An unchanged value skips this.
	/// </summary>
	public void UpdateGlobalSlapsCount(bool bouceIfNeeded = false)
	{

		string text = Utils.GetIntFormated (SlapController.numGlobal_Hates);
		if (SlapController.weaponType == SlapController.WEAPON_TYPES.LOVE)
		{
			text = Utils.GetIntFormated (SlapController.numGlobal_Loves);
		}

		if (bouceIfNeeded && text_globalSlaps.text!=text)
		{
			text_globalSlaps.gameObject.SetActive(false);
			text_globalSlaps.gameObject.SetActive(true);
		}

		text_globalSlaps.text = text;
		
	}
	
	public void UpdateSlapsPerSecond(int slaps)
	{
		text_slapsPerSecond.text = slaps+"/sec";
	}
	
	public void OpenScreenShotShare()
	{
		HideAll ();
		panel_Screenshot.SetActive (true);
	}
	
	public void CloseScreenShotShare()
	{
		HideAll ();
		panel_Screenshot.SetActive (false);
	}

	//CUSTOM ITEMS
	public void ShowPanelCustomItems()
	{
		panel_CustomItems.Initialize ();
		panel_CustomItems.gameObject.SetActive (true);
	}

	public void ClosePanelCustomItems()
	{
		if (panel_CustomItems.gameObject.activeSelf)
		{
			panel_CustomItems.ClosePanel ();
		}
	}

	/// <summary>
	/// Pauses play; the two store openers differ only in the flags passed to OpenShop.
	/// </summary>
	public void ShowStore()
	{
		SlapController.CAN_PLAY = false;

		HideAll ();
		panel_Shop.OpenShop (true, false);
		panel_Shop.gameObject.SetActive (true);
	}

	public void ShowStoreBackgrounds()
	{

		SlapController.CAN_PLAY = false;
		
		HideAll ();
		panel_Shop.OpenShop (false, true);
		panel_Shop.gameObject.SetActive (true);

	}

	public void CloseStore()
	{
		SlapController.CAN_PLAY = true;
		
		panel_Shop.CloseShop ();

		HideAll ();

		AudioManager.PlaySound ("Effects/Selection_1");
	}
	
	public void OpenPanelNoGems()
	{
		panel_NoGems.SetActive (true);
	}
	
	public void ClosePanelNoGems()
	{
		panel_NoGems.SetActive (false);
	}

	/// <summary>
	/// Pauses play and pre-caches an interstitial while the back menu shows this match's hate and
	/// love counts.
	/// </summary>
	public void ShowGoMenu()
	{
		HideAll ();
		panelBackMenu.Initialize ();
		panel_GoMenu.SetActive (true);
		text_GoMenu_Hate.text = Utils.GetIntFormated(SlapController.num_Hates);
		text_GoMenu_Love.text =  Utils.GetIntFormated(SlapController.num_Loves);
		
		AudioManager.PlaySound ("Effects/Selection_1");
		
		SlapController.CAN_PLAY = false;
		AdsManager.ChartboostCacheInterstitial ();
	}
	
	public void HideGoMenu()
	{
		HideAll ();
		panel_GoMenu.SetActive (false);
		AudioManager.PlaySound ("Effects/Selection_1");
		SlapController.CAN_PLAY = true;
	}
	
	/// <summary>
	/// The ad is requested with VIDEO_REWARDS.NONE; which score to double is read later from
	/// videoWhatToDouble.
	/// </summary>
	public void ReclaimDoubleScoreWithVideo(string whatToDouble)
	{
		videoWhatToDouble = whatToDouble;
		AdsManager.ShowRewardedVideoAd (AdsManager.VIDEO_REWARDS.NONE);
		AudioManager.PlaySound ("Effects/Selection_1");
	}
	
	/// <summary>
	/// Returns from the end screen to the mode's HUD, resumes SlapController and restores free
	/// orientation.
	/// </summary>
	public void ContinueGame()
	{
		HideAll ();
		OpenUIForGameMode ();
		isOnEndScreen = false;
		SlapController._main.ContinueGameFromEndScreen ();
		Utils.RestartFreeOrientation ();
		AudioManager.PlaySound ("Effects/Selection_1");
	}
	
	
	/// <summary>
	/// The knock-out panel appears 3.75 seconds after the animation starts. CancelInvoke first
	/// keeps repeated calls from stacking several delayed openings.
	/// </summary>
	public void ShowKnockOutSafePanel()
	{
		isOnEndScreen = true;
		HideAll ();
		HideUIGame ();
		knockOutAnimation.SetActive (true);
		CancelInvoke ("ShowKnockOutSafePanelDelay");
		Invoke ("ShowKnockOutSafePanelDelay", 3.75f);
	}
	private void ShowKnockOutSafePanelDelay()
	{
		knockOutSafeController.gameObject.SetActive(true);
	}
	
	public void HideKnockOutSafePanel()
	{
		isOnEndScreen = false;
		knockOutSafeController.gameObject.SetActive(false);
		// Both knock-out values return to 0 so the meters start empty when play resumes.
		SlapController.knockOutHate_value = 0;
		SlapController.knockOutLove_value = 0;
		OpenUIForGameMode ();
		SlapController._main.ContinueGameFromEndScreen ();
		AudioManager.PlaySound ("Effects/Selection_1");
	}
	
	/// <summary>
	/// Needs both a character and a live SlapController. The text depends on weapon type and ends
	/// with a hashtag of the name with spaces removed. Each call grants 100 hate and 100 love,
	/// emits particles and counts toward SHARE_KNOCKOUT in achievements and stored counters.
	/// </summary>
	public void ShareKnockOut()
	{
		if (SlapController.characterIn == null || SlapController._main == null)
		{
			return;
		}
	

		string textToShare = string.Empty; 
		if (SlapController.weaponType ==  SlapController.WEAPON_TYPES.HATE)
		{
			textToShare = "I just KO'd "+ SlapController.characterIn.name+" with a " + SlapController._main.weaponInName + ". Why not join me at playgame.example #slapmyapp #"+ SlapController.characterIn.name.Replace(" ","");
		}
		else
		{
			textToShare = "I just gave "+ SlapController.characterIn.name+" a "+ SlapController._main.weaponInName + ". Why not join me at playgame.example #slapmyapp #"+ SlapController.characterIn.name.Replace(" ","");
		}

		sharer.Share(textToShare, Application.persistentDataPath+"/screenKO.png", "", "", SlapController._main.screenshotKnockOutTexture);
		Debug.Log ("Sharing: " + textToShare);


		UserManager.AddCurrency (100, UserManager.Currencies.Hate, true);
		UserManager.AddCurrency (100, UserManager.Currencies.Love, true);

		UIParticlesManager._main.EmitParticles (sprite_Love, 10);
		UIParticlesManager._main.EmitParticles (sprite_Hate, 10);

		AchievementsManager.IncrementAchievementValue("SHARE_KNOCKOUT", 1, false);
		PlayerPrefsManager.IncrementPlayerPrefsValue ("SHARE_KNOCKOUT", 1);

		UpdateSlapsCount ();
		AdsManager.RequestChartboostBanner ();
	}
	
	public void ToogleRecordOptions()
	{
		recOptionsDisplayed = !recOptionsDisplayed;
		bScreenShot.SetActive (recOptionsDisplayed);
	}
	
	public void HideRecordOptions()
	{
		bScreenShot.SetActive (false);
	}

	//UI Buttons for slap actions
	public void HideSlapButtons()
	{
		ButtonsToHideShowOnSlap.Play ("InGame_Buttons_Hide");
		CancelInvoke ("ShowSlapButtons");
		Invoke ("ShowSlapButtons", 1f);

		ClosePanelCustomItems ();
	}

	private void ShowSlapButtons()
	{
		ButtonsToHideShowOnSlap.Play ("InGame_Buttons_Show");
	}

	void Update()
	{
		// Opens the back menu on Escape unless it is already open, so repeated presses don't
		// reinitialize it.
		if (Input.GetKeyDown(KeyCode.Escape) && !panel_GoMenu.activeSelf)
		{
			ShowGoMenu();
		}	
	}
	
}
