using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Waits for two conditions before loading Menu: the login and data workflow has finished, and a
/// minimum of 3.5 s has passed. Update polls both flags.
/// </summary>
public class LoadingScreenController : MonoBehaviour {

	public GameObject panelNoInternet;
	bool internetDataLoaded;
	bool canLoadMap;

	public Text textPhrase;
	public string[] randomPhrases;

	bool loadingMap = false;
	// Use this for initialization
	void Start () {

		// Created first so that WWWManager._main exists before static code starts coroutines on
		// it.
		WWWManager.Initialize ();
		// The int overload of Random.Range excludes the upper bound, so the index falls in [0,
		// Length).
		textPhrase.text = randomPhrases [Random.Range (0, randomPhrases.Length)];


		loadingMap = false;
		internetDataLoaded = false;
		canLoadMap = false;
		//HIDDEN NO INTERNET PANEL
		panelNoInternet.SetActive (false);
		//INITIALIZE SOCIAL FUNCTIONS
		SocialManager.InitializeSocial ();
		//INITIALIZE USER
		UserManager.InitializeUser ();
		//INITIALIZE PLAYERPREFS
		AppConfig.InitializePlayerPrefs ();
		//REST OF CONNECTIVITY
		AppConfig.isOnline = false;
		//WE DECLARE ADMOB VIDEOS RIGHT AFTER FIRST INITIALIZE... THEY ARE COMPLETELY DIFFERENT OF THE OTHERS
		AdsManager.InitializeAds ();
		//START WORKFLOW
		StartCoroutine ("LoginAndLoadData");
		//PLAY BACKGROUND MUSIC
		AudioManager.PlaySound("SlapMyApp");
		//INITIALIZE TIME PLAYED COUNTER FOR ADS (FALSE ADS)
		TimePlayedCounterManager.Initialize ();
		//CALL CAN LOAD MAP IN 3.5 SECONDS
		Invoke ("SetCanLoadMap", 3.5f);

	}


	/// <summary>
	/// Allows the map to be loaded once the data is ready
	/// </summary>
	public void SetCanLoadMap ()
	{
		// This only covers the minimum display time. Update still waits for internetDataLoaded.
		canLoadMap = true;	
	}

	/// <summary>
	/// Restarts scene
	/// </summary>
	public void RestartScene ()
	{
		// Reloading this scene runs Start again, which resets all flags and repeats the
		// connectivity check.
		SceneManager.LoadScene("LogIn");
	}

	/// <summary>
	/// 1-TRYS TO CONNECT TO SERVER
	/// 2-IMPLEMENTS LOGIN
	/// 3-GETS WEB CHARACTERS
	/// 4-GETS WEB RANDOM PHRASES
	/// </summary>
	/// <returns>The and load data.</returns>
	IEnumerator LoginAndLoadData()
	{

		Debug.Log ("Loading... checking for internet...");
		// Any request error counts as offline. On success the body is only logged.
		WWW www = new WWW (AppConfig.url_php + "check_internet.php");
		yield return www;
		//ERROR
		if(www.error != null)
		{
			Debug.Log ("No internet..." + www.error);
			AppConfig.isOnline = false;
			//IF NO INTERNET AND NEVER OPENED THE APP BEFORE

			// FIRST_TIME is written only after a complete online load. A device that has never
			// finished one stops here with internetDataLoaded false and stays in this scene.
			if(!PlayerPrefs.HasKey ("FIRST_TIME"))
			{
				Debug.Log ("FIRST TIME OF LAUNCH... WE NEED INTERNET");
				//AND NEVER OPENED THE APP... WE SHOW NO INTERNET PANEL
				panelNoInternet.SetActive (true);
				//WE CANNOT LOAD THE GAME...
				//WE SHOW NO INTERNET BUTTON "RETRY"
				yield break;
			}
		}
		else
		{
			Debug.Log ("We got Internet..." + www.text);
			//WE GOT INTERNET :) 
			AppConfig.isOnline = true;

		}

		if (AppConfig.isOnline) {
			//WE GOT INTERNET... CONTINUE WORKFLOW

			//1-USER AND DATA

			//TRY TO LOG IN PLAYER ON SERVER
			//1-LOGIN CON DEVICE
			yield return StartCoroutine (UserManager.LogIn ());
			//1-ON LOGIN TRY TO LOAD CHARACTERS FROM SERVER!
			yield return StartCoroutine (GetWebCharacters ());
			//1-ON LOGIN TRY TO LOAD RANDOM PHRASES FROM SERVER
			yield return StartCoroutine (GetRandomPhrases ());
			//GET TOTAL USERS NUMBERS
			yield return StartCoroutine(GetTotalUsersNumber());
			//MARK THE APP AS ALREADY OPENED ONCE
			PlayerPrefs.SetInt ("FIRST_TIME", 1);
			PlayerPrefs.Save ();
		} else {
			//WE ARE OFFLINE...
			//TRY TO LOAD FROM LOCAL STORAGE... WE ARE ALREADY LOGGED IN!! DONT FORGET IT!
			Characters.DecodeCharacters(LocalStorage.ReadLocalFile("characters.sma"));
			DecodePhrases(LocalStorage.ReadLocalFile("phrases.sma"));
		}

		internetDataLoaded = true;
	}

