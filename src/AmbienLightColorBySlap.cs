using System;
using UnityEngine;

/// <summary>
/// Sets the ambient sky colour to the colour of the side slapping on each slap, and eases it back
/// toward the neutral colour each frame, starting from black.
/// </summary>
public class AmbienLightColorBySlap : MonoBehaviour {

	public Color neutralSlapColour = new Color (0.5f, 0.5f, 0.5f, 1);
	public Color loveSlapColour = new Color (0.75f, 0.75f, 0.5f, 1);
	public Color hateSlapColour = new Color (1, 0.5f, 0.5f, 1);

	void Start ()
	{
		RenderSettings.ambientSkyColor = Color.black;
	}

	public void PulseSlapRandomColour ()
	{
		RenderSettings.ambientSkyColor = SlapController.weaponType == SlapController.WEAPON_TYPES.HATE ? hateSlapColour : loveSlapColour;
	}
	
	void Update () {

		// The rate is a random integer from 1 to 7 each frame, so the fade speed jitters.
		RenderSettings.ambientSkyColor = Color.LerpUnclamped (RenderSettings.ambientSkyColor, neutralSlapColour, Time.deltaTime * UnityEngine.Random.Range (1, 8));
	}
}
