using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using SimpleJSON;

/// <summary>
/// Usuario del juego
/// </summary>
public class UserManager : MonoBehaviour {

	/// <summary>
	/// Modelo de usuario
	/// </summary>
	[System.Serializable]
	public class User
	{
		public string id = string.Empty;
		public string guest_name = string.Empty;



		public int currency_hate;
		public int currency_love;
		public int currency_hard;

		public int level;
		public int level_minSwipes;
		/// <summary>
		/// The default matches the first reward threshold of 250.
		/// </summary>
		public int level_targetSwipes = 250;
		public int level_totalSwipes;

		//online stuff needed
		public int online_trophies;//this is the sum of all arenas trophies > Set this to UserManager.GetUserTrophies() to update it
		public int online_LastTrophies;//TROPHIES WON IN LAST FIGHT
		public int online_LastTrophiesInArena;//ARENA IN WHICH THE LAST TROPHIES WERE WON
		public string online_name = string.Empty;//player name is set
		public string online_characterTag = "trump";//character player uses

		public FacebookUser facebookUser;
		public bool facebookLinked;
		public Sprite userAvatar;

	}

	/// <summary>
	/// MODELO DE USUARIO DE FACEBOOK
	/// </summary>
	[System.Serializable]
	public class FacebookUser
	{
		public string first_name = string.Empty;
		public string id = string.Empty;
		public Sprite profileImageSprite;

	}
		
	public static UserManager _main;

	/// <summary>
	/// ID DEL DISPOSITIVO
	/// </summary>
	public static string deviceId;

	/// <summary>
	/// USUARIO ACTUAL
	/// </summary>
	public static User user;

	/// <summary>
	/// Rebuilt from scratch on every CalculateUserLevel call.
	/// </summary>
	public static List<LevelReward> levelTargets;

	void Start () {
		_main = this;
	}

	/// <summary>
	/// Inicializa el usuario
	/// </summary>
	public static void InitializeUser()
	{
		Debug.Log ("Initializing user...");
		// Starts from a fresh User. Without a saved USER_ID, CreateUserFromLocal leaves the
		// defaults in place.
		user = new User ();
		deviceId = SystemInfo.deviceUniqueIdentifier;

		//load saved data from previous sessions
		CreateUserFromLocal ();
	}

	/// <summary>
	/// Inicia sessión con el servidor o crea usuario nuevo
	/// </summary>
	/// <returns>The in.</returns>
	public static IEnumerator LogIn()
	{
		
		WWWForm form = new WWWForm ();
		// The device id is always sent. The Facebook fields are added only when both the id and
		// the name are non-empty.
		form.AddField ("deviceId", deviceId);

		//if there is facebook account and id is not null... pass it to post to link account
		if(user.facebookUser != null && !string.IsNullOrEmpty(user.facebookUser.id) && !string.IsNullOrEmpty(user.facebookUser.first_name))
		{
			form.AddField ("facebookId", user.facebookUser.id);
			form.AddField ("facebookName", user.facebookUser.first_name);
		}

		//IF THIS IS NOT FIRST TIME PLAYING... WE NEED TO PASS THIS TO SERVER TO CHECK IF DEVICE IS ALREADY CONNECTED OR ITS A NEW ONE! IMPORTANT
		WWW www = new WWW (AppConfig.url_php + "login.php", form);
		yield return www;
		//ERROR
		if(www.error != null)
		{
			Debug.LogWarning(www.error);
		}
		else
		{
			Debug.Log (www.text);
			//RESPUESTA OK... EL USUARIO EXISTÍA Y HEMOS RECIBIDO LOS DATOS
			if(www.text.Contains("OK"))
			{
				Debug.Log ("Login succesful! :D");
				//QUE BORRI EL OK DEL PRINCIPIO Y CONVERTIM A JSON (TXT)
				string json = www.text.Replace("OK", string.Empty);
				if(json.Contains("FB_LINK"))
				{
					json = json.Replace ("FB_LINK", string.Empty);
					Debug.Log ("Facebook account linked!");
				}
				CreateUser(json);
			}
			else
			{
				Debug.LogWarning ("No login done... check for offline data");
			}
		}
	}

