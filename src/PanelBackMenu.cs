/*
 * Shows the hate and love totals counting up toward SlapController's numbers, plus the player's
 * level and percentage progress to the next one, and rolls the free collect reward. Start and
 * Initialize set the counters to the current totals so that counting starts from there, and Update
 * steps them each frame through Utils.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelBackMenu : MonoBehaviour
{
    private int currentLove;
    private int currentHate;

    //Count SCORES...
    public Text textValueHate;
    public Text textValueLove;

    //Ref USER...
    public Text textUserLevel;
    public Text textUserNextLevelRemain;
    public Image imageNextLevel;

    //Ref Rewards
    public static int[] rewards = null;

    // Use this for initialization
    void Start()
    {
        currentLove = SlapController.num_Loves;
        currentHate = SlapController.num_Hates;
    }

    public void Initialize()
    {
        Start();
        UserManager.CalculateUserLevel();
    }

    // Update is called once per frame
    void Update()
    {
        currentLove = Utils.CountNumberIncreaseValue(SlapController.num_Loves, currentLove);
        textValueLove.text = Utils.GetIntFormated(currentLove);

        currentHate = Utils.CountNumberIncreaseValue(SlapController.num_Hates, currentHate);
        textValueHate.text = Utils.GetIntFormated(currentHate);

        //Current BACK LEVEL & Status...
        textUserLevel.text = "LEVEL " + UserManager.user.level;
        // Progress is (total - min) * 100 / (target - min): with total 150, min 100 and target 200
        // this gives 50, shown as "50%" and eased toward a 0.5 fill.
        imageNextLevel.fillAmount = Mathf.Lerp(imageNextLevel.fillAmount, (((UserManager.user.level_totalSwipes - UserManager.user.level_minSwipes) * 100) / (UserManager.user.level_targetSwipes - UserManager.user.level_minSwipes)) * 0.01f, Time.deltaTime * 2);
        textUserNextLevelRemain.text = (((UserManager.user.level_totalSwipes - UserManager.user.level_minSwipes) * 100) / (UserManager.user.level_targetSwipes - UserManager.user.level_minSwipes)) + "%";
    }

    //Rewards
    public void GenerateRandomReward()
    {
        GenerateRandomRewardCollect();

        UI_Manager._main.panel_RewardResult.PrompRewardResult(rewards);

        AdsManager.RequestChartboostBanner();

        AudioManager.PlaySound("Effects/Selection_1");
    }

    public void GenerateRandomRewardCollect()
    {
        // Stored in the static field so that the result panel is handed this same array. Gems here
        // are 1 to 3, since the integer maximum of Random.Range is excluded.
        rewards = new int[3]; //Hates, Loves, Gems		

		//First chance 80%	50-1000 coins
		if (Random.Range(0, 100) <= 80) {
			int _bonus = 50 * Random.Range (1, 21);
			rewards [0] = _bonus/2;
			rewards [1] = _bonus/2;
			rewards [2] = 0;
		}
        //Second chance 20% 1-3 gems!
        else
        {
            rewards[0] = 0;
            rewards[1] = 0;
            rewards[2] = Random.Range(1, 4);
            if (rewards[2] == 0)
                rewards[2] = 1;
        }
    }
}
