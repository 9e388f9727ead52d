using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A shop button for one weapon id.
/// </summary>
public class WeaponStoreButton : MonoBehaviour
{
	public string weaponId;
	public Image image;

	public void SelectWeapon()
	{
		PanelShop._main.SelectWeapon(weaponId, image.sprite);
		PanelShop.selectedWeaponButton = this;
		AudioManager.PlaySound("Effects/Selection_1");
	}
}
