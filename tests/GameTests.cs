/*
 * End-to-end tests that drive the game through a Host, using scripted taps, swipes, key presses,
 * clicks and waits, then check game statics, UI texts, PlayerPrefs, files under the data folder
 * and the host's own server. Each test first calls StartMatch, which goes from the menu into the
 * single-player Game scene, and holds the host in a using block for the whole run. Random
 * outcomes, such as which safe wins, are pinned by handing UnityEngine.Random.InitState a seed
 * found by SeedFor, so the game's next int draws are known ahead. Waits are in seconds of game
 * time, and network syncs run against the host's server, which a test can mark as down.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Has no fields; every test builds its own host through StartMatch.
/// </summary>
public class GameTests
{
    /// <summary>Menu, tutorial skipped, the first character downloaded, then a single match.</summary>
    public static Host StartMatch(bool skipTutorial = true)
    {
        Host host = TestHost.StartInMenu();
        // Without this tap the in-game tutorial shows on the first match, which
        // InGameTutorialRunsOnTheFirstMatch relies on by passing false.
        if (skipTutorial) host.Execute("tap MenuTutorial.SkipTutorial");
        host.Execute("tap MenuController.TapOnCharacterForDownloadOrPlay");
        host.Wait(1);
        host.Execute("tap MenuController.OpenGameOnSingleMode");
        host.Wait(3);
        // Checking the scene here makes a failed start stop in the helper rather than somewhere in
        // a test body.
        Assert.Equal("Game", Engine.sceneName);
        return host;
    }

    /// <summary>
    /// Tries seeds 0 to 999 and returns the first whose fresh System.Random makes rolls true. The
    /// stub's InitState wraps a System.Random with the same seed, and Range(min, max) calls
    /// Next(min, max) when max &gt; min, so the game's next int draws repeat the ones tested here.
    /// If no seed in that span matches, First throws InvalidOperationException.
    /// </summary>
    static int SeedFor(Func<System.Random, bool> rolls) { return Enumerable.Range(0, 1000).First(s => rolls(new System.Random(s))); }

    [Fact]
    public void SlapsAddDamageCoinsAndMeterAndShowOnScreen()
    {
        using (Host host = StartMatch())
        {
            SlapController slap = SlapController._main;
            host.Execute("swipe left");
            Assert.Equal(1, SlapController.num_Hates);
            Assert.Equal(1, UserManager.user.currency_hate);
            Assert.Equal(1, SlapController.knockOutHate_value);
            Assert.Equal("slap_left", slap.skeletonAnimation.state.tracks[0].animationName);
            // The arrow key counts as a second slap, so both the match count and the global count
            // read 2 below.
            host.Execute("key RightArrow");
            Assert.Equal("slap_right", slap.skeletonAnimation.state.tracks[0].animationName);
            Assert.Equal("2", UI_Manager._main.text_numSlaps_Hate.text);
            Assert.Equal("2", UI_Manager._main.text_globalSlaps.text);
            host.Wait(1);
            // Both slaps fall within the first second, so the rate reads 2/sec.
            Assert.Equal("2/sec", UI_Manager._main.text_slapsPerSecond.text);
            host.Wait(1);
            Assert.Equal("idle", slap.skeletonAnimation.state.tracks[0].animationName);

            // At weapon level 2 the next swipe takes num_Hates from 2 to 5, so one slap counts 3,
            // while the knockout value moves on only to 3.
            PlayerPrefs.SetInt("LEVEL_Hate_Slap", 2);
            slap.LoadWeapon("Hate_Slap", "Hand Slap");
            host.Execute("swipe right");
            Assert.Equal(5, SlapController.num_Hates);
            Assert.Equal(3, SlapController.knockOutHate_value);

            // A love weapon counts the swipe as a love slap and love currency and plays cuddle
            // instead of a slap animation.
            slap.LoadWeapon("Love_ThumbUp", "Thumbs Up");
            host.Execute("swipe left");
            Assert.Equal(1, SlapController.num_Loves);
            Assert.Equal(1, UserManager.user.currency_love);
            Assert.Equal("cuddle", slap.skeletonAnimation.state.tracks[0].animationName);
            Assert.Equal(0, Engine.exceptionCount);
        }
    }

    [Fact]
    public void KnockoutOpensTheSafesAndALossCanBeAvoided()
    {
        using (Host host = StartMatch())
        {
            // The love balance is raised first so that the lost safe below has love to take away;
            // the test checks that it drops.
            UserManager.AddCurrency(1000, UserManager.Currencies.Love, false);
            // 49 slaps leave play running, and the 50th reaches the knockout objective of 50 (the
            // start value PassingTheLevelTargetShowsTheBannerAndRaisesTheObjective reads) and
            // stops play.
            for (int i = 0; i < 49; i++) host.Execute("key LeftArrow");
            Assert.True(SlapController.CAN_PLAY);
            host.Execute("key LeftArrow");
            Assert.False(SlapController.CAN_PLAY);
            Assert.True(UI_Manager._main.knockOutAnimation.activeSelf);
            // Two frames give the knockout screenshot time to be written as screenKO.png.
            host.Frames(2);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "screenKO.png")));
            Assert.Equal(1, PlayerPrefs.GetInt("TOTAL_KNOCKOUTS"));
            host.Wait(3.8f);
            KnockOutSafeController safes = UI_Manager._main.knockOutSafeController;
            Assert.True(safes.gameObject.activeSelf);

            int hate = UserManager.user.currency_hate, love = UserManager.user.currency_love;
            host.Execute("tap KnockOutSafeButton.SelectSafe 1");
            Assert.Equal(1, safes.allSafes.Count(s => s.gameObject.activeSelf));
            // The seed makes the next two Range(0, 100) draws a value under 40 and then one of at
            // most 80; the test expects these draws to turn the next pick into a loss.
            UnityEngine.Random.InitState(SeedFor(r => r.Next(0, 100) < 40 && r.Next(0, 100) <= 80));
            host.Execute("tap KnockOutSafeButton.SelectSafe");
            Assert.Equal("OOOOPS!", safes.textTitle.text);
            Assert.True(UserManager.user.currency_love < love);
            // One frame later the video button for doubling or avoiding the result must be
            // showing.
            host.Frames(1);
            Assert.Contains(Engine.Objects, o => o.name == "bDoubleVideo" && o.activeInHierarchy);
            // Watching the video undoes the loss, so both balances return to what they were before
            // the pick.
            host.Execute("tap KnockOutSafeController.RequestForDoubleOrAvoidReward");
            host.Wait(0.2f);
            Assert.Equal("PHEW!", safes.textTitle.text);
            Assert.Equal(love, UserManager.user.currency_love);
            Assert.Equal(hate, UserManager.user.currency_hate);

            // Collecting resets knockout progress to 0, hides the safes and lets play resume.
            host.Execute("tap KnockOutSafeController.CollectReward");
            Assert.True(SlapController.CAN_PLAY);
            Assert.Equal(0, SlapController.knockOutHate_value);
            Assert.False(safes.gameObject.activeSelf);
        }
    }

    [Fact]
    public void AKnockoutWinCanBeDoubled()
    {
        using (Host host = StartMatch())
        {
            for (int i = 0; i < 50; i++) host.Execute("key LeftArrow");
            host.Wait(3.8f);
            int hate = UserManager.user.currency_hate, love = UserManager.user.currency_love, gems = UserManager.user.currency_hard;
            // A first draw of 40 or more is taken by the test as a winning safe.
            UnityEngine.Random.InitState(SeedFor(r => r.Next(0, 100) >= 40));
            host.Execute("tap KnockOutSafeButton.SelectSafe");
            host.Execute("tap KnockOutSafeButton.SelectSafe");
            KnockOutSafeController safes = UI_Manager._main.knockOutSafeController;
            Assert.Equal("CONGRATULATIONS!", safes.textTitle.text);
            // won sums the gain over hate, love and gems; doubling must add the same again, so the
            // total gain becomes 2 * won.
            int won = UserManager.user.currency_hate + UserManager.user.currency_love + UserManager.user.currency_hard - hate - love - gems;
            Assert.True(won > 0);
            host.Execute("tap KnockOutSafeController.RequestForDoubleOrAvoidReward");
            host.Wait(0.2f);
            Assert.Equal("DOUBLE UP!", safes.textTitle.text);
            Assert.Equal(2 * won, UserManager.user.currency_hate + UserManager.user.currency_love + UserManager.user.currency_hard - hate - love - gems);
        }
    }

    [Fact]
    public void WithNoVideoReadyTheDoubleButtonHides()
    {
        using (Host host = StartMatch())
        {
            // With both ad providers reset the test expects no rewarded video to be ready, so the
            // double button must stay hidden after the win or loss.
            UnityEngine.Advertisements.Advertisement.Reset();
            Prime31.Chartboost.Reset();
            for (int i = 0; i < 50; i++) host.Execute("key LeftArrow");
            host.Wait(3.8f);
            host.Execute("tap KnockOutSafeButton.SelectSafe");
            host.Execute("tap KnockOutSafeButton.SelectSafe");
            host.Frames(1);
            Assert.DoesNotContain(Engine.Objects, o => o.name == "bDoubleVideo" && o.activeInHierarchy);
        }
    }

    [Fact]
    public void PassingTheLevelTargetShowsTheBannerAndRaisesTheObjective()
    {
        using (Host host = StartMatch())
        {
            Assert.Equal(50, SlapController.knockOutObjective);
            // Setting TOTAL_HATE to 250 puts the next swipe past the first level's target, so
            // level becomes 1 and the knockout objective rises from 50 to 75.
            PlayerPrefs.SetInt("TOTAL_HATE", 250);
            host.Execute("swipe left");
            Assert.True(SlapController._main.panelLevelUp.activeSelf);
            Assert.Equal("Lvl 1", SlapController._main.panelLevelUp_levelValue.text);
            Assert.Equal(1, UserManager.user.level);
            Assert.Equal(75, SlapController.knockOutObjective);
        }
    }

    [Fact]
    public void SlapsSyncEveryTenSecondsAndAFailedSyncKeepsThem()
    {
        using (Host host = StartMatch())
        {
            // Another player's 100 hate slaps for character 1 are posted straight to the host's
            // server, so once this player's 2 slaps sync the global count is 100 + 2 = 102.
            WWWForm others = new WWWForm();
            others.AddField("query", "add_slaps");
            others.AddField("character_id", "1");
            others.AddField("hate", 100);
            others.AddField("love", 7);
            new WWW(host.server.Url + "query.php", others);
            // One frame lets that request finish before the server is taken down.
            host.Frames(1);
            host.server.down = true;
            host.Execute("swipe left");
            host.Execute("swipe left");
            // The sync due within these 10 seconds fails while the server is down, so both slaps
            // stay in the cache.
            host.Wait(10);
            Assert.Equal(2, SlapController.numCache_Hates);
            host.server.down = false;
            // 20 more seconds cover at least one more 10-second sync, which sends the cache and
            // empties it.
            host.Wait(20);
            Assert.Equal(0, SlapController.numCache_Hates);
            Assert.Equal(102, SlapController.numGlobal_Hates);
            Assert.Equal("102", UI_Manager._main.text_globalSlaps.text);
        }
    }

    [Fact]
    public void BackgroundsAreRememberedAndZeroStartsTheCamera()
    {
        using (Host host = StartMatch())
        {
            SlapController slap = SlapController._main;
            // Background 3 is saved as LAST_BG and shows the mesh; 0 hides the mesh and starts the
            // camera feed; any other number, here 2, stops the camera again.
            host.Execute("tap SlapController.LoadBackground 3");
            Assert.Equal(3, PlayerPrefs.GetInt("LAST_BG"));
            Assert.True(slap.backgroundMesh.gameObject.activeSelf);
            host.Execute("tap SlapController.LoadBackground 0");
            host.Wait(0.2f);
            Assert.True(slap.isCameraRunning && slap.webCamBackgroundController.webcamTexture.isPlaying);
            Assert.True(slap.buttonCameraSwitchFrontBack.activeSelf && !slap.backgroundMesh.gameObject.activeSelf);
            host.Execute("tap SlapController.SwitchCameraFrontBack");
            Assert.True(SlapController.isCameraFromFront);
            host.Execute("tap SlapController.LoadBackground 2");
            Assert.False(slap.isCameraRunning);
            Assert.False(slap.webCamBackgroundController.webcamTexture.isPlaying);
        }
    }

    [Fact]
    public void ScreenshotsAreTakenPreviewedAndShared()
    {
        using (Host host = StartMatch())
        {
            host.Execute("tap UI_Manager.ToogleRecordOptions");
            Assert.True(UI_Manager._main.bScreenShot.activeSelf);
            host.Execute("tap UI_Manager.ToogleRecordOptions");
            Assert.False(UI_Manager._main.bScreenShot.activeSelf);
            // The countdown starts at 3 and hides the single-mode panel; 3.5 seconds later the
            // shot is saved, previewed at the screen width of 1080, and the panel is back.
            host.Execute("tap ScreenShootController.StartSnapshotCountDown");
            ScreenShootController shots = SlapController._main.screenShootController;
            Assert.Equal("3", shots.textSeconds.text);
            Assert.False(UI_Manager._main.panelSingleMode.activeSelf);
            host.Wait(3.5f);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "screen.png")));
            Assert.True(shots.panel_Preview.activeSelf);
            Assert.Equal(1080, shots.imageScreenshot.sprite.texture.width);
            Assert.True(UI_Manager._main.panelSingleMode.activeSelf);
            host.Execute("tap ScreenShootController.SharePicture");
            Assert.StartsWith("Like my snapshot of " + SlapController.characterIn.name, shots.sharer.lastShared);
            Assert.Equal(1, PlayerPrefs.GetInt("SHARE_SHOT"));
            Texture2D first = shots.imageScreenshot.sprite.texture;
            host.Execute("tap ScreenShootController.StartSnapshotCountDown");
            host.Wait(3.5f);
            Assert.False(first, "the last shot's texture is released");

            // 50 slaps reach a knockout before the knockout share is tapped.
            for (int i = 0; i < 50; i++) host.Execute("key LeftArrow");
            host.Execute("tap UI_Manager.ShareKnockOut");
            Assert.StartsWith("I just KO'd " + SlapController.characterIn.name + " with a Hand Slap", UI_Manager._main.sharer.lastShared);
            Assert.Equal(150, UserManager.user.currency_hate);
            Assert.Equal(100, UserManager.user.currency_love);
        }
    }

    [Fact]
    public void PauseMenuRewardsKeepPlayingAndBackToMenu()
    {
        using (Host host = StartMatch())
        {
            host.Execute("swipe left");
            host.Execute("swipe left");
            // Escape opens the go-menu and stops play; half a second later the panel shows this
            // match's 2 hate slaps and level 0.
            host.Execute("key Escape");
            Assert.True(UI_Manager._main.panel_GoMenu.activeSelf);
            Assert.False(SlapController.CAN_PLAY);
            host.Wait(0.5f);
            Assert.Equal("2", UI_Manager._main.panelBackMenu.textValueHate.text);
            Assert.Equal("LEVEL 0", UI_Manager._main.panelBackMenu.textUserLevel.text);

            host.Execute("tap PanelBackMenu.GenerateRandomReward");
            Assert.True(UI_Manager._main.panel_RewardResult.gameObject.activeSelf);
            int gems = UserManager.user.currency_hard, coins = UserManager.user.currency_love;
            host.Execute("tap PanelRewardResult.CollectReward");
            // Index 1 of PanelBackMenu.rewards is the love amount and index 2 the gem amount added
            // on collect.
            Assert.Equal(PanelBackMenu.rewards[1] + coins, UserManager.user.currency_love);
            Assert.Equal(PanelBackMenu.rewards[2] + gems, UserManager.user.currency_hard);

            host.Execute("tap SlapController.KeepPlayingPressed");
            host.Execute("tap SlapController.KeepPlayingPressed");
            Assert.Equal(2, AdsManager.keepPlayingCounter);
            // Two presses leave the counter at 2 and the third returns it to 0.
            host.Execute("tap SlapController.KeepPlayingPressed");
            Assert.Equal(0, AdsManager.keepPlayingCounter);
            host.Execute("tap UI_Manager.HideGoMenu");
            Assert.False(UI_Manager._main.panel_GoMenu.activeSelf);
            Assert.True(SlapController.CAN_PLAY);

            SlapController._main.LoadWeapon("Love_ThumbUp", "Thumbs Up");
            host.Execute("swipe left");
            host.Execute("tap UI_Manager.GoToMenu");
            host.Wait(4);
            Assert.Equal("Menu", Engine.sceneName);
            Assert.Equal(2, PlayerPrefs.GetInt("BEST_SCORE"));
            host.Wait(11);
            // 3 is the two hate slaps of this match plus the one love slap made just before going
            // back to the menu.
            Assert.Equal("Global Total\n3", MenuUIController._main.text_TotalGlobalHateAndLove.text);
            // The host's server keeps the score under the name Guest1, with the hate coin total at
            // index 2.
            Assert.Equal(PlayerPrefs.GetInt("TOTAL_HATE_COINS"), host.server.scores["Guest1"].scores[2]);
            Assert.Equal(SlapController.numGlobal_Hates, Characters._characters.First(c => c.tag == SlapController.characterIn.tag).hate);
        }
    }

    [Fact]
    public void InGameTutorialRunsOnTheFirstMatch()
    {
        using (Host host = StartMatch(false))
        {
            MenuTutorial tutorial = UI_Manager._main.panel_Tutorial;
            Assert.True(tutorial.gameObject.activeSelf && tutorial.tutorialStepsPanels[0].activeSelf);
            // Three clicks step through the tutorial; afterwards the panel is gone and the
            // InGameTutorial key is set, so it is not shown again.
            host.Execute("click");
            host.Execute("click");
            host.Execute("click");
            Assert.True(tutorial == null);
            Assert.True(PlayerPrefs.HasKey("InGameTutorial"));
        }
    }

    [Fact]
    public void SceneEffectsRunEachFrame()
    {
        using (Host host = StartMatch())
        {
            Transform sun = Engine.Objects.First(o => o.name == "Sunburst").transform;
            Transform cube = Engine.Objects.First(o => o.name == "Cube").transform;
            Quaternion sunBefore = sun.localRotation, cubeBefore = cube.localRotation;
            Vector3 cameraBefore = SlapController._main.camera.transform.position;
            host.Execute("swipe left");
            // A slap tints the ambient sky colour red, with red above 0.5 and green below red.
            Assert.True(RenderSettings.ambientSkyColor.r > 0.5f && RenderSettings.ambientSkyColor.g < RenderSettings.ambientSkyColor.r);
            host.Wait(1);
            Assert.NotEqual(sunBefore.z, sun.localRotation.z);
            Assert.NotEqual(cubeBefore.z, cube.localRotation.z);
            Assert.NotEqual(cameraBefore, SlapController._main.camera.transform.position);
            Assert.NotEqual(Color.black.r, RenderSettings.ambientSkyColor.r);
            Assert.Equal("1", Engine.Objects.First(o => o.name == "text_totalSilverCoins").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Contains(Engine.Objects, o => o.name == "LowPerformanceDeviceOptimization");
            // After 60 seconds of play the low-performance object is gone and TOTAL_TIME_PLAYING
            // counts 1.
            host.Wait(60);
            Assert.DoesNotContain(Engine.Objects, o => o.name == "LowPerformanceDeviceOptimization");
            Assert.Equal(1, PlayerPrefs.GetInt("TOTAL_TIME_PLAYING"));
        }
    }
}
