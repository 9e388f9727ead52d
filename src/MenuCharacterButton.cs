using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One character in the home grid; selecting it opens the pre-game panel for that character.
/// </summary>
public class MenuCharacterButton : MonoBehaviour
{
	public Characters.Character characterClass;
	public float screenPosX;

	public Text textName;

	//The prefab's child "Thumb", which PanelHome.ResetSlotsButtons also finds
	Image thumb { get { return transform.Find("Thumb").GetComponent<Image>(); } }

	/// <summary>
	/// Shows the name, and the thumbnail once it is in local storage.
	/// </summary>
	public void InitializeButton()
	{
		textName.text = characterClass.name;

		byte[] img = LocalStorage.LoadImage(characterClass.tag + ".png");
		if (img.Length > 0)
		{
			thumb.sprite = Utils.ConvertBytesIntoSprite(img, 256, 256);
		}
	}

	public void InitializeCharacter(bool playSound)
	{
		SlapController.SetCharacterClass(characterClass);
		MenuController._main.CheckIfIsFavourite();
		MenuUIController._main.OpenPanelPreGame(characterClass, thumb.sprite);
		PanelHome._main.selectedCharacterButtonGO = gameObject;

		if (playSound)
		{
			AudioManager.PlaySound("Effects/Selection_1");
		}
	}

	public void InitializeAndCenterScrollCharacter(bool playSound)
	{
		InitializeCharacter(playSound);
		PanelHome._main.auto_scroll = true;
	}

	//Tap on the button
	public void OnClick()
	{
		InitializeAndCenterScrollCharacter(true);
	}
}
