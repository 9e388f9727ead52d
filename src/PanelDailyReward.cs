/*
 * Grants a streaked daily reward based on server time. CheckForDailyReward compares the server
 * date with the last claim date kept in PlayerPrefs. When a reward is due, it stores the new date,
 * has Initialize redraw the day icons and reward text, and opens the reward safe through
 * MenuUIController. ClaimReward later pays the amounts for the static rewardDay, closes the safe
 * and advances the streak day stored under "REWARD_DAY".
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelDailyReward : MonoBehaviour {

	public Image[] icons_gifts;
	public Sprite[] sprite_iconStates;
	public Sprite[] sprite_rewards;
	string str_reward;

	public Text text_Day,text_Reward;
	public Image reward_Icon;

	/// <summary>
	/// Both values are in minutes: 1440 is 24 hours, and the expiry is twice that.
	/// </summary>
	private int timeForNextReward = 1440;
	private int timeForRewardExpires = 1440*2;

	/// <summary>
	/// Static and shared with ClaimReward. Index 0 is Love, 1 is Hate and 2 is Hard currency.
	/// </summary>
	public static int[] rewards;
	public static int rewardDay 	= 0;

    void Initialize () {
    
		rewardDay = 1;
		if (PlayerPrefs.HasKey ("REWARD_DAY")) {
			rewardDay = PlayerPrefs.GetInt ("REWARD_DAY");
		} else {
			PlayerPrefs.SetInt ("REWARD_DAY",1);
		}

		// Indices below rewardDay show as reached. On day 1 that lights icon 0.
		for (int i = 0; i < icons_gifts.Length; i++) {
			if (i < rewardDay)
				icons_gifts [i].sprite = sprite_iconStates [1];
			else
				icons_gifts [i].sprite = sprite_iconStates [0];
		}

		text_Day.text = "DAY " + rewardDay;
		// GenerateReward sets the reward of this day, which the text shows.
		GenerateReward ();
		text_Reward.text = str_reward;

	}

	public bool CheckForDailyReward(){
		bool result = false;

		// Throws on an empty or unparseable server date. The stored date goes through the
		// invariant culture's ToString and Parse round trip.
		System.DateTime serverLastRewardDate = System.DateTime.Parse (AppConfig.last_date_from_server);

		Debug.Log ("Daily reward -> Server date: " + serverLastRewardDate.ToString ());


		if (PlayerPrefs.HasKey ("LAST_DAILY_REWARD")) {
			System.DateTime deviceLastRewardDate = System.DateTime.Parse (PlayerPrefs.GetString ("LAST_DAILY_REWARD"), System.Globalization.CultureInfo.InvariantCulture);
						
			Debug.Log ("Daily reward -> Last date: " + deviceLastRewardDate.ToString ());

			System.TimeSpan ts = serverLastRewardDate - deviceLastRewardDate;

			Debug.Log ("Daily reward Difference: " + ts.Minutes);

			// A reward is due only when the gap is at least 1440 and below 2880 minutes. A last
			// claim at noon and a server date at noon the next day give 1440, so the reward is
			// due. A smaller or negative gap offers nothing and keeps the stored date.
			if (ts.TotalMinutes >= timeForNextReward && ts.TotalMinutes < timeForRewardExpires) {
				//ready for reward
				Debug.Log ("Daily reward ready!");
				PlayerPrefs.SetString ("LAST_DAILY_REWARD", serverLastRewardDate.ToString (System.Globalization.CultureInfo.InvariantCulture));
				// The safe's reward type and gold flag are set before OpenRewardSafeController,
				// because that call runs InitializeReward at once.
				RewardSafeController.rewardType = AdsManager.VIDEO_REWARDS.DAILY_REWARD;
				Initialize ();
				RewardSafeController.isGoldSafe = true;
				MenuUIController._main.OpenRewardSafeController ();
				result = true;
			} else if (ts.TotalMinutes > timeForRewardExpires) {
				//reseted to day 1
				Debug.Log ("Daily reward reseted to day 1!");
				// After a gap longer than 48 h the streak restarts, but a reward is still offered
				// at day 1.
				PlayerPrefs.SetInt ("REWARD_DAY", 1);
				PlayerPrefs.SetString ("LAST_DAILY_REWARD", serverLastRewardDate.ToString (System.Globalization.CultureInfo.InvariantCulture));
				RewardSafeController.rewardType = AdsManager.VIDEO_REWARDS.DAILY_REWARD;
				// Initialize rereads REWARD_DAY, so it shows day 1 after the write above.
				Initialize ();
				RewardSafeController.isGoldSafe = true;
				MenuUIController._main.OpenRewardSafeController ();
				result = true;
			}

		} else {
			//first daily reward
			Debug.Log ("First daily reward generated!");
			// The first check only records the date and returns false, so the first reward is due
			// a day later.
			PlayerPrefs.SetString ("LAST_DAILY_REWARD", serverLastRewardDate.ToString (System.Globalization.CultureInfo.InvariantCulture));
		}

		return result;
    }

	public void GenerateReward(){

		// Coin amounts are split evenly between Love and Hate, so day 1's 50 + 50 is shown as 100
		// coins. Every day from 7 on gives 5 gems. A rewardDay below 1 leaves all three amounts at
		// 0 and keeps the previous icon and text.
		rewards = new int[3];
		
		if (rewardDay == 1) {
			reward_Icon.sprite = sprite_rewards [0];
			rewards[0] = 50;
			rewards[1] = 50;
			rewards[2] = 0;
			str_reward = "100 coins";
		}
		else if (rewardDay == 2) {
			reward_Icon.sprite = sprite_rewards [0];
			rewards[0] = 125;
			rewards[1] = 125;
			rewards[2] = 0;
			str_reward = "250 coins";
		}
		else if (rewardDay == 3) {
			reward_Icon.sprite = sprite_rewards [1];
			rewards[0] = 0;
			rewards[1] = 0;
			rewards[2] = 1;
			str_reward = "1 gem";
		}
		else if (rewardDay == 4) {
			reward_Icon.sprite = sprite_rewards [0];
			rewards[0] = 250;
			rewards[1] = 250;
			rewards[2] = 0;
			str_reward = "500 coins";
		}
		else if (rewardDay == 5) {
			reward_Icon.sprite = sprite_rewards [1];
			rewards[0] = 0;
			rewards[1] = 0;
			rewards[2] = 3;
			str_reward = "3 gems";
		}
		else if (rewardDay == 6) {
			reward_Icon.sprite = sprite_rewards [0];
			rewards[0] = 500;
			rewards[1] = 500;
			rewards[2] = 0;
			str_reward = "1000 coins";
		}
		else if (rewardDay >= 7) {
			reward_Icon.sprite = sprite_rewards [1];
			rewards[0] = 0;
			rewards[1] = 0;
			rewards[2] = 5;
			str_reward = "5 gems";
		}

	}

	public void ClaimReward(){

		// The amounts are recomputed from the static rewardDay before paying out.
		GenerateReward ();

		if (rewards [2] > 0) {
			if(RewardSafeController._main != null)
				RewardSafeController._main.EmitCurrencyParticles (false);
		} else {
			if(RewardSafeController._main != null)
				RewardSafeController._main.EmitCurrencyParticles (true);
		}
		
		UserManager.AddCurrency (rewards[0], UserManager.Currencies.Love, saveStats:true);
		UserManager.AddCurrency (rewards[1], UserManager.Currencies.Hate, saveStats:true);
		UserManager.AddCurrency (rewards[2], UserManager.Currencies.Hard, saveStats:true);
		MenuController._main.Update_HomeUserData ();

		MenuUIController._main.CloseRewardSafeController ();

		NotificationsManager.CreateLocalNotification ("It's what you've been waiting for all day! Your Daily Reward is ready to collect :)", timeForNextReward);

		// The stored day advances after payout, while the static rewardDay keeps its value until
		// the next Initialize. There is no cap, so every day past 7 pays the day-7 reward.
		PlayerPrefsManager.IncrementPlayerPrefsValue ("REWARD_DAY", 1);

		AchievementsManager.IncrementAchievementValue ("REWARD_DAY", 1, true);
		PlayerPrefsManager.IncrementPlayerPrefsValue ("TOTAL_REWARDS_CLAIMED", 1);

	}

}
