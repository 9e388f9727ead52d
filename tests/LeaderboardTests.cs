/*
 * Drives the leaderboard and social screens through a Host started by TestHost: it taps UI methods
 * by name, waits simulated seconds, then checks the panel text and the fake server's scores table.
 * Seed fills that table with guest rows and one linked-profile row before any ranking loads.
 * OpenFriendsRanking is the shared tap sequence that opens a board and switches it to friends,
 * which starts the sign-in the tests then inspect. Persistence across restarts is checked by
 * starting two hosts on one data directory.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LeaderboardTests
{
    /// <summary>
    /// Adds count guest rows named Guest100 upward, row i holding 10*(i+1) in all six slots, so
    /// with 60 rows Guest159 tops every board at 600; the extra linked row holds 55 in every slot
    /// with os set to 1.
    /// </summary>
    static void Seed(Host host, int count)
    {
        for (int i = 0; i < count; i++)
            host.server.scores["Guest" + (100 + i)] = new GameServer.GameServer.Score { name = "Guest" + (100 + i), scores = Enumerable.Repeat(10 * (i + 1), 6).ToArray() };
        host.server.scores["fb_ana_alice"] = new GameServer.GameServer.Score { name = "Ana Alice", scores = Enumerable.Repeat(55, 6).ToArray(), os = 1 };
    }

    static void OpenFriendsRanking(Host host)
    {
        host.Execute("tap MenuUIController.OpenLeadboards");
        host.Execute("tap PanelLeadboard.LoadRanking 1");
        host.Execute("tap PanelLeadboard.SwitchToFriendsResults");
        // Half a second lets the friends request and any sign-in finish before the caller asserts.
        host.Wait(0.5f);
    }

    [Fact]
    public void RankingsShowTheTopFiftyTheUsersScoreAndPlace()
    {
        using (Host host = TestHost.StartInMenu())
        {
            Seed(host, 60);
            // The knockout total is taken from PlayerPrefs when reporting, and the assertion below
            // shows it lands in slot 4 of the user's Guest1 row, with os left at 0.
            PlayerPrefs.SetInt("TOTAL_KNOCKOUTS", 25);
            LeadboardsManager.ReportAllLeadboards();
            host.Wait(0.2f);
            Assert.Equal(25, host.server.scores["Guest1"].scores[4]);
            Assert.Equal(0, host.server.scores["Guest1"].os);

            host.Execute("tap MenuUIController.OpenLeadboards");
            PanelLeadboard panel = PanelLeadboard._main;
            Assert.Equal("LEADERBOARDS TOP 50", panel.text_sectionTitle.text);
            Assert.Equal("Guest1", panel.text_facebookName.text);
            // Ranking 5 is the board titled Most KnockOuts, and its own-score text shows the 25
            // reported into slot 4.
            host.Execute("tap PanelLeadboard.LoadRanking 5");
            host.Wait(0.5f);
            Assert.Equal("Most KnockOuts", panel.text_sectionTitle.text);
            Assert.Equal("25", panel.text_score.text);
            // Of the 62 rows (60 guests, the linked row and Guest1) only 50 are listed; the first
            // ten use the top-ten entry object name and the rest the plain one.
            Assert.Equal(50, panel.gridLayout.childCount);
            LeadboardUIEntry first = panel.gridLayout.GetChild(0).GetComponent<LeadboardUIEntry>();
            Assert.Equal("Guest159", first.text_Name.text);
            Assert.Equal("600", first.text_Score.text);
            Assert.StartsWith("UIEntryTop10", panel.gridLayout.GetChild(9).name);
            Assert.StartsWith("UIEntry(", panel.gridLayout.GetChild(10).name);
            // Place 60 traced: the guest scores above 25 run from 30 to 600, which is 58 rows, and
            // the 55 row makes 59 ahead of Guest1.
            Assert.Equal("60", panel.text_myRank.text);
            Assert.True(panel.panelMyRank.activeSelf);

            // With the table cleared and scores reported again, the first child of the loaded
            // board is expected to carry an Animator.
            host.server.scores.Clear();
            LeadboardsManager.ReportAllLeadboards();
            host.Execute("tap PanelLeadboard.LoadRanking 5");
            host.Wait(0.5f);
            Assert.NotNull(panel.gridLayout.GetChild(0).GetComponent<Animator>());

            // Leaving a board while its ranking is still on the way drops the request.
            host.Execute("tap PanelLeadboard.LoadRanking 1");
            host.Execute("tap PanelLeadboard.GoBack");
            // The first GoBack leaves the board for the leaderboard menu; the second GoBack
            // further down returns to the home panel.
            Assert.True(panel.panel_Menu.activeSelf && !panel.panel_Leadboard.activeSelf);
            host.Wait(0.5f);
            Assert.Equal(0, panel.gridLayout.childCount);
            host.Execute("tap PanelLeadboard.GoBack");
            Assert.True(MenuUIController._main.panel_Home.activeSelf);

            // AssertNoInternet is given the open and load taps; afterwards the leaderboard menu,
            // not a board, is still showing.
            TestHost.AssertNoInternet(host, "tap MenuUIController.OpenLeadboards", "tap PanelLeadboard.LoadRanking 1");
            Assert.True(panel.panel_Menu.activeSelf);
        }
    }

    [Fact]
    public void SigningInLinksTheAccountMovesTheRecordsAndSignsInAgainNextStart()
    {
        // Both hosts share this data directory, so the second start sees what the first saved in
        // PlayerPrefs and local files.
        string data = TestHost.NewDataDir();
        using (Host host = TestHost.Start(data, "--facebook", "Alice"))
        {
            // Eight seconds covers startup into the menu, so this report is made as the guest
            // user.
            host.Wait(8);
            LeadboardsManager.ReportAllLeadboards();
            host.Wait(0.2f);
            Assert.True(host.server.scores.ContainsKey("Guest1"));

            OpenFriendsRanking(host);
            Assert.True(UserManager.user.facebookLinked);
            Assert.Equal("Alice", UserManager.user.online_name);
            Assert.Equal("fb_alice", PlayerPrefs.GetString("USER_FB_ID"));
            Assert.Equal("Alice", PanelLeadboard._main.text_facebookName.text);
            Assert.NotNull(UserManager.user.facebookUser.profileImageSprite);
            // Linking moves the record: the Guest1 row is gone and a row sits under the fb_alice
            // key, while the user id stays 1.
            Assert.False(host.server.scores.ContainsKey("Guest1"));
            Assert.True(host.server.scores.ContainsKey("fb_alice"));
            Assert.Equal("1", UserManager.user.id);
        }
        using (Host host = TestHost.Start(data, "--facebook", "Alice"))
        {
            // Half a second beyond the usual startup wait lets the saved sign-in complete without
            // any tap.
            host.Wait(8.5f);
            Assert.True(Facebook.Unity.FB.IsLoggedIn);
            Assert.Equal("Alice", UserManager.user.online_name);

            host.Execute("tap MenuUIController.OpenLeadboards");
            // Logging out restores the guest name, updates the panel label and deletes the stored
            // id key.
            host.Execute("tap SocialManager.LogoutFromFacebook");
            Assert.False(UserManager.user.facebookLinked);
            Assert.Equal("Guest1", UserManager.user.online_name);
            Assert.Equal("Guest1", PanelLeadboard._main.text_facebookName.text);
            Assert.False(PlayerPrefs.HasKey("USER_FB_ID"));
        }
    }

    [Fact]
    public void WithoutAProfileTheLoginIsCancelled()
    {
        using (Host host = TestHost.StartInMenu())
        {
            // Without the --facebook argument no profile is offered, so the switch to friends does
            // not take and the board stays on World results.
            OpenFriendsRanking(host);
            Assert.False(UserManager.user.facebookLinked);
            Assert.Equal("Guest1", UserManager.user.online_name);
            Assert.Equal(PanelLeadboard.SearchType.World, PanelLeadboard._main.searchType);
        }
    }

    [Fact]
    public void FriendsAreCollectedOnceAndListedWithTheUserAndTheirPictures()
    {
        using (Host host = TestHost.StartInMenu("--facebook", "Alice"))
        {
            // Five guests, the linked row and the signed-in user give the seven world entries
            // checked below.
            Seed(host, 5);
            host.Execute("tap SocialManager.LoginOnFacebook");
            host.Wait(0.5f);
            host.Execute("tap MenuUIController.OpenLeadboards");
            host.Execute("tap PanelLeadboard.LoadRanking 2");
            host.Wait(0.5f);
            Assert.Equal(7, PanelLeadboard._main.gridLayout.childCount);

            host.Execute("tap PanelLeadboard.SwitchToFriendsResults");
            host.Wait(0.5f);
            Assert.True(SocialManager.friendsCollected);
            // Three friends are collected, but the listing holds only Ana Alice, whose row was
            // seeded, and the user.
            Assert.Equal(3, SocialManager.facebookFriends.Count);
            PanelLeadboard panel = PanelLeadboard._main;
            Assert.Equal(PanelLeadboard.SearchType.Friends, panel.searchType);
            Assert.Equal(new[] { "Ana Alice", "Alice" }, Enumerable.Range(0, panel.gridLayout.childCount).Select(i => panel.gridLayout.GetChild(i).GetComponent<LeadboardUIEntry>().text_Name.text));
            Assert.NotNull(panel.gridLayout.GetChild(0).GetComponent<LeadboardUIEntry>().imageUserProfile.GetComponent<UnityEngine.UI.Image>().sprite);

            host.Execute("tap PanelLeadboard.SwitchToWorldResults");
            host.Wait(0.5f);
            Assert.Equal(7, panel.gridLayout.childCount);
            // In world results a guest row has no profile picture, so its image sprite is null;
            // First throws if Guest100 is missing.
            Assert.Null(Enumerable.Range(0, panel.gridLayout.childCount).Select(i => panel.gridLayout.GetChild(i).GetComponent<LeadboardUIEntry>())
                .First(e => e.text_Name.text == "Guest100").imageUserProfile.GetComponent<UnityEngine.UI.Image>().sprite);
        }
    }

    [Fact]
    public void InvitingFriendsGivesTheRewardOnce()
    {
        using (Host host = TestHost.StartInMenu("--facebook", "Alice"))
        {
            // These two taps make the invite-friends front panel eligible, and it shows after a
            // second.
            host.Execute("tap MenuController.CollectFreeGemsOnce");
            host.Execute("tap MenuController.CheckForFrontPanelAvailable");
            host.Wait(1);
            Assert.True(MenuController._main.panelFreeGemsInviteFBFriends.activeSelf);
            host.Execute("tap SocialManager.LoginOnFacebook");
            host.Wait(0.5f);
            host.Execute("tap SocialManager.InviteFriends");
            host.Wait(0.2f);
            // The first invite grants 10 hard currency and closes the panel; the second leaves the
            // total at 10.
            Assert.Equal(10, UserManager.user.currency_hard);
            Assert.False(MenuController._main.panelFreeGemsInviteFBFriends.activeSelf);
            host.Execute("tap SocialManager.InviteFriends");
            host.Wait(0.2f);
            Assert.Equal(10, UserManager.user.currency_hard);

            host.Execute("tap MenuUIController.OpenSettings");
            host.Frames(1);
            // Unity's overloaded == treats a destroyed object as null, which Assert.Null would
            // not, so this passes when the settings invite coin icon is destroyed or absent.
            Assert.True(TestHost.Find<PanelSettings>().icon_coins_inviteFb == null);
        }
    }
}
