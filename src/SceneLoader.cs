using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;


/// <summary>
/// LoadScene stores the target in a static field so it survives the switch to "Loading". This scene
/// then shows a phrase and loads the target after 2.5 s.
/// </summary>
public class SceneLoader : MonoBehaviour {

	#region "// SCENE CONTROLLER "

	/// <summary>
	/// The scene to load name.
	/// </summary>
	public static string sceneToLoadName = "Menu";

	public Text textPhrase;

	int lastPhrase;
	// Use this for initialization
	void Start () {
		StartCoroutine ("LoadNewScene");
		GetRandomPhrase ();
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToPortrait = true;
		Screen.autorotateToPortraitUpsideDown = true;
		// Para que el juego siempre se muestre en vertical:
		if(Screen.orientation != ScreenOrientation.PortraitUpsideDown)
		{
			Screen.orientation = ScreenOrientation.Portrait;
		}		
	}

	void GetRandomPhrase ()
	{
		
		//PICK A RANDOM PHRASE
		if (AppConfig.randomPhrases != null && AppConfig.randomPhrases.Length > 0) {

			int phr = Random.Range (0, AppConfig.randomPhrases.Length);

			// Re-rolls when the pick repeats the last phrase. This only happens with more than one
			// phrase, since a single phrase would always repeat. lastPhrase starts at 0 for each
			// instance.
			if (phr == lastPhrase && AppConfig.randomPhrases.Length > 1) {
				GetRandomPhrase ();
				return;
			}

			lastPhrase = phr;
			// Phrases keep their JSON escapes as literal text: "\\n" becomes a blank line and
			// "\\r" is dropped.
			string newPhr = AppConfig.randomPhrases [phr].Replace ("\\n", "\n\n");
			textPhrase.text = newPhr.Replace ("\\r", string.Empty);
		} else {
			//EMPTY
			textPhrase.text = "...";
		}
	}

	IEnumerator LoadNewScene()
	{
		//LIMPIA MEMORIA

		System.GC.Collect ();
		Resources.UnloadUnusedAssets ();

		yield return new WaitForSeconds (2.5f);
		SceneManager.LoadScene (sceneToLoadName);
	}

	/// <summary>
	/// LLAMA
	/// </summary>
	/// <param name="sceneName">Scene name.</param>
	public static void LoadScene(string sceneName)
	{
		
		sceneToLoadName = sceneName;
		SceneManager.LoadScene ("Loading");

	}

	#endregion
}
