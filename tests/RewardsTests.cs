/*
 * Drives the menu's reward flows end to end through a Host from TestHost. Each test seeds
 * PlayerPrefs or files, moves the host server's clock or changes its state, then triggers the menu
 * with named taps and waits. It then asserts on panel state, currency balances and stored keys.
 * Front is the shared step that asks the menu for its front panel and lets one second pass, so
 * most checks follow a call to it. Each test owns its host through a using block. The level-up
 * tests read the grid's buttons through GridExtensions at the end of the file.
 */
using System;
using System.Globalization;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using Xunit;

public class RewardsTests
{
    /// <summary>
    /// Taps the menu's front-panel check, then waits one second so whichever panel it picks has
    /// opened before the caller asserts. Every test that changes prefs or server time calls this to
    /// make the menu react.
    /// </summary>
    static void Front(Host host) { host.Execute("tap MenuController.CheckForFrontPanelAvailable"); host.Wait(1); }

    [Fact]
    public void LevelUpOffersCurrencyThenItemsAndMarksEachLevel()
    {
        using (Host host = TestHost.StartInMenu())
        {
            // With 800 hate points and no LevelUp_ key stored, the panel opens on the reward for
            // level 1, as the level text below shows.
            PlayerPrefs.SetInt("TOTAL_HATE", 800);
            Front(host);
            PanelLevelUp panel = PanelLevelUp._main;
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal("1", panel.text_LevelCompleted.text);
            // Level 1 offers two currency choices. Tapping button 1 picks the 5 GEMS one, which is
            // why currency_hard reads 5 after confirming.
            Assert.Equal(new[] { "500 COINS", "5 GEMS" }, panel.rewardsPerLevel.Select(r => r.name));
            host.Execute("tap PanelLevelUpButton.OnClick 1");
            CustomItemsManager.InitializeCustomItems(false);
            // Sets the Item_ key for every custom item except the first, leaving a single item
            // without it. The single grid button and the null second slot asserted below depend on
            // this.
            foreach (CustomItemsManager.CustomItem locked in CustomItemsManager.customItems.Skip(1)) PlayerPrefs.SetInt("Item_" + locked.name, 1);
            host.Execute("tap PanelLevelUp.ConfirmReward");
            Assert.Equal(5, UserManager.user.currency_hard);
            // Claiming level 1 stores the zero-based key LevelUp_0. The level-5 test relies on the
            // same numbering.
            Assert.True(PlayerPrefs.HasKey("LevelUp_0"));

            // With level 1 claimed, the panel comes back after a second for level 2, this time
            // offering an item reward.
            host.Wait(1);
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal("2", panel.text_LevelCompleted.text);
            Assert.Equal(PanelLevelUp.LevelUpRewardTypes.Items, panel.rewardsPerLevel[0].rewardType);
            Assert.Null(panel.rewardsPerLevel[1]);
            Assert.Single(panel.gridLayout.GetComponentsInChildrenActive());
            string item = panel.rewardsPerLevel[0].thumbName;
            host.Execute("tap PanelLevelUpButton.OnClick 0");
            host.Execute("tap PanelLevelUp.ConfirmReward");
            Assert.True(CustomItemsManager.CheckIfItemIsUnlocked(item));
            // Once the last owed level is claimed, the panel closes and the home panel is shown.
            host.Wait(1);
            Assert.False(panel.gameObject.activeSelf);
            Assert.True(MenuUIController._main.panel_Home.activeSelf);
        }
    }

    [Fact]
    public void LevelFiveShowsTheWeaponsThatUnlock()
    {
        using (Host host = TestHost.StartInMenu())
        {
            PlayerPrefs.SetInt("TOTAL_LOVE", 5001);
            // Stores LevelUp_0 to LevelUp_3 so levels 1 to 4 count as claimed, and with 5001 love
            // points the panel opens straight on level 5.
            for (int i = 0; i < 4; i++) PlayerPrefs.SetInt("LevelUp_" + i, 1);
            Front(host);
            PanelLevelUp panel = PanelLevelUp._main;
            // The names are sorted descending only so the comparison does not depend on slot
            // order.
            Assert.Equal(new[] { "FRYING PAN", "BIG KISS" }, panel.rewardsPerLevel.Select(r => r.name).OrderByDescending(n => n));
            PanelLevelUpButton[] buttons = panel.gridLayout.GetComponentsInChildrenActive();
            // The frying pan's thumbnail is the imagePointer sprite on its weapon prefab, so one
            // grid button must show that exact sprite.
            Sprite pan = Resources.Load<GameObject>("Weapons/Hate_Pan").GetComponent<WeaponClass>().imagePointer;
            Assert.Contains(buttons, b => b.imageThumb.sprite == pan);
            // For this reward the confirm button reads CONTINUE, and confirming stores LevelUp_4
            // for level 5.
            Assert.Equal("CONTINUE", panel.buttonConfirmText.text);
            host.Execute("tap PanelLevelUp.ConfirmReward");
            Assert.True(PlayerPrefs.HasKey("LevelUp_4"));
        }
    }

