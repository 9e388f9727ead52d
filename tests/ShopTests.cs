/*
 * Runs the in-match shop through a Host. Each test starts a single match, opens a shop category by
 * tapping a UI_Manager button, and adds currency through UserManager.AddCurrency. It then checks
 * the detail panel, the stored PlayerPrefs and the live match. Weapons are upgraded or bought with
 * hate coins, backgrounds and custom items with gems, and the last test watches the shop's
 * currency counter catch up with the balance.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
    /// <summary>A single match with the shop opened by that button.</summary>
    static Host StartInShop(string open, PanelShop.ShopCategories category)
    {
        // The assertion below confirms the button opened the expected category before the caller
        // goes on. The caller disposes the returned host.
        Host host = GameTests.StartMatch();
        host.Execute("tap UI_Manager." + open);
        Assert.Equal(category, PanelShop._main.currentShopCategory);
        return host;
    }

    [Fact]
    public void WeaponsUpgradeUnlockByLevelAndArePurchasedIntoTheMatch()
    {
        using (Host host = StartInShop("ShowStore", PanelShop.ShopCategories.WeaponsHate))
        {
            PanelShop shop = PanelShop._main;
            Assert.Equal(UserManager.Currencies.Hate, shop.currency);
            Assert.Equal("HAND SLAP", shop.detailName.text);
            // The Hand Slap starts at level 0, and level 1 doubles its damage for 500 hate coins.
            // It is owned, so select and upgrade show and purchase does not.
            Assert.Equal("Lvl 0", shop.detailCurrentLevel.text);
            Assert.Equal("x 1", shop.detail_currentDamage.text);
            Assert.Equal("x 2", shop.detail_nextLevelDamage.text);
            Assert.Equal("500", shop.detail_UpgradePrice.text);
            Assert.True(shop.bUpgrade.activeSelf && shop.bSelect.activeSelf && !shop.bPurchase.activeSelf);

            // The first tap fails for lack of coins. After 600 coins are added the upgrade
            // succeeds, leaving 600 - 500 = 100 and showing a hate-coin particle.
            host.Execute("tap PanelShop.UpgradeWeapon");
            Assert.Equal(0, PlayerPrefs.GetInt("LEVEL_Hate_Slap"));
            UserManager.AddCurrency(600, UserManager.Currencies.Hate, false);
            host.Execute("tap PanelShop.UpgradeWeapon");
            Assert.Equal(1, PlayerPrefs.GetInt("LEVEL_Hate_Slap"));
            Assert.Equal(100, UserManager.user.currency_hate);
            Assert.Equal("Lvl 1", shop.detailCurrentLevel.text);
            Assert.Contains(UIParticlesManager._main.array, p => p.isEnabled && p.image.sprite == shop.spriteCoinHate);

            host.Execute("tap WeaponStoreButton.SelectWeapon 1");
            Assert.Equal("FRYING PAN", shop.detailName.text);
            Assert.True(shop.bLocked.activeSelf && !shop.bPurchase.activeSelf);
            // The pan is locked behind level 5. 5001 hate points and a level recalculation unlock
            // it for purchase at 2,500.
            Assert.Equal("LEVEL 5", shop.bLocked_textLevelValue.text);

            PlayerPrefs.SetInt("TOTAL_HATE", 5001);
            UserManager.CalculateUserLevel();
            host.Execute("tap WeaponStoreButton.SelectWeapon 1");
            Assert.True(shop.bPurchase.activeSelf && !shop.bLocked.activeSelf);
            Assert.Equal("2,500", shop.detail_PurchasePrice.text);
            // Buying with no coins stores nothing. After 2,500 more, the purchase logs an
            // analytics event, stores level 0 and leaves the balance at 100 again.
            host.Execute("tap PanelShop.PurchaseElement");
            Assert.False(PlayerPrefs.HasKey("LEVEL_Hate_Pan"));
            UserManager.AddCurrency(2500, UserManager.Currencies.Hate, false);
            Assert.Contains("Analytics event: Weapon_Purchased_Hate_Pan", TestHost.Output(host, "tap PanelShop.PurchaseElement"));
            // The default of -1 tells a stored level 0 apart from a missing key.
            Assert.Equal(0, PlayerPrefs.GetInt("LEVEL_Hate_Pan", -1));
            Assert.Equal(100, UserManager.user.currency_hate);
            // A purchase equips the weapon in the running match.
            Assert.Equal("Frying Pan", SlapController._main.weaponInName);
            Assert.Equal("FRYING PAN", shop.detailName.text);

            host.Execute("tap WeaponStoreButton.SelectWeapon 0");
            // Selecting and playing switches the match weapon. Choosing the pan this way closes
            // the shop and lets play resume.
            host.Execute("tap PanelShop.SelectElementAndPlay");
            Assert.Equal("Hand Slap", SlapController._main.weaponInName);
            host.Execute("tap UI_Manager.ShowStore");
            host.Execute("tap WeaponStoreButton.SelectWeapon 1");
            host.Execute("tap PanelShop.SelectElementAndPlay");
            Assert.False(shop.gameObject.activeSelf);
            Assert.True(SlapController.CAN_PLAY);
            Assert.Equal("Frying Pan", SlapController._main.weaponInName);
            host.Execute("swipe left");
            // One left swipe with the pan brings num_Hates to 3.
            Assert.Equal(3, SlapController.num_Hates);

            // With a love weapon loaded, the store opens on the love weapons category and shows
            // that weapon.
            SlapController._main.LoadWeapon("Love_ThumbUp", "Thumbs Up");
            host.Execute("tap UI_Manager.ShowStore");
            Assert.Equal(PanelShop.ShopCategories.WeaponsLove, shop.currentShopCategory);
            Assert.Equal("THUMBS UP", shop.detailName.text);
        }
    }

    [Fact]
    public void BackgroundsAreSetOrBoughtForRisingGemPrices()
    {
        using (Host host = StartInShop("ShowStoreBackgrounds", PanelShop.ShopCategories.Backgrounds))
        {
            PanelShop shop = PanelShop._main;
            Assert.Equal("LIVING ROOM", shop.detailName.text);
            Assert.True(shop.bSelect.activeSelf);

            // Background 3 costs 25 gems. Without gems nothing is stored; 30 gems buy it, leave 5,
            // make it LAST_BG and clear its lock icon.
            host.Execute("tap BackgroundButton.OnClick 3");
            Assert.Equal("BEACH", shop.detailName.text);
            Assert.True(shop.bPurchaseBackground.activeSelf && !shop.bSelect.activeSelf);
            Assert.Equal("x25", shop.detailBackgroundPrice.text);
            host.Execute("tap PanelShop.PurchaseOrSetBackground");
            Assert.False(PlayerPrefs.HasKey("BG_3"));

            UserManager.AddCurrency(30, UserManager.Currencies.Hard, false);
            host.Execute("tap PanelShop.PurchaseOrSetBackground");
            Assert.True(PlayerPrefs.HasKey("BG_3"));
            Assert.Equal(5, UserManager.user.currency_hard);
            Assert.Equal(3, PlayerPrefs.GetInt("LAST_BG"));
            Assert.False(Engine.Objects.First(o => o.name == "Background3").GetComponent<BackgroundButton>().lockIcon.activeSelf);

            host.Execute("tap UI_Manager.ShowStoreBackgrounds");
            host.Execute("tap BackgroundButton.OnClick 4");
            // Background 4 costs 50, so prices rise along the list.
            Assert.Equal("x50", shop.detailBackgroundPrice.text);
            host.Execute("tap BackgroundButton.OnClick 1");
            // Selecting an owned background and playing stores it as LAST_BG and closes the shop.
            host.Execute("tap PanelShop.SelectElementAndPlay");
            Assert.Equal(1, PlayerPrefs.GetInt("LAST_BG"));
            Assert.False(shop.gameObject.activeSelf);
        }
    }

    [Fact]
    public void CustomItemsAreBoughtWornColouredAndComeBack()
    {
        Host host = GameTests.StartMatch();
        using (host)
        {
            // Only crown and dark_glasses are unlocked, so button 0 stays locked and tapping it
            // buys nothing.
            CustomItemsManager.UnlockItem("crown");
            CustomItemsManager.UnlockItem("dark_glasses");
            host.Execute("tap UI_Manager.ShowPanelCustomItems");
            host.Frames(1);
            PanelCustomItems panel = UI_Manager._main.panel_CustomItems;
            Assert.Equal(14, panel.arrayButtons.Count);
            Assert.True(panel.arrayButtons[0].lockIcon.activeSelf);
            Assert.False(panel.arrayButtons[1].lockIcon.activeSelf);

            host.Execute("tap CharacterCustomItemButton.OnClick 0");
            Assert.False(CustomItemsManager.CheckIfItemIsPurchased("baseball_cap"));
            host.Execute("tap CharacterCustomItemButton.OnClick 1");
            // Tapping an unlocked item without gems opens the no-gems panel. With 200 gems, the
            // first tap buys the crown for 50 and the second wears it as the hat, showing three
            // colour options.
            Assert.True(UI_Manager._main.panel_NoGems.activeSelf);
            UserManager.AddCurrency(200, UserManager.Currencies.Hard, false);
            host.Execute("tap CharacterCustomItemButton.OnClick 1");
            Assert.True(CustomItemsManager.CheckIfItemIsPurchased("crown"));
            Assert.Equal(150, UserManager.user.currency_hard);
            host.Execute("tap CharacterCustomItemButton.OnClick 1");
            Assert.Equal("crown", PlayerPrefs.GetString("WEAR_Hat"));
            Assert.Equal(3, panel.colorOptionsButtons.Count(b => b.gameObject.activeSelf));

            // Colour option 2 costs 10 gems (150 to 140) and is stored in COLOR_crown.
            host.Execute("tap CustomItemButtonColorOption.OnClick 2");
            PanelCustomItemsColorPurchase purchase = SlapController._main.characterCustomItemsManager.panelColorPurchase;
            Assert.True(purchase.gameObject.activeSelf);
            host.Execute("tap PanelCustomItemsColorPurchase.PurchaseItemColor");
            Assert.Equal(140, UserManager.user.currency_hard);
            Assert.Equal(2, PlayerPrefs.GetInt("COLOR_crown"));
            Assert.False(purchase.gameObject.activeSelf);

            host.Execute("tap CharacterCustomItemButton.OnClick 5");
            host.Execute("tap CharacterCustomItemButton.OnClick 5");
            // Two taps on button 5 leave the glasses slot fully transparent.
            Assert.Equal(0f, SlapController._main.skeletonAnimation.skeleton.FindSlot("glasses").a);

            // Going back to the menu and into a new single match must restore the crown's bought
            // colour and keep the glasses hidden.
            host.Execute("tap UI_Manager.GoToMenu");
            host.Wait(4);
            host.Execute("tap MenuController.OpenGameOnSingleMode");
            host.Wait(3);
            CustomItemPrefab crown = Engine.Objects.Select(o => o.GetComponent<CustomItemPrefab>()).First(c => c != null && c.name.StartsWith("crown"));
            Assert.Equal(crown.options[2].color.b, crown.GetComponent<SpriteRenderer>().color.b);
            Assert.Equal(0f, SlapController._main.skeletonAnimation.skeleton.FindSlot("glasses").a);
        }
    }

    [Fact]
    public void ShopCountersCountUpToTheBalance()
    {
        using (Host host = GameTests.StartMatch())
        {
            // The counter shows 3,000 once the shop opens. After 300 more, one frame later it
            // reads 3,025, and two seconds later it has reached 3,300.
            UserManager.AddCurrency(3000, UserManager.Currencies.Hate, false);
            host.Execute("tap UI_Manager.ShowStore");
            host.Frames(1);
            Assert.Equal("3,000", PanelShop._main.text_currencyHate.text);
            UserManager.AddCurrency(300, UserManager.Currencies.Hate, false);
            host.Frames(1);
            Assert.Equal("3,025", PanelShop._main.text_currencyHate.text);
            host.Wait(2);
            Assert.Equal("3,300", PanelShop._main.text_currencyHate.text);
        }
    }
}
