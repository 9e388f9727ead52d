/*
 * Covers arena selection and online matches through Host, a scripted PhotonNetwork with remote
 * rooms and players, and OnlineGameController's static state. StartInArenas is the common start:
 * it skips the tutorial, downloads the selected character, grants gems and opens the arena panel.
 * Arena looks up one arena panel by id. JoinBob queues for arena 1 and then adds a remote player
 * whose callback answers the start-of-game RPCs. Tests advance simulated seconds through
 * matchmaking, pre-game, the match and the end screen, checking gems, trophies and panels at each
 * stage.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class OnlineTests
{
    /// <summary>
    /// The gems argument becomes the starting hard currency, and 20 covers the 5-gem entry; one
    /// frame after opening lets the arena panels appear before Arena searches for them.
    /// </summary>
    static Host StartInArenas(int gems, params string[] args)
    {
        Host host = TestHost.StartInMenu(args);
        host.Execute("tap MenuTutorial.SkipTutorial");
        host.Execute("tap MenuController.TapOnCharacterForDownloadOrPlay");
        host.Wait(1);
        UserManager.AddCurrency(gems, UserManager.Currencies.Hard, false);
        host.Execute("tap MenuUIController.Open_PanelArenas");
        host.Frames(1);
        return host;
    }

    /// <summary>
    /// Scans every engine object for a PanelArenaUI whose settings carry the id; First throws if
    /// none matches.
    /// </summary>
    static PanelArenaUI Arena(int id) { return Engine.Objects.Select(o => o.GetComponent<PanelArenaUI>()).First(a => a != null && a.arenaSettings.arenaId == id); }

    [Fact]
    public void ArenasShowTheirSettingsAndOpenWithTrophies()
    {
        string data = TestHost.NewDataDir();
        using (Host host = TestHost.Start(data))
        {
            host.Wait(8);
            host.Execute("tap MenuUIController.Open_PanelArenas");
            host.Frames(1);
            PanelArenaUI first = Arena(1), second = Arena(2);
            Assert.Equal("BACKYARD", first.arenaEntries.textArenaName.text);
            // Arena 1 costs 5 and shows 0 of 20 trophies; arena 2 is locked with 10 trophies still
            // needed.
            Assert.Equal("PLAY 5", first.arenaEntries.textButtonPlay.text);
            Assert.Equal("0/20", first.arenaEntries.textThropies.text);
            Assert.True(first.arenaEntries.buttonPlay.activeSelf && first.animator.enabled);
            Assert.True(second.arenaEntries.lockIcon.activeSelf);
            Assert.Equal("Get 10 more CUPS to unlock", second.arenaEntries.textUnlockPhrase.text);

            // With no gems the tap shows the no-gems panel; with 5 gems but the server down it
            // shows the no-internet panel and stays disconnected.
            host.Execute("tap PanelArenaUI.SelectArena");
            Assert.True(PanelArenaManager._main.panelNoGems.activeSelf);
            UserManager.AddCurrency(5, UserManager.Currencies.Hard, false);
            host.server.down = true;
            host.Execute("tap PanelArenaUI.SelectArena");
            host.Frames(1);
            Assert.True(MenuUIController._main.panel_NoInternet.activeSelf);
            Assert.Equal(ConnectionState.Disconnected, PhotonNetwork.connectionState);
            // 12 saved trophies for arena 1 pass the 10 needed, so on restart arena 2 is playable
            // and its unlock key saved, and its animator runs while arena 1's stops.
            PlayerPrefs.SetInt("ArenaTrophies1", 12);
        }
        using (Host host = TestHost.Start(data))
        {
            host.Wait(8);
            host.Execute("tap MenuUIController.Open_PanelArenas");
            host.Frames(1);
            Assert.Equal("12", PanelArenaManager._main.textTrophies.text);
            Assert.False(Arena(1).animator.enabled);
            Assert.True(Arena(2).arenaEntries.buttonPlay.activeSelf && Arena(2).animator.enabled);
            Assert.True(PlayerPrefs.HasKey("UnlockedArena2"));
        }
    }

    [Fact]
    public void MatchmakingCreatesARoomAndCancellingDisconnects()
    {
        using (Host host = StartInArenas(20))
        {
            // With no open rooms, queuing within 0.3 s creates an arena 1 room and makes the user
            // its master client.
            host.Execute("tap PanelArenaUI.SelectArena");
            host.Wait(0.3f);
            Assert.Equal(ConnectionState.Connected, PhotonNetwork.connectionState);
            Assert.StartsWith("SMARoom_Arena1_", PhotonNetwork.room.Name);
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.True(MenuUIController._main.panel_ConnectingMultiplayer.activeSelf);
            // Cancelling disconnects at once; the 11 s wait shows no bot match starts, where
            // otherwise the bot pre-game appears by 10.5 s.
            host.Execute("tap PhotonServerController.CancelQueueForMatch");
            Assert.Equal(ConnectionState.Disconnected, PhotonNetwork.connectionState);
            Assert.False(MenuUIController._main.panel_ConnectingMultiplayer.activeSelf);
            host.Wait(11);
            Assert.False(MenuUIController._main.panel_OnlinePreGame.gameObject.activeSelf);
        }
    }

    [Fact]
    public void MatchmakingJoinsAnOpenRoomOfThatArena()
    {
        using (Host host = StartInArenas(20))
        {
            // Of the two open rooms only the arena 1 room is joined, so the user is not the master
            // client.
            PhotonNetwork.AddRemoteRoom("SMARoom_Arena2_7", "Carl");
            PhotonNetwork.AddRemoteRoom("SMARoom_Arena1_9", "Bob");
            host.Execute("tap PanelArenaUI.SelectArena");
            host.Wait(0.3f);
            Assert.Equal("SMARoom_Arena1_9", PhotonNetwork.room.Name);
            Assert.False(PhotonNetwork.isMasterClient);
        }
    }

    [Fact]
    public void BotMatchFromPreGameToEndScreenAndBackToArenas()
    {
        using (Host host = StartInArenas(20))
        {
            host.Execute("tap PanelArenaUI.SelectArena");
            // With nobody joining, after 10.5 s a bot opponent is set, the pre-game shows both
            // names and the connection is closed.
            host.Wait(10.5f);
            Assert.True(OnlineGameController.enemyIsBot);
            Assert.True(MenuUIController._main.panel_OnlinePreGame.gameObject.activeSelf);
            Assert.Equal(ConnectionState.Disconnected, PhotonNetwork.connectionState);
            PanelOnlinePreGame preGame = MenuUIController._main.panel_OnlinePreGame;
            Assert.Equal("Guest1", preGame.player1.player_Name.text);
            Assert.Equal(OnlineGameController.userEnemy.online_name, preGame.player2.player_Name.text);
            host.Execute("tap PanelPreGameSelectWeapon.SelectLove");
            host.Wait(3);
            // Three seconds after choosing love, the total bet reads 9 or 10 and the user's own
            // bet 0 or 1.
            Assert.InRange(int.Parse(preGame.textTotalBet.text), 9, 10);
            Assert.InRange(int.Parse(preGame.player1.player_Bet.text), 0, 1);
            host.Wait(8);
            Assert.Equal("Game", Engine.sceneName);
            // Both bot slap-speed bounds are set to 0 for the rest of the match.
            OnlineGameController.arenaSettings.botMinimumSlapSpeed = OnlineGameController.arenaSettings.botMaximumSlapSpeed = 0;
            Assert.Equal(SlapController.WEAPON_TYPES.LOVE, SlapController.weaponType);
            Assert.True(UI_Manager._main.panelOnlineMode.activeSelf);
            Assert.Equal(50, SlapController.knockOutObjective);

            // At INGAME the 5-gem stake has been taken: 20 down to 15.
            host.Wait(4.5f);
            Assert.Equal(OnlineGameController.OnlineGameStates.INGAME, OnlineGameController.onlineGameState);
            Assert.Equal(15, UserManager.user.currency_hard);
            // Presses stop after at most 60, or as soon as CAN_PLAY goes false, which the next
            // line expects to mean the user finished.
            for (int i = 0; i < 60 && SlapController.CAN_PLAY; i++) host.Execute("key LeftArrow");
            Assert.True(TestHost.Find<OnlineGameController>().isFinished_Me);
            host.Wait(3.5f);
            OnlineGameController online = TestHost.Find<OnlineGameController>();
            Assert.True(online.panelEndScreen.activeSelf);
            Assert.Equal("Guest1", online.panelEndScreen_Name_Me.text);
            Assert.True(OnlineGameController.imWinner);
            // Winning pays 10 on top of the 15 left after the stake, and gives 3 trophies in arena
            // 1.
            Assert.Equal(25, UserManager.user.currency_hard);
            Assert.Equal(3, UserManager.GetUserArenaTrophies(1));
            Assert.True(online.panelOnlineEndScreen.playerWinnerText_Me.activeSelf);

            // Leaving the end screen returns to the menu with the arenas panel open.
            host.Execute("tap UI_Manager.GoToMenuAtOnlineGamePanel");
            host.Wait(4);
            Assert.Equal("Menu", Engine.sceneName);
            Assert.True(MenuUIController._main.panel_Arenas.activeSelf);
        }
    }

    [Fact]
    public void WithoutAWeaponChoiceInTimeThePlayerGoesBackToTheArenas()
    {
        using (Host host = StartInArenas(20))
        {
            host.Execute("tap PanelArenaUI.SelectArena");
            // The selected character's bundle is deleted right after queuing; with no weapon
            // chosen, 20.5 s later the user is back in the menu with the error and arenas panels.
            System.IO.File.Delete(LocalStorage.GetLocalPath() + MenuController.characterIn.tag);
            host.Wait(20.5f);
            Assert.Equal("Menu", Engine.sceneName);
            Assert.True(MenuUIController._main.panel_OnlineError.activeSelf);
            Assert.True(MenuUIController._main.panel_Arenas.activeSelf);
        }
    }

    [Fact]
    public void AMatchWithNoFinishIsADrawThatRefundsBetAndTrophies()
    {
        using (Host host = StartInArenas(20))
        {
            // One saved trophy lets the test see a trophy taken at the start and given back on a
            // draw.
            PlayerPrefs.SetInt("ArenaTrophies1", 1);
            host.Execute("tap PanelArenaUI.SelectArena");
            host.Wait(21);
            Assert.Equal("Game", Engine.sceneName);
            OnlineGameController.arenaSettings.botMinimumSlapSpeed = OnlineGameController.arenaSettings.botMaximumSlapSpeed = 0;
            host.Wait(6);
            // By now the stake has taken 5 gems and the single trophy.
            Assert.Equal(15, UserManager.user.currency_hard);
            Assert.Equal(0, UserManager.GetUserArenaTrophies(1));
            int enemyTrophies = OnlineGameController.userEnemy.online_trophies, gemsEarned = PlayerPrefs.GetInt("TOTAL_GEMS");
            // With no finish after 31 more seconds the match is a draw: gems back at 20, the
            // earned-gem total unchanged, the trophy restored and the enemy's trophies untouched.
            host.Wait(31);
            Assert.True(OnlineGameController.isDraw);
            Assert.Equal(20, UserManager.user.currency_hard);
            Assert.Equal(gemsEarned, PlayerPrefs.GetInt("TOTAL_GEMS"));
            Assert.Equal(1, UserManager.GetUserArenaTrophies(1));
            Assert.Equal(enemyTrophies, OnlineGameController.userEnemy.online_trophies);
            Assert.True(TestHost.Find<OnlineGameController>().panelOnlineEndScreen.textDraw.activeSelf);
        }
    }

    /// <summary>Queues for arena 1, then a remote player joins and answers as the game on the other side would.</summary>
    static PhotonPlayer JoinBob(Host host, string facebookId)
    {
        host.Execute("tap PanelArenaUI.SelectArena");
        host.Wait(0.5f);
        // Declared as null first because the lambda that uses bob is part of its own initializer,
        // and C# rejects reading an unassigned local.
        PhotonPlayer bob = null;
        bob = PhotonNetwork.AddRemotePlayer("Bob", (method, args) =>
        {
            // The enemy data reply carries the name, a "12" that later shows as player 2's
            // trophies, the character tag and the profile id passed in.
            if (method == "RPC_PreStartGame") bob.SendRpc("ReceiveEnemyData", "Bob", "4", "12", "clown", facebookId);
            if (method == "ReceiveEnemyIsReady") bob.SendRpc("ReceiveEnemyIsReady", "Ready");
        });
        return bob;
    }

    [Fact]
    public void AgainstAPlayerTheStatesGoBothWaysAndLeavingMakesTheUserWin()
    {
        using (Host host = StartInArenas(20, "--facebook", "Alice"))
        {
            // A non-empty profile id, with the user signed in, lets the pre-game load an avatar
            // for player 2.
            PhotonPlayer bob = JoinBob(host, "fb_ben_alice");
            host.Execute("tap SocialManager.LoginOnFacebook");
            host.Wait(1);
            Assert.Contains("ReceiveEnemyData", bob.received);
            Assert.False(OnlineGameController.enemyIsBot);
            Assert.Equal("Bob", OnlineGameController.userEnemy.online_name);
            Assert.True(MenuUIController._main.panel_OnlinePreGame.gameObject.activeSelf);
            Assert.NotNull(MenuUIController._main.panel_OnlinePreGame.player2avatarImage.GetComponent<UnityEngine.UI.Image>().sprite);
            host.Wait(11);
            Assert.Equal("Game", Engine.sceneName);
            host.Wait(4.5f);
            Assert.Equal(OnlineGameController.OnlineGameStates.INGAME, OnlineGameController.onlineGameState);
            Assert.Contains("ReceiveEnemyCurrentState", bob.received);
            for (int i = 0; i < 5; i++) host.Execute("key LeftArrow");
            float meter = SlapController.knockOutHate_value;
            host.Wait(1);
            // One second after five presses the hate meter has fallen by 3, and the countdown sits
            // between 20 and 29.
            Assert.Equal(meter - 3, SlapController.knockOutHate_value, 1);
            Assert.InRange(OnlineGameController.timerCountDownValue, 20, 29);
            // The states read the same whatever the decimal separator of either device.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The RPC arrives while German, comma-decimal culture is current, and the values below
            // must still read 2.5 and 20; the prior culture is restored straight after.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            bob.SendRpc("ReceiveEnemyCurrentState", "2.5", "20");
            CultureInfo.CurrentCulture = culture;
            OnlineGameController online = TestHost.Find<OnlineGameController>();
            Assert.Equal(20, online.knockOutValue_Enemy);
            Assert.Equal(2.5f, online.timerValue_Enemy);

            // Removing the remote player mid-match makes the user the winner, marks the enemy time
            // DISCONNECTED and leaves 25 gems.
            PhotonNetwork.RemoveRemotePlayer(bob);
            host.Wait(3.5f);
            Assert.True(OnlineGameController.imWinner);
            Assert.Equal("DISCONNECTED", online.panelEndScreen_Seconds_Enemy.text);
            Assert.Equal(25, UserManager.user.currency_hard);
        }
    }

    [Fact]
    public void TheEnemyFinishingFirstWinsAndALostConnectionShowsThePanel()
    {
        using (Host host = StartInArenas(20))
        {
            PhotonPlayer bob = JoinBob(host, "");
            host.Wait(16);
            while (OnlineGameController.timerCountDownValue > 2) host.Frames(1);
            // The enemy reports 1.5 and 50 as finished; the user loses and keeps 15 gems, while
            // the enemy's trophies go from 12 to 15.
            bob.SendRpc("ReceiveEnemyFinished", "1.5", "50");
            host.Wait(3.5f);
            Assert.False(OnlineGameController.imWinner);
            Assert.Equal(15, UserManager.user.currency_hard);
            Assert.Equal(15, OnlineGameController.userEnemy.online_trophies);

            // Two frames after the connection drops, the disconnected panel is showing.
            PhotonNetwork.DropConnection();
            host.Frames(2);
            Assert.True(TestHost.Find<OnlineGameController>().panelImDisconnected.activeSelf);
        }
    }

    [Fact]
    public void TheOpponentLeavingBeforeTheStartMovesNothingAndShowsNoWinner()
    {
        using (Host host = StartInArenas(20))
        {
            PhotonPlayer bob = JoinBob(host, "");
            // After 11 s the game scene has loaded but play has not begun.
            host.Wait(11);
            Assert.Equal("Game", Engine.sceneName);
            Assert.NotEqual(OnlineGameController.OnlineGameStates.INGAME, OnlineGameController.onlineGameState);
            // Leaving before the start returns the stake to 20, moves no trophies, shows no winner
            // and leaves both bets at 0, while player 2's 12 trophies stay as sent.
            PhotonNetwork.RemoveRemotePlayer(bob);
            host.Wait(8);
            Assert.Equal(OnlineGameController.OnlineGameStates.FINISH, OnlineGameController.onlineGameState);
            Assert.True(TestHost.Find<OnlineGameController>().panelEndScreen.activeSelf);
            Assert.False(SlapController.CAN_PLAY);
            Assert.Equal(20, UserManager.user.currency_hard);
            Assert.Equal(0, UserManager.GetUserArenaTrophies(1));
            OnlineGameController online = TestHost.Find<OnlineGameController>();
            Assert.False(online.panelOnlineEndScreen.playerWinnerText_Me.activeSelf || online.panelOnlineEndScreen.playerWinnerText_Enemy.activeSelf);
            Assert.Equal("0 0", online.panelOnlinePreGame.player1.player_Bet.text + " " + online.panelOnlinePreGame.player2.player_Bet.text);
            Assert.Equal("12", online.panelOnlinePreGame.player2.player_Trophies.text);
        }
    }
}
