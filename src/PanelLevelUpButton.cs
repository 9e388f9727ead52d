using UnityEngine;
using UnityEngine.UI;

public class PanelLevelUpButton : MonoBehaviour {

	public Text textName;
	public Image imageThumb;
	public PanelLevelUp.LevelUpReward reward;

	//Regalos
	public Sprite spriteCoins;
	public Sprite spriteGems;
	public Sprite popUpOn;

	public void InitializeButton(PanelLevelUp.LevelUpReward _reward)
	{
		reward = _reward;

		//Show Text
		textName.text = reward.name;
		
		//Change thumb
		if (_reward.rewardType == PanelLevelUp.LevelUpRewardTypes.Coins)
		{
			imageThumb.sprite = spriteCoins;
		}
		else if (_reward.rewardType == PanelLevelUp.LevelUpRewardTypes.Gems)
		{
			imageThumb.sprite = spriteGems;
		}
		else if (_reward.rewardType == PanelLevelUp.LevelUpRewardTypes.Items)
		{
			//Get and Apply SpriteCustom
			imageThumb.sprite = Resources.Load<Sprite>("Custom/Textures/"+reward.thumbName);
		}
		else if (_reward.rewardType == PanelLevelUp.LevelUpRewardTypes.Weapon)
		{
			//Destroy All Components unavilable
			Button tmpButton = gameObject.GetComponent<Button>();
			if (tmpButton != null)
			{
				// Removing the Button makes weapon cards non-clickable, so OnClick cannot select
				// them.
				Destroy(tmpButton);
			}

			//Change Background image
			Image tmpImage = gameObject.GetComponent<Image>();
			if (tmpImage != null)
				tmpImage.sprite = popUpOn;

			//Buscar el prefab del arma y loadearla para extraer su imagen
			GameObject weaponResource = Resources.Load<GameObject>("Weapons/"+reward.thumbName);
			if (weaponResource != null)
			{
				//Get component
				WeaponClass weaponClass = weaponResource.GetComponent<WeaponClass>();
				if (weaponClass != null)
				{
					imageThumb.sprite = weaponClass.imagePointer;
				}
			}

		}
	}


	//Elegir una recompensa
	public void OnClick()
	{
		AudioManager.PlaySound("Effects/Selection_1");
		PanelLevelUp.SelectReward(reward);
	}
}
