/*
 * Runs the shop with three categories: love weapons, hate weapons and backgrounds. Each category's
 * filter button, content object and phrase share the same index. LoadCategory resets the view,
 * picks the spending currency and auto-selects a default entry. SelectWeapon reads the weapon's
 * JSON from Resources to get per-level prices and damages, then shows select, upgrade, purchase or
 * locked buttons based on the "LEVEL_" key and the user's level. Purchases and upgrades spend
 * through UserManager, write PlayerPrefs and reselect the item to refresh the panel. Backgrounds
 * count as owned when a "BG_" key exists, and their price grows with the number already unlocked.
 */
using TORVONO;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using SimpleJSON;

public class PanelShop : MonoBehaviour
{

    public static PanelShop _main;

    /// <summary>
    /// Set by LoadCategory and read by SwitchCurrencyIcons and SelectElementAndPlay to decide which
    /// flow applies.
    /// </summary>
    public ShopCategories currentShopCategory;

    [Header("Currency")]
    public Text text_currencyLove;
    public Text text_currencyHate;
    public Text text_currencyHard;

    [Header("Details Tags")]
    public Text text_categoryPhrase;
    public string weaponInTag;
    public Text detailName;
    public Text detailDescription;
    public Image detailThumb;
    public Image detailThumbBackground;
    public Text detailCurrentLevel;
    public GameObject backgroundLockedIcon;
    public Text detailBackgroundPrice;
    public Text upgradeTextValueEffect;
    public GameObject panel_Details;
    public MenuTutorial tutorialShop;

    [Header("Panel Preview Area")]
    public GameObject panel_PreviewWeapon;
    public GameObject panel_PreviewBackground;

    [Header("Details - Buttons Area")]
    public Text detail_PurchasePrice;
    public Text detail_UpgradeTitle;
    public Text detail_UpgradePrice;
    public Text detail_currentDamage;
    public Text detail_nextLevelDamage;
    public GameObject detail_PanelCurrentDamage;
    public GameObject bSelect;
    public GameObject bUpgrade;
    public GameObject bPurchase;
    public GameObject bPurchaseBackground;
    public GameObject bLocked;
    public Text bLocked_textLevelValue;
    public Sprite defaultWeaponSprite;

    [Header("Weapon Levels")]
    public Image[] level_slots;
    public Sprite level_sprite_off;
    public Sprite level_sprite_hate;
    public Sprite level_sprite_love;

    [Header("Currency Icons")]
    public Sprite spriteCoinHate;
    public Sprite spriteCoinLove;
    public Sprite spriteGems;
    public Image[] coinHateLoveIcons;

    [Header("Filter Settings")]
    public Image[] filterButtons;
    public Sprite buttonFilterOn;
    public Sprite buttonFilterOff;

    [Header("Store Contents")]
    public GameObject[] storeContents;

    /// <summary>
    /// Holds the last selected entry. For backgrounds this is the BackgroundButton, and
    /// LoadCategory clears it on every category switch.
    /// </summary>
    public static Behaviour selectedWeaponButton;

    [Header("Default Elements")]
    public WeaponStoreButton default_WeaponHate;
    public WeaponStoreButton default_WeaponLove;
    public BackgroundButton default_BackgroundButton;

    /// <summary>
    /// Id of the background shown in the details panel. PurchaseOrSetBackground buys or applies
    /// this id.
    /// </summary>
    private int currentBackground = 1;
    private int initialBackgroundPrice = 25;
    /// <summary>
    /// Recomputed by UpdateBackgroundPrice before every display or purchase, so the starting value
    /// only matters before the first call.
    /// </summary>
    private int nextBackgroundPrice = 25;
    /// <summary>
    /// Set from level 0 of the selected weapon's JSON and spent by PurchaseElement.
    /// </summary>
    private int price_purchase;
    /// <summary>
    /// Set only for owned weapons below level 5. UpgradeWeapon spends whatever the last
    /// SelectWeapon left here.
    /// </summary>
    private int price_upgrade;
    public string[] section_phrases;
    /// <summary>
    /// Makes OpenShop copy the real balances into the displayed values only once, so the Update
    /// counters start from the balances and not from zero.
    /// </summary>
    private bool firstTimeOpenShopOnMatch;

