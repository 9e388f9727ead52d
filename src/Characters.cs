using UnityEngine;
using SimpleJSON;

/// <summary>
/// The characters the server lists, with their world slap totals.
/// </summary>
public class Characters
{
	[System.Serializable]
	public class Character
	{
		public int id;
		public string tag;
		public string name;
		public string phrase;
		public int category;
		public string sex;
		public string audio_pack;
		public int default_map;
		public int hate;
		public int love;
		public int trending_hate;
		public int trending_love;
		public int versionControl;
		public int rankingNumber;
	}

	public static Character[] _characters;

	/// <summary>
	/// Decodes a JSON array of characters; empty or unreadable text gives an empty list. The sum
	/// of their hates and loves is the world total, kept as "TOTAL_WORLD_SLAPS".
	/// </summary>
	public static void DecodeCharacters(string json)
	{
		JSONNode N = JSON.Parse(json);
		_characters = new Character[N.Count];
		AppConfig.TotalGlobalHateAndLove = 0;
		for (int i = 0; i < N.Count; i++)
		{
			_characters[i] = new Character();
			JsonUtility.FromJsonOverwrite(N[i].ToString(), _characters[i]);
			AppConfig.TotalGlobalHateAndLove += _characters[i].hate + _characters[i].love;
		}
		PlayerPrefs.SetInt("TOTAL_WORLD_SLAPS", AppConfig.TotalGlobalHateAndLove);
	}

	/// <summary>
	/// The selected character keeps the world totals seen in the match.
	/// </summary>
	public static void UpdateSelectedCharacter(int hates, int loves)
	{
		if (SlapController.characterIn == null)
		{
			return;
		}

		SlapController.characterIn.hate = hates;
		SlapController.characterIn.love = loves;

		if (_characters != null)
		{
			foreach (Character c in _characters)
			{
				if (c.id == SlapController.characterIn.id)
				{
					c.hate = hates;
					c.love = loves;
				}
			}
		}
	}
}
