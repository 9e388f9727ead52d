/*
 * Drives one online match through WAITING, PRELOADING, INGAME, FINISHING and FINISH. SetUserEnemy
 * and arenaSettings must be set before InitializeOnlineGameMode resets the match and starts the
 * photon manager. Update waits for both ready flags and runs a 3-2-1-GO countdown, then
 * StartOnlineMatch charges the bet and the losing trophies up front. During play each side's timer
 * grows until that side finishes, and a bot is simulated locally when needed. The match ends on
 * the shared countdown or through FinishGameWithDelay, and ShowEndScreen picks the lower time as
 * winner and settles gems and trophies into static flags read by PanelOnlineEndScreen.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineGameController : MonoBehaviour
{
    public enum OnlineGameStates
    {
        WAITING,
        PRELOADING,
        INGAME,        
        FINISHING,
        FINISH
    }

    public UI_Manager _UIManager;

    public PhotonGameManager photonGameManager;

    /// <summary>
    /// Must be set before InitializeOnlineGameMode, which reads its name and avatar fields.
    /// </summary>
    public static UserManager.User userEnemy = null;

    /// <summary>
    /// Supplies the timeout, bet, prize, trophy steps, background and bot speeds, and must be
    /// assigned before InitializeOnlineGameMode.
    /// </summary>
    public static PanelArenaUI.ArenaSettings arenaSettings;

    public AudioSource multiplayerAudioSource; //Music...

    public static OnlineGameStates onlineGameState = OnlineGameStates.WAITING;

    public static bool enemyIsBot;
    public static SlapController.WEAPON_TYPES selectedWeaponType;

    /// <summary>
    /// Seconds left in the match: it starts from the arena timeout and CountDown lowers it once a
    /// second.
    /// </summary>
    public static int timerCountDownValue; //Player1 & Player2 with the same time left...

    //Player 1 ---------------------
    public float timerValue_Me = 0;
    public float knockOutValue_Me = 0;
    public bool isReady_Me = false;
    public bool isFinished_Me = false;
    //Player 2 ---------------------
    public float timerValue_Enemy = 0;
    public float knockOutValue_Enemy = 0;
    public bool isReady_Enemy = false;
    public bool isFinished_Enemy = false;

    /// <summary>
    /// When set, ShowEndScreen skips the time comparison and treats the opponent as gone.
    /// </summary>
    public static bool gameIsNullForDisconnection; //diconected...

    //Timer Result effect
    private float timerValue_MeAnim = 0;
    private float timerValue_EnemyAnim = 0;
    private bool canStartCountingTime;
    /// <summary>
    /// True only once the pre-game countdown has reached StartOnlineMatch; every currency and
    /// trophy payout in ShowEndScreen requires it.
    /// </summary>
    public static bool matchStarted;

    public static bool imWinner = false;
    public static bool isDraw = false;

    //PreGame...
    private int preGameTimerValue;
    public Text preGameTimerText;
    public GameObject panelPreGame;
    public GameObject panelPreGame_GetReady;
    public GameObject panelPreGame_CountDown;

    //EndScreen...
    public Text playerNameText_Me;
    public Text playerNameText_Enemy;

    public SocialImageAutoLoader player2avatarImage;

    public GameObject panelImDisconnected;

    public PanelOnlinePreGame panelOnlinePreGame;
    public PanelOnlineEndScreen panelOnlineEndScreen;

    public GameObject panelEndScreen;
    public Text panelEndScreen_Name_Me;
    public Text panelEndScreen_Name_Enemy;
    public Text panelEndScreen_Time_Me;
    public Text panelEndScreen_Time_Enemy;
    public Text panelEndScreen_Seconds_Me;
    public Text panelEndScreen_Seconds_Enemy;

    public GameObject effectGemsMe;
    public GameObject effectGemsEnemy;

    /// <summary>
    /// Resets every per-match field, including the static outcome flags, so no earlier result
    /// carries into this match. It then shows the get-ready panel and blocks slapping until the
    /// countdown ends.
    /// </summary>
    public void InitializeOnlineGameMode()
    {
        timerValue_Me = 0;
        timerValue_Enemy = 0;
        isReady_Me = false;
        isFinished_Me = false;
        knockOutValue_Me = 0;
        knockOutValue_Enemy = 0;
        isReady_Enemy = false;
        isFinished_Enemy = false;
        timerValue_MeAnim = 0;
        timerValue_EnemyAnim = 0;
        canStartCountingTime = false;
        matchStarted = false;
        imWinner = false;
        isDraw = false;
        gameIsNullForDisconnection = false;
        timerCountDownValue = arenaSettings.matchTimeOut;

        panelPreGame.SetActive(true);
        panelPreGame_GetReady.SetActive(true);
        panelPreGame_CountDown.SetActive(false);

        playerNameText_Me.text = UserManager.user.online_name;
        playerNameText_Enemy.text = userEnemy.online_name;

        panelEndScreen.SetActive(false);

        SlapController.CAN_PLAY = false;
        onlineGameState = OnlineGameStates.WAITING;

        photonGameManager.Initialize();

        SlapController._main.LoadBackground(arenaSettings.backgroundId, true);

        //Enemy Avatar ...
        if (player2avatarImage != null && userEnemy.facebookLinked && userEnemy.facebookUser != null)
            player2avatarImage.SetUserAndLoad(userEnemy.facebookUser.id);

        effectGemsMe.SetActive(false);
        effectGemsEnemy.SetActive(false);

        multiplayerAudioSource.Play();
        multiplayerAudioSource.volume = 0.2f;
    }

    /// <summary>
    /// Replaces the enemy with a fresh User each time. The Facebook fields are filled only for a
    /// non-empty id, so an avatar is loaded only then.
    /// </summary>
    public static void SetUserEnemy(string _name, int _level, int _trophies, string _characterTag, string facebookId)
    {
        userEnemy = new UserManager.User();

        userEnemy.online_name = _name;
        userEnemy.level = _level;
        userEnemy.online_trophies = _trophies;
        userEnemy.online_characterTag = _characterTag;

        if (!string.IsNullOrEmpty(facebookId))
        {
            userEnemy.facebookLinked = true;
            userEnemy.facebookUser = new UserManager.FacebookUser();
            userEnemy.facebookUser.id = facebookId;
        }
    }

    public void StartPreGameCountDown()
    {
        onlineGameState = OnlineGameStates.PRELOADING;

        preGameTimerValue = 3; //value to countdown...
        preGameTimerText.text = preGameTimerValue.ToString();
        panelPreGame_GetReady.SetActive(false);
        panelPreGame_CountDown.SetActive(true);

        // The first tick comes after one second and then one every second; PreGameCountDown keeps
        // running until StartOnlineMatch or FinishGameWithDelay cancels it.
        InvokeRepeating("PreGameCountDown", 1.0f, 1.0f);

        AudioManager.PlaySound("Effects/321");
    }
    
    void PreGameCountDown()
    {
        // Starting at 3, the ticks show 2, 1, then GO with the bell at 0; the next tick, four
        // seconds after the start, starts the match.
        if (preGameTimerValue > 0)
        {
            preGameTimerValue--;

            if(preGameTimerValue <= 0)
            {
                AudioManager.PlaySound("Effects/bell");
                preGameTimerText.text = "GO";
            }
            else
            {
                preGameTimerText.text = preGameTimerValue.ToString();
            }            
        }
        else
        {
            StartOnlineMatch();
        }
    }

    void StartOnlineMatch()
    {
        //Music...
        multiplayerAudioSource.volume = 0.6f;

        //Descontar 'Bet'...
        UserManager.SpendCurrency(arenaSettings.betValue, UserManager.Currencies.Hard);
        UserManager.user.online_LastTrophies = UserManager.user.online_trophies;
        // The arena count saved here is what a draw or a win writes back in ShowEndScreen, undoing
        // the loss charged just below.
        UserManager.user.online_LastTrophiesInArena = UserManager.GetUserArenaTrophies(arenaSettings.arenaId);
        //Remover trophies por perder...
        UserManager.RemoveTrophies(arenaSettings.arenaId, arenaSettings.trophyLose);

        userEnemy.online_LastTrophies = userEnemy.online_trophies;
        matchStarted = true;

        //Start Contagem...
        panelPreGame.SetActive(false);

        //Cancel temporizador
        CancelInvoke("PreGameCountDown");

        // The match clock starts only here, after the pre-game ticker is cancelled, so the two
        // never run together.
        InvokeRepeating("CountDown", 1.0f, 1.0f);

        photonGameManager.CancelSendImReady();

        onlineGameState = OnlineGameStates.INGAME;
        SlapController.CAN_PLAY = true;
    }

    void CountDown()
    {
        // With a 60-second timeout, the end screen comes on the 60th tick; at 5 down to 1 seconds
        // left, each tick plays the timer sound.
        timerCountDownValue--;

        if (timerCountDownValue <= 0)
        {
            CancelInvoke("CountDown");

            //Play KO Sound on end game
            AudioManager.PlaySound("Effects/Knock_Out");

            ShowEndScreen();
        }
        else if (timerCountDownValue <= 5)
        {
            AudioManager.PlaySound("timer");
        }
    }

    /// <summary>
    /// The guard means only the first finish schedules the end screen, 3 seconds later. A finish
    /// before 3-2-1-GO stops the pre-game countdown, so the match never starts.
    /// </summary>
    public void FinishGameWithDelay()
    {
        if (onlineGameState != OnlineGameStates.FINISHING && onlineGameState != OnlineGameStates.FINISH)
        {
            onlineGameState = OnlineGameStates.FINISHING;
            CancelInvoke("PreGameCountDown");
            Invoke("ShowEndScreen", 3.0f);
        }
    }

    void StartCountingTimeResult()
    {
        canStartCountingTime = true;
    }

    /// <summary>
    /// Can be reached from both the countdown and the delayed finish; it runs once a match. A match
    /// that never started moves no currency or trophies and shows no winner.
    /// </summary>
    public void ShowEndScreen()
    {
        if (onlineGameState == OnlineGameStates.FINISH)
            return;

        AudioManager.PlaySound("Effects/ko_drum");

        multiplayerAudioSource.volume = 0.2f;

        CancelInvoke("CountDown");
        // The animated time readout in Update begins 1.5 seconds after the end screen opens.
        Invoke("StartCountingTimeResult", 1.5f);

        onlineGameState = OnlineGameStates.FINISH;

        //Player nao slapa mais...
        SlapController.CAN_PLAY = false;

        //Set player e Enemy name...
        panelEndScreen_Name_Me.text = UserManager.user.online_name;
        panelEndScreen_Name_Enemy.text = userEnemy.online_name;

        if (!gameIsNullForDisconnection)
        {
            if (isFinished_Me)
            {
                panelEndScreen_Time_Me.text = "0";
            }
            else
            {
                panelEndScreen_Time_Me.text = "--.--";
                panelEndScreen_Seconds_Me.text = "DID NOT FINISH";
            }

            if (isFinished_Enemy)
            {
                panelEndScreen_Time_Enemy.text = "0";
            }
            else
            {
                panelEndScreen_Time_Enemy.text = "--.--";
                panelEndScreen_Seconds_Enemy.text = "DID NOT FINISH";
            }

            //Definindo ganhador partida...
            imWinner = false;
            // The lower time wins. A player who has not finished keeps gaining time in Update
            // until FINISH, while a finisher's time stays fixed. Equal times are a draw.
            if (timerValue_Me < timerValue_Enemy)
            {
                imWinner = true;
            }
            else if(timerValue_Me == timerValue_Enemy)
            {
                isDraw = true;
            }

            // When neither side finished, the result is a draw whatever the times.
            if (!isFinished_Me && !isFinished_Enemy)
            {
                imWinner = false;
                isDraw = true;
            }
        }
        else //Oponent is disconnected...
        {
            // A dropped opponent counts as a win only if the match had started. Before that there
            // is no winner, and because isDraw stays false nothing is settled.
            imWinner = matchStarted;

            panelEndScreen_Time_Me.text = "--.--";
            panelEndScreen_Seconds_Me.text = "";

            panelEndScreen_Time_Enemy.text = "--.--";
            panelEndScreen_Seconds_Enemy.text = "DISCONNECTED";
        }

        //Se empate, devolver as gemas e remover as trophys do duelo anterior...
        if(isDraw && matchStarted)
        {
            UserManager.AddCurrency(arenaSettings.betValue, UserManager.Currencies.Hard, false);
            // Writing back the saved pre-match arena count undoes the trophy loss charged in
            // StartOnlineMatch.
            PlayerPrefs.SetInt("ArenaTrophies" + arenaSettings.arenaId, UserManager.user.online_LastTrophiesInArena);
            UserManager.GetUserTrophies();
        }

        //Ganhar Gemas...
        Invoke("ShowGemsWinnerAnimation", 3.0f);

        Debug.Log("Im winner: " + imWinner);

        if (imWinner && matchStarted)
        {
            //Premiar Player atual com o premio do 'Arena' (arena.prize - arena.bet)...
            UserManager.AddCurrency(arenaSettings.prize - arenaSettings.betValue, UserManager.Currencies.Hard, true);
            // Together the two calls return the whole prize: with bet 10 and prize 25, 15 and then
            // 10 come back after 10 was charged, a net gain of 15.
            UserManager.AddCurrency(arenaSettings.betValue, UserManager.Currencies.Hard, false);
            PlayerPrefsManager.IncrementPlayerPrefsValue("TOTAL_GEMS_ONLINE", arenaSettings.prize);

            // Restoring the pre-match arena count first means the win adds trophyWin to the
            // starting value, not to the already reduced one.
            PlayerPrefs.SetInt("ArenaTrophies" + arenaSettings.arenaId, UserManager.user.online_LastTrophiesInArena);

            //Se vitoria, subtrair trophyLose do Adversario...
            UserManager.AddTrophies(arenaSettings.arenaId, arenaSettings.trophyWin, arenaSettings.maximumTrophiesOnArena);

            // Only the local enemy copy is adjusted, and it is clamped at zero.
            userEnemy.online_trophies -= arenaSettings.trophyLose;
            if (userEnemy.online_trophies < 0) //Let's avoid negative value on trophies, because Loss after win...
                userEnemy.online_trophies = 0;
        }
        else if (!isDraw && matchStarted)
        {
            //Se perder, adicionar trophyWin ao Adversario...
            userEnemy.online_trophies += arenaSettings.trophyWin;
        }

        //Atualizar os dados de PreGame e EndScreen...
        panelOnlinePreGame.Initialize();
        panelOnlineEndScreen.Initialize();

        panelEndScreen.SetActive(true);
    }

    /// <summary>
    /// Runs three seconds after ShowEndScreen. A draw lights both gem effects and a win lights only
    /// mine; a loss lights the enemy's only when the match had started.
    /// </summary>
    void ShowGemsWinnerAnimation()
    {
        //Animacoes
        if (isDraw)
        {
            effectGemsMe.SetActive(true);
            effectGemsEnemy.SetActive(true);
        }
        else if (imWinner)
        {
            effectGemsMe.SetActive(true);
            AudioManager.PlaySound("Effects/youWin");
            AudioManager.PlaySound("Effects/onlineEndWin");
        }
        else if (matchStarted)
        {
            effectGemsEnemy.SetActive(true);
            if (!isDraw)
            {
                AudioManager.PlaySound("Effects/youLose");
                AudioManager.PlaySound("Effects/onlineEndLose");
            }
        }
    }

    #region UPDATES
    void Update()
    {
        //Waiting...
        if (onlineGameState == OnlineGameStates.WAITING)
        {
            // Both ready flags must be true. The state change in StartPreGameCountDown keeps this
            // from firing on the next frame.
            if (isReady_Me && isReady_Enemy)
            {
                StartPreGameCountDown();
            }

            // While waiting, both meters drain toward empty together.
            _UIManager.knockOutMeter_OnlineMe.fillAmount = Mathf.Lerp(_UIManager.knockOutMeter_OnlineMe.fillAmount, 0, Time.deltaTime);
            _UIManager.knockOutMeter_OnlineEnemy.fillAmount = _UIManager.knockOutMeter_OnlineMe.fillAmount;
        }        
        //In Game...
        else if (onlineGameState == OnlineGameStates.INGAME || onlineGameState == OnlineGameStates.FINISHING)
        {
            if (!isFinished_Me)
                timerValue_Me += Time.deltaTime;

            //Countdow & MyTimer...
            _UIManager.onlineTimeDownText.text = timerCountDownValue.ToString("####");
            _UIManager.onlineTimerText.text = timerValue_Me.ToString("##.##");

            //Set knockOutValue_Me...
            knockOutValue_Me = SlapController.knockOutHate_value + SlapController.knockOutLove_value;

            //Simulate BOT...
            if (enemyIsBot)
                UpdateBot();

            //Knock Out Meter...
            _UIManager.knockOutMeter_OnlineMe.fillAmount = (knockOutValue_Me / SlapController.knockOutObjective) / 2;
            // The fill is the value over the objective, halved: reaching the objective fills 0.5,
            // and 50 of 100 shows 0.25.
            _UIManager.knockOutMeter_OnlineEnemy.fillAmount = (knockOutValue_Enemy / SlapController.knockOutObjective) / 2;

            if (!isFinished_Me)
                photonGameManager.SendMyCurrentState();
        }
        //Show EndScreen...
        else if (onlineGameState == OnlineGameStates.FINISH)
        {
            if (!gameIsNullForDisconnection && canStartCountingTime)
            {
                if (isFinished_Me)
                {
                    // At 60 fps each frame closes about 13% of the gap between the shown time and
                    // the final time.
                    timerValue_MeAnim = Mathf.Lerp(timerValue_MeAnim, timerValue_Me, Time.deltaTime * 8);
                    panelEndScreen_Time_Me.text = timerValue_MeAnim.ToString("##.000");
                }
                if (isFinished_Enemy)
                {
                    timerValue_EnemyAnim = Mathf.Lerp(timerValue_EnemyAnim, timerValue_Enemy, Time.deltaTime * 8);
                    panelEndScreen_Time_Enemy.text = timerValue_EnemyAnim.ToString("##.000");
                }
            }
        }
    }
    #endregion

    void UpdateBot()
    {
        // While below the objective, the bot adds a rate drawn each frame between the arena's bot
        // speeds and counts its time. Once it reaches the objective it marks itself finished, and
        // the guard in FinishGameWithDelay ignores the repeated calls on later frames.
        if (knockOutValue_Enemy < SlapController.knockOutObjective)
        {
            //Timer
            timerValue_Enemy += Time.deltaTime;

            //KnockOut value
            knockOutValue_Enemy += Time.deltaTime * (Random.Range(arenaSettings.botMinimumSlapSpeed, arenaSettings.botMaximumSlapSpeed));
        }
        else
        {
            isFinished_Enemy = true;
            FinishGameWithDelay();
        }
    }
}
