/*
 * Covers the first boot path. The LogIn scene registers the device with the host's server and
 * moves on to Menu. Started with --offline, it stays on LogIn with a no-internet panel unless an
 * earlier online run left cached data.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstLaunchLogsInAndOpensMenuWithTheUser()
    {
        using (Host host = TestHost.Start())
        {
            // With 40000 devices already registered, this device becomes user 40001, which the id,
            // the user total and the home screen text all reflect.
            for (int i = 0; i < 40000; i++) host.server.devices["device" + i] = "";
            host.Wait(2.5f);
            Assert.Equal("LogIn", Engine.sceneName);
            host.Wait(5);
            Assert.Equal("Menu", Engine.sceneName);
            Assert.Equal("40001", UserManager.user.id);
            Assert.Equal(40001, AppConfig.totalUsersNumber);
            Assert.Equal(5, Characters._characters.Length);
            Assert.Equal(1, PlayerPrefs.GetInt("FIRST_TIME"));
            string screen = host.Screen();
            Assert.Contains("home_text_id: 40001", screen);
            Assert.Contains("home_text_deviceId: " + UserManager.deviceId, screen);
            Assert.Contains("home_text_hard: 0", screen);
            Assert.Equal(0, Engine.exceptionCount);
        }
    }

    [Fact]
    public void OfflineFirstLaunchKeepsNoInternetPanelAndRetries()
    {
        using (Host host = TestHost.Start(null, "--offline"))
        {
            host.Wait(8);
            Assert.Equal("LogIn", Engine.sceneName);
            Assert.True(TestHost.Find<LoadingScreenController>().panelNoInternet.activeSelf);
            host.Execute("tap LoadingScreenController.RestartScene");
            host.Wait(8);
            Assert.Equal("LogIn", Engine.sceneName);
            // Characters stay unloaded while offline with no earlier run.
            Assert.Null(Characters._characters);

            // A Facebook sign-in before any login is stored.
            UserManager.SetFacebookUser("{\"id\":\"fb_ann\",\"first_name\":\"Ann\"}");
            Assert.Equal("fb_ann", PlayerPrefs.GetString("USER_FB_ID"));
            Assert.Equal("Ann", UserManager.user.online_name);
        }
    }

    [Fact]
    public void OfflineAfterOnlineLaunchLoadsCachedCharactersAndOpensMenu()
    {
        string data = TestHost.NewDataDir();
        // A first online run fills the data directory, and the offline run then loads characters,
        // phrases and the user id from it.
        using (Host host = TestHost.Start(data))
        {
            host.Wait(8);
        }
        using (Host host = TestHost.Start(data, "--offline"))
        {
            host.Wait(8);
            Assert.Equal("Menu", Engine.sceneName);
            Assert.Equal(5, Characters._characters.Length);
            Assert.Equal(3, AppConfig.randomPhrases.Length);
            Assert.Equal("1", UserManager.user.id);
        }
    }
}