    [Fact]
    public void DailyRewardComesADayLaterAndTheStreakRestartsAfterTwo()
    {
        using (Host host = TestHost.StartInMenu())
        {
            // A fresh start already stores LAST_DAILY_REWARD, so no safe shows until server time
            // moves on.
            Assert.True(PlayerPrefs.HasKey("LAST_DAILY_REWARD"));
            Assert.False(MenuUIController._main.rewardSafeController.gameObject.activeSelf);

            // Three days later the daily reward is due. The first gift icon uses state sprite 1
            // and the second uses state sprite 0, matching day 1 of the streak.
            host.server.Advance(TimeSpan.FromHours(72));
            Front(host);
            RewardSafeController safe = MenuUIController._main.rewardSafeController;
            Assert.True(safe.gameObject.activeSelf && RewardSafeController.isGoldSafe);
            PanelDailyReward daily = MenuController._main._PanelDailyReward;
            Assert.Same(daily.sprite_iconStates[1], daily.icons_gifts[0].sprite);
            Assert.Same(daily.sprite_iconStates[0], daily.icons_gifts[1].sprite);
            // Waits past the safe's opening, then a click brings up the result panel.
            host.Wait(1.2f);
            host.Execute("click");
            PanelRewardResult result = MenuUIController._main.panel_RewardResult;
            Assert.True(result.gameObject.activeSelf);
            Assert.Equal("100 COINS", result.textReward.text);
            Assert.Equal("DAY 1", result.textDailyRewardDay.text);
            host.Execute("tap PanelRewardResult.CollectReward");
            // The 100 COINS of day 1 are split evenly, giving 50 hate and 50 love.
            Assert.Equal(50, UserManager.user.currency_hate);
            Assert.Equal(50, UserManager.user.currency_love);

            // Coming back 25 hours later stays within the streak, so day 2 pays 250 COINS.
            host.server.Advance(TimeSpan.FromHours(25));
            Front(host);
            host.Wait(10);
            Assert.Equal("250 COINS", result.textReward.text);
            host.Execute("tap PanelRewardResult.CollectReward");

            // A 72-hour gap breaks the streak, and the reward goes back to DAY 1 and 100 COINS.
            host.server.Advance(TimeSpan.FromHours(72));
            Front(host);
            host.Wait(10);
            Assert.Equal("DAY 1", result.textDailyRewardDay.text);
            Assert.Equal("100 COINS", result.textReward.text);
        }
    }

    [Fact]
    public void HourlyGiftPlaysAVideoOpensTheSilverSafeAndWaitsThreeHoursMore()
    {
        using (Host host = TestHost.StartInMenu())
        {
            PanelHoursReward hours = MenuController._main._PanelHoursReward;
            Assert.True(hours.gameObject.activeSelf);
            Assert.False(hours.panel_Collect.activeSelf);
            // A fresh timer shows just under three hours left.
            Assert.StartsWith("02:59", hours.panel_TextRemaining.text);
            // The stored time still reads after the device's language changes.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The countdown ticks for one second under a German culture, whose date format differs
            // from the invariant one. It must still read 02:59 with no exception counted.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            host.Wait(1.1f);
            CultureInfo.CurrentCulture = culture;
            Assert.StartsWith("02:59", hours.panel_TextRemaining.text);
            Assert.Equal(0, Engine.exceptionCount);

            host.server.down = true;
            Front(host);
            host.server.down = false;
            int day = PlayerPrefs.GetInt("REWARD_DAY");
            // Stores a due time one minute in the past, written in the invariant culture that the
            // read at the end of the test also uses, so the collect panel shows on the next tick.
            PlayerPrefs.SetString("NEXT_HOURS_REWARD", DateTime.Now.AddMinutes(-1).ToString(CultureInfo.InvariantCulture));
            host.Wait(1.1f);
            Assert.True(hours.panel_Collect.activeSelf);
            host.Execute("tap PanelHoursReward.CollectReward");
            host.Wait(0.2f);
            // The hourly gift opens the silver safe, not the gold one used by the daily reward.
            Assert.True(MenuUIController._main.rewardSafeController.gameObject.activeSelf);
            Assert.False(RewardSafeController.isGoldSafe);
            host.Wait(10);
            PanelRewardResult result = MenuUIController._main.panel_RewardResult;
            Assert.True(result.gameObject.activeSelf);
            int[] rewards = PanelHoursReward.rewards;
            host.Execute("tap PanelRewardResult.CollectReward");
            // rewards[0] is credited as love coins and rewards[2] as gems.
            Assert.Equal(rewards[0], UserManager.user.currency_love);
            Assert.Equal(rewards[2], UserManager.user.currency_hard);
            DateTime next = DateTime.Parse(PlayerPrefs.GetString("NEXT_HOURS_REWARD"), CultureInfo.InvariantCulture);
            // The next gift is rescheduled about 180 minutes out. The 178 to 181 window allows for
            // time spent inside the test.
            Assert.InRange((next - DateTime.Now).TotalMinutes, 178, 181);
            Assert.False(hours.panel_Collect.activeSelf);
            // Claiming the hourly gift leaves REWARD_DAY unchanged and counts one claim in
            // TOTAL_REWARDS_CLAIMED.
            Assert.Equal(day, PlayerPrefs.GetInt("REWARD_DAY"));
            Assert.Equal(1, PlayerPrefs.GetInt("TOTAL_REWARDS_CLAIMED"));
        }
    }

