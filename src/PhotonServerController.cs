/*
 * Matchmaking for two-player online matches over Photon. Initialize shows the waiting screen and
 * connects, or joins the lobby if already connected. Room list updates trigger a search for an
 * open room of the same arena, else a new room is created with a ten-second timeout. When an
 * opponent joins, the master starts an RPC handshake: each side sends its profile, then the master
 * starts the game on both after eight seconds. If the timeout fires first, the master disconnects
 * and plays a generated bot. Start must run before the static methods, which use _main and
 * photonView.
 */
using UnityEngine;

public class PhotonServerController : MonoBehaviour {


	/// <summary>
	/// Static so static methods and RPC senders can reach it; set in Start from this GameObject.
	/// </summary>
	public static PhotonView photonView;
	public static PhotonServerController _main;



	void Start () 
	{
		_main = this;
		photonView = GetComponent<PhotonView>();
	}




	public static void Initialize()
	{
		MenuUIController._main.Open_OnlineWaitingForPlayer ();

		if (PhotonNetwork.connectionState != ConnectionState.Connected)
		{
			Debug.Log ("Initializing Photon...");
			PhotonNetwork.autoJoinLobby = false;
			// The lobby is not auto-joined here; OnConnectedToMaster joins it and the room search
			// runs from OnReceivedRoomListUpdate.
			PhotonNetwork.ConnectUsingSettings ("v1.0");
		}
		else
		{
			Debug.Log ("Photon already connected: " + PhotonNetwork.connectionState.ToString ());
			TryToConnectToLobby ();
		}
	}

	public static void DisconnectFromServer()
	{
		if (MenuUIController._main != null) {
			MenuUIController._main.Close_OnlineWaitingForPlayer ();
		}

		if (PhotonNetwork.connectionState == ConnectionState.Connected) 
		{
			Debug.Log ("Disconecting from server...");
			PhotonNetwork.LeaveRoom ();
			PhotonNetwork.LeaveLobby ();
			PhotonNetwork.Disconnect ();
		}

		// The pending bot timeout is cancelled even when not connected, so the bot fallback does
		// not fire after leaving.
		if (_main != null) {
			_main.CancelInvoke ("OnFoundRandomEnemyTimedOut");
		}
	}

	public void CancelQueueForMatch()
	{
		CancelInvoke ("CancelQueueForMatch()");
		DisconnectFromServer ();
	}




	public static void TryToConnectToLobby()
	{
		PhotonNetwork.JoinLobby ();
		Debug.Log ("Joining Lobby...");
	}


	public static void TryToJoinRandomGame()
	{
		Debug.Log ("Trying to join random game");
		OnlineGameController.enemyIsBot = false;
		PhotonNetwork.autoJoinLobby = true;
		// Clears a timeout left from an earlier search before starting a new one.
		_main.CancelInvoke ("OnFoundRandomEnemyTimedOut");
		Initialize ();
	}









	#region PhotonCalbacks

	public virtual void OnConnectedToMaster()
	{
		Debug.Log ("OnConnectedToMaster()");
		TryToConnectToLobby ();
	}

	public virtual void OnPhotonRandomJoinFailed()
	{
		Debug.Log("OnPhotonRandomJoinFailed() Creating new one...");
		CreateRandomMatch ();
	}

