/*
 * Screen that switches between a menu of boards and one board's ranking list. LoadRanking stores
 * the chosen board, starts GetRankingEntries on WWWManager._main and sets the header from local
 * totals. The fetch checks connectivity, posts GET_RANKING, decodes the JSON array into
 * leadboardEntries and FillGrid builds one row per entry. For world searches it then asks for the
 * player's own rank. The running fetch is kept in rankingEntries so a new board or a return to the
 * menu stops it first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;



public class PanelLeadboard : MonoBehaviour 
{
	/// <summary>
	/// Assigned in Initialize, not in Awake.
	/// </summary>
	public static PanelLeadboard _main;
	public SocialManager socialManager;

	public GameObject panel_LoggedIn;
	public GameObject panel_LogIn;

	public Text text_sectionTitle;
	public Text text_facebookName;
	public Text text_score;

	public Image image_userLeadboardIcon;

	public GameObject panelMyRank;
	public Text text_myRank;
	public GameObject buttonLogout;

	public GameObject panel_Menu;
	public GameObject panel_Leadboard;

	public GameObject prefabUIEntryTop10;
	public GameObject prefabUIEntry;
	public Transform gridLayout;

	public GameObject imgLoading;    
	/// <summary>
	/// True while a ranking list is shown; GoBack uses it to step back to the menu first.
	/// </summary>
	bool isShowingLeadboard;

	/// <summary>
	/// Leadboards value, starting at 1; minus 1 indexes leadboardsSmallIcons.
	/// </summary>
	int currentLeadboardKey;
	/// <summary>
	/// Kept so the fetch can be stopped on WWWManager._main, the same object that started it.
	/// </summary>
	IEnumerator rankingEntries;

	public RuntimeAnimatorController animatorMyResult;

	public Sprite[] leadboardsSmallIcons;

	/// <summary>
	/// Index 1 for entries with OS 1, index 0 for every other value.
	/// </summary>
	public Sprite[] iconsOS;

	public GameObject panelGlobalFriends;
	/// <summary>
	/// Index 0 is the off look, index 1 the on look.
	/// </summary>
	public Sprite[] spriteButtonsOnOff;
	public Image buttonGlobal;
	public Image buttonFriends;

	public SearchType searchType;
	public enum SearchType
	{
		World,
		Friends
	}
	/// <summary>
	/// ranking is not read from the server; FillGrid sets it from each entry's position.
	/// </summary>
	[Serializable]
	public class LeadboardEntry
	{
		public string leadboard_key;
		public string facebook_id;
		public string facebook_name;
		public string score;
		public int ranking;
		public int OS;
	}
	public LeadboardEntry[] leadboardEntries;







	/// <summary>
	/// Every opening resets to world search and the board menu.
	/// </summary>
	public void Initialize()
	{
		if (_main != this)
			_main = this;

		if (UserManager.user.facebookLinked) {
			text_facebookName.text = UserManager.user.facebookUser.first_name;
		} else {
			text_facebookName.text = UserManager.user.guest_name;
		}

		searchType = SearchType.World;
		OpenLeadboardsMenu ();

		ToogleGlobalFriendsButtons ();
	}

	private void ToogleGlobalFriendsButtons()
	{
		if (searchType == PanelLeadboard.SearchType.World) {
			buttonGlobal.sprite = spriteButtonsOnOff [1];
			buttonFriends.sprite = spriteButtonsOnOff [0];
		} else {
			buttonFriends.sprite = spriteButtonsOnOff [1];
			buttonGlobal.sprite = spriteButtonsOnOff [0];
		}
	}



	/// <summary>
	/// From a list the first press returns to the menu; from the menu it clears the grid and opens
	/// home.
	/// </summary>
	public void GoBack()
	{
		if (isShowingLeadboard) {
			OpenLeadboardsMenu ();
		} else {
			Utils.RemoveAllChilds (gridLayout);
			MenuUIController._main.OpenHome ();
		}
	}

	void OpenLeadboardsMenu()
	{
		// leadboard menu
		text_sectionTitle.text = "LEADERBOARDS TOP 50";
		text_score.text = string.Empty;

		// Stopping the fetch here keeps a late reply from filling the grid after leaving the list.
		if (rankingEntries != null)
			WWWManager._main.StopCoroutine (rankingEntries);

		panel_Menu.SetActive (true);
		panel_Leadboard.SetActive (false);
		panelGlobalFriends.SetActive (false);

		image_userLeadboardIcon.gameObject.SetActive (false);

		buttonLogout.SetActive (true);

		imgLoading.SetActive (false);
		panelMyRank.SetActive (false);

		isShowingLeadboard = false;


		// switch the controller

		if (UserManager.user.facebookLinked) {
			panel_LoggedIn.SetActive (true);
			panel_LogIn.SetActive (false);
		} else {
			panel_LoggedIn.SetActive (false);
			panel_LogIn.SetActive (true);
		}
	}

	/// <summary>
	/// Clears the grid and stops any earlier fetch before starting a new one, so only the latest
	/// board's reply fills the grid.
	/// </summary>
	public void LoadRanking(int rankingId)
	{
		text_myRank.text = string.Empty;

		ToogleGlobalFriendsButtons ();

		Utils.RemoveAllChilds (gridLayout);
		currentLeadboardKey = rankingId;
		if (rankingEntries != null)
			WWWManager._main.StopCoroutine (rankingEntries);
		rankingEntries = GetRankingEntries ();
		WWWManager._main.StartCoroutine (rankingEntries);

		image_userLeadboardIcon.gameObject.SetActive (true);
		// Example: MP_TROPHIES (6) uses icon 5; rankingId must be at least 1 and within the icon
		// array.
		image_userLeadboardIcon.sprite = leadboardsSmallIcons [currentLeadboardKey - 1];

		panel_Menu.SetActive (false);
		panel_Leadboard.SetActive (true);
		panelGlobalFriends.SetActive (true);
		buttonLogout.SetActive (false);

		isShowingLeadboard = true;


		panel_LoggedIn.SetActive (true);
		panel_LogIn.SetActive (false);

		LoadCategoryUserDetails ();
	}

	IEnumerator GetRankingEntries()
	{
		imgLoading.SetActive (true);
		panelMyRank.SetActive (false);

		// After the connectivity check, AppConfig.isOnline false shows the no-internet popup and
		// falls back to the menu.
		yield return Utils.CheckInternetConnection ();

		if (AppConfig.isOnline == false) {
			MenuUIController._main.OpenOrClose_NoInternet (true);
			OpenLeadboardsMenu ();
			yield break;
		}

		WWWForm form = new WWWForm ();
		form.AddField ("query", "GET_RANKING");
		form.AddField ("LEADBOARD_KEY", ((LeadboardsManager.Leadboards)currentLeadboardKey).ToString ());
		form.AddField ("searchType", searchType.ToString ());

		if (searchType == SearchType.Friends) {
			// Friend ids are joined by commas with the player's own id last: friends 11 and 22
			// with self 33 give "11,22,33". This needs facebookUser to be set.
			string facebookFriends = string.Empty;
			foreach (SocialManager.FacebookFriend friend in SocialManager.facebookFriends) {
				facebookFriends += friend.id + ",";
			}
			facebookFriends+=UserManager.user.facebookUser.id.ToString();
			form.AddField ("facebookFriends", facebookFriends);
		}

		if (UserManager.user.facebookLinked && UserManager.user.facebookUser != null) {
			form.AddField ("facebookId", UserManager.user.facebookUser.id.ToString ());
		}

		WWW www = new WWW(AppConfig.url_php + "leadboardTest.php", form);
		yield return www;

		// On an error the grid stays empty, since LoadRanking already cleared it, and only the
		// spinner is hidden.
		if (www.error == null) 
		{
			Debug.Log("PanelLeadboard Get: "+www.text);
			DecodeEntries (www.text);
		}

		imgLoading.SetActive (false);

		// The player's own rank is fetched only in world search and only when facebookUser and
		// guest_name are both set.
		if (UserManager.user.facebookUser != null && (UserManager.user.guest_name != null) && searchType == SearchType.World) {
			yield return GetMyRanking ();
		}
	}

	IEnumerator GetMyRanking()
	{
		WWWForm form = new WWWForm ();
		form.AddField ("query", "GET_MY_RANKING");
		form.AddField ("LEADBOARD_KEY", ((LeadboardsManager.Leadboards)currentLeadboardKey).ToString ());

		if (UserManager.user.facebookLinked) {
			form.AddField ("facebookId", UserManager.user.facebookUser.id.ToString ());
		} else {
			form.AddField ("facebookId", UserManager.user.guest_name);
		}


		WWW www = new WWW(AppConfig.url_php + "leadboard.php", form);
		yield return www;

		if (www.error == null) 
		{
			Debug.Log("PanelLeadboard Get my ranking: "+www.text);
			// A reply containing "OK" counts as success; every "OK" is removed and the rest shown,
			// so "OK17" displays "17".
			if (www.text.Contains ("OK")) {
				text_myRank.text = www.text.Replace ("OK", string.Empty);
				panelMyRank.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Shows the player's local total for the chosen board, using the same sums ReportAllLeadboards
	/// submits; a key outside the six leaves the header unchanged.
	/// </summary>
	void LoadCategoryUserDetails()
	{
		LeadboardsManager.Leadboards leadboard = (LeadboardsManager.Leadboards)currentLeadboardKey;


		if (leadboard == LeadboardsManager.Leadboards.TOTAL_COINS) {
			text_sectionTitle.text = "Ultimate SMA Players";
			text_score.text = Utils.GetIntFormated(PlayerPrefsManager.TryGetPlayerPrefabInt ("TOTAL_LOVE_COINS") + PlayerPrefsManager.TryGetPlayerPrefabInt ("TOTAL_HATE_COINS"));

		} else if (leadboard == LeadboardsManager.Leadboards.TOTAL_LOVE) {
			text_sectionTitle.text = "Most Gold Coins";
			text_score.text = Utils.GetIntFormated(PlayerPrefsManager.TryGetPlayerPrefabInt ("TOTAL_LOVE_COINS"));

		} else if (leadboard == LeadboardsManager.Leadboards.TOTAL_HATE) {
			text_sectionTitle.text = "Most Silver Coins";
			text_score.text = Utils.GetIntFormated(PlayerPrefsManager.TryGetPlayerPrefabInt ("TOTAL_HATE_COINS"));

		} else if (leadboard == LeadboardsManager.Leadboards.TOTAL_GEMS) {
			text_sectionTitle.text = "Most Gems";
			text_score.text = Utils.GetIntFormated(PlayerPrefsManager.TryGetPlayerPrefabInt ("TOTAL_GEMS"));

		} else if (leadboard == LeadboardsManager.Leadboards.TOTAL_KNOCKOUTS) {
			text_sectionTitle.text = "Most KnockOuts";
			text_score.text = Utils.GetIntFormated(PlayerPrefsManager.TryGetPlayerPrefabInt ("TOTAL_KNOCKOUTS"));

		} else if (leadboard == LeadboardsManager.Leadboards.MP_TROPHIES) {
			text_sectionTitle.text = "Most Cups";
			text_score.text = Utils.GetIntFormated(UserManager.GetUserTrophies ());
		}
	}



	private void DecodeEntries(string json)
	{
		Debug.Log ("PanelLeadboard Decoding JSON");
		// Expects a top-level array of row objects; its Count sizes leadboardEntries.
		var N = JSON.Parse (json);
		int leadboardsLength = N.Count;
		leadboardEntries = new LeadboardEntry[leadboardsLength];

		for(int i = 0; i < leadboardsLength;i++)
		{
			LeadboardEntry ranking = new LeadboardEntry ();
			ranking.leadboard_key = N [i]["leadboard_key"];
			ranking.facebook_id = N [i]["facebook_id"];
			ranking.facebook_name = N [i]["facebook_name"];
			ranking.score = N [i]["score"];
			ranking.OS = N [i] ["OS"].AsInt;

			leadboardEntries[i] = ranking;
		}

		FillGrid ();
	}

	private void FillGrid()
	{
		Utils.RemoveAllChilds (gridLayout);
		if (leadboardEntries == null || leadboardEntries.Length == 0) {
			Debug.LogWarning ("No leadboard entries!");
			return;
		}
		// Counts only non-null entries, so ranks stay consecutive. Entries 1 to 10 use the top-ten
		// prefab; the 11th gets prefabUIEntry and rank 11.
		int myCounter = 0;
		foreach (LeadboardEntry leadboardEntry in leadboardEntries) {
			if (leadboardEntry != null) {
				myCounter += 1;

				GameObject prefabEntry = prefabUIEntry;
				if (myCounter <= 10)
					prefabEntry = prefabUIEntryTop10;

				GameObject newEntry = Instantiate (prefabEntry);
				newEntry.transform.SetParent (gridLayout);
				// SetParent keeps world scale by default, so local scale is reset to match the
				// grid.
				newEntry.transform.localScale = new Vector3 (1,1,1);
				LeadboardUIEntry leadboardUiEntry = newEntry.GetComponent<LeadboardUIEntry> ();
				if (leadboardUiEntry != null) {
					leadboardEntry.ranking = myCounter;
					leadboardUiEntry.icon_Ranking.sprite = leadboardsSmallIcons [currentLeadboardKey -1];
					Sprite spriteOS = iconsOS[0];
					if(leadboardEntry.OS == 1)
						spriteOS = iconsOS[1];
					leadboardUiEntry.Initialize (leadboardEntry, spriteOS);

					// The player's own row, matched by Facebook id or guest name, gets an Animator
					// running animatorMyResult.
					if ((UserManager.user.facebookUser != null && leadboardEntry.facebook_id == UserManager.user.facebookUser.id) || leadboardEntry.facebook_id == UserManager.user.guest_name) {
						newEntry.AddComponent<Animator> ();
						newEntry.GetComponent<Animator>().runtimeAnimatorController = animatorMyResult;
					}
				} else {
					// A prefab without LeadboardUIEntry yields no row and the instance is removed.
					Destroy (newEntry);
				}
			}
		}
	}

	public void SwitchToWorldResults()
	{
		searchType = SearchType.World;
		LoadRanking (currentLeadboardKey);
		ToogleGlobalFriendsButtons ();
	}

	/// <summary>
	/// A linked player with no friend list yet only triggers the request here and no ranking loads;
	/// an unlinked player is sent to Facebook login.
	/// </summary>
	public void SwitchToFriendsResults()
	{
		if (UserManager.user.facebookLinked) {
			if (SocialManager.friendsCollected == false) {
				SocialManager.GetMyFriends ();
			} else {
				SearchFromFacebookFriends ();
			}
		} else {
			socialManager.LogInForLeadboards ();
		}
	}

	/// <summary>
	/// Public so another object can start the friends search; reloads the current board in Friends
	/// mode.
	/// </summary>
	public void SearchFromFacebookFriends()
	{
		searchType = SearchType.Friends;
		LoadRanking (currentLeadboardKey);
	}
}
