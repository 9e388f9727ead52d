using UnityEngine;
using System.IO;

/// <summary>
/// Files kept in the app's data folder: cached server data, bundles, thumbnails and screenshots.
/// </summary>
public class LocalStorage
{
	/// <summary>
	/// Ends with a separator, so callers append the file name.
	/// </summary>
	public static string GetLocalPath()
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		return Application.persistentDataPath + "/";
	}

	public static void SaveLocalFile(string fileName, string text)
	{
		File.WriteAllText(GetLocalPath() + fileName, text);
	}

	/// <summary>
	/// A missing file reads as an empty string.
	/// </summary>
	public static string ReadLocalFile(string fileName)
	{
		if (!FileExists(fileName))
		{
			return string.Empty;
		}
		return File.ReadAllText(GetLocalPath() + fileName);
	}

	public static bool FileExists(string fileName)
	{
		return File.Exists(GetLocalPath() + fileName);
	}

	public static byte[] LoadImage(string fileName)
	{
		if (!FileExists(fileName))
		{
			return new byte[0];
		}
		return File.ReadAllBytes(GetLocalPath() + fileName);
	}
}
