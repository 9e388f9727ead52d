/*
 * Shows a tutorial panel by panel, once. It is skipped in online mode or when playerPrefKey is
 * already stored; finishing or skipping stores that key and destroys the object.
 */
using UnityEngine;

public class MenuTutorial : MonoBehaviour 
{

	public int numSteps = 6;
	public string playerPrefKey = "MenuTutorial";

	private int currentStep = 0;

	public GameObject[] tutorialStepsPanels;

	public bool hasOptionToSkip = false;
	private bool isOnOptionToChoose = false;

	public bool isMainMenuTutorial = false;

	public void InitializeTutorial()
	{
		if (SlapController.gameMode == SlapController.GameModes.Online || PlayerPrefs.HasKey(playerPrefKey))
		{
			DestroyTutorial ();
		}
		else
		{
			// With a skip option, clicks are ignored until ConfirmContinueButton advances past the
			// choice.
			if(hasOptionToSkip)
			{
				isOnOptionToChoose = true;
			}

			this.gameObject.SetActive (true);
			OpenCurrentStep ();
		}
	}

	public void ConfirmContinueButton()
	{
		isOnOptionToChoose = false;
		currentStep ++;
		OpenCurrentStep ();
	}

	private void HideAllSteps()
	{
		foreach (GameObject panel in tutorialStepsPanels)
		{
			panel.SetActive(false);
		}
	}

	private void OpenCurrentStep()
	{
		HideAllSteps ();
		tutorialStepsPanels [currentStep].SetActive (true);
		AudioManager.PlaySound("Effects/Selection_1");
	}
	

	void Update()
	{
		if (isOnOptionToChoose)
		{
			return; //important!
		}

		// Each click advances one step. For example, with numSteps 6, panels 0 to 5 show in turn
		// and the sixth click destroys the tutorial.
		if (Input.GetMouseButtonDown (0)) 
		{
			currentStep ++;

			if(currentStep<numSteps )
			{
				OpenCurrentStep();
			}
			else
			{
				DestroyTutorial();
			}
		}
	}


	public void SkipTutorial()
	{
		//Set all tutorials as completed
		PlayerPrefs.SetInt ("MenuTutorial",1);
		PlayerPrefs.SetInt ("InGameTutorial",1);
		PlayerPrefs.SetInt ("ShopTutorial",1);

		DestroyTutorial ();
	}


	public void DestroyTutorial()
	{
		if (isMainMenuTutorial)
		{
			PanelHome.SetRemoveSkeletonTutorial();
		}

		PlayerPrefs.SetInt (playerPrefKey, 1);
		if(this.gameObject!=null) Destroy(this.gameObject);
	}

}