	/// <summary>
	/// Crea usuario a partir de información de la base de datos
	/// </summary>
	/// <param name="json">Json.</param>
	public static void CreateUser(string json)
	{
		//HEMOS RECIBIDO LOS DATOS... CREAMOS EL USUARIO A PARTIR DE LOS DATOS DEL JSON

		User userTmp = new User();
		// Only the id from this response is kept, via PlayerPrefs. All other user fields are then
		// reread from local storage, not taken from userTmp.
		JsonUtility.FromJsonOverwrite (json, userTmp);

		//GUARDAMOS EL ID
		PlayerPrefs.SetString ("USER_ID", userTmp.id);

		// Runs after USER_ID is set, so it takes the loading path instead of starting another
		// login.
		CreateUserFromLocal ();
		Debug.Log ("Guest name: " + user.guest_name + " / " + user.online_name);
		Debug.Log ("User id: " + user.id);
	}

	public static void TrySetFacebookUserInfo()
	{
		if (user.facebookUser != null && !string.IsNullOrEmpty (user.facebookUser.first_name)) {
			user.online_name = user.facebookUser.first_name;	
		}

	}

	/// <summary>
	/// Crea usuario a partir de la información local
	/// </summary>
	public static void CreateUserFromLocal()
	{
		// With no saved id nothing is loaded. When online, LogIn is started on WWWManager, and a
		// successful login returns here through CreateUser with the key now set.
		if (!PlayerPrefs.HasKey ("USER_ID")) {
			Debug.Log ("NO USER LOCAL DATA SAVED... NEED INTERNET!");

			if (AppConfig.isOnline) {
				//THIS IS FIRST TIME OPENING THE GAME... WE ARE ONLINE... WE NEED LOGIN
				WWWManager._main.StartCoroutine (UserManager.LogIn ());
			}
			return;

		}

		if (user == null) {
			user = new User ();
		}

		user.id = PlayerPrefs.GetString ("USER_ID");
		user.currency_hate = PlayerPrefsManager.TryGetPlayerPrefabInt ("USER_HATE");
		user.currency_love = PlayerPrefsManager.TryGetPlayerPrefabInt ("USER_LOVE");
		user.currency_hard = PlayerPrefsManager.TryGetPlayerPrefabInt ("USER_HARD");

		//ASIGNAR NOMBRE DE INVITADO O FACEBOOK
		user.guest_name = PlayerPrefs.GetString ("guest_name");
		if (string.IsNullOrEmpty (user.guest_name)) {
			//CASE IF NAME IS NOT SAVED FOR WHATEVER REASON... SET GUEST WITH ID
			user.guest_name = "Guest" + user.id;
		}
		// Written back so later loads reuse the same name.
		PlayerPrefs.SetString ("guest_name", user.guest_name);
		// Reset to the guest name first. TrySetFacebookUserInfo replaces it only when a Facebook
		// first name is stored.
		user.online_name = user.guest_name;


		CalculateUserLevel ();

		// Rebuilt from PlayerPrefs on every load, so any downloaded profile image is dropped.
		user.facebookUser = new FacebookUser ();
		user.facebookUser.id = PlayerPrefsManager.TryGetPlayerPrefabString ("USER_FB_ID");
		user.facebookUser.first_name = PlayerPrefsManager.TryGetPlayerPrefabString ("USER_FB_NAME");
		user.facebookUser.profileImageSprite = null;
		// Only ever set to true here. LogoutUserFromFacebook clears it before reloading.
		if (!string.IsNullOrEmpty (user.facebookUser.id)) {
			user.facebookLinked = true;
		}

		//Set facebook user info... user name
		TrySetFacebookUserInfo ();

		Debug.Log ("User created from local: " + user.id + " // FB: " + user.facebookUser.first_name + " >> linked: " + user.facebookLinked);
	}