    [Fact]
    public void NewsShowsOnlyANewerId()
    {
        using (Host host = TestHost.StartInMenu())
        {
            PanelNews news = MenuController._main.panelNews;
            Assert.True(news.gameObject.activeSelf);
            // The first run shows news id 1 with a 512-pixel-wide image and stores that id in
            // LAST_NOTIFICACION_ID.
            Assert.Equal(512, news.newsImage.sprite.texture.width);
            Assert.Equal(1, PlayerPrefs.GetInt("LAST_NOTIFICACION_ID"));
            // Once hidden by hand, the panel stays hidden on the next front check, because the
            // served id is not newer than the stored one.
            news.gameObject.SetActive(false);
            Front(host);
            Assert.False(news.gameObject.activeSelf);
            // Points the server at a temporary news file holding id 2. That id is newer than the
            // stored 1, so the panel shows again.
            host.server.newsFile = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(host.server.newsFile, "{\"id\": 2, \"text\": \"Newer\"}");
            Front(host);
            Assert.True(news.gameObject.activeSelf);
        }
    }

    [Fact]
    public void FreeGemsOnceThenTheInvitePanelOnce()
    {
        using (Host host = TestHost.StartInMenu())
        {
            MenuController menu = MenuController._main;
            Assert.True(menu.panelFreeGemsOnce.activeSelf);
            // Collecting the one-time gift pays 5 gems and hides its panel.
            host.Execute("tap MenuController.CollectFreeGemsOnce");
            Assert.Equal(5, UserManager.user.currency_hard);
            Assert.False(menu.panelFreeGemsOnce.activeSelf);
            Front(host);
            // Unity's overloaded equality makes a destroyed object compare equal to null, so this
            // checks that the panel was destroyed after its one use. The invite panel follows the
            // same one-time pattern on the next front check, and the gem balance stays at 5.
            Assert.True(menu.panelFreeGemsOnce == null);
            Assert.True(menu.panelFreeGemsInviteFBFriends.activeSelf);
            Front(host);
            Assert.True(menu.panelFreeGemsInviteFBFriends == null);
            Assert.Equal(5, UserManager.user.currency_hard);
        }
    }

