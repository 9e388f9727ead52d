using UnityEngine;

/// <summary>
/// PlayerPrefs shortcuts with the defaults the scripts expect (0 and empty), and the favourite
/// characters, one "FAV_" key per tag.
/// </summary>
public class PlayerPrefsManager
{
	public static int TryGetPlayerPrefabInt(string key)
	{
		return PlayerPrefs.GetInt(key, 0);
	}

	public static string TryGetPlayerPrefabString(string key)
	{
		return PlayerPrefs.GetString(key, string.Empty);
	}

	public static void SetPlayerPrefabInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static void IncrementPlayerPrefsValue(string key, int amount)
	{
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + amount);
	}

	public static bool CheckIfCharacterIsFavourite(string tag)
	{
		return PlayerPrefs.HasKey("FAV_" + tag);
	}

	public static void ToogleFavouriteCharacter(string tag)
	{
		if (CheckIfCharacterIsFavourite(tag))
		{
			PlayerPrefs.DeleteKey("FAV_" + tag);
		}
		else
		{
			PlayerPrefs.SetInt("FAV_" + tag, 1);
		}
		PlayerPrefs.Save();
	}
}