	/// <summary>
	/// Thresholds must ascend. Entry i is the cumulative swipe total that ends level i. There are
	/// 22 entries, the last being 40000.
	/// </summary>
	public static void InitializeLevelTargetValues()
	{
		levelTargets = new List<LevelReward> ();

		AddLevelReward (250, PanelLevelUp.LevelUpRewardTypes.Currency);
		AddLevelReward (750, PanelLevelUp.LevelUpRewardTypes.Items);
		AddLevelReward (1750, PanelLevelUp.LevelUpRewardTypes.Currency);
		AddLevelReward (3250, PanelLevelUp.LevelUpRewardTypes.Items);

		AddLevelReward (5000, PanelLevelUp.LevelUpRewardTypes.Weapon);
		AddLevelReward (7000, PanelLevelUp.LevelUpRewardTypes.Items);
		AddLevelReward (9000, PanelLevelUp.LevelUpRewardTypes.Items);
		AddLevelReward (11000, PanelLevelUp.LevelUpRewardTypes.Weapon);
		AddLevelReward (13000, PanelLevelUp.LevelUpRewardTypes.Items);
		AddLevelReward (15000, PanelLevelUp.LevelUpRewardTypes.Items);
		AddLevelReward (17000, PanelLevelUp.LevelUpRewardTypes.Weapon);
		AddLevelReward (19000, PanelLevelUp.LevelUpRewardTypes.Items);
		AddLevelReward (21000, PanelLevelUp.LevelUpRewardTypes.Items);
		AddLevelReward (23000, PanelLevelUp.LevelUpRewardTypes.Weapon);
		AddLevelReward (25000, PanelLevelUp.LevelUpRewardTypes.Items);
		AddLevelReward (27000, PanelLevelUp.LevelUpRewardTypes.Items);
		AddLevelReward (29000, PanelLevelUp.LevelUpRewardTypes.Weapon);
		AddLevelReward (31250, PanelLevelUp.LevelUpRewardTypes.Items);
		AddLevelReward (33500, PanelLevelUp.LevelUpRewardTypes.Items);
		AddLevelReward (35750, PanelLevelUp.LevelUpRewardTypes.Items);
		AddLevelReward (37500, PanelLevelUp.LevelUpRewardTypes.Items);
		AddLevelReward (40000, PanelLevelUp.LevelUpRewardTypes.Currency);
	}

	/// <summary>
	/// Adds the level reward.
	/// </summary>
	/// <param name="_target">Target.</param>
	/// <param name="_type">Type.</param>
	public static void AddLevelReward (int _target, PanelLevelUp.LevelUpRewardTypes _type)
	{
		LevelReward lr = new LevelReward ();
		lr.levelTarget = _target;
		lr.rewardType = _type;
		levelTargets.Add (lr);

	}

	public class LevelReward
	{
		public PanelLevelUp.LevelUpRewardTypes rewardType;
		public int levelTarget;
	}

	/// <summary>
	/// Levels of the user.
	/// </summary>
	public static void CalculateUserLevel()
	{
		InitializeLevelTargetValues ();
		// Total swipes is the sum of TOTAL_HATE and TOTAL_LOVE.
		user.level_totalSwipes = PlayerPrefs.GetInt ("TOTAL_HATE", 0) + PlayerPrefs.GetInt ("TOTAL_LOVE", 0);
		user.level = 0;
		user.level_minSwipes = 0;
		// Starts at level 0 with a range of 0 to 250.
		user.level_targetSwipes = levelTargets [0].levelTarget;
		user.level = SearchForNextUserLevel();


		PlayerPrefs.SetInt ("USER_LEVEL", user.level);

		Debug.Log ("Current level: " + user.level + " // " + user.level_totalSwipes);
		
	}

