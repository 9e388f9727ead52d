/*
 * Runs the knock-out bonus panel: the player taps a safe to pick it, taps the same safe again to
 * open it, and gets a random loss or gain of currency. SetSelectedSafe moves from choosing to
 * opening, GenerateReward rolls good or bad once per round and applies the change to UserManager
 * at once, and a finished rewarded video calls back to refund a loss or pay a gain a second time.
 * The static selectedSafe and rewards, plus rewardGenerated and rewardIsBad, carry the round
 * between these calls. RestartPanel clears them and resets every safe, and CollectReward runs it
 * before hiding the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class KnockOutSafeController : MonoBehaviour
{
    public static KnockOutSafeController _main;

    public static KnockOutSafeButton selectedSafe;
    public KnockOutSafeButton[] allSafes;

    //Rewards
    public GameObject panelRewardBad;
    public GameObject panelRewardGood;
    public GameObject panelRewardDouble;
    public GameObject panelAvoided;

    public Text textTitle;
    public Text textDescription;
    public Text textReward;
    public Image imageReward;
    public Sprite[] spritesRewards;

    private static int[] rewards;

    private bool rewardIsBad;
    private bool rewardGenerated;

    #region MONOBEHAVIOUR METHODS
    void Start()
    {
        _main = this;

        RestartPanel();
    }
    #endregion

    #region RESTART
    public void RestartPanel()
    {
        rewardGenerated = false;
        rewardIsBad = false;

        textTitle.text = "K.O. BONUS";
        textDescription.text = "Choose a safe...";
        selectedSafe = null;

        HideAllRewardResultPanels();

        textReward.gameObject.SetActive(false);
        imageReward.gameObject.SetActive(false);

        foreach (var safe in allSafes)
            safe.RestartButton();
    }

    void HideAllRewardResultPanels()
    {
        panelRewardBad.SetActive(false);
        panelRewardGood.SetActive(false);
        panelRewardDouble.SetActive(false);
        panelAvoided.SetActive(false);
    }
    #endregion

    #region SELECT SAFE
    /// <summary>
    /// Once a reward exists, every tap is ignored until RestartPanel. A first tap, or a tap on a
    /// different safe, selects that safe and hides the others; only a second tap on the safe
    /// already selected opens it.
    /// </summary>
    public void SetSelectedSafe(KnockOutSafeButton _selectedSafe)
    {
        if (rewardGenerated)
            return;

        if (selectedSafe == _selectedSafe)
        {
            GenerateReward();
        }
        else
        {
            AudioManager.PlaySound("Effects/Purchase_button");

            selectedSafe = _selectedSafe;

            textTitle.text = "K.O. BONUS";
            textDescription.text = "TAP to open...";

            foreach (var safe in allSafes)
            {
                if (safe != selectedSafe)
                    safe.gameObject.SetActive(false);
            }
        }
    }

    void Update()
    {
        if (selectedSafe != null)
        {
            // Each frame the chosen safe eases toward (0, -40) and double size, closing about 7%
            // of the remaining gap per frame at 60 fps.
            selectedSafe.rectTransform.anchoredPosition = Vector2.Lerp(selectedSafe.rectTransform.anchoredPosition, new Vector2(0, -40), Time.deltaTime * 4);
            selectedSafe.transform.localScale = Vector3.Lerp(selectedSafe.transform.localScale, new Vector3(2, 2, 2), Time.deltaTime * 4);
        }
    }
    #endregion

    #region REWARD
    void GenerateReward()
    {
        //Play sound...
        AudioManager.PlaySound("Effects/safe_explosion");

        //Play spine explosion...
        PlaySafeSpine("open");

        HideAllRewardResultPanels();

        // The roll is 0 to 99: values 0 to 39, 40 of the 100, take the losing branch, and the rest
        // win.
        int _randomRewardProbability = Random.Range(0, 100);

        if (_randomRewardProbability < 40)
        {
            textTitle.text = "OOOOPS!";
            textDescription.text = "You are about to LOSE...";

            panelRewardBad.SetActive(true);
            GenerateRandomRewardBadProduct();

            rewardIsBad = true;
        }
        else
        {
            textTitle.text = "CONGRATULATIONS!";
            textDescription.text = "You've just WON...";

            GenerateRandomRewardGoodProduct();
            rewardIsBad = false;
            

            panelRewardGood.SetActive(true);
        }

        rewardGenerated = true;
    }

    void GenerateRandomRewardBadProduct()
    {
        rewards = new int[3]; //Hates, Loves, Gems		

        int _randomChance = Random.Range(0, 100);
        // The loss percentage is 5 times 1 to 5, so 5, 10, 15, 20 or 25.
        int _randomLoss = 5 * Random.Range(1, 6);

        //First chance 80%	5-25% coins loss
        if (_randomChance <= 80)
        {
            // Integer maths truncates: a 15% loss of 1,000 hate is 150, and of 7 hate it is 105 /
            // 100 = 1.
            rewards[0] = (_randomLoss * UserManager.user.currency_hate) / 100;
            rewards[1] = (_randomLoss * UserManager.user.currency_love) / 100;
            rewards[2] = 0;
        }
        //Second chance 20%  5-25% gems loss
        else
        {
            rewards[0] = 0;
            rewards[1] = 0;
            rewards[2] = (_randomLoss * UserManager.user.currency_hard) / 100;
        }

        //Setar visual do item premiado
        if (_randomChance <= 80)
        {
            imageReward.sprite = spritesRewards[0];
            textReward.text = _randomLoss + "% COINS";
        }
        else
        {
            imageReward.sprite = spritesRewards[1];
            // The coin branch shows only the percentage; the gem branch also shows the gem count
            // with thousands grouping.
            textReward.text = _randomLoss + "% GEMS\n" + rewards[2].ToString("#,#") + " Gems";
        }

        //Descontar currency
        UserManager.SpendCurrency(rewards[0], UserManager.Currencies.Hate);
        UserManager.SpendCurrency(rewards[1], UserManager.Currencies.Love);
        UserManager.SpendCurrency(rewards[2], UserManager.Currencies.Hard);

        imageReward.gameObject.SetActive(true);
        textReward.gameObject.SetActive(true);
    }

    void GenerateRandomRewardGoodProduct()
    {
        rewards = new int[3]; //Hates, Loves, Gems		

        //First chance 80%	50-1000 coins
        if (Random.Range(0, 100) <= 80)
        {
            // 50 times 1 to 20 gives 50 to 1,000 in steps of 50, which always halves exactly, e.g.
            // 350 becomes 175 hate and 175 love.
            var _bonus = 50 * Random.Range(1, 21);
            rewards[0] = _bonus / 2;
            rewards[1] = _bonus / 2;
            rewards[2] = 0;
        }
        //Second chance 20% 1-5 gems!
        else
        {
            rewards[0] = 0;
            rewards[1] = 0;
            // The integer maximum of Random.Range is excluded, so this yields 1 to 5 gems.
            rewards[2] = Random.Range(1, 6);
            if (rewards[2] == 0)
                rewards[2] = 1;
        }

        //First add currency...
        UserManager.AddCurrency(rewards[0], UserManager.Currencies.Hate, true);
        UserManager.AddCurrency(rewards[1], UserManager.Currencies.Love, true);
        UserManager.AddCurrency(rewards[2], UserManager.Currencies.Hard, true);

        DisplayRewardResult();
    }

    void DisplayRewardResult()
    {
        // A zero gem count marks the coin branch. The two coin counts are added as numbers before
        // the text is joined, so 175 and 175 read "350 COINS".
        if (rewards[2] == 0)
        {
            imageReward.sprite = spritesRewards[0];
            textReward.text = rewards[0] + rewards[1] + " COINS";
        }
        else
        {
            imageReward.sprite = spritesRewards[1];
            textReward.text = rewards[2] + " GEMS";
        }
        
        imageReward.gameObject.SetActive(true);
        textReward.gameObject.SetActive(true);
    }

    public void RequestForDoubleOrAvoidReward()
    {
        AdsManager.ShowRewardedVideoAd(AdsManager.VIDEO_REWARDS.KNOCKOUT_DOUBLE);
    }

    public void CallbackFromDoubleVideoFinished()
    {
        // A refund adds back exactly the amounts the bad roll spent, so the player ends where they
        // began.
        if (rewardIsBad)
        {
            UserManager.AddCurrency(rewards[0], UserManager.Currencies.Hate, true);
            UserManager.AddCurrency(rewards[1], UserManager.Currencies.Love, true);
            UserManager.AddCurrency(rewards[2], UserManager.Currencies.Hard, true);

            textTitle.text = "PHEW!";
            textDescription.text = "You will NOT lose...";

            HideAllRewardResultPanels();

            panelAvoided.SetActive(true);
        }
        else
        {
            textTitle.text = "DOUBLE UP!";
            textDescription.text = "You now have...";

            // Paying the same amounts again doubles the gain. The array is then doubled so that
            // DisplayRewardResult shows the new total, e.g. 175 and 175 become 350 and 350, and
            // the text reads "700 COINS".
            UserManager.AddCurrency(rewards[0], UserManager.Currencies.Hate, true);
            UserManager.AddCurrency(rewards[1], UserManager.Currencies.Love, true);
            UserManager.AddCurrency(rewards[2], UserManager.Currencies.Hard, true);

            for (int i = 0; i < 3; i++)
                rewards[i] *= 2;

            if (rewards[2] == 0)
                AudioManager.PlaySound("Effects/Double_Score_Coins");
            else
                AudioManager.PlaySound("Effects/Double_Gems");

            DisplayRewardResult();

            HideAllRewardResultPanels();

            panelRewardDouble.SetActive(true);
        }
    }
    #endregion

    public void CollectReward()
    {
        RestartPanel();
        UI_Manager._main.HideKnockOutSafePanel();
    }

    void PlaySafeSpine(string animationName, bool isLoop = false)
    {
        // Acts on the safe chosen by the earlier tap in SetSelectedSafe.
        selectedSafe.skeleton.AnimationState.ClearTracks();
        selectedSafe.skeleton.AnimationState.AddAnimation(0, animationName, isLoop, 0);
    }
}