    [Fact]
    public void AchievementsLevelUpFromPlayAndAreSaved()
    {
        // Seeds a data directory with a saved TOTAL_KNOCKOUTS entry at level 1 and value 100
        // before the host starts from it.
        string data = TestHost.NewDataDir();
        System.IO.Directory.CreateDirectory(data);
        System.IO.File.WriteAllText(System.IO.Path.Combine(data, "achievements.sma"), "[{\"tag\":\"TOTAL_KNOCKOUTS\",\"level\":1,\"value\":100}]");
        using (Host host = TestHost.Start(data))
        {
            host.Wait(8);
            AchievementsManager achievements = MenuController._main.achievementsManager;
            AchievementsManager.AchievementClass knockouts = achievements.achievements.First(a => a.PlayerPref_ID == "TOTAL_KNOCKOUTS");
            // After loading, that entry stands at level 6 and counts as completed, which gives the
            // 1 / 10 tally.
            Assert.Equal(6, knockouts.currentLevel);
            Assert.True(knockouts.completed);
            Assert.Equal("1 / 10", achievements.text_NumAchievements.text);
            Assert.Equal(achievements.achievements.Length, achievements.gridLayout.transform.childCount);
            AchievementButton button = achievements.gridLayout.transform.GetChild(0).GetComponent<AchievementButton>();
            Assert.Equal("Slap 100 times", button.textDescription.text);

            // Takes the one-time gems and claims the daily reward a day later, so the gem, coin
            // and reward-day achievements all change before being saved.
            host.Execute("tap MenuController.CollectFreeGemsOnce");
            host.server.Advance(TimeSpan.FromHours(25));
            Front(host);
            host.Wait(1.2f);
            host.Execute("click");
            host.Execute("tap PanelRewardResult.CollectReward");
            // One frame lets the achievements manager take in the new totals before they are read.
            host.Frames(1);
            Assert.Equal(2, achievements.achievements.First(a => a.PlayerPref_ID == "REWARD_DAY").currentLevel);
            // 50 is the hate half of the 100-coin daily reward.
            Assert.Equal(50, achievements.achievements.First(a => a.PlayerPref_ID == "TOTAL_HATE_COINS").currentValue);
            // The saved file holds each achievement as tag, level and value, so the substrings
            // below check the stored JSON directly.
            string saved = LocalStorage.ReadLocalFile("achievements.sma");
            Assert.Contains("\"tag\":\"TOTAL_HATE_COINS\",\"level\":1,\"value\":50", saved);
            Assert.Contains("\"tag\":\"TOTAL_GEMS\",\"level\":1,\"value\":5", saved);
            Assert.Contains("\"tag\":\"TOTAL_KNOCKOUTS\",\"level\":6", saved);
        }
    }

    [Fact]
    public void SettingsTogglesFlipTheStoredValuesAndIcons()
    {
        using (Host host = TestHost.StartInMenu())
        {
            host.Execute("tap MenuUIController.OpenSettings");
            PanelSettings settings = TestHost.Find<PanelSettings>();
            // Music starts unmuted. One tap on each toggle stores 1 in its mute key, mutes the
            // music source and switches both icons to toggle_Off.
            Assert.Same(settings.toogle_On, settings.bToogle_Music.sprite);
            host.Execute("tap PanelSettings.ToogleMusic");
            host.Execute("tap PanelSettings.ToogleSoundFxs");
            Assert.Equal(1, PlayerPrefs.GetInt("MUSIC_MUTE"));
            Assert.Equal(1, PlayerPrefs.GetInt("SOUND_MUTE"));
            Assert.True(settings._audioManager.musicSource.mute);
            Assert.Same(settings.toogle_Off, settings.bToogle_Music.sprite);
            Assert.Same(settings.toogle_Off, settings.bToogle_SoundFX.sprite);

            // Notifications start scheduled. Turning them off stores 0, clears the schedule, and
            // keeps GenerateNextReward from scheduling anything.
            Assert.NotEmpty(NotificationManager.scheduled);
            host.Execute("tap PanelSettings.ToogleNotifications");
            Assert.Equal(0, PlayerPrefs.GetInt("NOTIFICATIONS_ENABLED"));
            Assert.Same(settings.toogle_Off, settings.bToogle_Notifications.sprite);
            Assert.Empty(NotificationManager.scheduled);
            host.Execute("tap PanelHoursReward.GenerateNextReward");
            Assert.Empty(NotificationManager.scheduled);
            // Turning notifications and music back on restores the on icon and unmutes the music.
            host.Execute("tap PanelSettings.ToogleNotifications");
            host.Execute("tap PanelSettings.ToogleMusic");
            Assert.Same(settings.toogle_On, settings.bToogle_Notifications.sprite);
            Assert.False(settings._audioManager.musicSource.mute);
        }
    }