	public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		Debug.LogError ("Cause: "+cause);
		DisconnectFromServer ();
	}

	public virtual void OnJoinedLobby()
	{
		Debug.Log ("OnJoinedLobby();");
	}

	private void CreateRandomMatch()
	{
		// The arena id sits between "_Arena" and "_": arena 3 gives names like
		// "SMARoom_Arena3_4821", suffix 1 to 9999.
		string roomName = "SMARoom_Arena"+OnlineGameController.arenaSettings.arenaId + "_" + Random.Range (1, 10000);
		RoomOptions roomOptions = new RoomOptions(){ IsVisible = true, MaxPlayers = 2 };
		PhotonNetwork.CreateRoom(roomName, roomOptions, TypedLobby.Default);
		// If no opponent connects within 10 seconds, OnFoundRandomEnemyTimedOut takes over.
		Invoke ("OnFoundRandomEnemyTimedOut", 10);
	}



	private void OnReceivedRoomListUpdate()
	{
		Debug.Log("OnReceivedRoomListUpdate()");
		LookForRandomRooms ();
	}

	private void LookForRandomRooms()
	{
		Debug.Log("Looking for random rooms..");
		bool foundRoom = false;
		foreach(RoomInfo game in PhotonNetwork.GetRoomList())
		{
			Debug.Log("Room found: "+game.Name);
			// The trailing underscore keeps arena 1 from matching arena 12 rooms. Only the first
			// match is joined.
			if(game.IsOpen && game.Name.Contains("_Arena"+OnlineGameController.arenaSettings.arenaId + "_"))
			{
				print("game name is: "+game.Name);
				JoinRandomMatch (game.Name);
				foundRoom = true;
				break;
			}
		}
		if (!foundRoom) 
		{
			CreateRandomMatch ();
		}
	}

	private void JoinRandomMatch(string _roomName)
	{
		PhotonNetwork.JoinRoom (_roomName);
	}

	public void OnJoinedRoom()
	{
		Debug.Log("Connected to Room: " + PhotonNetwork.room.Name);
	}

	public virtual void OnPhotonInstantiate()
	{
		Debug.Log("OnPhotonInstantiate()");
	}

	private void OnFoundRandomEnemyTimedOut()
	{
		Debug.Log("OnFoundRandomEnemyTimedOut, adding bot");
		// Only the master falls back to a bot; it leaves the network before the offline match
		// starts.
		if (PhotonNetwork.isMasterClient) {
			OnlineGameController.enemyIsBot = true;

			AudioManager.PlaySound ("start_slap");
			DisconnectFromServer ();

			// create a enemy user data

			OnlineGameController.SetUserEnemy ("Guest" + Random.Range(9999, 99999).ToString(), Random.Range(2, 10), Random.Range(1,20), GetRandomPlayer (), string.Empty);
			MenuUIController._main.Open_OnlinePreGame ();
			Invoke ("LaunchGame", 8);
		}
	}

	private string GetRandomPlayer()
	{
		string[] characters = new string[]{"trump", "clown", "celebrity", "alien", "teddy", "monkey", "zombie", "motherinlaw", "popstar", "referee"};
		// The integer Random.Range excludes its upper bound, so each of the ten names can be
		// picked.
		return characters[Random.Range(0, characters.Length)];
	}


	private void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		Debug.Log("OnPhotonPlayerConnected: "+player);
		// A real opponent cancels the bot timeout on both sides.
		CancelInvoke ("OnFoundRandomEnemyTimedOut");
		OnlineGameController.enemyIsBot = false;

		if (PhotonNetwork.isMasterClient) {
			AudioManager.PlaySound ("start_slap");
			// Only the master starts the handshake, so it runs once per match.
			photonView.RPC ("RPC_PreStartGame", PhotonTargets.All, "PRESTART");
		}
	}

	private void OnFailedToConnectToPhoton()
	{
		Debug.LogWarning("OnFailedToConnectToPhoton");
		MenuUIController._main.OpenOrClose_NoInternet (true);
	}

	[PunRPC]
	public void RPC_PreStartGame(string msg)
	{
		string facebookId = string.Empty;
		if(UserManager.user.facebookLinked && UserManager.user.facebookUser != null && !string.IsNullOrEmpty(UserManager.user.facebookUser.id))
		{
			facebookId = UserManager.user.facebookUser.id;
		}
		// Field order is the contract read by ReceiveEnemyData: name, level, trophies, character
		// tag, Facebook id (empty unless linked).
		string[] data = {UserManager.user.online_name, UserManager.user.level.ToString(), UserManager.GetUserTrophies().ToString(), UserManager.user.online_characterTag.ToString(), facebookId};
		photonView.RPC ("ReceiveEnemyData", PhotonTargets.Others, data);
	}

	[PunRPC]
	public void ReceiveEnemyData(string[] enemyData)
	{
		Debug.Log("Enemy user data received...");

		// Level and trophies are parsed as 16-bit integers, so each must fit in that range.
		OnlineGameController.SetUserEnemy (enemyData[0].ToString(), System.Convert.ToInt16(enemyData [1]), System.Convert.ToInt16(enemyData[2]), enemyData[3].ToString(), enemyData[4]);
		Debug.Log("Receiving match settings: "+PhotonNetwork.isMasterClient +" >> "+enemyData[0]+" / "+enemyData[1]+" / "+enemyData[2]+" / "+enemyData[3]);

		if (PhotonNetwork.isMasterClient) {
			// The master starts the game only after receiving the other side's data, so both sides
			// hold enemy data first.
			photonView.RPC ("RPC_StartGame", PhotonTargets.All, "PRESTART");
		}
	}

	[PunRPC]
	public void RPC_StartGame(string msg)
	{
		Debug.Log("Room ready for a fight... lauching game!");
		MenuUIController._main.Open_OnlinePreGame ();
		// Same eight-second pre-game delay as the bot path.
		Invoke ("LaunchGame", 8);
	}

	private void LaunchGame()
	{
		// note: this is called by both the master and the client
		MenuController._main.OpenGame();
	}
	#endregion

}