	/// <summary>
	/// Searchs for next user level.
	/// </summary>
	/// <returns>The next user level.</returns>
	public static int SearchForNextUserLevel()
	{
		int levelgot = user.level;

		// The check is strict: exactly 250 swipes stays at level 0. With 800 swipes: level 1 (min
		// 250, target 750), then level 2 (min 750, target 1750), then stop. Above 40000 the level
		// is 22, and each further level needs 3000 more swipes, so the next target is 43000.
		if (user.level_totalSwipes > user.level_targetSwipes) {
			user.level++;
			user.level_minSwipes = user.level_targetSwipes;
			if (user.level < levelTargets.Count) {
				user.level_targetSwipes = levelTargets [user.level].levelTarget;
			} else {
				//IF WE GOT MORE THAN THE ARRAY CAPACITY... WE WILL RECALCULATE FROM HERE... OT SOME FORMULA... FOR NO BUGS
				user.level_targetSwipes = user.level_targetSwipes + 3000;		
			}
			//DO THE LOOP TO SEARCH FOR NEXT LEVEL
			levelgot = SearchForNextUserLevel();
		}

		// levelgot carries the deepest call's level back up. Recursion depth equals the number of
		// levels gained.
		return levelgot;
	}

	/// <summary>
	/// Userdates the user currency from local.
	/// </summary>
	public static void UpdateUserCurrencyFromLocal ()
	{
		user.currency_hate = PlayerPrefsManager.TryGetPlayerPrefabInt ("USER_HATE");
		user.currency_love = PlayerPrefsManager.TryGetPlayerPrefabInt ("USER_LOVE");
		user.currency_hard = PlayerPrefsManager.TryGetPlayerPrefabInt ("USER_HARD");
	}

