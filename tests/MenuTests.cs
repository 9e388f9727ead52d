/*
 * Exercises the menu scene: grid filters and the remembered choice, the character detail panel and
 * its action buttons, bundle and thumbnail download with its failure path, favourites, the menu
 * tutorial, outbound links and the love and hate bars. Each test starts a Host in the menu, issues
 * taps by method name, advances simulated time and inspects static singletons such as
 * PanelHome._main and MenuUIController._main. StatsBarAndMeterFollowTheTotals starts two hosts on
 * one data directory; the first one only writes PlayerPrefs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Returns the grid's character tags in button order, so that filter results compare as plain
    /// arrays.
    /// </summary>
    static string[] Grid() { return PanelHome._main.charactersButtons.Select(b => b.characterClass.tag).ToArray(); }

    [Fact]
    public void FiltersOrderTheGridAndTheLastOneIsRemembered()
    {
        using (Host host = TestHost.StartInMenu())
        {
            host.Execute("tap PanelHome.GetCharacters_Loved");
            // Each filter reorders the same five characters without dropping any, as the child
            // count after the third filter confirms.
            Assert.Equal(new[] { "teddy", "monkey", "alien", "clown", "zombie" }, Grid());
            host.Execute("tap PanelHome.GetCharacters_Hated");
            Assert.Equal(new[] { "clown", "zombie", "monkey", "alien", "teddy" }, Grid());
            host.Execute("tap PanelHome.GetCharacters_New");
            Assert.Equal(new[] { "zombie", "teddy", "alien", "clown", "monkey" }, Grid());
            Assert.Equal(5, PanelHome._main.gridLayout.transform.childCount);

            // With no favourites saved, the favourites filter falls back to ALL and keeps all five
            // buttons.
            host.Execute("tap PanelHome.GetCharacters_Favourites");
            Assert.Equal(PanelHome.SearchModes.ALL, PanelHome._main.searchMode);
            Assert.Equal("ALL", PanelHome._main.text_filterName.text);
            Assert.Equal(5, PanelHome._main.charactersButtons.Count);

            host.Execute("tap PanelHome.GetCharacters_Loved");
            host.Execute("tap MenuUIController.OpenSettings");
            // Restarting the tutorial reloads the menu, and the Loved filter chosen just before is
            // still the search mode afterwards.
            host.Execute("tap PanelSettings.RestartTutorial");
            host.Wait(5);
            Assert.Equal("Menu", Engine.sceneName);
            Assert.Equal(PanelHome.SearchModes.LOVED, PanelHome._main.searchMode);
        }
    }

    [Fact]
    public void PickingShowsTheCharacterAndOneActionButton()
    {
        using (Host host = TestHost.StartInMenu())
        {
            host.Execute("tap MenuTutorial.SkipTutorial");
            host.Execute("tap PanelHome.GetCharacters_New");
            // The New filter puts zombie at index 0, so OnClick 0 selects it, and it ranks #1.
            host.Execute("tap MenuCharacterButton.OnClick 0");
            MenuUIController ui = MenuUIController._main;
            Assert.Equal("zombie", SlapController.characterIn.tag);
            Assert.Equal("GRUMPY ZOMBIE", ui.characterInName.text);
            Assert.Equal("Braaains... and slaps.", ui.characterInPhrase.text);
            Assert.Equal("#1", ui.textRankingNumber.text);
            // Before the download only the download button is visible.
            Assert.True(ui.panelDetail_bDownload.activeSelf && !ui.panelDetail_bSelect.activeSelf && !ui.panelDetail_bUpgrade.activeSelf);

            host.Execute("tap MenuController.TapOnCharacterForDownloadOrPlay");
            host.Wait(1);
            // After the one-second download the select button takes its place.
            Assert.True(!ui.panelDetail_bDownload.activeSelf && ui.panelDetail_bSelect.activeSelf && !ui.panelDetail_bUpgrade.activeSelf);

            // Saving 1 as zombie's stored version, then selecting another character and coming
            // back, makes the detail panel show only the upgrade button.
            PlayerPrefs.SetInt("vc_zombie", 1);
            host.Execute("tap MenuCharacterButton.OnClick 1");
            host.Execute("tap MenuCharacterButton.OnClick 0");
            Assert.True(!ui.panelDetail_bDownload.activeSelf && !ui.panelDetail_bSelect.activeSelf && ui.panelDetail_bUpgrade.activeSelf);
        }
    }

    [Fact]
    public void DownloadFetchesBundleAndThumbnailThenPlayOpensTheGame()
    {
        using (Host host = TestHost.StartInMenu())
        {
            host.Execute("tap MenuTutorial.SkipTutorial");
            // Opening single mode before the character is downloaded leaves the menu scene in
            // place.
            host.Execute("tap MenuController.OpenGameOnSingleMode");
            host.Wait(1);
            Assert.Equal("Menu", Engine.sceneName);

            string tag = MenuController.characterIn.tag;
            host.Execute("tap MenuController.TapOnCharacterForDownloadOrPlay");
            host.Wait(1);
            // A download stores the bundle under the tag and the thumbnail under tag.png, and
            // records the character's version under vc_ plus the tag.
            Assert.True(LocalStorage.FileExists(tag) && LocalStorage.FileExists(tag + ".png"));
            Assert.Equal(MenuController.characterIn.versionControl, PlayerPrefs.GetInt("vc_" + tag));
            Assert.False(MenuUIController._main.panel_Downloading.activeSelf);
            Assert.Equal(64, MenuUIController._main.characterInThumb.sprite.texture.width);
            MenuCharacterButton button = PanelHome._main.charactersButtons.First(b => b.characterClass.tag == tag);
            // The same 64-pixel thumbnail reaches both the detail image and the Thumb child of the
            // grid button.
            Assert.Equal(64, button.transform.Find("Thumb").GetComponent<UnityEngine.UI.Image>().sprite.texture.width);

            // A thumbnail that does not decode is not shown, and is read again until it does.
            string thumbFile = LocalStorage.GetLocalPath() + tag + ".png";
            byte[] png = File.ReadAllBytes(thumbFile);
            // The thumbnail is overwritten with three bytes that are not a PNG, and the original
            // bytes are kept to put back.
            File.WriteAllBytes(thumbFile, new byte[] { 1, 2, 3 });
            Sprite shown = MenuUIController._main.characterInThumb.sprite;
            button.OnClick();
            Assert.Same(shown, MenuUIController._main.characterInThumb.sprite);
            File.WriteAllBytes(thumbFile, png);
            // Within 0.6 s of the good file returning, a new sprite decoded from it has replaced
            // the old one.
            host.Wait(0.6f);
            Assert.Equal(64, MenuUIController._main.characterInThumb.sprite.texture.width);
            Assert.NotSame(shown, MenuUIController._main.characterInThumb.sprite);

            host.Execute("tap MenuController.TapOnCharacterForDownloadOrPlay");
            // Playing switches to the Loading scene at once; one frame later its phrase is one of
            // the configured phrases, with each literal backslash-n replaced by two line breaks.
            Assert.Equal("Loading", Engine.sceneName);
            host.Frames(1);
            Assert.Contains(TestHost.Find<SceneLoader>().textPhrase.text, AppConfig.randomPhrases.Select(p => p.Replace("\\n", "\n\n")));
            // After 2.6 s the Game scene runs with the downloaded character.
            host.Wait(2.6f);
            Assert.Equal("Game", Engine.sceneName);
            Assert.Equal(tag, SlapController.characterIn.tag);
        }
    }

    [Fact]
    public void AFailedDownloadLeavesNoFileAndHidesThePanel()
    {
        using (Host host = TestHost.StartInMenu())
        {
            // With the server down the download panel appears at once and is hidden within a
            // second, leaving no bundle and the download button shown again.
            host.server.down = true;
            host.Execute("tap MenuController.TapOnCharacterForDownloadOrPlay");
            Assert.True(MenuUIController._main.panel_Downloading.activeSelf);
            host.Wait(1);
            Assert.False(LocalStorage.FileExists(MenuController.characterIn.tag));
            Assert.False(MenuUIController._main.panel_Downloading.activeSelf);
            Assert.True(MenuUIController._main.panelDetail_bDownload.activeSelf);
        }
    }

    [Fact]
    public void FavouriteToggles()
    {
        using (Host host = TestHost.StartInMenu())
        {
            MenuController menu = MenuController._main;
            // Favouriting character 0 shows sprite 0 of bFavourites; selecting an unfavourited
            // character shows sprite 1, and coming back shows 0 again.
            host.Execute("tap MenuCharacterButton.OnClick 0");
            host.Execute("tap MenuController.ToogleFavourite");
            Assert.True(PlayerPrefsManager.CheckIfCharacterIsFavourite(SlapController.characterIn.tag));
            Assert.Same(menu.bFavourites[0], menu.bFavourite.sprite);
            host.Execute("tap MenuCharacterButton.OnClick 1");
            Assert.Same(menu.bFavourites[1], menu.bFavourite.sprite);
            host.Execute("tap MenuCharacterButton.OnClick 0");
            Assert.Same(menu.bFavourites[0], menu.bFavourite.sprite);
            host.Execute("tap PanelHome.GetCharacters_Favourites");
            // The favourites filter now lists only that character; toggling it again clears the
            // flag and sets the icon back to sprite 1.
            Assert.Single(PanelHome._main.charactersButtons);
            host.Execute("tap MenuController.ToogleFavourite");
            Assert.False(PlayerPrefsManager.CheckIfCharacterIsFavourite(SlapController.characterIn.tag));
            Assert.Same(menu.bFavourites[1], menu.bFavourite.sprite);
        }
    }

    [Fact]
    public void TutorialAdvancesOnClickAndCanBeRestarted()
    {
        using (Host host = TestHost.StartInMenu())
        {
            MenuTutorial tutorial = TestHost.Find<MenuTutorial>();
            // On a fresh start the tutorial's first step is showing and the pre-game panel is
            // hidden.
            Assert.True(tutorial.gameObject.activeSelf && tutorial.tutorialStepsPanels[0].activeSelf);
            Assert.False(PanelHome._main.panelPreGame.activeSelf);
            host.Execute("click");
            Assert.True(tutorial.tutorialStepsPanels[1].activeSelf && !tutorial.tutorialStepsPanels[0].activeSelf);
            host.Execute("click");
            host.Execute("click");
            // Unity's overloaded == reports the tutorial as null once it is destroyed after the
            // third click; only the menu tutorial key is saved.
            Assert.True(tutorial == null);
            Assert.True(PlayerPrefs.HasKey("MenuTutorial"));
            Assert.False(PlayerPrefs.HasKey("InGameTutorial"));
            // After 1.5 s a click reaches the home panel and opens the pre-game panel.
            host.Wait(1.5f);
            host.Execute("click");
            Assert.True(PanelHome._main.panelPreGame.activeSelf);

            host.Execute("tap MenuUIController.OpenSettings");
            host.Execute("tap PanelSettings.RestartTutorial");
            host.Wait(3);
            Assert.True(TestHost.Find<MenuTutorial>().gameObject.activeSelf);
            host.Execute("tap MenuTutorial.SkipTutorial");
            // Skipping sets all three tutorial keys, not only the menu one.
            Assert.True(PlayerPrefs.HasKey("MenuTutorial") && PlayerPrefs.HasKey("InGameTutorial") && PlayerPrefs.HasKey("ShopTutorial"));
        }
    }

    [Fact]
    public void ShareAndLinksUseTheCharacterAndConfig()
    {
        using (Host host = TestHost.StartInMenu())
        {
            // TestHost.Output gathers what these five taps write, and each expected line is
            // matched anywhere in that text.
            string text = TestHost.Output(host, "tap MenuController.ShareCharacterOnSocial", "tap MenuController.ShowCharacterWebInfo",
                "tap MenuController.Open_Policy", "tap MenuController.Open_NominateCharacter", "tap MenuController.RateApp");
            Characters.Character c = SlapController.characterIn;
            Assert.Contains("Share: Join the fun and play with " + c.name, text);
            // Share and the web info link both append the character id to url_bio; only the opened
            // link also carries from=app.
            Assert.Contains("url: " + AppConfig.url_bio + "?c=" + c.id, text);
            Assert.Contains("OpenURL: " + AppConfig.url_bio + "?c=" + c.id + "&from=app", text);
            Assert.Contains("OpenURL: " + AppConfig.url_policy, text);
            Assert.Contains("OpenURL: " + AppConfig.url_php + "web/nominate.php", text);
            Assert.Contains("OpenURL: " + AppConfig.storeUrl_android, text);
        }
    }

    [Fact]
    public void StatsBarAndMeterFollowTheTotals()
    {
        string data = TestHost.NewDataDir();
        using (Host host = TestHost.Start(data))
        {
            // The first host only reaches the menu and saves the totals for the second one to
            // read.
            host.Wait(8);
            PlayerPrefs.SetInt("TOTAL_HATE", 30);
            PlayerPrefs.SetInt("TOTAL_LOVE", 10);
        }
        using (Host host = TestHost.Start(data))
        {
            host.Wait(8);
            // A fill of 0.25 traced: love 10 over the total of 30 + 10 = 40.
            Assert.Equal(0.25f, MenuUIController._main.barStats.fillAmount, 3);
            host.Execute("tap PanelHome.GetCharacters_Loved");
            host.Wait(5);
            // teddy: love 520, hate 20 -> 96 %
            Assert.Equal(0.96f, MenuUIController._main.HateLoveBarMeter.fillAmount, 2);
        }
    }
}
