/*
 * Fills two player slots, the local user and the enemy, with name, trophies, bet and a locally
 * stored thumbnail, then eases the numbers in Update. One component serves two screens, chosen by
 * isEndScreenPanel. Before the match, both bets drain into the pot total. At the end screen, the
 * pot flows to the winner, or back to both players on a draw, and trophies ease from their
 * pre-match counts. End-screen counting waits for endScreenCanStartCountingGems, which
 * StartCountingGems sets three seconds after Initialize. Update reads OnlineGameController's arena
 * settings and enemy every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class PanelOnlinePreGame : MonoBehaviour {
	
	[System.Serializable]
	public class ClassUIPlayer
	{
		public Text player_Name;
		public Text player_Trophies;
		/// <summary>
		/// The animated value behind player_Trophies; the Text shows it converted to a whole number
		/// each frame.
		/// </summary>
		public float intPlayerTrophies;
		public Image player_Thumb;
		public Text player_Bet;
		public float intPlayerBet;

		public bool thumbDownloading = false;
		/// <summary>
		/// Set once a local thumbnail file is found, so later LoadThumb calls return without
		/// reading the file again.
		/// </summary>
		public bool thumbLoaded = false;
	}


	public ClassUIPlayer player1;
	public ClassUIPlayer player2;
	
	public SocialImageAutoLoader player2avatarImage;
	
	public Text textTotalBet;
	/// <summary>
	/// The pot value shown in textTotalBet: it rises from 0 to the prize before the match and falls
	/// from the prize toward 0 on the end screen.
	/// </summary>
	private float intTotalBet;

	public bool isEndScreenPanel = false;
	public bool endScreenCanStartCountingGems = false;

	public Image backgroundImage;


	public void Initialize()
	{
		// Returning here also skips the Invoke below, so the end-screen counting never starts in
		// this case.
		if(OnlineGameController.userEnemy == null || UserManager.user == null)
		{
			Debug.Log("NULL user enemy");
			return;
		}

		InitializeClassUIPrefab(player1, UserManager.user);
		InitializeClassUIPrefab(player2, OnlineGameController.userEnemy);

		if(isEndScreenPanel)
		{
			intTotalBet = OnlineGameController.arenaSettings.prize;
			// Convert.ToInt16 rounds to the nearest whole number and throws for values outside the
			// Int16 range; the same holds for every conversion in Update.
			textTotalBet.text = System.Convert.ToInt16(intTotalBet).ToString();
		}
		else
			intTotalBet = 0;

		if(player2avatarImage!=null && OnlineGameController.userEnemy.facebookLinked && OnlineGameController.userEnemy.facebookUser != null)
		{
			player2avatarImage.SetUserAndLoad(OnlineGameController.userEnemy.facebookUser.id);
		}

		endScreenCanStartCountingGems = false;
		// Invoke looks the method up by name, so this string must match StartCountingGems exactly.
		Invoke("StartCountingGems", 3);

		//Load image for backgorund
		if(backgroundImage!=null)
			backgroundImage.sprite = Resources.Load<Sprite>("ArenasBgs/arena"+OnlineGameController.arenaSettings.arenaId);

	}

	private void StartCountingGems()
	{
		PlayGemsSound();
		endScreenCanStartCountingGems = true;
	}


	private void PlayGemsSound()
	{
		AudioManager.PlaySound("Effects/gems");
	}

	/// <summary>
	/// Initializes the user class UI with its user data.
	/// </summary>

	public void InitializeClassUIPrefab(ClassUIPlayer UIPrefab, UserManager.User user)
	{

		if(string.IsNullOrEmpty(user.online_name))
			UIPrefab.player_Name.text = user.guest_name;
		else
			UIPrefab.player_Name.text = user.online_name;

		if(isEndScreenPanel)
		{
			UIPrefab.intPlayerBet = 0;
			// The end screen starts from the trophies before the match and eases toward the
			// current count in Update; a match that never started shows the count as it is.
			UIPrefab.intPlayerTrophies = OnlineGameController.matchStarted ? user.online_LastTrophies : user.online_trophies;
			UIPrefab.player_Trophies.text = UIPrefab.intPlayerTrophies.ToString();
		}
		else
		{
			UIPrefab.intPlayerBet = OnlineGameController.arenaSettings.betValue;
			UIPrefab.player_Trophies.text = user.online_trophies.ToString();
		}

		UIPrefab.player_Bet.text = UIPrefab.intPlayerBet.ToString();

		LoadThumb(UIPrefab, user);
	}	

	public void LoadThumb(ClassUIPlayer UIPrefab, UserManager.User user)
	{
		if(UIPrefab.thumbLoaded)
		{
			UIPrefab.thumbDownloading = false;
			return;
		}

		// If no file exists for the character tag, nothing is loaded and thumbLoaded stays false,
		// so a later call tries again.
		string path = LocalStorage.GetLocalPath()+user.online_characterTag+".png";

		if(System.IO.File.Exists(path))
		{			

			byte[] bytes = LocalStorage.LoadImage(user.online_characterTag+".png");

			if(bytes.Length > 0)
			{
				Texture2D texture = new Texture2D(256, 256, TextureFormat.RGB24, false);
				texture.filterMode = FilterMode.Bilinear;
				texture.LoadImage(bytes);
				
				
				if(texture!=null)
				{
					// The pivot is at the bottom centre (0.5, 0), unlike the centred news image.
					Sprite mySprite2d = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.0f));
					
					
					UIPrefab.player_Thumb.sprite = mySprite2d;
				}
				
			}

			UIPrefab.thumbLoaded = true;
		}
	}

	
	void Update()
	{
		if(isEndScreenPanel)
		{
			if(!endScreenCanStartCountingGems)
				return;
			
			if(intTotalBet > 0)
			{
				// Lerp with t = deltaTime closes that fraction of the remaining gap each frame.
				// For example, a pot of 100 at 60 fps becomes 98.33 after one frame, so the count
				// slows as it nears 0.
				intTotalBet = Mathf.Lerp(intTotalBet, 0, Time.deltaTime);
				textTotalBet.text = System.Convert.ToInt16(intTotalBet).ToString();
			}

			// A win moves player1's bet toward the prize, and a loss in a started match moves
			// player2's. A draw moves player1's value toward the bet and shows it on both players.
			// A loss in a match that never started moves neither bet.
			if(OnlineGameController.imWinner)
			{
				if(player1.intPlayerBet < OnlineGameController.arenaSettings.prize)
				{
					player1.intPlayerBet = Mathf.Lerp(player1.intPlayerBet, OnlineGameController.arenaSettings.prize, Time.deltaTime);
					player1.player_Bet.text = System.Convert.ToInt16(player1.intPlayerBet).ToString();
				}
			}

			else if(!OnlineGameController.imWinner && !OnlineGameController.isDraw && OnlineGameController.matchStarted)
			{
				if(player2.intPlayerBet < OnlineGameController.arenaSettings.prize)
				{
					player2.intPlayerBet = Mathf.Lerp(player2.intPlayerBet, OnlineGameController.arenaSettings.prize, Time.deltaTime);
					player2.player_Bet.text = System.Convert.ToInt16(player2.intPlayerBet).ToString();
				}
			}
			else if(OnlineGameController.isDraw)
			{
				if(player1.intPlayerBet < OnlineGameController.arenaSettings.betValue)
				{
					player1.intPlayerBet = Mathf.Lerp(player1.intPlayerBet, OnlineGameController.arenaSettings.betValue, Time.deltaTime);
					player1.player_Bet.text = System.Convert.ToInt16(player1.intPlayerBet).ToString();
					player2.player_Bet.text = System.Convert.ToInt16(player1.intPlayerBet).ToString();
				}
			}

			player1.intPlayerTrophies = Mathf.Lerp(player1.intPlayerTrophies, UserManager.user.online_trophies, Time.deltaTime);
			player1.player_Trophies.text = System.Convert.ToInt16(player1.intPlayerTrophies).ToString();

			player2.intPlayerTrophies = Mathf.Lerp(player2.intPlayerTrophies, OnlineGameController.userEnemy.online_trophies, Time.deltaTime);
			player2.player_Trophies.text = System.Convert.ToInt16(player2.intPlayerTrophies).ToString();
		}
		else
		{
			if(intTotalBet < OnlineGameController.arenaSettings.prize)
			{
				intTotalBet = Mathf.Lerp(intTotalBet, OnlineGameController.arenaSettings.prize, Time.deltaTime);
				textTotalBet.text = System.Convert.ToInt16(intTotalBet).ToString();
			}

			if(player1.intPlayerBet > 0)
			{
				// Each bet shows what is left after half the pot has been taken from it. For
				// example, with betValue 50 and prize 100, a pot of 0 shows 50, a pot of 60 shows
				// 20, and a pot near 100 shows near 0. Player2's text mirrors player1's value, and
				// updates stop once player1's bet is no longer above 0.
				player1.intPlayerBet = OnlineGameController.arenaSettings.betValue - intTotalBet/2;
				player1.player_Bet.text = System.Convert.ToInt16(player1.intPlayerBet).ToString();
				player2.player_Bet.text = System.Convert.ToInt16(player1.intPlayerBet).ToString();
			}
		}
	}
}
