/*
 * Builds every scene's objects in code when the engine loads it: Register binds five scene names
 * to builder methods, and Host calls it once before it loads "Splash". The small helpers create
 * named objects, optionally under a parent and inactive, and put components on them; the builders
 * then write straight into the scripts' public fields. Objects and sprites get index suffixes from
 * 0, so the names Host's screen dump prints can be matched to array slots. Objects that must be
 * copied at run time are built first and handed to Engine.MakePrefab.
 */
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes the engine's editor would hold: each builder creates the scene's objects with the
/// game's scripts, the references between them and the inspector values the scripts read.
/// Engine-type fields left null get blank placeholders after the builder.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each name is the key a later Engine.LoadScene call looks up, so Register must run before the
    /// first scene load.
    /// </summary>
    public static void Register()
    {
        // Splash and Loading hold one object each, so a lambda calling Add is enough as their
        // builder.
        Engine.RegisterScene("Splash", () => Add<SplashScreen>("Splash"));
        Engine.RegisterScene("LogIn", LogIn);
        Engine.RegisterScene("Loading", () => Add<SceneLoader>("Loading"));
        Engine.RegisterScene("Menu", Menu);
        Engine.RegisterScene("Game", Game);
    }

    // ---- helpers ----

    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        // Passing false to SetParent keeps the child's local transform as created rather than
        // recomputing it against the parent.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        // An inactive object hides its whole subtree: Host only taps components that are
        // activeInHierarchy, and its screen dump stops at any object whose activeSelf is false.
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    static T[] Many<T>(string name, GameObject parent, int count) where T : Component
    {
        // Names get the index appended, so Many<Image>("gift", daily, 7) yields gift0 to gift6, in
        // array order.
        return Enumerable.Range(0, count).Select(i => Add<T>(name + i, parent)).ToArray();
    }

    static GameObject[] Objs(string name, GameObject parent, int count, bool active = true)
    {
        // Same naming as Many, but plain objects with no component; Tutorial uses it for its
        // hidden step panels.
        return Enumerable.Range(0, count).Select(i => Obj(name + i, parent, active)).ToArray();
    }

    static Sprite[] Sprites(string name, int count)
    {
        // These sprites carry only a name, which the screen dump prints in brackets, so a chosen
        // state shows up as, for example, [iconState1].
        return Enumerable.Range(0, count).Select(i => new Sprite { name = name + i }).ToArray();
    }

    static MenuTutorial Tutorial(string key, GameObject parent, int steps, bool mainMenu = false)
    {
        // The tutorial starts inactive, and one string serves as both its object name and its
        // playerPrefKey.
        MenuTutorial tutorial = Add<MenuTutorial>(key, parent, false);
        tutorial.playerPrefKey = key;
        tutorial.numSteps = steps;
        tutorial.isMainMenuTutorial = mainMenu;
        // Step panels are children of the tutorial, named from the key, e.g. MenuTutorial_Step0 to
        // MenuTutorial_Step2 for three steps.
        tutorial.tutorialStepsPanels = Objs(key + "_Step", tutorial.gameObject, steps, false);
        return tutorial;
    }

    static T WithImage<T>(T component) where T : Component
    {
        // The Image goes on the same object as the component, and the component is returned so the
        // call can sit inside an assignment.
        component.gameObject.AddComponent<Image>();
        return component;
    }

    // ---- scenes ----

    static void LogIn()
    {
        LoadingScreenController loading = Add<LoadingScreenController>("LoadingScreen");
        // These are the only inspector values the login scene's loading screen receives.
        loading.randomPhrases = new[] { "Loading slaps...", "Stretching fingers...", "Counting cheeks..." };
    }

    static void Menu()
    {
        GameObject canvas = Obj("Canvas");
        MenuUIController ui = canvas.AddComponent<MenuUIController>();
        ui.characterInThumbGameMode = Many<Image>("characterInThumbGameMode", canvas, 2);
        // The footer is kept in a local because the achievements notification icon is later placed
        // under it.
        GameObject footer = ui.panel_Footer = Obj("panel_Footer", canvas);

        SocialManager social = Add<SocialManager>("SocialManager");

        // Home: the characters grid, the pre-game panel and the tutorial
        GameObject home = ui.panel_Home = Obj("panel_Home", canvas);
        PanelHome panelHome = home.AddComponent<PanelHome>();
        panelHome.scrollRect = Add<ScrollRect>("scrollRect", home);
        panelHome.gridLayout = Add<GridLayoutGroup>("gridLayout", panelHome.scrollRect.gameObject);
        // The cast throws if the grid's transform is not a RectTransform.
        panelHome.scrollRect.content = (RectTransform)panelHome.gridLayout.transform;
        panelHome.scrollCenterPoint = Obj("scrollCenterPoint", home).transform;
        panelHome.scrollCenterPoint.position = new Vector3(Screen.width / 2, 0, 0);
        panelHome.text_filterName = Add<Text>("text_filterName", home);
        // Five names pair by index with the five filter button images filterButton0 to
        // filterButton4.
        panelHome.filterNames = new[] { "ALL", "LOVED", "HATED", "FAVOURITES", "NEW" };
        panelHome.filterButtons = Many<Image>("filterButton", home, 5);
        panelHome.panelFirstTime = Obj("panel_FirstTime", home, false);
        panelHome.menuTutorial = Tutorial("MenuTutorial", home, 3, true);

        // One object is referenced from both the UI controller and the home panel, so either
        // script shows or hides the same panel.
        GameObject preGame = ui.panel_PreGame = panelHome.panelPreGame = Obj("panel_PreGame", home);
        ui.characterInName = Add<Text>("characterInName", preGame);
        ui.characterInPhrase = Add<Text>("characterInPhrase", preGame);
        ui.textRankingNumber = Add<Text>("textRankingNumber", preGame);
        ui.panelDetail_bSelect = Obj("bSelect", preGame);
        ui.panelDetail_bDownload = Obj("bDownload", preGame);
        ui.panelDetail_bUpgrade = Obj("bUpgrade", preGame);

        // Starts hidden inside the home panel, with its remaining-time text as a child.
        PanelHoursReward hours = Add<PanelHoursReward>("PanelHoursReward", home, false);
        hours.panel_TextRemaining = Add<Text>("text_Remaining", hours.gameObject);

        // Settings, with the feedback and nominate forms
        GameObject settings = ui.panel_Settings = Obj("panel_Settings", canvas, false);
        PanelSettings panelSettings = settings.AddComponent<PanelSettings>();
        panelSettings._audioManager = Add<AudioManager>("AudioManager", canvas);
        // The field names are used exactly as the scripts declare them; each call builds a hidden
        // form with its own subject, input fields and result panels.
        ui.panel_Seetings_Feedback = Form("panel_Seetings_Feedback", canvas, "feedback", "name", "message");
        ui.panel_Seetings_Nominate = Form("panel_Seetings_Nominate", canvas, "nominate", "character", "reason");

        // Achievements
        GameObject achievementsPanel = ui.panel_Achievments = Obj("panel_Achievments", canvas, false);
        AchievementsManager achievements = achievementsPanel.AddComponent<AchievementsManager>();
        achievements.gridLayout = Obj("gridLayout", achievementsPanel);
        achievements.notificationIcon = Obj("notificationIcon", footer);
        achievements.text_NumAchievements = Add<Text>("text_NumAchievements", achievementsPanel);
        // Ten achievements, each with five tiers derived from its first target by Achievement.
        achievements.achievements = new[]
        {
            Achievement("Slap 100 times", "TOTAL_HATE", 100),
            Achievement("Cuddle 100 times", "TOTAL_LOVE", 100),
            Achievement("Earn silver coins", "TOTAL_HATE_COINS", 500),
            Achievement("Earn gold coins", "TOTAL_LOVE_COINS", 500),
            Achievement("Earn gems", "TOTAL_GEMS", 10),
            Achievement("Knock them out", "TOTAL_KNOCKOUTS", 1),
            Achievement("Play with characters", "CHARS_PLAYED", 1),
            Achievement("Buy weapons", "TOTAL_WEAPONS_PURCHASED", 1),
            Achievement("Collect daily rewards", "REWARD_DAY", 1),
            Achievement("Minutes played", "TOTAL_TIME_PLAYING", 10),
        };

        // Leaderboards
        GameObject leadboards = ui.panel_Leadboards = Obj("panel_Leadboards", canvas, false);
        PanelLeadboard panelLeadboard = leadboards.AddComponent<PanelLeadboard>();
        panelLeadboard.socialManager = social;
        panelLeadboard.panel_Leadboard = Obj("panel_Leadboard", leadboards);
        panelLeadboard.gridLayout = Obj("gridLayout", panelLeadboard.panel_Leadboard).transform;
        panelLeadboard.panelMyRank = Obj("panelMyRank", panelLeadboard.panel_Leadboard);
        panelLeadboard.text_myRank = Add<Text>("text_myRank", panelLeadboard.panelMyRank);
        panelLeadboard.prefabUIEntryTop10 = LeadboardEntry("UIEntryTop10");
        panelLeadboard.prefabUIEntry = LeadboardEntry("UIEntry");
        panelLeadboard.leadboardsSmallIcons = Sprites("leadboardIcon", 6);
        panelLeadboard.iconsOS = Sprites("iconOS", 2);
        panelLeadboard.spriteButtonsOnOff = Sprites("buttonOnOff", 2);

        // Stats
        GameObject stats = ui.panel_Stats = Obj("panel_Stats", canvas, false);
        // Each key gives a Text object named stat_ plus the key, with a counter that reads the
        // value stored under that key.
        foreach (string key in new[] { "TOTAL_HATE", "TOTAL_LOVE", "TOTAL_KNOCKOUTS", "NUM_MATCHES", "MAX_SLAP_PER_SECOND" })
        {
            UI_TextAutoIncreaseIntValue counter = Add<Text>("stat_" + key, stats).gameObject.AddComponent<UI_TextAutoIncreaseIntValue>();
            counter.playerPrefsSource = key;
        }

        // Rewards
        GameObject daily = ui.panel_DailyReward = Obj("panel_DailyReward", canvas, false);
        PanelDailyReward panelDaily = daily.AddComponent<PanelDailyReward>();
        panelDaily.icons_gifts = Many<Image>("gift", daily, 7);
        panelDaily.sprite_iconStates = Sprites("iconState", 2);
        panelDaily.sprite_rewards = Sprites("reward", 2);
        PanelRewardResult rewardResult = ui.panel_RewardResult = Add<PanelRewardResult>("panel_RewardResult", canvas, false);
        rewardResult.rewardIcons = Sprites("rewardIcon", 2);
        RewardSafeController safe = ui.rewardSafeController = Add<RewardSafeController>("RewardSafeController", canvas, false);
        // The reward safe needs a back-reference to the menu controller that owns it.
        safe.menuUIController = ui;
        PanelLevelUp levelUp = ui.panel_LevelUp = Add<PanelLevelUp>("panel_LevelUp", canvas, false);
        levelUp.buttonConfirm = Obj("buttonConfirm", levelUp.gameObject);
        levelUp.buttonConfirm.AddComponent<Button>();
        levelUp.buttonConfirm.AddComponent<Image>();
        levelUp.buttonConfirmText = Add<Text>("buttonConfirmText", levelUp.buttonConfirm);
        levelUp.gridLayout = Obj("gridLayout", levelUp.gameObject);
        // The level-up button template is built at the scene root with its button, image and
        // script, and only the prefab made from it is stored.
        GameObject levelUpButton = Obj("LevelUpButton");
        levelUpButton.AddComponent<PanelLevelUpButton>();
        levelUpButton.AddComponent<Button>();
        levelUpButton.AddComponent<Image>();
        // Engine.MakePrefab turns the template into the prefab stored on the panel.
        levelUp.prefabButton = Engine.MakePrefab(levelUpButton);
        PanelNews news = Add<PanelNews>("PanelNews", canvas, false);

        // Online: arenas, waiting, pre-game and weapon choice
        GameObject arenas = ui.panel_Arenas = Obj("panel_Arenas", canvas, false);
        PanelArenaManager arenaManager = arenas.AddComponent<PanelArenaManager>();
        arenaManager.scrollGrid = Add<ScrollRect>("scrollGrid", arenas);
        arenaManager.scrollGrid.content = (RectTransform)Obj("content", arenaManager.scrollGrid.gameObject).transform;
        arenaManager.scrollRectSnap = arenas.AddComponent<ScrollRectSnap>();
        arenaManager.scrollRectSnap.scrollRect = arenaManager.scrollGrid;
        // Arguments after the name are unlock trophies, prize, bet, trophies won, trophies lost,
        // arena maximum and knockout target; Backyard unlocks at 0, bets 5, gives +3 or -2
        // trophies and caps at 20.
        Arena(arenaManager, 1, "Backyard", 0, 10, 5, 3, 2, 20, 50);
        Arena(arenaManager, 2, "Downtown", 10, 30, 15, 4, 3, 40, 75);
        Arena(arenaManager, 3, "Stadium", 30, 80, 40, 5, 4, 80, 100);
        // The free-gems video button links back to the arena manager.
        Add<AdsVideoFreeReward>("bFreeGemsVideo", arenas).panelArenaManager = arenaManager;
        PanelOnlinePreGame onlinePreGame = ui.panel_OnlinePreGame = Add<PanelOnlinePreGame>("panel_OnlinePreGame", canvas, false);
        onlinePreGame.player2avatarImage = WithImage(Add<SocialImageAutoLoader>("player2avatarImage", onlinePreGame.gameObject));
        Add<PanelPreGameSelectWeapon>("PanelPreGameSelectWeapon", onlinePreGame.gameObject);
        // The server controller and its PhotonView share one object.
        Add<PhotonServerController>("PhotonServerController").gameObject.AddComponent<PhotonView>();

        ui.panel_OnlineError = Obj("panel_OnlineError", canvas, false);

        // The menu controller is built last because every panel and manager it references must
        // already exist.
        MenuController menu = Add<MenuController>("MenuController");
        menu.menuUIController = ui;
        menu.socialManager = social;
        menu.bFavourites = Sprites("favourite", 2);
        menu.panelNews = news;
        menu._PanelDailyReward = panelDaily;
        menu._PanelHoursReward = hours;
        menu.panelLevelUp = levelUp;
        menu.achievementsManager = achievements;
        menu.panelFreeGemsOnce = Obj("panelFreeGemsOnce", canvas, false);
        menu.panelFreeGemsInviteFBFriends = Obj("panelFreeGemsInviteFBFriends", canvas, false);
    }

    /// <summary>A form panel; its result panels show over whichever panel is open.</summary>
    static GameObject Form(string name, GameObject parent, string email, params string[] fields)
    {
        // The form panel starts hidden.
        GameObject panel = Obj(name, parent, false);
        PanelEmailForm form = panel.AddComponent<PanelEmailForm>();
        form.email = email;
        form.mail_subject = Add<InputField>("subject", panel);
        form.inputFields = fields.Select(f => Add<InputField>(f, panel)).ToArray();
        // The feedback panel is parented to the form's parent, not to the form, so it stays
        // visible after the form panel is hidden.
        form.panel_SendFormFeedback = Obj(name + "_SendFormFeedback", parent, false);
        // Result order matters: slot 0 is named "sent" and slot 1 "error".
        form.panel_SendFormFeedbackResults = new[] { Obj("sent", form.panel_SendFormFeedback, false), Obj("error", form.panel_SendFormFeedback, false) };
        return panel;
    }

    static AchievementsManager.AchievementClass Achievement(string description, string key, int first)
    {
        AchievementsManager.AchievementClass a = new AchievementsManager.AchievementClass();
        a.description = description;
        a.PlayerPref_ID = key;
        // Tiers are 1, 5, 10, 50 and 100 times the first target; a first target of 100 gives 100,
        // 500, 1000, 5000, 10000.
        a.targetValue = new[] { first, first * 5, first * 10, first * 50, first * 100 };
        return a;
    }

    static GameObject LeadboardEntry(string name)
    {
        // The entry is built at the scene root with its profile image child before being turned
        // into a prefab.
        GameObject entry = Obj(name);
        LeadboardUIEntry ui = entry.AddComponent<LeadboardUIEntry>();
        ui.imageUserProfile = WithImage(Add<SocialImageAutoLoader>("imageUserProfile", entry));
        return Engine.MakePrefab(entry);
    }

    static void Arena(PanelArenaManager manager, int id, string name, int minimum, int prize, int bet, int win, int lose, int maximum, int knockOut)
    {
        // Arena objects go under the scroll view's content, named Arena1, Arena2 and so on by id.
        PanelArenaUI arena = Add<PanelArenaUI>("Arena" + id, manager.scrollGrid.content.gameObject);
        arena.gameObject.AddComponent<Animator>();
        // backgroundId reuses the arena id, and every arena shares a 30 match timeout.
        arena.arenaSettings = new PanelArenaUI.ArenaSettings
        {
            arenaId = id, arenaName = name, minimumTropiesForUnlock = minimum, prize = prize, betValue = bet, trophyWin = win,
            trophyLose = lose, backgroundId = id, maximumTrophiesOnArena = maximum, matchTimeOut = 30, knockOutTargetValue = knockOut,
        };
    }

    static void Game()
    {
        // The root object's SlapController collects references to most of the scene's parts below.
        GameObject root = Obj("Game");
        SlapController slap = root.AddComponent<SlapController>();
        slap.camera = Add<Camera>("Main Camera");
        slap.camera.gameObject.AddComponent<CameraShake>();
        slap.ambienLightColorBySlap = Add<AmbienLightColorBySlap>("AmbientLight");
        slap.webCamBackgroundController = Add<WebCamBackground>("WebCamBackground");
        // These objects are added for their scripts alone; nothing here keeps a reference to them.
        Add<MoveWithGyro>("BackgroundGyro");
        Add<LowPerformanceDeviceOptimization>("LowPerformanceDeviceOptimization");
        Add<CharacterClass>("CharacterAudio");
        Add<Prime31.CubeRotator>("Cube");
        Add<ForceLocalRotation>("Shadow").rot = Quaternion.identity;
        Add<AutoRotate>("Sunburst").speed = new Vector3(0, 0, 20);

        GameObject canvas = Obj("Canvas");
        UI_Manager ui = slap._UIManager = canvas.AddComponent<UI_Manager>();
        ui.panelSingleMode = Obj("panelSingleMode", canvas);
        ui.panelOnlineMode = Obj("panelOnlineMode", canvas, false);
        ui.panel_Tutorial = Tutorial("InGameTutorial", canvas, 3);
        // The silver coin counter reads TOTAL_HATE_COINS, the same key the silver coins
        // achievement counts.
        Add<Text>("text_totalSilverCoins", ui.panelSingleMode).gameObject.AddComponent<UI_TextAutoIncreaseIntValue>().playerPrefsSource = "TOTAL_HATE_COINS";
        slap.bShop = Obj("bShop", ui.panelSingleMode);
        WeaponPointer pointer = Add<WeaponPointer>("pointer", canvas, false);
        // The pointer starts hidden, and one Image is shared by the slap controller and the
        // pointer script.
        slap.pointerImage = pointer.image = pointer.gameObject.AddComponent<Image>();
        slap.pointerTrasform = pointer.transform;
        GameObject particle = Obj("UIParticle");
        particle.AddComponent<Image>();
        // The particle template lives at the root and reaches the particles manager only as a
        // prefab.
        Add<UIParticlesManager>("UIParticlesManager", canvas).prefab = Engine.MakePrefab(particle);

        // Shop: weapons of each kind and backgrounds
        PanelShop shop = slap.panelShop = ui.panel_Shop = Add<PanelShop>("panel_Shop", canvas, false);
        shop.tutorialShop = Tutorial("ShopTutorial", shop.gameObject, 2);
        shop.level_slots = Many<Image>("level_slot", shop.gameObject, 5);
        // Each detail label sits on the button or panel it belongs to
        shop.bUpgrade = Obj("bUpgrade", shop.gameObject);
        shop.detail_UpgradeTitle = Add<Text>("detail_UpgradeTitle", shop.bUpgrade);
        shop.detail_UpgradePrice = Add<Text>("detail_UpgradePrice", shop.bUpgrade);
        shop.detail_nextLevelDamage = Add<Text>("detail_nextLevelDamage", shop.bUpgrade);
        shop.detail_PanelCurrentDamage = Obj("detail_PanelCurrentDamage", shop.gameObject);
        shop.detail_currentDamage = Add<Text>("detail_currentDamage", shop.detail_PanelCurrentDamage);
        shop.bPurchase = Obj("bPurchase", shop.gameObject);
        shop.detail_PurchasePrice = Add<Text>("detail_PurchasePrice", shop.bPurchase);
        shop.bLocked = Obj("bLocked", shop.gameObject);
        shop.bLocked_textLevelValue = Add<Text>("bLocked_textLevelValue", shop.bLocked);
        shop.bPurchaseBackground = Obj("bPurchaseBackground", shop.gameObject);
        shop.detailBackgroundPrice = Add<Text>("detailBackgroundPrice", shop.bPurchaseBackground);
        shop.coinHateLoveIcons = Many<Image>("coinIcon", shop.gameObject, 2);
        shop.filterButtons = Many<Image>("filterButton", shop.gameObject, 3);
        // The three content panels are ordered love weapons, hate weapons, backgrounds, and
        // section_phrases pairs with them by index.
        shop.storeContents = new[] { Obj("content_WeaponsLove", shop.gameObject), Obj("content_WeaponsHate", shop.gameObject), Obj("content_Backgrounds", shop.gameObject) };
        shop.section_phrases = new[] { "Spread the love", "Pick your weapon", "Choose a place" };
        // The first button in each weapon list is also stored as that list's default.
        shop.default_WeaponLove = WeaponButton("Love_ThumbUp", shop.storeContents[0]);
        WeaponButton("Love_Kiss", shop.storeContents[0]);
        shop.default_WeaponHate = WeaponButton("Hate_Slap", shop.storeContents[1]);
        WeaponButton("Hate_Pan", shop.storeContents[1]);
        string[] backgrounds = { "Camera", "Living Room", "Office", "Beach", "Space", "Castle" };
        // Background ids follow array order, 0 to 5; index 0 gets the camera description and index
        // 1, Living Room, is the default.
        for (int i = 0; i < backgrounds.Length; i++)
        {
            BackgroundButton bg = Add<BackgroundButton>("Background" + i, shop.storeContents[2]);
            bg.id = i;
            bg.title = backgrounds[i];
            bg.description = i == 0 ? "Slap in front of your camera" : "A new place to slap in";
            if (i == 1) shop.default_BackgroundButton = bg;
        }

        // Custom items
        PanelCustomItems customItems = ui.panel_CustomItems = Add<PanelCustomItems>("panel_CustomItems", canvas, false);
        customItems.gridLayout = Obj("gridLayout", customItems.gameObject);
        // Three color options with ids 0 to 2, each holding its own Image.
        customItems.colorOptionsButtons = Enumerable.Range(0, 3).Select(i =>
        {
            CustomItemButtonColorOption option = Add<CustomItemButtonColorOption>("colorOption" + i, customItems.gameObject);
            option.colorId = i;
            option.image = option.gameObject.AddComponent<Image>();
            return option;
        }).ToArray();
        CharacterCustomItemsManager customManager = slap.characterCustomItemsManager = Add<CharacterCustomItemsManager>("CharacterCustomItemsManager");
        // The custom items manager and its color purchase panel point at each other.
        customManager.panelCustomItems = customItems;
        customManager.panelColorPurchase = Add<PanelCustomItemsColorPurchase>("panel_ColorPurchase", canvas, false);
        customManager.panelColorPurchase.characterCustomItemsManager = customManager;

        // End of round: pause menu, rewards, knockout safes, screenshots
        ui.panel_GoMenu = Obj("panel_GoMenu", canvas, false);
        ui.panelBackMenu = Add<PanelBackMenu>("PanelBackMenu", ui.panel_GoMenu);
        // The game scene has its own reward result panel and sprites, separate from the menu
        // scene's.
        ui.panel_RewardResult = Add<PanelRewardResult>("panel_RewardResult", canvas, false);
        ui.panel_RewardResult.rewardIcons = Sprites("rewardIcon", 2);
        KnockOutSafeController safes = ui.knockOutSafeController = Add<KnockOutSafeController>("KnockOutSafeController", canvas, false);
        safes.spritesRewards = Sprites("safeReward", 2);
        safes.allSafes = Enumerable.Range(0, 3).Select(i =>
        {
            KnockOutSafeButton safe = Add<KnockOutSafeButton>("Safe" + i, safes.gameObject);
            safe.knockOutSafeController = safes;
            safe.rectTransform = (RectTransform)safe.transform;
            // The x offset is (i - 1) * 300, so the three safes start at -300, 0 and 300.
            safe.initialPosition = new Vector2((i - 1) * 300, 0);
            return safe;
        }).ToArray();
        safes.panelRewardBad = Obj("panelRewardBad", safes.gameObject, false);
        safes.panelRewardGood = Obj("panelRewardGood", safes.gameObject, false);
        // Each reward panel gets its own double-reward video button.
        foreach (GameObject panel in new[] { safes.panelRewardBad, safes.panelRewardGood }) Add<HideOnVideoAdNotAvailable>("bDoubleVideo", panel);
        ui.bScreenShot = Obj("bScreenShot", canvas, false);
        ScreenShootController screenshots = slap.screenShootController = Add<ScreenShootController>("ScreenShootController", canvas);
        // For a screenshot the single-mode panel is hidden and the hidden frame object is shown.
        screenshots.elementsToHide = new[] { ui.panelSingleMode };
        screenshots.elementsToShow = new[] { Obj("screenshotFrame", canvas, false) };

        // Online match
        OnlineGameController online = slap.onlineGameController = Add<OnlineGameController>("OnlineGameController");
        online._UIManager = ui;
        // The game manager carries a PhotonView and a back-reference to the online controller.
        online.photonGameManager = Add<PhotonGameManager>("PhotonGameManager");
        online.photonGameManager.gameObject.AddComponent<PhotonView>();
        online.photonGameManager.onlineGameController = online;
        online.player2avatarImage = WithImage(Add<SocialImageAutoLoader>("player2avatarImage", ui.panelOnlineMode));
        online.panelEndScreen = Obj("panelEndScreen", canvas, false);
        online.panelImDisconnected = Obj("panelImDisconnected", canvas, false);
        // A second PanelOnlinePreGame, named PanelOnlineResult and flagged as the end-screen
        // panel, sits under the end screen.
        online.panelOnlinePreGame = Add<PanelOnlinePreGame>("PanelOnlineResult", online.panelEndScreen);
        online.panelOnlinePreGame.isEndScreenPanel = true;
        PanelOnlineEndScreen endScreen = online.panelOnlineEndScreen = Add<PanelOnlineEndScreen>("PanelOnlineEndScreen", online.panelEndScreen);
        endScreen.onlineGameController = online;
        // Each winner and trophy element is an Animator object, but only its GameObject is stored.
        endScreen.playerWinnerText_Me = Add<Animator>("playerWinnerText_Me", endScreen.gameObject).gameObject;
        endScreen.playerWinnerText_Enemy = Add<Animator>("playerWinnerText_Enemy", endScreen.gameObject).gameObject;
        endScreen.playerTrophy_Me = Add<Animator>("playerTrophy_Me", endScreen.gameObject).gameObject;
        endScreen.playerTrophy_Enemy = Add<Animator>("playerTrophy_Enemy", endScreen.gameObject).gameObject;
    }

    static WeaponStoreButton WeaponButton(string id, GameObject parent)
    {
        // Object names prefix the id, e.g. Weapon_Love_ThumbUp, while weaponId holds the bare id.
        WeaponStoreButton button = Add<WeaponStoreButton>("Weapon_" + id, parent);
        button.weaponId = id;
        button.image = button.gameObject.AddComponent<Image>();
        return button;
    }
}
