/*
 * Switches the main menu between panels: each Open method first clears the set of panels in
 * HideAll, or that set plus the footer through HideAllFooter, then activates its own panel.
 * Choosing a character fills the pre-game panel, polls local storage for its thumbnail PNG, and
 * enables one of the select, download or upgrade buttons based on the local asset bundle and a
 * stored version number. While a character is selected, Update eases the hate/love bar toward its
 * love share each frame; it also routes the Escape key. Other scripts reach this controller
 * through the static _main.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using Spine;

public class MenuUIController : MonoBehaviour {

	/// <summary>
	/// Assigned in Start, so it is still null for callers that run before this component's first
	/// frame.
	/// </summary>
	public static MenuUIController _main = null;

	public GameObject panel_Home, panel_Settings, panel_Achievments, panel_Leadboards, panel_Stats, panel_DailyReward, panel_Downloading;
	public PanelRewardResult panel_RewardResult;
	public PanelLevelUp panel_LevelUp;
	public GameObject panel_Footer, panel_Arenas, panel_ConnectingMultiplayer;
	public PanelOnlinePreGame panel_OnlinePreGame;
	public GameObject panel_GameMode;
	public RewardSafeController rewardSafeController;
	public GameObject panel_Seetings_Feedback, panel_Seetings_Nominate, panel_NoInternet, panel_OnlineError;

	public Image characterInThumb;
	public Image[] characterInThumbGameMode;

	public Text characterInName, characterInPhrase;
	public Image HateLoveBarMeter;
	public Text textRankingNumber;
	public Text text_TotalGlobalHateAndLove;
	public GameObject animatorGlobalExpressions;

	public GameObject panel_PreGame;
	bool thumbLoaded = false;

	string characterTag;
	public static Texture2D characterThumbTexture;
	public Image barStats;

	/// <summary>
	/// CloseRewardSafeController reads this to go to the arenas instead of home. Open_PanelArenas
	/// clears it, so each setting redirects once.
	/// </summary>
	public static bool forceOpenOnlineGamePanel = false;

	void Start()
	{
		_main = this;

		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToPortrait = true;
		Screen.autorotateToPortraitUpsideDown = true;
		SlapController.characterIn = null;

		int tHate = PlayerPrefs.GetInt("TOTAL_HATE", 0);
		int tLove = PlayerPrefs.GetInt("TOTAL_LOVE", 0);

		// Integer division truncates the love share to whole percents before scaling: 1 love and 2
		// hate give 100 / 3 = 33, a fill of 0.33. With both totals at zero the bar keeps its
		// current fill.
		if(tHate + tLove > 0)
			barStats.fillAmount = (((tLove * 100) / (tHate + tLove)) * 0.01f);
	}

	public void OpenGameModePanel(){

		HideAllFooter ();

		panel_GameMode.SetActive (true);
	}

	public void CloseGameModePanel(){


		panel_GameMode.SetActive (false);
	}

	public void OpenHome(){
		HideAll ();
		panel_Home.SetActive (true);
		panel_Footer.SetActive (true);
	}

	public void OpenSettings(){
		HideAll ();
		panel_Settings.SetActive (true);
		panel_Settings.gameObject.BroadcastMessage ("InitializePanel");
	}

	public void OpenLeadboards(){
		HideAll ();
		panel_Leadboards.SetActive (true);
		panel_Leadboards.BroadcastMessage ("Initialize");
	}

	public void OpenSettings_Feedback(){
		HideAll ();
		panel_Seetings_Feedback.SetActive (true);
	}

	public void OpenSettings_Nominate(){
		HideAll ();
		panel_Seetings_Nominate.SetActive (true);
	}

	public void OpenAchievments(){
		HideAll ();
		panel_Achievments.SetActive (true);
	}

	public void OpenRewardSafeController(){

		HideAllFooter ();

		rewardSafeController.gameObject.SetActive (true);
		rewardSafeController.InitializeReward ();
	}

	public void CloseRewardSafeController(){

		if (forceOpenOnlineGamePanel)
			Open_PanelArenas ();
		else {
			OpenHome ();
			panel_Footer.SetActive (true);
		}
	}

	/// <summary>
	/// HideAll leaves the footer as it is, and this variant also hides it. Game mode, reward safe,
	/// daily reward, arenas and online pre-game all open through it.
	/// </summary>
	public void HideAllFooter(){
		HideAll ();
		panel_Footer.SetActive (false);
	}

	public void ResetHomeFooter(){
		if(!MenuController.frontPanelDisplayed){
			OpenHome ();
			panel_Footer.SetActive (true);
		}
	}
		
	public void OpenPanelPreGame(Characters.Character _characterIn, Sprite thumb = null){
		// characterTag must be set before the load, which reads it instead of taking a parameter.
		// CancelInvoke drops any half-second retry still pending for the previous character.
		thumbLoaded = false;
		characterTag = _characterIn.tag;
		CancelInvoke ("LoadPreGameDetailThumb");
		LoadPreGameDetailThumb ();
		characterInName.text = _characterIn.name.ToUpper ();
		characterInPhrase.text = _characterIn.phrase;
		textRankingNumber.text ="#" + _characterIn.rankingNumber;

		MenuController.characterIn = _characterIn;
		if (!PanelHome.isFirstTime)
			panel_PreGame.SetActive (true);
		

		// All three buttons are switched off first so that PanelPreGame_CheckIfBundleExists can
		// switch on one without leftovers from the previous character.
		panelDetail_bSelect.SetActive (false);
		panelDetail_bDownload.SetActive (false);
		panelDetail_bUpgrade.SetActive (false);

		PanelPreGame_CheckIfBundleExists ();

	}

	/// <summary>
	/// Polls every 0.5 s until the thumbnail file for the current characterTag exists and
	/// decodes. It keeps rescheduling itself with no limit while the file is absent or broken.
	/// </summary>
	void LoadPreGameDetailThumb(){


		string tag = characterTag;
			
		string fileUrl = LocalStorage.GetLocalPath() + tag + ".png";
		if(File.Exists(fileUrl))
		{
			byte[] img = LocalStorage.LoadImage(tag + ".png");
			if(img.Length > 0)
			{
				// The 256x256 DXT5 setup is only a starting point, since LoadImage replaces the
				// size and format with those of the decoded PNG. The same sprite, pivoted at
				// bottom centre, feeds the main thumbnail and both game-mode images, so
				// characterInThumbGameMode needs at least two entries.
				characterThumbTexture = new Texture2D(256, 256, TextureFormat.DXT5, false);
				characterThumbTexture.filterMode = FilterMode.Trilinear;
				if(characterThumbTexture.LoadImage(img)) {
					Sprite thumbSprite = Sprite.Create(characterThumbTexture, new Rect(0.0f, 0.0f, characterThumbTexture.width, characterThumbTexture.height), new Vector2(0.5f, 0f), 1.0f);
					characterInThumb.sprite = thumbSprite;
					characterInThumb.gameObject.SetActive (true);
					characterInThumbGameMode [0].sprite = thumbSprite;
					characterInThumbGameMode [1].sprite = thumbSprite;
					thumbLoaded = true;
				} else
					Invoke("LoadPreGameDetailThumb",0.5f);
			} else
				Invoke("LoadPreGameDetailThumb",0.5f);
		}
		else
			Invoke("LoadPreGameDetailThumb",0.5f);

	}

	public GameObject panelDetail_bSelect, panelDetail_bDownload, panelDetail_bUpgrade;
	/// <summary>
	/// With no local bundle, Download is enabled. If the version stored under "vc_" plus the tag (0
	/// when missing) is below versionControl, Upgrade is enabled, for example 0 against 2.
	/// Otherwise Select is enabled.
	/// </summary>
	public void PanelPreGame_CheckIfBundleExists(){
		if (MenuController.characterIn != null) {
			if (!AssetsBundleManager.CheckIfExistsOnLocal (MenuController.characterIn.tag)) {
				panelDetail_bDownload.SetActive (true);
			} else {

                if (PlayerPrefs.GetInt("vc_" + MenuController.characterIn.tag, 0) < MenuController.characterIn.versionControl)
                {
                    panelDetail_bUpgrade.SetActive(true);
                }
                else
                {
                    panelDetail_bSelect.SetActive(true);
                }
			}
		}
	}

	public void Show_Downloading(){
		panel_Downloading.SetActive (true);
	}

	public void Hide_Downloading(){
		panel_Downloading.SetActive (false);
	}

	public void ClosePanelPreGame(){
		panel_PreGame.SetActive (false);
	}

	public void OpenPanelStats(){
		HideAll ();
		panel_Stats.SetActive (true);
	}
	public void OpenDailyReward(){
		HideAllFooter ();
		panel_DailyReward.SetActive (true);
	}

	public void Open_OnlineWaitingForPlayer(){
		panel_ConnectingMultiplayer.SetActive (true);
	}

	public void Close_OnlineWaitingForPlayer(){
		panel_ConnectingMultiplayer.SetActive (false);
	}

	public void Open_OnlinePreGame(){
		AudioManager.PlaySound ("Effects/prepare");
		HideAllFooter ();
		Close_OnlineWaitingForPlayer ();
		panel_OnlinePreGame.Initialize ();
		panel_OnlinePreGame.gameObject.SetActive (true);
	}

	public void Open_PanelArenas(){
		HideAllFooter ();
		panel_Arenas.SetActive (true);
		forceOpenOnlineGamePanel = false;
	}

	/// <summary>
	/// Leaves panel_Footer, panel_PreGame and panel_LevelUp untouched.
	/// </summary>
	public void HideAll(){
		panel_DailyReward.SetActive (false);
		panel_Stats.SetActive (false);
		panel_Home.SetActive (false);
		panel_Settings.SetActive (false);
		panel_Achievments.SetActive (false);
		panel_Downloading.SetActive (false);
		panel_RewardResult.gameObject.SetActive (false);
		panel_Leadboards.SetActive (false);
		panel_NoInternet.SetActive (false);
		rewardSafeController.gameObject.SetActive (false);
		panel_GameMode.SetActive (false);
		panel_Seetings_Feedback.SetActive (false);
		panel_Seetings_Nominate.SetActive (false);
		panel_Arenas.SetActive (false);
		panel_ConnectingMultiplayer.SetActive (false);
		panel_OnlinePreGame.gameObject.SetActive (false);

	}

	public void Update_TotalGlobalHateAndLove(){
		text_TotalGlobalHateAndLove.text = "Global Total\n" + Utils.GetIntFormated (AppConfig.TotalGlobalHateAndLove);

		// Switching the object off and on resets its Animator, so the expression animation replays
		// on each update.
		animatorGlobalExpressions.SetActive (false);
		animatorGlobalExpressions.SetActive (true);
	}

	void Update(){
		// Counts at or below zero are raised to 1 on the shared character itself, which keeps the
		// division defined. The target is the love share in whole percents: 3 love and 1 hate give
		// 300 / 4 = 75. The fill then moves toward 0.75, closing about twice deltaTime of the
		// remaining gap each frame.
		if (MenuController.characterIn != null) {
			if(MenuController.characterIn.trending_hate <= 0)
				MenuController.characterIn.trending_hate = 1;

			if(MenuController.characterIn.trending_love <= 0)
				MenuController.characterIn.trending_love = 1;

			if (MenuController.characterIn.trending_hate != 0 && MenuController.characterIn.trending_love != 0)
				HateLoveBarMeter.fillAmount = Mathf.Lerp (HateLoveBarMeter.fillAmount, ((((MenuController.characterIn.trending_love *100) / (MenuController.characterIn.trending_hate + MenuController.characterIn.trending_love) ))*0.01f), Time.deltaTime * 2);
			else
				HateLoveBarMeter.fillAmount = Mathf.Lerp (HateLoveBarMeter.fillAmount, 0.5f, Time.deltaTime * 2);
		}

		// Escape, which is also the Android back button, minimizes the app from home. Elsewhere,
		// ResetHomeFooter returns home unless MenuController.frontPanelDisplayed is set.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			
			if (panel_Home.activeSelf) {
				Utils.MinimizeApp ();
			} else {
				ResetHomeFooter ();
			}
		}
	}

	public void OpenOrClose_NoInternet(bool state){
		panel_NoInternet.SetActive (state);
	}


	public GameObject characterSpine;
	public Shader spineShader;
	/// <summary>
	/// Loads the Spine character from the bundle file named by the bare characterTag, without the
	/// .png extension the thumbnail uses. A missing file, a failed load or a bundle with no
	/// "Character" GameObject ends the coroutine with any previous character already destroyed.
	/// </summary>
	IEnumerator TryToOpenSpineCharacter() {

		if (characterSpine != null)
			Destroy (characterSpine);

		string fileUrl = Path.Combine (LocalStorage.GetLocalPath(), characterTag);

		if (!File.Exists (fileUrl))
			yield break;

		AssetBundleCreateRequest bundleRequest = AssetBundle.LoadFromFileAsync (fileUrl);
		yield return bundleRequest;

		// A request that ends with no bundle leaves assetBundle null rather than the request
		// itself, so both are checked.
		if (bundleRequest == null || bundleRequest.assetBundle == null) {
			Debug.Log ("Loading Bundle from local: Null!");
			yield break;
		} else {
			Debug.Log ("Loading Bundle from local: OK!");
			GameObject assetGO = bundleRequest.assetBundle.LoadAsset<GameObject> ("Character");
			// LoadAsset is synchronous, so yielding the object only waits one frame.
			yield return assetGO;

			if (assetGO == null) {
				Debug.LogWarning ("BUNDLE IS EMPTY");
			} else {

				if (characterSpine != null)
					Destroy (characterSpine);

				characterSpine = Instantiate (assetGO);

				// The target's screen point, with z zeroed, is used directly as the character's
				// world position, at a fixed scale of 0.24.
				Vector3 pos = RectTransformUtility.WorldToScreenPoint(null, spineCharacterParentTarget.transform.position);
				pos.z = 0;

				characterSpine.transform.position =pos;
				characterSpine.transform.localScale = new Vector3 (0.24f, 0.24f, 0.24f);

				MeshRenderer meshRenderer = characterSpine.GetComponent<MeshRenderer>();
				if(meshRenderer != null){
					meshRenderer.sharedMaterials[0].shader = spineShader;
				}else{
					Debug.LogWarning("MESH RENDERER IS EMPTY");
				}
					
				characterSpine.GetComponent<Spine.Unity.SkeletonAnimation> ().state.SetAnimation (0, "idle", true);
				characterInThumb.gameObject.SetActive (false);
			}

			// Unload(false) frees the bundle but keeps the instantiated character.
			bundleRequest.assetBundle.Unload (false);
		}
	}

	public GameObject spineCharacterParentTarget;

}
