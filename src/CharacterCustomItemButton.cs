/*
 * Shows one custom item and acts on taps according to its state: a locked item only plays the
 * failure sound, an unbought one is paid for in hard currency, and a bought one is worn through
 * CharacterCustomItemsManager.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One custom item in the custom items grid: locked, for sale, or bought and ready to wear.
/// </summary>
public class CharacterCustomItemButton : MonoBehaviour
{
	public Text textName;
	public Text textPrice;
	public Image imageThumb;
	public GameObject lockIcon;
	public GameObject priceTag;

	private CustomItemsManager.CustomItem item;

	public void Initialize(CustomItemsManager.CustomItem _item)
	{
		item = _item;
		Reinitialize();
	}

	public void Reinitialize()
	{
		item.isLocked = !CustomItemsManager.CheckIfItemIsUnlocked(item.name);
		item.isPurchased = CustomItemsManager.CheckIfItemIsPurchased(item.name);

		textName.text = item.name.Replace("_", " ").ToUpper();
		textPrice.text = item.price.ToString();
		imageThumb.sprite = Resources.Load<Sprite>("Custom/Textures/" + item.name);

		lockIcon.SetActive(item.isLocked);
		// The price shows only on an unlocked item not yet bought; a bought item shows neither the
		// lock nor the price.
		priceTag.SetActive(!item.isLocked && !item.isPurchased);
	}

	public void OnClick()
	{
		if (item.isLocked)
		{
			AudioManager.PlaySound("Effects/Locked_button_(failure)");
		}
		else if (!item.isPurchased)
		{
			// The item is bought only when SpendCurrency returns true; Reinitialize then re-reads
			// the flags, so the next tap wears it.
			if (UserManager.SpendCurrency(item.price, UserManager.Currencies.Hard))
			{
				CustomItemsManager.BuyItem(item.name);
				AudioManager.PlaySound("Effects/gems");
				Reinitialize();
			}
			else
			{
				AudioManager.PlaySound("Effects/Locked_button_(failure)");
				UI_Manager._main.OpenPanelNoGems();
			}
		}
		else
		{
			AudioManager.PlaySound("Effects/Selection_1");
			CharacterCustomItemsManager._main.WearItem(item);
		}
	}
}
