/*
 * Runs the character-selection home screen: it fills a horizontal scroll grid with character
 * buttons, one filter (all, new, loved, hated, favourites) at a time, and keeps the button nearest
 * the centre selected. Initialize decides between the first-time tutorial and the normal menu,
 * then restores the last filter after a short Invoke delay. Each GetCharacters_ method marks its
 * filter button and title, sets searchMode and calls FillGrid, which sorts Characters._characters
 * and instantiates a button prefab per character. LateUpdate eases the scroll toward the selected
 * button, measures per-frame scroll speed and picks the closest button once the user has touched
 * the screen.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class PanelHome : MonoBehaviour {

	/// <summary>
	/// Enum order is not the numeric code stored in lastCategorySelected; see LoadLastCategory for
	/// that mapping.
	/// </summary>
	public enum SearchModes
	{
		ALL,
		HATED,
		LOVED,
		FAVOURITES,
		NEW
	}

	/// <summary>
	/// Static handle used by SetRemoveSkeletonTutorial; it is set only in Initialize, so that
	/// static call needs Initialize to have run first.
	/// </summary>
	public static PanelHome _main = null;
	/// <summary>
	/// Replaced with a new list on every FillGrid; GetClosestButton scans only this list, not the
	/// grid's children.
	/// </summary>
	public List<MenuCharacterButton> charactersButtons;

	public SearchModes searchMode = SearchModes.ALL;

	public ScrollRect scrollRect;

	public GridLayoutGroup gridLayout;

	public MenuTutorial menuTutorial;

	public Text text_filterName;
	public string[] filterNames;
   	



	public Image[] filterButtons;
	public Sprite buttonFilterOn;
	public Sprite buttonFilterOff;

	public GameObject imageRankingNumber;

	public GameObject panelPreGame;
	public GameObject panelFirstTime;

	public static bool isFirstTime = false;
	public static bool isReadyForRemoveSkeletonTutorial = false;
	/// <summary>
	/// Static, so the chosen filter survives a reload of this panel within the session but is not
	/// written to PlayerPrefs; the default 0 falls through to ALL.
	/// </summary>
	public static int lastCategorySelected;

   	/// <summary>
   	/// Cleared in Update whenever the pointer is held down; while true, LateUpdate pulls the scroll
   	/// toward selectedCharacterButtonGO.
   	/// </summary>
   	public bool auto_scroll;
	public GameObject selectedCharacterButtonGO;
	/// <summary>
	/// Seeded in Initialize so the first LateUpdate speed is measured from the real start position
	/// rather than from zero.
	/// </summary>
	private Vector3 scrollLastPosition;
	/// <summary>
	/// Horizontal distance moved in the last frame, in screen units per frame, not per second.
	/// </summary>
	public float scrollSpeed;
	public Transform scrollCenterPoint;


	void Start () 
	{
		Initialize();
	}

	/// <summary>
	/// First-time detection relies only on whether the "MenuTutorial" PlayerPrefs key exists.
	/// </summary>
	public void Initialize()
	{
		_main = this;

		isReadyForRemoveSkeletonTutorial = false;

		//FIRST TIME
		if (!PlayerPrefs.HasKey("MenuTutorial"))
		{
			panelPreGame.SetActive(false);
			panelFirstTime.SetActive(true);

			isFirstTime = true;
			menuTutorial.InitializeTutorial();

			// The first-time path waits 1.5 s instead of 0.5 s before building the grid.
			Invoke("LoadLastCategory",1.5f);
		}
		else	
		{
			isFirstTime = false;
			panelFirstTime.SetActive(false);
			menuTutorial.DestroyTutorial();

			Invoke("LoadLastCategory",0.5f);
		}

		scrollLastPosition = scrollRect.transform.position;
	}

	/// <summary>
	/// Codes: 1 NEW, 2 LOVED, 3 ALL, 4 HATED, 5 FAVOURITES; anything else, including 0, shows ALL.
	/// </summary>
	void LoadLastCategory()
	{
		if (lastCategorySelected == 1)
		{
			GetCharacters_New();
		}
		else if (lastCategorySelected == 2){
			GetCharacters_Loved();
		}
		else if (lastCategorySelected == 3){
			GetCharacters_All();
		}
		else if (lastCategorySelected == 4){
			GetCharacters_Hated();
		}
		else if (lastCategorySelected == 5){
			GetCharacters_Favourites();
		}
		else
		{
			GetCharacters_All();
		}
	}

	public static void SetRemoveSkeletonTutorial()
	{
		// Runs on the instance, so the one-second delay stops if that component is disabled or
		// destroyed first.
		_main.Invoke("SetRemoveSkeletonTutorialInvoke", 1);
	}
	void SetRemoveSkeletonTutorialInvoke()
	{
		isReadyForRemoveSkeletonTutorial = true;
	}



	void ResetFilterButtons()
	{
		foreach (Image img in filterButtons)
		{
			img.sprite = buttonFilterOff;
		}
	}

	/// <summary>
	/// Each filter method uses a fixed index into filterButtons and filterNames (0 All, 1 Loved, 2
	/// Hated, 3 Favourites, 4 New); only Hated and Loved show the ranking number image.
	/// </summary>
	public void GetCharacters_All()
	{
		ResetFilterButtons();
		filterButtons[0].sprite = buttonFilterOn;
		text_filterName.text = filterNames[0];

		searchMode = SearchModes.ALL;
		FillGrid();
		lastCategorySelected = 3;

		imageRankingNumber.SetActive(false);
	}

	
	public void GetCharacters_Favourites()
	{
		ResetFilterButtons();
		filterButtons[3].sprite = buttonFilterOn;
		text_filterName.text = filterNames[3];

		searchMode = SearchModes.FAVOURITES;
		FillGrid();
		lastCategorySelected = 5;

		imageRankingNumber.SetActive(false);
	}

	public void GetCharacters_Hated()
	{
		ResetFilterButtons();
		filterButtons[2].sprite = buttonFilterOn;
		text_filterName.text = filterNames[2];
		
		searchMode = SearchModes.HATED;
		FillGrid();
		lastCategorySelected = 4;

		imageRankingNumber.SetActive(true);
	}

	public void GetCharacters_Loved()
	{
		ResetFilterButtons();
		filterButtons[1].sprite = buttonFilterOn;
		text_filterName.text = filterNames[1];

		searchMode = SearchModes.LOVED;
		FillGrid();
		lastCategorySelected = 2;

		imageRankingNumber.SetActive(true);
	}

	public void GetCharacters_New()
	{
		ResetFilterButtons();
		filterButtons[4].sprite = buttonFilterOn;
		text_filterName.text = filterNames[4];

		searchMode = SearchModes.NEW;
		FillGrid();
		lastCategorySelected = 1;

		imageRankingNumber.SetActive(false);
	}

	/// <summary>
	/// The grid is rebuilt from scratch; old slots are destroyed first, so any change to search
	/// mode needs another call here.
	/// </summary>
	private void FillGrid()
	{
		bool firstButtonFounded = false;

		// With a saved LAST_CHARACTER the default first-button selection is skipped, so only the
		// button whose tag matches that saved value is selected; if none matches, none is
		// selected.
		if (PlayerPrefs.HasKey("LAST_CHARACTER"))
		{
			firstButtonFounded = true;
		}

		RemoveSlots();

		if (Characters._characters == null || Characters._characters.Length == 0)
		{
			Debug.LogWarning("NO CHARACTERS CLASS ARRAY OR EMPTY!");
			return;
		}

		Characters.Character[] tmpArray;

		// ALL sorts by category ascending; HATED, LOVED and NEW sort descending by trend counter
		// or id, so the highest value gets rank 1.
		if (searchMode == SearchModes.ALL)
		{
			tmpArray = Characters._characters.OrderBy(c => c.category).ToArray();
		}
		else if (searchMode == SearchModes.HATED)
		{
			tmpArray = Characters._characters.OrderByDescending(c => c.trending_hate).ToArray();
		}
		else if (searchMode == SearchModes.LOVED)
		{
			tmpArray = Characters._characters.OrderByDescending(c => c.trending_love).ToArray();
		}
		else if (searchMode == SearchModes.NEW)
		{
			tmpArray = Characters._characters.OrderByDescending(c => c.id).ToArray();
		}
		else
		{
			// FAVOURITES keeps the array's own order and is filtered inside the loop instead.
			tmpArray = Characters._characters;
		}

		if (charactersButtons != null)
		{
			charactersButtons.Clear();
		}

		charactersButtons = new List<MenuCharacterButton>();

		// Counts only buttons actually created, so ranks stay contiguous after skipped favourites
		// or null entries.
		int rankingCounter = 1;

		MenuCharacterButton lastButtonSelected = null;

		int validCounter = 0;


		foreach (Characters.Character character in tmpArray)
		{
			if (searchMode == SearchModes.FAVOURITES)
			{
				if (!PlayerPrefsManager.CheckIfCharacterIsFavourite(character.tag))
				{
					continue; //solo agregar personajes marcados como favoritos
				}
			}

			if (character != null)
			{
				validCounter++;

				GameObject tmp = GameObject.Instantiate(Resources.Load<GameObject>("UI/UI_SelectCharacter/ButtonMenuCharacter"));
				tmp.transform.SetParent(gridLayout.transform);
				tmp.transform.localScale = new Vector3(1,1,1);

				//Initialize
				MenuCharacterButton tmpCharacterButton = tmp.GetComponent<MenuCharacterButton>();
				if (tmpCharacterButton != null)
				{
					//Asignar a la lista
					charactersButtons.Add(tmpCharacterButton);

					//Asignar Datos
					tmpCharacterButton.characterClass = character;
					tmpCharacterButton.characterClass.rankingNumber = rankingCounter;

					rankingCounter++;

					tmpCharacterButton.InitializeButton();

					//Mostrar el mono que tenia en mente
					if(tmpCharacterButton.characterClass.tag == PlayerPrefs.GetString("LAST_CHARACTER")){
						
						// Remembered so the scroll can be shifted to it after every button exists.
						lastButtonSelected = tmpCharacterButton;
						tmpCharacterButton.InitializeAndCenterScrollCharacter(false);
						firstButtonFounded = true;
						// Removed once matched so the saved character is restored only on the
						// first fill after it was stored.
						PlayerPrefs.DeleteKey("LAST_CHARACTER");

					}
					//IF not found close to player, select first button character
					if(!firstButtonFounded)
					{
						// Only the first created button gets this, because the flag is set
						// immediately after.
						tmpCharacterButton.InitializeCharacter(false);
						firstButtonFounded= true;
					}
				}
				else //Se genero el Slot pero no el personaje. Destruirlo
				{
					Destroy(tmp);
				}
			}
		}

		if(lastButtonSelected != null)
		{

			// Shifts the scroll left by the button's local x plus three quarters of the screen;
			// Screen.width/4*3 uses integer division, e.g. width 1080 gives 270*3 = 810.
			scrollRect.transform.position -= new Vector3(lastButtonSelected.transform.localPosition.x + Screen.width/4*3,0,0);
			lastButtonSelected.InitializeAndCenterScrollCharacter(false);
		}

		// The short delay lets the layout settle before the normalized position is reset.
		Invoke("RestartSlideRectPosition",0.02f);

		// If the favourites filter yielded nothing, the grid falls back to showing every
		// character.
		if (validCounter == 0)
		{
			GetCharacters_All();
		}
	}

	void RestartSlideRectPosition()
	{
		if (scrollRect != null)
		{
			// Slightly below zero, so the content starts just past its left edge.
			scrollRect.normalizedPosition = new Vector2(-0.1f,0);
		}
	}

	public void RemoveSlots()
	{
		// Destroy is deferred to the end of the frame, so childCount does not shrink during this
		// loop.
		for (int slotCounter = 0;slotCounter<=gridLayout.transform.childCount-1;slotCounter++)
		{
			Destroy(gridLayout.transform.GetChild(slotCounter).gameObject);
		}
	}

	public void ResetSlotsButtons()
	{
		for (int slotCounter = 0;slotCounter<=gridLayout.transform.childCount-1;slotCounter++)
		{
			// Expects every slot to have a child named "Thumb" with an Image; it is tinted light
			// grey (0.8).
			gridLayout.transform.GetChild(slotCounter).transform.Find("Thumb").GetComponent<Image>().color = new Color(0.8f,0.8f,0.8f);
		}
	}


	void Update () 
	{
		// The first-time panel closes on the first click after the one-second delay started by
		// SetRemoveSkeletonTutorial.
		if (isReadyForRemoveSkeletonTutorial && Input.GetMouseButtonDown(0))
		{
			if (panelFirstTime.activeSelf)
			{
				panelPreGame.SetActive(true);
				panelFirstTime.SetActive(false);
				isReadyForRemoveSkeletonTutorial = false;
			}
		}

		//Cuando toca la pantalla deshabilitar el centrado automatico del scroll view
		if (Input.GetMouseButton(0))
		{
			auto_scroll = false;
		}
	}

	void LateUpdate () 
	{
		//Movimiento automatico del ScrollRect al Centro
		if(auto_scroll && selectedCharacterButtonGO != null)
		{
			// Proportional easing: width 1080 and the button at x 740 give centerPos -200, so at
			// 60 fps the scroll moves about -200*8/60 ≈ -26.7 this frame.
			float centerPos = Screen.width/2 - selectedCharacterButtonGO.transform.position.x;
			scrollRect.transform.position += new Vector3(centerPos *8 * Time.deltaTime, 0, 0);
		}

		//Calcular la velocidad del movimiento del scrollrect
		scrollSpeed = Mathf.Abs(scrollRect.transform.position.x - scrollLastPosition.x);

		//Mantener actualizada la ultima posicion
		scrollLastPosition = scrollRect.transform.position;

		//Buscar el boton mas cerca del centro al terminar el auto scroll
		if(!auto_scroll && selectedCharacterButtonGO != null)
		{
			// Runs every frame once auto-scroll is off, so the nearest button is reselected
			// continuously.
			MenuCharacterButton closest = GetClosestButton();
			if (closest != null)
			{
				//Si el scroll se mueve rapido, entonces mostrar etiquetas y power up en el boton mas cercano
				if (scrollSpeed > 10)
				{
					// Above 10 units per frame the button is only shown; once slower it is also
					// centered.
					closest.InitializeCharacter(false);
				}
				else
				{
					closest.InitializeAndCenterScrollCharacter(true);
				}
			}
		}
	}


	/// <summary>
	/// Also writes each button's screenPosX as a side effect; ties keep the earlier button, and an
	/// empty or null list returns null.
	/// </summary>
	public MenuCharacterButton GetClosestButton()
	{
		MenuCharacterButton closest = null;
		float distance = float.PositiveInfinity;
		if (charactersButtons != null)
			foreach (MenuCharacterButton sb in charactersButtons)
			{
				float screenPosX = scrollCenterPoint.position.x - sb.gameObject.transform.position.x;
				sb.screenPosX = screenPosX;
				float distanceFromCenter = Mathf.Abs(screenPosX);
				if (distanceFromCenter < distance)
				{
					closest = sb;
					distance = distanceFromCenter;
				}
			}


		return closest;
	}
	
}