    [Fact]
    public void EmailFormSendsOnlyWhenFilledAndOnline()
    {
        using (Host host = TestHost.StartInMenu())
        {
            host.Execute("tap MenuUIController.OpenSettings_Feedback");
            PanelEmailForm form = TestHost.Find<PanelEmailForm>();
            form.mail_subject.text = "Hello";
            // With only the subject filled in, nothing reaches the server.
            host.Execute("tap PanelEmailForm.TrySendForm");
            host.Wait(1);
            Assert.Empty(host.server.emails);

            foreach (UnityEngine.UI.InputField f in form.inputFields) f.text = "some text";
            // urlLink is private, so reflection swaps it for a page the server lacks. The failed
            // post shows result panel 1, and restoring the saved URL lets the next send succeed.
            System.Reflection.FieldInfo link = typeof(PanelEmailForm).GetField("urlLink", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            string url = (string)link.GetValue(form);
            link.SetValue(form, AppConfig.url_php + "missing.php");
            host.Execute("tap PanelEmailForm.TrySendForm");
            host.Wait(1);
            Assert.True(form.panel_SendFormFeedbackResults[1].activeSelf);
            link.SetValue(form, url);
            host.Execute("tap PanelEmailForm.TrySendForm");
            host.Wait(1);
            Assert.False(form.panel_SendFormFeedbackResults[1].activeSelf);
            Assert.Single(host.server.emails);
            Assert.Equal("feedback", host.server.emails[0]["mail"]);
            // The message arrives form-encoded, with each space turned into +.
            Assert.Equal("some+text", host.server.emails[0]["message"]);
            Assert.True(form.panel_SendFormFeedbackResults[0].activeSelf);
            Assert.True(MenuUIController._main.panel_Settings.activeSelf);

            // Opening the form and sending with no internet adds no email.
            TestHost.AssertNoInternet(host, "tap MenuUIController.OpenSettings_Feedback", "tap PanelEmailForm.TrySendForm");
            Assert.Single(host.server.emails);
        }
    }

    [Fact]
    public void AdsAlternateProvidersAndGrantEachRewardOnce()
    {
        using (Host host = TestHost.StartInMenu())
        {
            host.Execute("tap MenuUIController.Open_PanelArenas");
            host.Wait(0.5f);
            Assert.True(TestHost.Find<AdsVideoFreeReward>().gameObject.activeSelf);
            // Video providers alternate: the first play moves lastVideoProvider from 0 to 1, and
            // the second moves it back to 0.
            Assert.Equal(0, AdsManager.lastVideoProvider);
            host.Execute("tap AdsVideoFreeReward.TryShowVideo");
            Assert.Equal(1, AdsManager.lastVideoProvider);
            host.Wait(0.2f);
            // Each video pays one gem. Calling ProccessRewardFromVideo again by hand adds nothing,
            // so each video is rewarded once.
            Assert.Equal(1, UserManager.user.currency_hard);
            AdsManager.ProccessRewardFromVideo();
            Assert.Equal(1, UserManager.user.currency_hard);

            host.Execute("tap AdsVideoFreeReward.TryShowVideo");
            Assert.Equal(0, AdsManager.lastVideoProvider);
            host.Wait(0.2f);
            Assert.Equal(2, UserManager.user.currency_hard);
            Assert.Equal(3, PlayerPrefs.GetInt("TOTAL_ADS_DISPLAYED"));

            // After the advertisement state is reset, the free-video button is hidden within about
            // five seconds.
            UnityEngine.Advertisements.Advertisement.Reset();
            host.Wait(5.1f);
            Assert.False(TestHost.Find<AdsVideoFreeReward>().gameObject.activeSelf);
        }
    }

    [Fact]
    public void LocalNotificationsAreScheduledWithTheirDelays()
    {
        using (Host host = TestHost.StartInMenu())
        {
            // A fresh start schedules notifications 3 days (4320 minutes), 7 days (10080) and 3
            // hours (180) ahead.
            double[] delays = NotificationManager.scheduled.Select(n => n.Delay.TotalMinutes).ToArray();
            Assert.Contains(4320.0, delays);
            Assert.Contains(10080.0, delays);
            Assert.Contains(180.0, delays);
            host.Execute("tap MenuUIController.OpenDailyReward");
            host.Execute("tap PanelDailyReward.ClaimReward");
            // Claiming the daily reward adds one more notification, one day (1440 minutes) ahead,
            // as the last entry.
            Assert.Equal(1440.0, NotificationManager.scheduled.Last().Delay.TotalMinutes);
        }
    }
}

static class GridExtensions
{
    /// <summary>
    /// Reads the PanelLevelUpButton of each direct child of the grid in child order, dropping
    /// children that lack one. The level-up tests count and inspect reward buttons through it.
    /// </summary>
    public static PanelLevelUpButton[] GetComponentsInChildrenActive(this GameObject grid)
    {
        return Enumerable.Range(0, grid.transform.childCount).Select(i => grid.transform.GetChild(i).GetComponent<PanelLevelUpButton>()).Where(b => b != null).ToArray();
    }
}
