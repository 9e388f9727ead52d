/*
 * Confirmation panel for buying one color of a custom item. Initialize stores the item and color
 * id and opens the panel; PurchaseItemColor relies on those stored values, so it must run
 * afterwards. ClosePanel hides the panel without buying.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelCustomItemsColorPurchase : MonoBehaviour
{
    public CharacterCustomItemsManager characterCustomItemsManager;
    public Image imageItem;//Image used to display an item preview

    private CustomItemsManager.CustomItem customItem;
    private int colorId;

    public void Initialize(CustomItemsManager.CustomItem _customItem, int _colorId, Sprite itemSprite) {
        this.customItem = _customItem;
        this.colorId = _colorId;

        this.imageItem.sprite = itemSprite;

        this.gameObject.SetActive(true);
        Debug.Log("Opening custom color: " + _customItem.name + " / " + colorId);
    }

    public void PurchaseItemColor() {

        // Price is a fixed 10 hard currency, checked before spending; on failure the panel stays
        // open and the no-gems panel opens.
        if (UserManager.CheckEnoughtCurrency(10, UserManager.Currencies.Hard)) {
            UserManager.SpendCurrency(10, UserManager.Currencies.Hard);
            AudioManager.PlaySound("Effects/gems");
            characterCustomItemsManager.UnlockColorOption(customItem.name, colorId);
            this.gameObject.SetActive(false);
        } else {
            AudioManager.PlaySound("Effects/Locked_button_(failure)");
            UI_Manager._main.OpenPanelNoGems();
        }
    }

    public void ClosePanel() {
        this.gameObject.SetActive(false);
    }
}