	/// <summary>
	/// Gets total registered users
	/// </summary>
	/// <returns>The total users number.</returns>
	public static IEnumerator GetTotalUsersNumber()
	{
		WWW www = new WWW ( AppConfig.url_php + "query.php?query=get_total_number_users");
		yield return www;
		if (www.error != null) {
			Debug.LogWarning ("Error getting users number: " + www.error);
		} else if (www.text.Contains ("OK")) {
			//Contador
			string con = www.text.Replace ("OK", string.Empty);
			// The body is "OK" followed by the count, for example "OK1234" gives 1234. ToInt32
			// throws on non-numeric text.
			AppConfig.totalUsersNumber = System.Convert.ToInt32 (con);
			Debug.Log ("Total users:" + AppConfig.totalUsersNumber);
		}
	}

	public static IEnumerator GetWebCharacters()
	{
		WWW www = new WWW ( AppConfig.url_php + "query.php?query=get_characters");
		yield return www;
		if (www.error != null) {
			Debug.LogWarning ("Error getting characters: " + www.error);
		} else {
			Debug.Log (www.text);
			if (www.text.Contains ("OK")) {
				string json = www.text.Remove (www.text.IndexOf ("OK"), 2);
				Characters.DecodeCharacters (json);
				// The cache is overwritten only on an "OK" response, so a failed request keeps the
				// previous copy for offline runs.
				LocalStorage.SaveLocalFile ("characters.sma", json);
			}
		}
	}
	/// <summary>
	/// Gets random phrases
	/// </summary>
	/// <returns>The random phrases.</returns>
	IEnumerator GetRandomPhrases()
	{
		WWW www = new WWW ( AppConfig.url_php + "query.php?query=get_random_phrases");
		yield return www;
		//ERROR
		if(www.error != null)
		{
			Debug.LogWarning ("Error getting phrases: " + www.error);
		}
		else
		{
			Debug.Log ("Random phrases WWW: " + www.text);
			if (www.text.Contains ("OK")) {
				//QUE BORRI EL OK DEL PRINCIPIO Y CONVERTIM A JSON (TXT)
				string json = www.text.Remove (www.text.IndexOf ("OK"), 2);
				// Same caching rule as for characters: a failed request leaves the old phrases
				// file in place.
				LocalStorage.SaveLocalFile ("phrases.sma", json);
				DecodePhrases (json);

			}
		}
	}
	/// <summary>
	/// Decodes the phrases.
	/// </summary>
	/// <param name="json">Json.</param>
	void DecodePhrases(string json)
	{
		SimpleJSON.JSONNode N = SimpleJSON.JSON.Parse(json);
		int nItms = N.Count;
		AppConfig.randomPhrases = new string[nItms];
		for(int i = 0; i < nItms; ++i)
		{
			// ToString on a string node returns it in quotes, and Replace strips them. Escapes
			// such as \n stay as literal text, and SceneLoader turns them into line breaks.
			AppConfig.randomPhrases [i] = N [i].ToString().Replace("\"", string.Empty);
		}
	}

	// Update is called once per frame
	void Update () {
		// loadingMap makes LoadScene run only once, instead of on every frame until the scene
		// switches.
		if (internetDataLoaded && canLoadMap && !loadingMap) {
			loadingMap = true;

			//GO TO MENU!!
			SceneManager.LoadScene ("Menu");		
		
		}

	}
}