    /// <summary>
    /// Displayed balances that Update moves toward the user's real currencies each frame.
    /// </summary>
    private int valueHate;
    private int valueLove;
    private int valueHard;
    /// <summary>
    /// Spending currency for weapons, chosen by SwitchCurrencyIcons from the current category.
    /// </summary>
    public UserManager.Currencies currency;

    public BackgroundButton selectedBgButton;

    /// <summary>
    /// Both arrays are indexed by weapon level. Index 0 holds the purchase price and base damage,
    /// and index n holds the price to reach level n and its damage.
    /// </summary>
    public int[] weaponLevelsPrice;
    public int[] weaponLevelsDamage;

    /// <summary>
    /// The weapon's display name from its JSON "name" field, passed to SlapController.LoadWeapon
    /// with the id.
    /// </summary>
    private string selectedWeaponFullName;

    void Start()
    {
        // Cleared on Start so the first OpenShop afterwards copies the balances again.
        firstTimeOpenShopOnMatch = false;
        panel_Details.SetActive(true);
        upgradeTextValueEffect.gameObject.SetActive(false);
        UpdateBackgroundPrice();
        tutorialShop.InitializeTutorial();
    }

    public void UpdateBackgroundPrice()
    {
        // The price rises linearly with backgrounds already bought. With BGS_UNLOCKED at 2 it is
        // 25 + 2 * 25 = 75, and a missing key reads as 0, giving 25.
        nextBackgroundPrice = initialBackgroundPrice + PlayerPrefs.GetInt("BGS_UNLOCKED") * initialBackgroundPrice;
    }

    /// <summary>
    /// Sets _main, so it must run before anything uses PanelShop._main. Ownership elsewhere is
    /// tested with PlayerPrefs.HasKey, so seeding a level of 0 for these two weapons makes them
    /// count as owned.
    /// </summary>
    public void Initialize()
    {
        _main = this;

        if (!PlayerPrefs.HasKey("LEVEL_Hate_Slap"))
        {
            PlayerPrefsManager.SetPlayerPrefabInt("LEVEL_Hate_Slap", 0);
        }

        if (!PlayerPrefs.HasKey("LEVEL_Love_ThumbUp"))
        {
            PlayerPrefsManager.SetPlayerPrefabInt("LEVEL_Love_ThumbUp", 0);
        }

        //Setup default background 
        PlayerPrefsManager.SetPlayerPrefabInt("BG_0", 0);
        // These keys mark backgrounds 0 and 1 as owned. It is the key's presence that
        // SelectBackground and PurchaseOrSetBackground check, not the stored 0.
        PlayerPrefsManager.SetPlayerPrefabInt("BG_1", 0);

        UpdateBackgroundPrice();
    }

    public void OnEnable()
    {
        // Stops gameplay whenever the shop object becomes active. CloseShop sets it back to true.
        SlapController.CAN_PLAY = false;
    }

    /// <summary>
    /// The values double as indexes into filterButtons, storeContents and section_phrases, so those
    /// arrays must follow this order.
    /// </summary>
    public enum ShopCategories
    {
        WeaponsLove = 0,
        WeaponsHate = 1,
        Backgrounds = 2
    }

    public void OpenShop(bool restartCategoryToSelectedOne = true, bool forceOpenBackgroounds = false)
    {
        // Snapshots the balances so the animated counters in Update start from them.
        if (!firstTimeOpenShopOnMatch)
        {
            valueHate = UserManager.user.currency_hate;
            valueLove = UserManager.user.currency_love;
            valueHard = UserManager.user.currency_hard;
            firstTimeOpenShopOnMatch = true;
        }

        gameObject.SetActive(true);
        AudioManager.PlaySound("Effects/Selection_1");

        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;

        // Forces portrait but leaves an upside-down portrait as it is, and autorotation above is
        // limited to the two portrait modes.
        if (Screen.orientation != ScreenOrientation.PortraitUpsideDown)
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }

        // Reopens on the category matching the equipped weapon type. A background request is
        // applied afterwards and so wins.
        if (restartCategoryToSelectedOne)
        {
            if (SlapController.weaponType == SlapController.WEAPON_TYPES.HATE)
            {
                LoadCategory((int)ShopCategories.WeaponsHate);
            }
            else
            {
                LoadCategory((int)ShopCategories.WeaponsLove);
            }
        }

