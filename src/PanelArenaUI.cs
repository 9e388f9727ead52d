/*
 * Sets up one arena card from its serialized ArenaSettings. It fills labels with the level, name,
 * prize, bet, trophy gain and loss, the per-arena trophy progress read from PlayerPrefs, and the
 * cups still needed. An arena counts as unlocked when the user's trophies reach its threshold or
 * an "UnlockedArena" key already exists. The first unlock writes that key and enables the card's
 * Animator. Pressing play checks hard currency against the bet, hands these settings to
 * OnlineGameController and opens online mode, or else asks PanelArenaManager to show the no-gems
 * panel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PanelArenaUI : MonoBehaviour {

    public ArenaSettings arenaSettings;
    public Animator animator;

    [System.Serializable]
    public class UIEntries
    {
        public Text textCategory;
        public Text textArenaName;
        public Text textPrize;
        public Text textButtonPlay;
        public Text textWin;
        public Text textLose;
        public Text textThropies;
        public Text textUnlockPhrase;
        public GameObject buttonPlay;
        public GameObject lockIcon;
    } 

    [System.Serializable]
    public class ArenaSettings
    {
        public int minimumTropiesForUnlock;
        public int arenaId = 1;
        public string arenaName = "Arena Name";
        public int prize = 10;
        public int betValue = 5;
        public int trophyWin = 3;
        public int trophyLose = 2;
        public int backgroundId = 1;
        public int maximumTrophiesOnArena = 20;
        public int matchTimeOut = 30;
        public int knockOutTargetValue = 50;
        public float botMinimumSlapSpeed = 6.5f;
        public float botMaximumSlapSpeed = 12.5f;
    }

    public UIEntries arenaEntries;
    public Image imagePanel;
    public Sprite spritePanelArenaLocked;

	void Start ()
    {
        animator = gameObject.GetComponent<Animator>();
        // Kept off unless this Start performs the first unlock. Once the key is saved, later
        // visits skip the animation.
        animator.enabled = false;

        arenaEntries.textCategory.text = "LEVEL " + arenaSettings.arenaId;
        arenaEntries.textArenaName.text = arenaSettings.arenaName.ToUpper();
        arenaEntries.textPrize.text = arenaSettings.prize.ToString();
        arenaEntries.textButtonPlay.text = "PLAY " + arenaSettings.betValue.ToString();
        arenaEntries.textWin.text = arenaSettings.trophyWin.ToString();
        arenaEntries.textLose.text = arenaSettings.trophyLose.ToString();
        // Progress is stored per arena id, for example "ArenaTrophies3". A missing key reads as 0,
        // giving "0/20" with the default maximum.
        arenaEntries.textThropies.text = PlayerPrefs.GetInt("ArenaTrophies" + arenaSettings.arenaId, 0) + "/" + arenaSettings.maximumTrophiesOnArena;
        // Example: with a threshold of 40 and 25 trophies this reads "Get 15 more CUPS to unlock".
        // The text is set whether or not the arena turns out to be locked.
        arenaEntries.textUnlockPhrase.text = "Get " + (arenaSettings.minimumTropiesForUnlock - UserManager.GetUserTrophies()) + " more CUPS to unlock";
        
        // The saved key keeps an arena open even if the user's trophies later fall below the
        // threshold.
        if(UserManager.GetUserTrophies() >= arenaSettings.minimumTropiesForUnlock || PlayerPrefs.HasKey("UnlockedArena" + arenaSettings.arenaId))
        {
            arenaEntries.buttonPlay.SetActive(true);
            arenaEntries.lockIcon.SetActive(false);

            if (PlayerPrefs.HasKey("UnlockedArena" + arenaSettings.arenaId) == false)
            {
                PlayerPrefs.SetInt("UnlockedArena" + arenaSettings.arenaId, 1);
                animator.enabled = true;
            }
        }
        else
        {
            arenaEntries.buttonPlay.SetActive(false);
            arenaEntries.lockIcon.SetActive(true);
            // Only locked cards switch sprite. Unlocked ones keep whatever sprite imagePanel
            // already has.
            imagePanel.sprite = this.spritePanelArenaLocked;
        }

        transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
    }

    public void SelectArena()
    {
        AudioManager.PlaySound("Buttons/Button_sound_1");

        // The bet is only checked here, not spent. The settings, including the bet, are passed on
        // to OnlineGameController.
        if(UserManager.CheckEnoughtCurrency(arenaSettings.betValue, UserManager.Currencies.Hard))
        {
            OnlineGameController.arenaSettings = this.arenaSettings;
            MenuController._main.OpenGameOnOnlineMode();
            // Stores the list's current scroll position so the next Start of PanelArenaManager can
            // restore it.
            PanelArenaManager.SetLastScrollValue();
        }
        else
        {
            PanelArenaManager._main.OpenPanelNoGems();
        }
    }
}
