/*
 * Drives the main menu scene. On start it checks for a logged-in user, decides whether to request
 * a banner ad, sets up achievements, analytics and notifications, posts currencies to the server
 * and redraws the profile texts. A coroutine then picks one front panel in a fixed order: level-up
 * reward, then (online only) hourly and daily rewards and news, then either the arenas panel or
 * home with a one-time gems or invite offer. Button handlers read the selected character from
 * static fields to download its bundle, start a single or online match, toggle favourites, share
 * it or open web pages.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
	public static MenuController _main;
	
	public MenuUIController menuUIController;
	public SocialManager socialManager;
	
	/// <summary>
	/// Used by TapOnCharacterForDownloadOrPlay and DownloadCharacterBundle; it is separate from
	/// SlapController.characterIn, which the play, favourite and share handlers read.
	/// </summary>
	public static Characters.Character characterIn;
	
	public Image bFavourite;
	
	/// <summary>
	/// Index 0 is shown for a favourite character and index 1 otherwise, so the array needs at
	/// least two sprites.
	/// </summary>
	public Sprite[] bFavourites;
	
	public PanelNews panelNews;
	public PanelDailyReward _PanelDailyReward;
	public PanelHoursReward _PanelHoursReward;
	public PanelLevelUp panelLevelUp;
	
	public AchievementsManager achievementsManager;
	
	public GameObject panelFreeGemsOnce;
	public GameObject panelFreeGemsInviteFBFriends;

	public Animator animatorLeadboards;

	/// <summary>
	/// Static, so it stays false for the rest of the process after the first menu Start, and later
	/// menu loads take the direct banner path.
	/// </summary>
	public static bool firstOpenLaunch = true; //one time ads control...

	public static bool frontPanelDisplayed = false;

	public NativeShare sharer;

	//UI Components Game Profile
	public Text home_text_id;
	public Text home_text_deviceId;
	public Text home_text_hate;
	public Text home_text_love;
	public Text home_text_hard;

	void Start ()
	{
		_main = this;
		
		if(UserManager.user == null)
		{
			Debug.LogWarning("No user.... restarting loading screen...");
			UnityEngine.SceneManagement.SceneManager.LoadScene("LogIn");
		}
		else
		{
			Debug.Log("Initializing Menu with user");
			UserManager.UpdateUserCurrencyFromLocal();
		}
		
		// On a process's first menu load a counter gates the banner. It is incremented, and only
		// when it exceeds firstLaunchAdsFrecuencyTarget is a banner requested and the counter
		// reset; the value is then persisted. For example, with a target of 2, counts 1 and 2 give
		// no banner, count 3 gives one and resets to 0. When the flag is off it is switched on, so
		// later menu loads request a banner directly.
		if(AdsManager.can_show_ads_on_first_launch)
		{
			if (firstOpenLaunch)
			{
				AdsManager.firstLaunchAdsFrecuency+=1;
				if(AdsManager.firstLaunchAdsFrecuency> AdsManager.firstLaunchAdsFrecuencyTarget)
				{
					AdsManager.RequestChartboostBanner ();
					AdsManager.firstLaunchAdsFrecuency=0;
				}
				PlayerPrefs.SetInt("firstLaunchAdsFrecuency", AdsManager.firstLaunchAdsFrecuency);
				
				Debug.Log("Is first launch!");
			}
			else
			{
				AdsManager.RequestChartboostBanner ();
			}
		}
		else
		{
			AdsManager.can_show_ads_on_first_launch = true;
		}
		firstOpenLaunch = false;

		achievementsManager.Initialize ();
		achievementsManager.InitializeAchievements ();

		TORVONO.AnalyticsManager.InitializeAnalitycsSessions ();
		
		StartCoroutine("UpdateUserCurrencies");
		
		// Seeded before Update_HomeUserData, which redraws the global hate-and-love total from
		// this value.
		AppConfig.TotalGlobalHateAndLove = PlayerPrefs.GetInt ("TOTAL_WORLD_SLAPS", 0);
		
		Update_HomeUserData ();
		
		NotificationsManager.InitializePushNotifications ();
		NotificationsManager.InitializeNotificationServices ();

		// Starting 1 second in and then every 10 seconds, web characters are fetched again and the
		// profile texts are redrawn.
		InvokeRepeating ("UpdateGlobalSlapsCount", 1, 10);

		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToPortrait = true;
		Screen.autorotateToPortraitUpsideDown = true;
		
		if (Screen.orientation != ScreenOrientation.Portrait) 
		{
			Screen.orientation = ScreenOrientation.Portrait;
		}

		if(UserManager.user != null && UserManager.user.facebookLinked) 
		{
			socialManager.LoginOnFacebook ();
		}

		//Push scheduled notifications

		if(!PlayerPrefs.HasKey("FirstLaunchEver"))
		{
			NotificationsManager.CreateLocalNotification("Where have you been? We miss you, come back... xoxo",4320);
			NotificationsManager.CreateLocalNotification("When Emojis just don't cut it... remember you've got Slap My App!",10080);

			animatorLeadboards.enabled = true;
			PlayerPrefs.SetInt("FirstLaunchEver",1);
		}
		else
		{
			animatorLeadboards.enabled = false;
		}

		//State controller
		CheckForFrontPanelAvailable ();
	}

	/// <summary>
	/// The string-based StopCoroutine ends a run started by name, so only one check sequence is
	/// active at a time.
	/// </summary>
	public void CheckForFrontPanelAvailable()
	{
		panelFreeGemsOnce.SetActive (false);
		panelFreeGemsInviteFBFriends.SetActive (false);
		frontPanelDisplayed = false;
		
		StopCoroutine ("CheckForFrontPanelAvailableCoroutine");
		StartCoroutine("CheckForFrontPanelAvailableCoroutine");
	}
	
	/// <summary>
	/// Returns at the first panel that takes the screen. Each check's bool is assigned and yielded
	/// in one statement; the coroutine waits one frame and then tests it. For example, if a
	/// level-up reward is found, no reward, news or gems panel is considered.
	/// </summary>
	public IEnumerator CheckForFrontPanelAvailableCoroutine()
	{
		bool resultStep = false;

		//Open first
		menuUIController.OpenHome ();

		//Check for level up
		Debug.Log ("Checking level up...");
		yield return resultStep = panelLevelUp.SearchForLevelUpRewardAvailable ();
		
		if (resultStep==true)
		{
			Debug.Log ("Level up detected!");
			yield break;
		}

		
		// A last_date_from_server of "KO" skips both reward checks, but news still initializes
		// while online.
		if (AppConfig.isOnline)
		{
			yield return AppConfig.TryToCheckReward();
			
			if(AppConfig.last_date_from_server!="KO")
			{
				Debug.Log ("Checking rewards...");
				yield return StartCoroutine(CheckForRewards());
				
				yield return resultStep  = _PanelDailyReward.CheckForDailyReward();
				
				if (resultStep==true)
				{
					Debug.Log ("Daily reward detected!");
					yield break;
				}
			}
			panelNews.Initialize();
		}

	
		// Set by UI_Manager.GoToMenuAtOnlineGamePanel; when set, the arenas panel opens and no
		// gems offer is shown.
		if (MenuUIController.forceOpenOnlineGamePanel)
		{
			menuUIController.Open_PanelArenas();
		}
		else
		{
			menuUIController.OpenHome ();

			//Free gems 
			if(!PlayerPrefs.HasKey("FREE_GEMS_ONCE"))
			{
				panelFreeGemsOnce.SetActive(true);
			}
			else
			{
				Destroy(panelFreeGemsOnce);

				//Free gems for invite on FB
				if(!PlayerPrefs.HasKey("RewardInvite") && !PlayerPrefs.HasKey("RewardInviteOnce"))
				{
					panelFreeGemsInviteFBFriends.SetActive(true);
					PlayerPrefs.SetInt("RewardInviteOnce",1);
				}
				else
				{
					Destroy(panelFreeGemsInviteFBFriends);
				}
			}
		}
	}

	public void CollectFreeGemsOnce()
	{
		UserManager.AddCurrency (5, UserManager.Currencies.Hard, true);
		panelFreeGemsOnce.SetActive (false);
		PlayerPrefs.SetInt ("FREE_GEMS_ONCE", 1);
		AudioManager.PlaySound ("Effects/gems");
	}

	IEnumerator CheckForRewards()
	{
		
		yield return AppConfig.TryToCheckReward();
		
		if(AppConfig.last_date_from_server!="KO")
		{
			_PanelHoursReward.gameObject.SetActive(true);
		}
	}
	
	public void UpdateGlobalSlapsCount()
	{
		StartCoroutine(LoadingScreenController.GetWebCharacters());
		
		Update_HomeUserData ();
	}
	
	public void OpenGameOnSingleMode()
	{
		SlapController.gameMode = SlapController.GameModes.Single;
		OpenGame ();
	}
	
	public void OpenGameOnOnlineMode()
	{
		StopCoroutine ("OpenGameOnOnlineModeCoroutine");
		StartCoroutine ("OpenGameOnOnlineModeCoroutine");
	}
	
	/// <summary>
	/// If the check finds no connection, the no-internet panel opens and the player stays in the
	/// menu. Otherwise online mode starts against a non-bot opponent.
	/// </summary>
	IEnumerator OpenGameOnOnlineModeCoroutine()
	{
		yield return Utils.CheckInternetConnection();

		if (!AppConfig.isOnline)
		{
			MenuUIController._main.OpenOrClose_NoInternet(true);
			yield break;
		}
		SlapController.gameMode = SlapController.GameModes.Online;
		OnlineGameController.enemyIsBot = false;
		PhotonServerController.Initialize ();
	}
	
	/// <summary>
	/// Does nothing unless a character is selected and its bundle is stored locally. Before
	/// loading, it reports the tag, vibrates and pre-caches interstitial and video ads.
	/// </summary>
	public void OpenGame()
	{
		if(SlapController.characterIn!= null && AssetsBundleManager.CheckIfExistsOnLocal(SlapController.characterIn.tag))
		{
			TORVONO.AnalyticsManager.ReportEvent("Character_"+ SlapController.characterIn.tag);
			Handheld.Vibrate ();
			AdsManager.ChartboostCacheInterstitial ();
			AdsManager.ChartboostCacheVideo ();
			SceneLoader.LoadScene("Game");
		}
	}
	
	/// <summary>
	/// Needs both a user and a device id; otherwise it only logs a warning.
	/// </summary>
	public void Update_HomeUserData()
	{
	
		if (UserManager.user != null && UserManager.deviceId!=null)
		{

	
			home_text_id.text = UserManager.user.id+"";
			home_text_deviceId.text = UserManager.deviceId + "";
			home_text_hate.text = Utils.GetIntFormated(UserManager.user.currency_hate);
			home_text_love.text = Utils.GetIntFormated(UserManager.user.currency_love);
			home_text_hard.text = Utils.GetIntFormated(UserManager.user.currency_hard);

			MenuUIController._main.Update_TotalGlobalHateAndLove ();
		}
		else
		{
			Debug.LogWarning("No user or devideId!");
		}
	}
	
	
	/// <summary>
	/// Downloads characterIn's bundle if it is missing, or opens the game if it is present. A null
	/// characterIn does nothing.
	/// </summary>
	public void TapOnCharacterForDownloadOrPlay()
	{
		
		if(characterIn!=null)
		{
			if(!AssetsBundleManager.CheckIfExistsOnLocal(characterIn.tag))
			{
				DownloadCharacterBundle();
			}
			else
			{
				OpenGame ();
			}
		}
		
		
	}
	
	public void DownloadCharacterBundle()
	{
		if(characterIn!=null)
		{
			StartCoroutine(AssetsBundleManager.DownloadBundle(characterIn.tag, characterIn.versionControl));
			MenuUIController._main.Show_Downloading();
		}
	}
	
	
	/// <summary>
	/// Sends the user id and the three currency totals with the query save_user_currencies. The
	/// reply or error is only logged.
	/// </summary>
	IEnumerator UpdateUserCurrencies()
	{

		if (UserManager.user == null)
		{
			Debug.LogWarning("NO USER FOR UPDATE CURRENCY");
			yield break;
		}

		Debug.Log ("Updating user currencies on server...");
		//user_id, currency_hate, currency_love, currency_hard
		WWWForm form = new WWWForm ();
		form.AddField ("query", "save_user_currencies");
		form.AddField ("user_id", UserManager.user.id);
		form.AddField ("currency_hate", UserManager.user.currency_hate);
		form.AddField ("currency_love", UserManager.user.currency_love);
		form.AddField ("currency_hard", UserManager.user.currency_hard);

		WWW www = new WWW (AppConfig.url_php + "query.php", form);
		yield return www;
		
		if (www.error != null)
		{
			Debug.LogWarning ("Error updating user currencies slaps: " + www.error);
		}
		else
		{
			Debug.Log ("From update user currencies: " + www.text);
		}

	}
	
	
	public void CheckIfIsFavourite()
	{
		if(PlayerPrefsManager.CheckIfCharacterIsFavourite(SlapController.characterIn.tag))
		{
			bFavourite.sprite = bFavourites[0];
		}
		else
		{
			bFavourite.sprite = bFavourites[1];
		}
	}
	
	public void ToogleFavourite()
	{
		
		PlayerPrefsManager.ToogleFavouriteCharacter(SlapController.characterIn.tag);
		CheckIfIsFavourite ();
	}
	
	public void ShareContent()
	{
		
		
	}
	
	
	public void ShowCharacterWebInfo()
	{
		OpenPlayerStatsPage (SlapController.characterIn.id);
	}
	
	/// <summary>
	/// The link is the bio URL with ?c= and the character id; the image is the local PNG named by
	/// its tag.
	/// </summary>
	public void ShareCharacterOnSocial()
	{
		string message = "Join the fun and play with "+SlapController.characterIn.name +" at playgame.example ";
		string url = AppConfig.url_bio+"?c=" + SlapController.characterIn.id;
		string imagePath = LocalStorage.GetLocalPath()+ SlapController.characterIn.tag+".png";

		Debug.Log ("Sharing url: " + url);

		sharer.Share(message, imagePath, url, "", MenuUIController.characterThumbTexture);
	}
	
	public void OpenPlayerStatsPage(int id)
	{
		string url = AppConfig.url_bio+"?c="+id+"&from=app";
		Debug.Log ("Sharing url: " + url);
		Utils.ShowURL (url);
	}

	public void Open_Feedback()
	{
		Utils.ShowURL (AppConfig.url_php + "web/feedback.php?os=" +  WWW.EscapeURL(SystemInfo.operatingSystem) + "&device="+ WWW.EscapeURL(SystemInfo.deviceModel));
	}

	public void Open_CharactersRanking()
	{
		Utils.ShowURL (AppConfig.url_ranking);
	}

	public void Open_Policy()
	{
		Utils.ShowURL (AppConfig.url_policy);
	}

	public void Open_NominateCharacter()
	{
		Utils.ShowURL (AppConfig.url_php + "web/nominate.php");
	}


	public void RateApp()
	{
		Application.OpenURL(AppConfig.storeUrl_android);
	}

	
	
}
