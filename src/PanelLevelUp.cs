/*
 * Shows the level-up reward popup for the lowest level whose reward has not been claimed.
 * SearchForLevelUpRewardAvailable finds that level through "LevelUp_" PlayerPrefs keys, stores it
 * in currentLevelRewarded and calls Initialize, which leads into GenerateRewards. GenerateRewards
 * chooses coins-or-gems, two random locked items, or up to two weapons from
 * UserManager.levelTargets and fills a two-slot array that FillGrid turns into PanelLevelUpButton
 * instances. A button click calls the static SelectReward, and ConfirmReward grants the choice,
 * records the level and hands control back to MenuController, which can open the next pending
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelLevelUp : MonoBehaviour {

	//esto es para que no se abra sucesivamente desde otro controlador
	public static bool panelEnabled = false;

	//Main
	public static PanelLevelUp _main = null;

	/// <summary>
	/// value holds the total coin amount (later split across two currencies), a gem count, or 1 for
	/// items and weapons; thumbName holds an item name or a weapon id.
	/// </summary>
	[System.Serializable]
	public class LevelUpReward
	{
		public LevelUpRewardTypes rewardType;
		public string name;
		public int value; //coins or gems amount
		public string thumbName;
	}

	public LevelUpReward[] rewardsPerLevel;

	public static LevelUpReward selectedReward;

	//Txt Labels
	public Text text_LevelCompleted;
	public Text text_rewardTitle;

	//Buttons
	public GameObject buttonConfirm;
	public Text buttonConfirmText;
	public Sprite spriteButtonOn;
	public Sprite spriteButtonOff;

	//Grid Layout
	public GameObject prefabButton;
	public GameObject gridLayout;

	//Rewards
	public enum LevelUpRewardTypes
	{
		Items,
		Currency,
		Weapon,
		Coins,
		Gems
	}

	//Searching
	public LevelUpRewardTypes testType;
	/// <summary>
	/// Zero-based: 0 is level 1; shared by the search, GenerateRewards, GetUnlockedWeapons and
	/// SaveLevelRewarded.
	/// </summary>
	public static int currentLevelRewarded;


	/// <summary>
	/// Returns true only when an unclaimed level was found, and in that case it has already opened
	/// the panel.
	/// </summary>
	public bool SearchForLevelUpRewardAvailable()
	{
		bool rewardFind = false;

		if (UserManager.user == null)
		{
			return rewardFind;
		}

		panelEnabled = false;
		// Recalculated first so the loop bound reflects the user's current experience.
		UserManager.CalculateUserLevel();

		//Si el nivel es cero, no hay nada aun por recompensar
		if (UserManager.user.level == 0)
		{
			return rewardFind;
		}

		//Buscar el primer nivel que no haya sido recompensado
		for (int i=0;i<UserManager.user.level;i++)
		{
			// i=0 means LEVEL 1
			string key = "LevelUp_"+i;

			// Levels are checked from lowest up, so with level 4 and only LevelUp_0 saved, index 1
			// (level 2) is shown first.
			if (!PlayerPrefs.HasKey(key))
			{
				rewardFind = true;
				
				//Bloquear los paneles de recompensas diarias del usuario
            	MenuController.frontPanelDisplayed = true;
				panelEnabled = true;

				currentLevelRewarded = i;

				//Iniciar panel de recompensa
				Initialize();
				break;
			}
		}

		return rewardFind;
	}

	/// <summary>
	/// Save flushes to disk at once so a claimed level is not offered again if the app closes
	/// early.
	/// </summary>
	public static void SaveLevelRewarded()
	{
		string key = "LevelUp_"+currentLevelRewarded;
		PlayerPrefs.SetInt(key,1);
		PlayerPrefs.Save();
	}

	public void Initialize()
	{
		_main = this;

		Debug.Log("Level up! Showing pop");

		//Desactivar los footers
		MenuUIController._main.HideAllFooter();

		selectedReward = null;
		buttonConfirm.SetActive(false);
		AudioManager.PlaySound("Buttons/Button_sound_3");
		
		gameObject.SetActive(true);
		GenerateRewards ();
	}


	/// <summary>
	/// Static and called from the buttons; it reads _main, so Initialize must have run.
	/// </summary>
	public static void SelectReward(LevelUpReward _reward)
	{
		selectedReward = _reward;

		UnityEngine.UI.Button btn = _main.buttonConfirm.GetComponent<UnityEngine.UI.Button>();
		if (btn != null)
		{
			btn.interactable =true;
		}

		UnityEngine.UI.Image img = _main.buttonConfirm.GetComponent<UnityEngine.UI.Image>();
		if (img != null)
		{
			img.sprite = _main.spriteButtonOn;
		}
	}

	/// <summary>
	/// There is no Weapon branch, and a null selection is allowed: in both cases confirming only
	/// records the level as claimed.
	/// </summary>
	public void ConfirmReward()
	{
		if (selectedReward != null)
		{
			if (selectedReward.rewardType == LevelUpRewardTypes.Coins)
			{
				// Split evenly between Love and Hate with integer division, e.g. 1500 gives 750
				// each and 1001 gives 500 each.
				int amount = selectedReward.value/2; //credits for the player
				
				UserManager.AddCurrency(amount, UserManager.Currencies.Love, true);
				UserManager.AddCurrency(amount, UserManager.Currencies.Hate, true);

				AudioManager.PlaySound("Effects/Coins");
			}
			else if(selectedReward.rewardType == LevelUpRewardTypes.Gems)
			{
				UserManager.AddCurrency(selectedReward.value, UserManager.Currencies.Hard, true);

				AudioManager.PlaySound("Effects/gems");
			}
			else if(selectedReward.rewardType == LevelUpRewardTypes.Items)
			{
				CustomItemsManager.UnlockItem(selectedReward.thumbName);

				AudioManager.PlaySound("photo");
			}
		}

		//Guardar este nivel como recogido
		SaveLevelRewarded();

		panelEnabled = false;
		MenuController.frontPanelDisplayed = false;
		gameObject.SetActive(false);
        MenuUIController._main.ResetHomeFooter();
        MenuController._main.CheckForFrontPanelAvailable();
	}


	/* Rewards */
	private void GenerateRewards()
	{
		//Mostrar el Nivel que fue recompensado
        text_LevelCompleted.text = (currentLevelRewarded+1).ToString();

        // Falls back to Currency when currentLevelRewarded is not below levelTargets.Count-1; with
        // Count 10, index 8 uses levelTargets[8] and index 9 falls back.
        LevelUpRewardTypes _nextRewardType = LevelUpRewardTypes.Currency;

        if (currentLevelRewarded < UserManager.levelTargets.Count-1)
        {
        	_nextRewardType = UserManager.levelTargets[currentLevelRewarded].rewardType;
        }

        
        //Dos recompensas a elegir dependiendo del nivel
		rewardsPerLevel = new LevelUpReward[2];

		if (_nextRewardType == LevelUpRewardTypes.Currency)
		{
			//Mostrar titulo
			text_rewardTitle.text = "CHOOSE A REWARD\nCOINS OR GEMS?";

			//Recompensas normales
			int 	_coins = 500 * (currentLevelRewarded+1); 
			// Scales with level: index 2 (level 3) offers 1500 coins or 15 gems.
			int 	_gems = 5 * (currentLevelRewarded+1);
			
			GenerateReward(0,_coins+" COINS", LevelUpRewardTypes.Coins, _coins);
			GenerateReward(1,_gems+" GEMS", LevelUpRewardTypes.Gems, _gems);
		}
		else if (_nextRewardType == LevelUpRewardTypes.Items)
		{
			//Mostrar titulo
			text_rewardTitle.text = "CHOOSE AN ITEM TO UNLOCK";

			// Loaded before picking so the locked-item query has current data.
			CustomItemsManager.InitializeCustomItems(false);
			CustomItemsManager.CustomItem item1 = 
				CustomItemsManager.GetRandomLockedItem(null);
			if (item1 != null){
				GenerateReward(0,item1.itemType.ToString().ToUpper(), LevelUpRewardTypes.Items,1,item1.name);
			}

			// The first pick is passed in here; if either pick is null its slot stays empty and
			// FillGrid skips it.
			CustomItemsManager.CustomItem item2 = 
				CustomItemsManager.GetRandomLockedItem(item1);
			if (item2 != null){
				GenerateReward(1,item2.itemType.ToString().ToUpper(), LevelUpRewardTypes.Items, 1, item2.name);
			}
		}
		else if (_nextRewardType == LevelUpRewardTypes.Weapon)
		{
			//Mostrar titulo
			text_rewardTitle.text = "CONGRATULATIONS!\nYOU'VE JUST UNLOCKED...";

			//Armas
			GetUnlockedWeapons();
		}

		//Update Confirm Button
		UnityEngine.UI.Image img = buttonConfirm.GetComponent<UnityEngine.UI.Image>();
		if (img != null)
		{
			img.sprite = spriteButtonOff;
		}

		UnityEngine.UI.Button btn = _main.buttonConfirm.GetComponent<UnityEngine.UI.Button>();
		if (btn != null)
		{
			btn.interactable = false;
		}
		
		if (_nextRewardType == LevelUpRewardTypes.Currency)
			buttonConfirmText.text = "COLLECT";
		else if(_nextRewardType == LevelUpRewardTypes.Items) 
			buttonConfirmText.text = "UNLOCK";
		
		else if (_nextRewardType == LevelUpRewardTypes.Weapon){
			// Weapons are not chosen, so confirm is enabled at once.
			btn.interactable = true;
			img.sprite = spriteButtonOn;
			buttonConfirmText.text = "CONTINUE";
		}

		
		//Mostar Panel de Confirmacion
		buttonConfirm.SetActive(true);


		//Dibujar
		FillGrid();

		gameObject.SetActive(true);
		AudioManager.PlaySound("Effects/level_up");
	}

	/* REWARD WEAPONS */
	private void GetUnlockedWeapons()
	{
		// Every asset under the WeaponsJson resources folder is cast to TextAsset below.
		Object[] weaponsJson = Resources.LoadAll("WeaponsJson");

		Debug.Log("weapons: " + weaponsJson.Length +" / Level: "+UserManager.user.level);

		int rewardCounter = 0;

		foreach (Object o in weaponsJson)
		{
			TextAsset obj = (TextAsset) o;
			var weaponData = SimpleJSON.JSON.Parse(obj.text);

			//Si hay un arma de este nivel, guardar la referencia
			if (weaponData["unlockLevel"].AsInt == currentLevelRewarded+1)
			{
				// Only the first two matching weapons in load order fit the two-slot array.
				if (rewardCounter < 2) //solo 2 armas!
				{
					Debug.Log("Weapon: " + (string)weaponData["name"]);

					string weaponName = (string)weaponData["name"];

					GenerateReward(rewardCounter,
					               weaponName.ToUpper(),
					               LevelUpRewardTypes.Weapon,
					               1,
					               (string)weaponData["id"]);
					rewardCounter++;
				}
			}
		}
	}

	/// <summary>
	/// rewardId must be 0 or 1 because rewardsPerLevel has length 2.
	/// </summary>
	private void GenerateReward(int rewardId, string _name, LevelUpRewardTypes _type, int _value = 0, string _thumbName = "")
	{
		rewardsPerLevel[rewardId] = new LevelUpReward();
		rewardsPerLevel[rewardId].name = _name;
		rewardsPerLevel[rewardId].rewardType = _type;
		rewardsPerLevel[rewardId].thumbName = _thumbName;
		rewardsPerLevel[rewardId].value = _value;
	}

	private void FillGrid()
	{
		RemoveSlots();

		// Null slots are left out, so the grid can show fewer than two buttons.
		foreach (LevelUpReward reward in rewardsPerLevel)
		{
			if (reward != null)
			{
				GameObject tmp = GameObject.Instantiate(prefabButton);
				tmp.transform.SetParent(gridLayout.transform);
				tmp.transform.localScale = new Vector3(1,1,1);

				//Initialize
				PanelLevelUpButton rewardBtn = tmp.GetComponent<PanelLevelUpButton>();
				
				if (rewardBtn != null)
				{
					rewardBtn.InitializeButton(reward);
				}
				else //Se genero el Slot pero no el personaje. Destruirlo
				{
					Destroy(tmp);
				}
			}
		}
	}

	public void RemoveSlots()
	{
		// Destroy is deferred to frame end, so childCount stays fixed through this loop.
		for (int slotCounter = 0;slotCounter<=gridLayout.transform.childCount-1;slotCounter++)
		{
		Destroy(gridLayout.transform.GetChild(slotCounter).gameObject);
		}
	}
}
