using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;


public class PanelHoursReward : MonoBehaviour {

	public GameObject panel_Collect;
	public Text panel_TextRemaining;
	public Animator animatorGiftIcon;

	//Reward
	private bool isReadyForCollect = false;
	public static int[] rewards;
	
	/// <summary>
	/// 180 minutes is the three-hour gift interval, also passed as the notification delay.
	/// </summary>
	int minutesForNewReward = 180;

	void Start () 
	{
		isReadyForCollect = false;

		animatorGiftIcon.enabled = false;

		panel_TextRemaining.gameObject.SetActive(true);
		panel_Collect.SetActive(false);
		panel_TextRemaining.text = string.Empty;
		
		//Si es la primera vez que se abren las recompensas, crear una nueva recompensa en 3 horas para mas adelante
		if (!PlayerPrefs.HasKey("NEXT_HOURS_REWARD"))
		{
			GenerateNextReward();
		}

		StartCheckingEverySecond();
	}

	public void StartCheckingEverySecond()
	{
		Debug.Log("HourReward start time check");
		CancelInvoke("CheckTime");
		InvokeRepeating("CheckTime",1,1);
	}



	public void GenerateNextReward()
	{
		DateTime nextDate = DateTime.Now.AddMinutes(minutesForNewReward);
		
		// Stored in the invariant culture's DateTime format and parsed back the same way in
		// CheckTime, so a change of the device's language or region keeps it readable.
		PlayerPrefs.SetString("NEXT_HOURS_REWARD", nextDate.ToString(CultureInfo.InvariantCulture));
		Debug.Log("Hours reward -> Next date: " + nextDate.ToString("HH:mm:ss"));

		NotificationsManager.CreateLocalNotification("Your FREE Gift is waiting for you! Come and pick it up before we feed it to the Zombie!!", minutesForNewReward);

		//Mostrar mensaje de espera
		panel_TextRemaining.text = string.Empty;

		//Eliminar la señal de la recompensa recogida
		if (PlayerPrefs.HasKey("HOURS_REWARD_COLLECTED")) 
		{
			PlayerPrefs.DeleteKey("HOURS_REWARD_COLLECTED");
		}
	}

	public void CheckTime()
	{
		DateTime currentDate = DateTime.Now;

		DateTime nextDate = DateTime.Parse(PlayerPrefs.GetString("NEXT_HOURS_REWARD"), CultureInfo.InvariantCulture);

		TimeSpan span = nextDate - currentDate;

		// A gap of one second or less counts as ready, which absorbs the one-second polling
		// interval; polling stops after that.
		if (span.TotalSeconds <= 1)
		{
			panel_TextRemaining.gameObject.SetActive(false);

			animatorGiftIcon.enabled = true;
			isReadyForCollect = true;
			panel_Collect.SetActive(true);
			
			CancelInvoke("CheckTime");
		}

		// Clamps an overdue time so the countdown shows 00:00:00 instead of a negative span.
		if (span.Ticks < 0)
		{
			span = TimeSpan.Zero;
		}

		// Formats the span as a time of day, so it only reads correctly for spans under 24 hours;
		// the 180-minute interval stays within that.
		panel_TextRemaining.text = (new DateTime(span.Ticks)).ToString("HH:mm:ss");
	}


	void Update () 
	{
		if (isReadyForCollect && AdsManager.CanShowRewardedVideo() && panel_Collect.activeSelf == false)
		{
			panel_Collect.SetActive(true);
		}
	}

	public void CollectRewardCompleted()
	{

		//crear nuevo premio mas adelante
		GenerateRandomReward();

		//Guardar el premio
		GenerateNextReward();

		animatorGiftIcon.enabled = false;

		//Esconder los botones de coleccion
		panel_TextRemaining.gameObject.SetActive(true);
		panel_Collect.SetActive(false);

		//Guardar recien aqui el temporizador de recompensa
		PlayerPrefs.SetInt("HOURS_REWARD_COLLECTED",1);

		//Contabilizar en los logros y prefs
		AchievementsManager.IncrementAchievementValue("REWARD_HOURS", 1, true);
		PlayerPrefsManager.IncrementPlayerPrefsValue("REWARD_HOURS", 1);
		PlayerPrefsManager.IncrementPlayerPrefsValue("TOTAL_REWARDS_CLAIMED",1);

		//Actualizar labels de logros
		MenuController._main.achievementsManager.InitializeAchievements();

		//Sonido
		AudioManager.PlaySound("Effects/Selection_1");

		isReadyForCollect = false;

		//Actualizar panel;
		Start();
	}

	public void CollectReward()
	{
		AdsManager.ShowRewardedVideoAd(AdsManager.VIDEO_REWARDS.HOURS_REWARD);
	}

	private void GenerateRandomReward()
	{
		// The upper bound is exclusive, so rand is 1 to 7 and one branch always runs.
		int rand = UnityEngine.Random.Range(1,8);

		rewards = new int[3]; //size 3

		if (rand == 1)
		{
			rewards[0] = 25;
			rewards[1] = 25;
			rewards[2] = 0;
		}
		else if (rand == 2)
		{
			rewards[0] = 50;
			rewards[1] = 50;
			rewards[2] = 0;
		}
		else if (rand == 3)
		{
			rewards[0] = 75;
			rewards[1] = 75;
			rewards[2] = 0;
		}
		else if (rand == 4)
		{
			rewards[0] = 250;
			rewards[1] = 250;
			rewards[2] = 0;
		}
		else if (rand == 5)
		{
			rewards[0] = 0;
			rewards[1] = 0;
			rewards[2] = 1;
		}
		else if (rand == 6)
		{
			rewards[0] = 0;
			rewards[1] = 0;
			rewards[2] = 2;
		}
		else if (rand == 7)
		{
			rewards[0] = 0;
			rewards[1] = 0;
			rewards[2] = 3;
		}
	}
}