	/// <summary>
	/// Saves the user local data.
	/// </summary>
	public static void SaveUserLocalData ()
	{
		if (user == null) {
			Debug.Log ("NO USER LOADED...");
			return;
		}

		PlayerPrefs.SetString ("USER_ID", user.id);
		PlayerPrefs.SetInt ("USER_HATE", user.currency_hate);
		PlayerPrefs.SetInt ("USER_LOVE", user.currency_love);
		PlayerPrefs.SetInt ("USER_HARD", user.currency_hard);
		UpdateUserCurrencyFromLocal ();
		// Flushes the keys written above to disk.
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Gets the user trophies.
	/// </summary>
	/// <returns>The user trophies.</returns>
	public static int GetUserTrophies()
	{
		//GETS HOW MANY TROPHIES DOES THE USER HAS EARNED
		int trophies = 0;

		// Arenas are numbered from 1 to numArenas, with keys "ArenaTrophies1", "ArenaTrophies2",
		// and so on.
		for (int a = 1; a <= PanelArenaManager.numArenas; a++) {
			trophies += PlayerPrefs.GetInt ("ArenaTrophies" + a, 0);
		}

		//Save trophies in once to optimize
		PlayerPrefs.SetInt("TOTAL_TROPHIES",trophies);
		user.online_trophies = trophies;

		return trophies;
	}

	/// <summary>
	/// Gets user trophies per arena.
	/// </summary>
	/// <returns>The arena trophies.</returns>
	/// <param name="arenaId">Arena identifier.</param>
	public static int GetUserArenaTrophies(int arenaId)
	{
		return PlayerPrefs.GetInt ("ArenaTrophies" + arenaId, 0);
	}

	/// <summary>
	/// Adds the trophies.
	/// </summary>
	/// <param name="arenaId">Arena identifier.</param>
	/// <param name="value">Value.</param>
	/// <param name="maximumValue">Maximum value.</param>
	public static void AddTrophies(int arenaId, int value, int maximumValue)
	{
		Debug.Log ("Adding " + value + " to arena" + arenaId);

		int currentTrophies = PlayerPrefs.GetInt ("ArenaTrophies" + arenaId, 0);
		// A negative stored count is treated as 0 before adding. For example, 90 + 30 with a
		// maximum of 100 stores 100.
		if (currentTrophies < 0) {
			currentTrophies = 0;
		}

		currentTrophies += value;

		if (currentTrophies > maximumValue) {
			currentTrophies = maximumValue;
		}

		PlayerPrefs.SetInt ("ArenaTrophies" + arenaId, currentTrophies);
		PlayerPrefs.Save ();

		//UPDATE USER TROPHIES NUMBER
		GetUserTrophies ();
	}

	/// <summary>
	/// Removes the trophies.
	/// </summary>
	/// <param name="arenaId">Arena identifier.</param>
	/// <param name="value">Value.</param>
	public static void RemoveTrophies(int arenaId, int value)
	{
		int currentTrophies = PlayerPrefs.GetInt ("ArenaTrophies" + arenaId, 0);
		currentTrophies -= value;
		// Floors at zero, so 10 - 25 stores 0.
		if (currentTrophies < 0) {
			currentTrophies = 0;
		}
		PlayerPrefs.SetInt ("ArenaTrophies" + arenaId, currentTrophies);
		//UPDATE USER TROPHIES NUMBER
		GetUserTrophies ();
	}

	/// <summary>
	/// Sets the facebook user.
	/// </summary>
	/// <param name="facebookUserJson">Facebook user json.</param>
	public static void SetFacebookUser(string facebookUserJson)
	{
		//SI USER ESTA VACIO, RETORNA
		if (user == null) {
			Debug.Log ("SetFacebookUser: User empty");
			return;
		}
		// Only fields present in the JSON are overwritten. Absent fields keep their current
		// values. Before the first login there is no Facebook user yet.
		if (user.facebookUser == null)
			user.facebookUser = new FacebookUser ();
		JsonUtility.FromJsonOverwrite (facebookUserJson, user.facebookUser);
		PlayerPrefs.SetString ("USER_FB_NAME", user.facebookUser.first_name);
		PlayerPrefs.SetString ("USER_FB_ID", user.facebookUser.id);
		SaveUserLocalData ();
		// Rebuilds facebookUser from the keys just saved, so online_name becomes the Facebook
		// first name.
		CreateUserFromLocal ();
		Debug.Log ("Facebook user assigned: " + user.facebookUser.first_name);
	}
	public static void LogoutUserFromFacebook()
	{
		//SI USER ESTA VACIO, RETORNA
		if (user == null) {
			Debug.Log ("LogoutUserFromFacebook: User empty");
			return;
		}
		// The keys are deleted before the reload so that CreateUserFromLocal finds no Facebook id
		// and leaves the account unlinked.
		PlayerPrefs.DeleteKey("USER_FB_NAME");
		PlayerPrefs.DeleteKey("USER_FB_ID");
		user.online_name = user.guest_name;
		user.facebookUser.profileImageSprite = null; //DELETE THE PROFILE IMAGE
		user.facebookLinked = false;//SET NOT LINKED
		SaveUserLocalData ();
		CreateUserFromLocal ();
		Debug.Log ("Facebook user unassigned");

	}

	/// <summary>
	/// Fbs the get picture.
	/// </summary>
	/// <param name="result">Result.</param>
	public static void FbGetPicture(IGraphResult result)
	{
		if (result.Texture != null) {			
			Debug.Log ("Me profile image downloaded.");
			// The rect is a fixed 256×256 from the origin, so the texture must be at least that
			// size. The pivot is the bottom-left corner.
			user.facebookUser.profileImageSprite = Sprite.Create (result.Texture, new Rect (0, 0, 256, 256), new Vector2 ());
		}
	}

	/// <summary>
	/// Adds the currency to user.
	/// </summary>
	/// <param name="ammount">Ammount.</param>
	/// <param name="currency">Currency.</param>
	/// <param name="saveStats">If set to <c>true</c> save stats.</param>
	public static void AddCurrency(int ammount, Currencies currency, bool saveStats = true)
	{
		if (user == null) {
			Debug.Log ("NO USER LOADED...");
			return;
		}


		switch (currency) {
		case Currencies.Hate:
			user.currency_hate += ammount;

			if (saveStats) {
				// Lifetime totals and achievements grow only when saveStats is true. The balance
				// changes either way.
				PlayerPrefsManager.IncrementPlayerPrefsValue ("TOTAL_HATE_COINS", ammount);
				AchievementsManager.IncrementAchievementValue ("TOTAL_HATE_COINS", ammount);
			}

			break;
		case Currencies.Love:
			user.currency_love += ammount;
			if (saveStats) {
				PlayerPrefsManager.IncrementPlayerPrefsValue ("TOTAL_LOVE_COINS", ammount);				
				AchievementsManager.IncrementAchievementValue ("TOTAL_LOVE_COINS", ammount);
			}
			break;
		case Currencies.Hard:
			user.currency_hard += ammount;
			if (saveStats) {
				PlayerPrefsManager.IncrementPlayerPrefsValue ("TOTAL_GEMS", ammount);			
				AchievementsManager.IncrementAchievementValue ("TOTAL_GEMS", ammount);
			}
			break;
		}
		SaveUserLocalData ();
	}

	/// <summary>
	/// Checks the enought currency.
	/// </summary>
	/// <returns><c>true</c>, if enought currency was checked, <c>false</c> otherwise.</returns>
	/// <param name="ammount">Ammount.</param>
	/// <param name="currency">Currency.</param>
	public static bool CheckEnoughtCurrency(int ammount, Currencies currency)
	{
		switch (currency) {
		case Currencies.Hate:
			// The comparison is inclusive, so spending exactly the whole balance is allowed.
			if (ammount <= user.currency_hate) {
				return true;
			}
			break;

		case Currencies.Love:
			if (ammount <= user.currency_love) {
				return true;
			}
			break;

		case Currencies.Hard:
			if (ammount <= user.currency_hard) {
				return true;
			}
			break;
		}

		return false;
	}

	/// <summary>
	/// Spends to user.
	/// </summary>
	/// <returns><c>true</c>, if currency was spent, <c>false</c> otherwise.</returns>
	/// <param name="ammount">Ammount.</param>
	/// <param name="currency">Currency.</param>
	public static bool SpendCurrency(int ammount, Currencies currency)
	{
		// When the balance is short, this returns false and changes nothing.
		if (CheckEnoughtCurrency (ammount, currency)) {
			switch (currency) {
			case Currencies.Hate:
				user.currency_hate -= ammount;
				PlayerPrefsManager.IncrementPlayerPrefsValue ("TOTAL_SPEND_SILVER", ammount);
				// Spend statistics use the keys SILVER, GOLD and GEMS for Hate, Love and Hard
				// respectively.
				AchievementsManager.IncrementAchievementValue ("TOTAL_SPEND_SILVER", ammount, false);
				break;
			case Currencies.Love:
				user.currency_love -= ammount;
				PlayerPrefsManager.IncrementPlayerPrefsValue ("TOTAL_SPEND_GOLD", ammount);
				AchievementsManager.IncrementAchievementValue ("TOTAL_SPEND_GOLD", ammount, false);
				break;
			case Currencies.Hard:
				user.currency_hard -= ammount;
				PlayerPrefsManager.IncrementPlayerPrefsValue ("TOTAL_SPEND_GEMS", ammount);
				AchievementsManager.IncrementAchievementValue ("TOTAL_SPEND_GEMS", ammount, false);
				break;
			}
			//SAVE NEW ACHIEVEMENT DATA
			AchievementsManager.SaveAchievementsOnLocal();
			SaveUserLocalData ();
			return true;
		} 
		return false;
	}


	/// <summary>
	/// Currency type availables
	/// </summary>
	public enum Currencies
	{
		 Hate = 0, Love = 1, Hard =2
	}
}