        if (forceOpenBackgroounds)
        {
            LoadCategory((int)ShopCategories.Backgrounds);
        }
    }

    private void SetFirstTimeDone()
    {
        PlayerPrefs.SetInt("FirstTimeShop", 69);
    }

    public void CloseShop()
    {
        gameObject.SetActive(false);
        SlapController.CAN_PLAY = true;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
        // Gives all four orientations back to autorotation, undoing the portrait lock from
        // OpenShop.
        Screen.orientation = ScreenOrientation.AutoRotation;
    }

    void Update()
    {
        // Each frame the shown value is recomputed from the real balance and the previously shown
        // value, then formatted into its label. The same is done for all three currencies.
        valueHard = Utils.CountNumberIncreaseValue(UserManager.user.currency_hard, valueHard);
        text_currencyHard.text = Utils.GetIntFormated(valueHard);

        valueLove = Utils.CountNumberIncreaseValue(UserManager.user.currency_love, valueLove);
        text_currencyLove.text = Utils.GetIntFormated(valueLove);
       
        valueHate = Utils.CountNumberIncreaseValue(UserManager.user.currency_hate, valueHate);
        text_currencyHate.text = Utils.GetIntFormated(valueHate);
    }

    /// <summary>
    /// Turns every filter off and hides every content group so LoadCategory can enable just one.
    /// </summary>
    void ResetContents()
    {
        foreach (Image img in filterButtons)
        {
            img.sprite = buttonFilterOff;
        }

        foreach (GameObject go in storeContents)
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// categoryId must be a valid index into filterButtons, storeContents and section_phrases. The
    /// cast to ShopCategories does not check the range.
    /// </summary>
    public void LoadCategory(int categoryId = 0)
    {
        currentShopCategory = (ShopCategories)categoryId;

        // Called after currentShopCategory is set, because it reads that value to choose the
        // currency.
        SwitchCurrencyIcons();
        ResetContents();

        filterButtons[categoryId].sprite = buttonFilterOn;
        storeContents[categoryId].SetActive(true);
        // The action buttons are hidden here, and the default selection below shows the right ones
        // again.
        this.bUpgrade.SetActive(false);
        this.bPurchase.SetActive(false);
        this.bPurchaseBackground.SetActive(false);

        this.text_categoryPhrase.text = this.section_phrases[categoryId];

        PanelShop.selectedWeaponButton = null;

        if (this.currentShopCategory == ShopCategories.Backgrounds)
        {
            panel_PreviewBackground.SetActive(true);
            panel_PreviewWeapon.SetActive(false);

            // The first visit selects the default background through its button's click. Later
            // visits reopen the last chosen background.
            if (this.selectedBgButton == null)
            {
                default_BackgroundButton.OnClick();
            }
            else
            {
                SelectBackground(currentBackground, this.selectedBgButton);
            }

            AudioManager.PlaySound("Effects/Selection_1");
        }
        else
        {
            panel_PreviewBackground.SetActive(false);
            panel_PreviewWeapon.SetActive(true);

            if (this.currentShopCategory == ShopCategories.WeaponsHate)
            {
                default_WeaponHate.SelectWeapon();
            }
            else if (this.currentShopCategory == ShopCategories.WeaponsLove)
            {
                default_WeaponLove.SelectWeapon();
            }
        }
    }

    /// <summary>
    /// Every category other than WeaponsHate, including Backgrounds, selects Love. If
    /// coinHateLoveIcons is empty, the loop never runs and currency keeps its previous value.
    /// </summary>
    public void SwitchCurrencyIcons()
    {
        foreach (Image icon in coinHateLoveIcons)
        {
            if (this.currentShopCategory == ShopCategories.WeaponsHate)
            {
                icon.sprite = spriteCoinHate;
                currency = UserManager.Currencies.Hate;
            }
            else
            {
                icon.sprite = spriteCoinLove;
                currency = UserManager.Currencies.Love;
            }
        }
    }

    public void SelectBackground(int bgId = 1, BackgroundButton bgButton = null)
    {
        // The sound plays only when moving to a different background id. The first LoadCategory
        // call supplies it separately.
        if (this.currentBackground != bgId)
        {
            AudioManager.PlaySound("Effects/Selection_1");
        }

        // The price is refreshed before display so it reflects purchases made since the last view.
        UpdateBackgroundPrice();
        detailBackgroundPrice.text = "x" + this.nextBackgroundPrice;

        this.currentBackground = bgId;
        // The thumbnail is loaded from Resources using the numeric id as the file name.
        this.detailThumbBackground.sprite = Resources.Load<Sprite>("Backgrounds/Thumbs/" + this.currentBackground);

        // Backgrounds have no levels, so all level indicators are hidden.
        foreach (Image img in this.level_slots)
        {
            img.gameObject.SetActive(false);
        }

        // Without a button the name and description are blanked, and selectedBgButton keeps its
        // previous value.
        if (bgButton != null)
        {
            selectedWeaponButton = bgButton;
            this.selectedBgButton = bgButton;
            this.detailName.text = this.selectedBgButton.title.ToUpper();
            this.detailDescription.text = this.selectedBgButton.description;
        }
        else
        {
            this.detailName.text = string.Empty;
            this.detailDescription.text = string.Empty;
        }

        this.detail_PanelCurrentDamage.SetActive(false);

        this.detailCurrentLevel.text = string.Empty;
        this.bPurchase.SetActive(false);
        this.bUpgrade.SetActive(false);
        this.bSelect.SetActive(false);
        this.bLocked.SetActive(false);
        this.bPurchaseBackground.SetActive(false);

        // An owned background shows the select button. Otherwise the gem purchase button and lock
        // icon are shown.
        if (PlayerPrefs.HasKey("BG_" + this.currentBackground))
        {
            this.bSelect.SetActive(true);
            backgroundLockedIcon.SetActive(false);
        }
        else
        {
            this.bPurchaseBackground.SetActive(true);
            backgroundLockedIcon.SetActive(true);
        }
    }

    /// <summary>
    /// If the background is owned, it is applied and counted as a change. If not, it is bought with
    /// hard currency at nextBackgroundPrice and then applied. A failed spend only plays the failure
    /// sound.
    /// </summary>
    public void PurchaseOrSetBackground()
    {
        UpdateBackgroundPrice();

        if (PlayerPrefs.HasKey("BG_" + this.currentBackground))
        {
            PlayerPrefsManager.IncrementPlayerPrefsValue("BGS_CHANGED", 1);
            SlapController._main.LoadBackground(this.currentBackground, true);
        }
        else if(UserManager.SpendCurrency(this.nextBackgroundPrice, UserManager.Currencies.Hard))
        {
            AchievementsManager.IncrementAchievementValue("BGS_UNLOCKED", 1, true);
            PlayerPrefsManager.IncrementPlayerPrefsValue("BGS_UNLOCKED", 1);
            // Writing the key before reselecting makes the refreshed panel show select instead of
            // purchase.
            PlayerPrefs.SetInt("BG_" + this.currentBackground, 1);
            PlayerPrefs.Save();
            this.SelectBackground(this.currentBackground, this.selectedBgButton);

            AnalyticsManager.ReportEvent("Background_Purchased_" + this.currentBackground);

            if (this.selectedBgButton != null)
            {
                this.selectedBgButton.Initialize();
            }

            UIParticlesManager._main.EmitParticles(spriteGems, 10);
            AudioManager.PlaySound("Effects/gems");
            SlapController._main.LoadBackground(this.currentBackground, true);
        }
        else
        {
            AudioManager.PlaySound("Effects/Locked_button_(failure)");
        }
    }

    /// <summary>
    /// Expects JSON holding "name", "type", "unlockLevel" and a "levels" array whose entries store
    /// the price at index 1 and the damage at index 2. If the file is missing it logs a warning and
    /// returns with the panel unchanged.
    /// </summary>
    public void SelectWeapon(string weaponId, Sprite weaponSprite = null)
    {
        TextAsset txtFile = Resources.Load("WeaponsJson/" + weaponId) as TextAsset;

        if(txtFile == null)
        {
            Debug.LogWarning("Error loading: " + weaponId);
            return;
        }

        JSONNode jsonFile = JSON.Parse(txtFile.text);

        this.weaponInTag = weaponId;

        this.upgradeTextValueEffect.gameObject.SetActive(false);
        this.bSelect.SetActive(false);
        this.bUpgrade.SetActive(false);
        this.bPurchase.SetActive(false);
        this.bPurchaseBackground.SetActive(false);
        this.bLocked.SetActive(false);
        this.detail_PanelCurrentDamage.SetActive(true);

        // Assumes level_slots has at least five entries.
        for (int i = 0; i < 5; i++)
        {
            this.level_slots[i].gameObject.SetActive(true);
        }

        int size = jsonFile.Count;
        int lvlSize = jsonFile["levels"].Count;

        // The arrays are rebuilt for each selected weapon, so their length follows that weapon's
        // level count.
        weaponLevelsPrice = new int[lvlSize];
        weaponLevelsDamage = new int[lvlSize];

        for(int i=0; i < lvlSize; i ++)
        {
            weaponLevelsPrice[i] = jsonFile["levels"][i][1].AsInt;
            weaponLevelsDamage[i] = jsonFile["levels"][i][2].AsInt;
        }

        for (int i = 0; i < size; i++)
        {
            this.selectedWeaponFullName = jsonFile["name"];
            this.detailName.text = this.selectedWeaponFullName.ToUpper();
            this.detailDescription.text = string.Empty;

            if (weaponSprite != null)
            {
                this.detailThumb.sprite = weaponSprite;
            }

            // An owned weapon has a LEVEL_ key. Example: at level 2 it shows damage [2], next
            // damage [3] and an upgrade price of weaponLevelsPrice[3].
            if (PlayerPrefs.HasKey("LEVEL_" + this.weaponInTag))
            {
                int weaponLevel = PlayerPrefsManager.TryGetPlayerPrefabInt("LEVEL_" + this.weaponInTag);
                this.detailCurrentLevel.text = "Lvl " + weaponLevel;
                this.detail_UpgradeTitle.text = "Upgrade to Lvl " + (weaponLevel + 1);
                this.detail_currentDamage.text = "x " + weaponLevelsDamage[weaponLevel];

                // Level 5 is treated as the top level. Nothing for a next level is shown and no
                // upgrade is offered.
                if (weaponLevel < 5)
                {
                    this.detail_nextLevelDamage.text = "x " + weaponLevelsDamage[weaponLevel + 1];
                }

                this.bSelect.SetActive(true);
                if (weaponLevel < 5)
                {
                    this.bUpgrade.SetActive(true);
                }

                string type = jsonFile["type"];

                // Slots below the current level are lit in the weapon type's sprite. For example,
                // level 3 lights slots 0 to 2.
                for (int k = 0; k < 5; k++)
                {
                    if (weaponLevel > k)
                    {
                        if (type == "hate")
                        {
                            this.level_slots[k].sprite = level_sprite_hate;
                        }
                        else
                        {
                            this.level_slots[k].sprite = level_sprite_love;
                        }
                    }
                    else
                    {
                        this.level_slots[k].sprite = this.level_sprite_off;
                    }
                }

                if (weaponLevel < 5)
                {
                    price_upgrade = weaponLevelsPrice[weaponLevel + 1];
                    this.detail_UpgradePrice.text = price_upgrade.ToString("#,#");
                }
            }
            else
            {
                foreach (Image img in this.level_slots)
                {
                    img.sprite = level_sprite_off;
                }

                this.detailCurrentLevel.text = string.Empty;
                this.price_purchase = this.weaponLevelsPrice[0];
                this.detail_PurchasePrice.text = this.weaponLevelsPrice[0].ToString("#,#");

                // Weapons whose unlockLevel is above the user's level show the required level
                // instead of a purchase button.
                if(jsonFile["unlockLevel"].AsInt <= UserManager.user.level)
                {
                    this.bPurchase.SetActive(true);
                }
                else
                {
                    this.bLocked_textLevelValue.text = "LEVEL " + jsonFile["unlockLevel"];
                    this.bLocked.SetActive(true);
                }

                this.detail_currentDamage.text = "x " + weaponLevelsDamage[0];
            }
        }
    }

    /// <summary>
    /// Backgrounds are bought or applied before the store closes, whether or not the purchase
    /// succeeded. Unowned weapons leave the store open.
    /// </summary>
    public void SelectElementAndPlay()
    {
        if (this.currentShopCategory == ShopCategories.Backgrounds)
        {
            PurchaseOrSetBackground();
            UI_Manager._main.CloseStore();
        }
        else
        {
            if (PlayerPrefs.HasKey("LEVEL_" + this.weaponInTag))
            {
                SlapController._main.LoadWeapon(this.weaponInTag, this.selectedWeaponFullName);
                UI_Manager._main.CloseStore();
            }
        }

        AudioManager.PlaySound("Effects/Selection_1");
    }

    public void PurchaseElement()
    {
        // Uses the currency chosen by SwitchCurrencyIcons and the price from the last
        // SelectWeapon.
        if(UserManager.SpendCurrency(this.price_purchase, this.currency))
        {
            PlayerPrefsManager.SetPlayerPrefabInt("LEVEL_" + this.weaponInTag, 0);

            PlayerPrefsManager.IncrementPlayerPrefsValue("TOTAL_WEAPONS_PURCHASED", 1);
            AchievementsManager.IncrementAchievementValue("TOTAL_WEAPONS_PURCHASED", 1, true);

            string purchasedWeapon = this.weaponInTag;
            // Reselecting after ownership is saved refreshes selectedWeaponFullName and the
            // buttons before the weapon is loaded.
            this.SelectWeapon(this.weaponInTag);

            SlapController._main.LoadWeapon(this.weaponInTag, this.selectedWeaponFullName);
            OpenShop();
            // Both calls above reload the category on its default weapon, so the purchased one is
            // selected again.
            this.SelectWeapon(purchasedWeapon);

            AnalyticsManager.ReportEvent("Weapon_Purchased_" + this.weaponInTag);

            AudioManager.PlaySound("Effects/Coins");

            if (this.currency == UserManager.Currencies.Hate)
            {
                UIParticlesManager._main.EmitParticles(spriteCoinHate, 30);
            }
            else
            {
                UIParticlesManager._main.EmitParticles(spriteCoinLove, 30);
            }
        }
        else
        {
            AudioManager.PlaySound("Effects/Locked_button_(failure)");
        }
    }

    /// <summary>
    /// A failed spend only plays the failure sound and leaves the level unchanged.
    /// </summary>
    public void UpgradeWeapon()
    {
        if(UserManager.SpendCurrency(this.price_upgrade, this.currency))
        {
            // The level is read before it is incremented, so currentWeaponLevel + 1 below is the
            // new level.
            int currentWeaponLevel = PlayerPrefsManager.TryGetPlayerPrefabInt("LEVEL_" + this.weaponInTag);
         
            PlayerPrefsManager.SetPlayerPrefabInt("LEVEL_" + this.weaponInTag, currentWeaponLevel + 1);

            PlayerPrefsManager.IncrementPlayerPrefsValue("TOTAL_WEAPONS_UPGRADED", 1);
            AchievementsManager.IncrementAchievementValue("TOTAL_WEAPONS_UPGRADED", 1, true);

            this.SelectWeapon(this.weaponInTag);
            // Passing false keeps the current category, so the upgraded weapon stays selected.
            OpenShop(false);

            AnalyticsManager.ReportEvent("Weapon_Upgraded_" + this.weaponInTag);

            AudioManager.PlaySound("Effects/weapon_upgrade");

            if (this.currency == UserManager.Currencies.Hate)
            {
                UIParticlesManager._main.EmitParticles(spriteCoinHate, 30);
            }
            else
            {
                UIParticlesManager._main.EmitParticles(spriteCoinLove, 30);
            }

            // Example: upgrading from level 2 shows the damage of level 3.
            this.upgradeTextValueEffect.text = "x" + weaponLevelsDamage[currentWeaponLevel + 1];
            // Deactivating and then activating the object makes its enable behaviour run again,
            // even if it was already visible.
            this.upgradeTextValueEffect.gameObject.SetActive(false);
            this.upgradeTextValueEffect.gameObject.SetActive(true);

            AudioManager.PlaySound("Effects/Coins");
        }
        else
        {
            AudioManager.PlaySound("Effects/Locked_button_(failure)");
        }
    }

    public void RemoveAllCache()
    {
        // Deletes every PlayerPrefs key, including owned weapons, owned backgrounds and the
        // background count used for pricing.
        PlayerPrefs.DeleteAll();
        OpenShop();
    }

    public void AddCurrencyDEV()
    {
        UserManager.user.currency_hate += 5000;
        UserManager.user.currency_love += 5000;
        UserManager.user.currency_hard += 25;
        OpenShop();
    }
}
