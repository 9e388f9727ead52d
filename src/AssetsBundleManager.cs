using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Downloads a character's bundle and thumbnail into local storage.
/// </summary>
public class AssetsBundleManager
{
	public static bool CheckIfExistsOnLocal(string tag)
	{
		return LocalStorage.FileExists(tag);
	}

	/// <summary>
	/// Saves the thumbnail and the bundle only when both arrive, then stores the version as
	/// "vc_&lt;tag&gt;". The downloading panel is hidden either way.
	/// </summary>
	public static IEnumerator DownloadBundle(string tag, int versionControl)
	{
		WWW wwwThumb = new WWW(AppConfig.url_bundles + tag + ".png");
		yield return wwwThumb;

		WWW www = new WWW(AppConfig.url_bundles + tag);
		yield return www;

		if (wwwThumb.error == null && www.error == null)
		{
			File.WriteAllBytes(LocalStorage.GetLocalPath() + tag + ".png", wwwThumb.bytes);
			File.WriteAllBytes(LocalStorage.GetLocalPath() + tag, www.bytes);
			PlayerPrefs.SetInt("vc_" + tag, versionControl);
			PlayerPrefs.Save();
			Debug.Log("Bundle downloaded: " + tag);
		}
		else
		{
			Debug.LogWarning("Error downloading bundle " + tag + ": " + (www.error ?? wwwThumb.error));
		}

		if (MenuUIController._main != null)
		{
			MenuUIController._main.Hide_Downloading();
			//The character's button in the grid shows its thumbnail at once
			foreach (MenuCharacterButton button in PanelHome._main.charactersButtons)
			{
				if (button.characterClass.tag == tag)
				{
					button.InitializeButton();
				}
			}
			//Refresh the pre-game panel: thumbnail and action buttons
			if (MenuController.characterIn != null)
			{
				MenuUIController._main.OpenPanelPreGame(MenuController.characterIn);
			}
		}
	}
}
