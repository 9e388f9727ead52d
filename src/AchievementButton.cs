using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One achievement in the achievements grid: description, level and progress.
/// </summary>
public class AchievementButton : MonoBehaviour
{
	public Text textDescription;
	public Text textLevel;
	public Text textProgress;
	public Image imageProgress;
	public GameObject iconNew;
	public GameObject iconCompleted;

	public void InitializeButton(AchievementsManager.AchievementClass achievement)
	{
		textDescription.text = achievement.description;
		textLevel.text = "LEVEL " + achievement.currentLevel;
		iconNew.SetActive(achievement.isNewAchieved);
		iconCompleted.SetActive(achievement.completed);

		if (achievement.completed)
		{
			textProgress.text = "COMPLETED";
			imageProgress.fillAmount = 1;
			return;
		}

		// The goal of the current level, as AchievementsManager.CheckAchievement reads it.
		int target = achievement.targetValue[achievement.currentLevel - 1];
		textProgress.text = Utils.GetIntFormated(achievement.currentValue) + " / " + Utils.GetIntFormated(target);
		imageProgress.fillAmount = (float)achievement.currentValue / target;
	}
}
