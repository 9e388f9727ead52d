/*
 * Shows a reward popup from a three-entry array of love coins, hate coins and gems, in that order.
 * CollectReward later adds all three and saves. PrompRewardResult must run first, because it
 * stores the array that CollectReward reads. A daily reward also advances the day and total-claim
 * counters.
 */
using UnityEngine;
using UnityEngine.UI;


public class PanelRewardResult : MonoBehaviour {
	
	public Text textReward;
	public Image imageReward;

	public Sprite[] rewardIcons; 

	public GameObject titleDailyReward;
	public Text textDailyRewardDay;

	int[] rewards;

	public void PrompRewardResult(int[] _rewards, bool isDaily = false)
	{

		//Inicializo lo textos por si fuera necesario...
		if(titleDailyReward != null && textDailyRewardDay != null)
		{
			titleDailyReward.SetActive(isDaily);
			// The day shown is PanelDailyReward.rewardDay as it stands before the increments
			// below.
			textDailyRewardDay.text = "DAY "+ PanelDailyReward.rewardDay;
			textDailyRewardDay.gameObject.SetActive(isDaily);

			// The day counters advance only for the daily reward, and only when both daily-reward
			// text objects are assigned.
			if(isDaily)
			{
				PlayerPrefsManager.IncrementPlayerPrefsValue("REWARD_DAY", 1);
				AchievementsManager.IncrementAchievementValue("REWARD_DAY", 1, true);
				PlayerPrefsManager.IncrementPlayerPrefsValue("TOTAL_REWARDS_CLAIMED", 1);
			}
		}


		rewards = _rewards;

		//coins
		if(rewards[2] == 0)
		{
			imageReward.sprite = rewardIcons[0];
			textReward.text = (rewards[0]+rewards[1]) + " COINS";

			if(RewardSafeController._main!=null)
				RewardSafeController._main.EmitCurrencyParticles(false);
		}
		else //gems
		{
			if(rewards[2] == 1)
			{
				imageReward.sprite = rewardIcons[1];
				textReward.text = "1 GEM";
			}
			else
			{
				imageReward.sprite = rewardIcons[1];
				textReward.text = rewards[2] + " GEMS";
			}

			if(RewardSafeController._main!=null)
				RewardSafeController._main.EmitCurrencyParticles(true);
		}

		this.gameObject.SetActive(true);

		AudioManager.PlaySound("Effects/Purchase_button");
	}

	public void CollectReward()
	{
		Debug.Log("Collecting reward!");

		this.gameObject.SetActive(false);
		
		UserManager.AddCurrency(rewards[0], UserManager.Currencies.Love, true);
		UserManager.AddCurrency(rewards[1], UserManager.Currencies.Hate, true);
		// Entries of 0 are passed through unchanged, so a coins-only reward adds 0 gems.
		UserManager.AddCurrency(rewards[2], UserManager.Currencies.Hard, true);
		
		UserManager.SaveUserLocalData();

		AudioManager.PlaySound("Effects/Claim_daily_reward");

		if(AchievementsManager._main!=null)
			AchievementsManager._main.InitializeAchievements();

		if(MenuUIController._main != null)
			MenuUIController._main.CloseRewardSafeController();

	}
}
