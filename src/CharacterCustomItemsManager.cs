using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Puts the custom items (hats, glasses, noses) on the character of the match. The worn item of
/// each type is kept as "WEAR_&lt;type&gt;", its colour as "COLOR_&lt;item&gt;", and each bought
/// colour as "ItemColor_&lt;item&gt;_&lt;colorId&gt;"; the first colour is free.
/// </summary>
public class CharacterCustomItemsManager : MonoBehaviour
{
	public static CharacterCustomItemsManager _main;

	public PanelCustomItems panelCustomItems;
	public PanelCustomItemsColorPurchase panelColorPurchase;

	private GameObject character;
	private CustomItemsManager.CustomItem currentItem;
	private CustomItemPrefab currentPrefab;
	private Dictionary<CustomItemsManager.CustomItemsTypes, CustomItemPrefab> wornItems = new Dictionary<CustomItemsManager.CustomItemsTypes, CustomItemPrefab>();

	void Start()
	{
		_main = this;
	}

	/// <summary>
	/// Puts the worn items back on the character that was just loaded.
	/// </summary>
	public void InitializeCustomManager(GameObject _character)
	{
		character = _character;
		wornItems.Clear();

		CustomItemsManager.InitializeCustomItems();
		foreach (CustomItemsManager.CustomItem item in CustomItemsManager.customItems)
		{
			if (PlayerPrefs.GetString("WEAR_" + item.itemType) == item.name && CustomItemsManager.CheckIfItemIsPurchased(item.name))
			{
				PutOnItem(item);
			}
		}
	}

	/// <summary>
	/// Wears a bought item in place of the one of its type, and shows its colour options.
	/// </summary>
	public void WearItem(CustomItemsManager.CustomItem item)
	{
		if (PutOnItem(item))
		{
			PlayerPrefs.SetString("WEAR_" + item.itemType, item.name);
			PlayerPrefs.Save();
			panelCustomItems.InitializeColorOptionsButtons(currentPrefab.options);
		}
	}

	private bool PutOnItem(CustomItemsManager.CustomItem item)
	{
		GameObject prefab = Resources.Load<GameObject>("Custom/" + item.name);
		if (prefab == null || character == null)
		{
			Debug.LogWarning("Custom item not available: " + item.name);
			return false;
		}

		CustomItemPrefab worn;
		if (wornItems.TryGetValue(item.itemType, out worn) && worn != null)
		{
			Destroy(worn.gameObject);
		}

		GameObject go = Instantiate(prefab);
		go.transform.SetParent(character.transform);
		currentItem = item;
		currentPrefab = go.GetComponent<CustomItemPrefab>();
		wornItems[item.itemType] = currentPrefab;

		//The item's glasses take the place of the character's own
		if (item.itemType == CustomItemsManager.CustomItemsTypes.Glasses && SlapController._main != null)
		{
			SlapController._main.ShowOrHideGlasses(false);
		}

		ApplyColorOption(PlayerPrefs.GetInt("COLOR_" + item.name, 0));
		return true;
	}

	/// <summary>
	/// A colour already bought, or the first, is applied and kept; another is offered for purchase.
	/// </summary>
	public void LoadCustomItemElementOption(int colorId)
	{
		if (currentItem == null || colorId >= currentPrefab.options.Length)
		{
			return;
		}

		if (colorId == 0 || PlayerPrefs.HasKey("ItemColor_" + currentItem.name + "_" + colorId))
		{
			ApplyColorOption(colorId);
		}
		else
		{
			panelColorPurchase.Initialize(currentItem, colorId, currentPrefab.options[colorId].sprite);
		}
	}

	public void UnlockColorOption(string itemName, int colorId)
	{
		PlayerPrefs.SetInt("ItemColor_" + itemName + "_" + colorId, 1);
		PlayerPrefs.Save();

		if (currentItem != null && currentItem.name == itemName)
		{
			ApplyColorOption(colorId);
		}
	}

	private void ApplyColorOption(int colorId)
	{
		if (colorId >= currentPrefab.options.Length)
		{
			colorId = 0;
		}

		SpriteRenderer spriteRenderer = currentPrefab.GetComponent<SpriteRenderer>();
		if (spriteRenderer != null && currentPrefab.options.Length > 0)
		{
			spriteRenderer.sprite = currentPrefab.options[colorId].sprite;
			spriteRenderer.color = currentPrefab.options[colorId].color;
		}

		PlayerPrefs.SetInt("COLOR_" + currentItem.name, colorId);
	}
}
