/*
 * Builds the static catalogue of cosmetic items and tracks unlocks and purchases through
 * PlayerPrefs keys made of "Item_" or "ItemBuy_" and the lowercased name. An item's isLocked and
 * isPurchased are snapshots taken when it is created, so UnlockItem and BuyItem change only the
 * stored keys, and InitializeCustomItems(true) is needed to refresh them. GetRandomLockedItem
 * reads the keys directly instead of the snapshots.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using HTTP;
using P31RestKit;
using SimpleJSON;

public class CustomItemsManager : MonoBehaviour
{
    public static List<CustomItem> customItems;
    public static bool isInitialized = false;

    public static void InitializeCustomItems(bool force = false)
    {
        // After the first build, later calls return early unless force is true.
        if (isInitialized && !force)
        {
            return;
        }

        // A forced rebuild creates a new list, so CustomItem references held elsewhere keep their
        // old state.
        customItems = new List<CustomItem>();
        customItems.Add(CreateItem("baseball_cap", CustomItemsTypes.Hat));
        customItems.Add(CreateItem("crown", CustomItemsTypes.Hat));
        customItems.Add(CreateItem("top_hat", CustomItemsTypes.Hat));
        customItems.Add(CreateItem("viking_hat", CustomItemsTypes.Hat));
        customItems.Add(CreateItem("xmas_hat", CustomItemsTypes.Hat));

        customItems.Add(CreateItem("dark_glasses", CustomItemsTypes.Glasses));
        customItems.Add(CreateItem("heart_shaped_glasses", CustomItemsTypes.Glasses));
        customItems.Add(CreateItem("mustache_glasses", CustomItemsTypes.Glasses));
        customItems.Add(CreateItem("nerd_glasses", CustomItemsTypes.Glasses));
        customItems.Add(CreateItem("sci_fi_glasses", CustomItemsTypes.Glasses));

        customItems.Add(CreateItem("pig_nose", CustomItemsTypes.Nose));
        customItems.Add(CreateItem("cat_nose", CustomItemsTypes.Nose));
        customItems.Add(CreateItem("red_nose", CustomItemsTypes.Nose));
        customItems.Add(CreateItem("smiley_nose", CustomItemsTypes.Nose));

        isInitialized = true;
    }

    public static CustomItem CreateItem(string name, CustomItemsTypes customType)
    {
        CustomItem item = new CustomItem();
        item.name = name;
        item.itemType = customType;
        item.isLocked = !CheckIfItemIsUnlocked(name);
        item.isPurchased = CheckIfItemIsPurchased(name);

        // Hats cost 50, glasses 75 and noses 25; any other type value keeps the class default of
        // 50.
        if (customType == CustomItemsTypes.Hat)
        {
            item.price = 50;
        }else if(customType == CustomItemsTypes.Glasses)
        {
            item.price = 75;
        }else if(customType == CustomItemsTypes.Nose)
        {
            item.price = 25;
        }

        return item;
    }

    public static void UnlockItem(string itemName)
    {
        // Only the presence of the key matters; the value 1 is never read here.
        PlayerPrefs.SetInt("Item_" + itemName.ToLower(), 1);
        PlayerPrefs.Save();
    }

    public static void BuyItem(string itemName)
    {
        PlayerPrefs.SetInt("ItemBuy_" + itemName.ToLower(), 1);
        PlayerPrefs.Save();
    }

    public static bool CheckIfItemIsUnlocked(string itemName)
    {
        if (PlayerPrefs.HasKey("Item_" + itemName.ToLower()))
            return true;

        return false;
    }

    public static bool CheckIfItemIsPurchased(string itemName)
    {
        if (PlayerPrefs.HasKey("ItemBuy_" + itemName.ToLower()))
            return true;

        return false;
    }

    /// <summary>
    /// Returns null when no item is locked or the only locked one is itemDuplicated, which is
    /// compared by reference. Random.Range excludes its upper bound, so three candidates give index
    /// 0, 1 or 2.
    /// </summary>
    public static CustomItem GetRandomLockedItem(CustomItem itemDuplicated = null)
    {
        CustomItem itemReturned = null;
        List<CustomItem> lockedItems = new List<CustomItem>();
        // customItems must be built first, or this loop throws.
        foreach(CustomItem i in customItems)
        {
            if(!PlayerPrefs.HasKey("Item_" + i.name) && i != itemDuplicated)
            {
                lockedItems.Add(i);
            }
        }

        if(lockedItems.Count > 0)
        {
            itemReturned = lockedItems[Random.Range(0, lockedItems.Count)];
        }

        return itemReturned;
    }

    [System.Serializable]
    public class CustomItem
    {
        public string name;
        public bool isLocked = true;
        public bool isPurchased;
        public int price = 50;
        public CustomItemsTypes itemType;
    }

    public enum CustomItemsTypes
    {
        Hat = 1,
        Glasses = 2,
        Nose = 3
    }
}
