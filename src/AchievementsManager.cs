/*
 * Tracks achievement progress in a static dictionary keyed by PlayerPref_ID. The dictionary is
 * seeded from the inspector-set achievements array, overlaid once with values from the local file
 * "achievements.sma", and raised from anywhere through the static IncrementAchievementValue.
 * InitializeAchievements copies each entry's value and level into its AchievementClass and levels
 * it up through CheckAchievement and CompleteLevel while the value meets the current target. It
 * then rebuilds one button per achievement under gridLayout and writes the dictionary back to the
 * file. Levels start at 1 and are capped at 6, the completed level.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;
using HTTP;
using P31RestKit;

using SimpleJSON;


public class AchievementsManager : MonoBehaviour
{

    /// <summary>
    /// Set by Initialize, which must run before CompleteLevel uses notificationIcon.
    /// </summary>
    public static AchievementsManager _main;

    /// <summary>
    /// Inspector definition plus runtime state; targetValue[level - 1] is the value needed to leave
    /// that level, so it needs at least five entries for levels 1 to 5.
    /// </summary>
    [System.Serializable]
    public class AchievementClass
    {
        public string description;
        public string PlayerPref_ID;
        public int[] targetValue;
        public bool completed;
        public bool isNewAchieved;
        public int currentValue;
        public int currentLevel;

        /// <summary>
        /// Same object as the dictionary entry, so a level raised by CompleteLevel lands in the
        /// data that SaveAchievementsOnLocal writes.
        /// </summary>
        public AchievementJSONClass achievementJson;
    }

    public GameObject notificationIcon;
    /// <summary>
    /// Levels gained during the current InitializeAchievements pass; it is reset at the start of
    /// that pass and decides whether notificationIcon is shown.
    /// </summary>
    private int newAchievements;

    public GameObject gridLayout;
    public Text text_NumAchievements;

    public AchievementClass[] achievements;

    /// <summary>
    /// Guards the static increment and save methods, so they do nothing until the dictionary has
    /// been seeded.
    /// </summary>
    public static bool isJsonInitialized = false;
    public static Dictionary<string, AchievementJSONClass> achievementsContent;


    /// <summary>
    /// Serialized with JsonUtility, so the public field names tag, level and value are the exact
    /// keys LoadAchievementsFromLocal reads back.
    /// </summary>
    [System.Serializable]
    public class AchievementJSONClass
    {
        public string tag;
        public int level;
        public int value;
    }

    public void Initialize()
    {
        _main = this;
        notificationIcon.SetActive(false);
    }

    public void InitializeLocalAchievements()
    {
        // Seeds only while the dictionary is null, so later calls keep the progress already
        // accumulated.
        if (achievementsContent == null)
        {
            achievementsContent = new Dictionary<string, AchievementJSONClass>();

            foreach (AchievementClass a in achievements)
            {
                AchievementJSONClass jc = new AchievementJSONClass();
                jc.tag = a.PlayerPref_ID;
                jc.level = 1;
                jc.value = 0;
                // Dictionary.Add throws on a duplicate key, so every PlayerPref_ID in the array
                // must be unique.
                achievementsContent.Add(a.PlayerPref_ID, jc);
            }

            isJsonInitialized = true;
        }
    }

    public void LoadAchievementsFromLocal()
    {
        // Expects a JSON array of objects with tag, level and value; tags that were not seeded are
        // skipped, so they drop out of the file on the next save.
        JSONNode parseNode = JSON.Parse(LocalStorage.ReadLocalFile("achievements.sma"));
        int total = parseNode.Count;
        for (int i = 0; i < total; i++)
        {
            string tag = (string)parseNode[i]["tag"];
            if (achievementsContent.ContainsKey(tag))
            {
                achievementsContent[tag].tag = tag;
                achievementsContent[tag].level = parseNode[i]["level"].AsInt;
                achievementsContent[tag].value = parseNode[i]["value"].AsInt;
            }
        }
    }

    public static void IncrementAchievementValue(string tag, int valueToAdd, bool autoSave = false)
    {
        // Increments made before seeding are dropped.
        if (!isJsonInitialized) return;

        // An unknown tag changes nothing, but autoSave still writes the file.
        if (achievementsContent.ContainsKey(tag))
        {
            achievementsContent[tag].value += valueToAdd;
        }

        if (autoSave)
        {
            SaveAchievementsOnLocal();
        }
    }

    public static void SaveAchievementsOnLocal()
    {
        if (!isJsonInitialized) return;

        // JsonUtility serializes single objects, so the array is assembled by hand; two entries
        // give "[{...},{...}]", and an empty dictionary gives "[]".
        string json = "[";

        int c = 0;
        foreach (KeyValuePair<string, AchievementJSONClass> entry in achievementsContent)
        {
            json += JsonUtility.ToJson(entry.Value);
            c++;
            // c counts the entries written so far, so a comma goes between entries and never after
            // the last.
            if (c < achievementsContent.Count)
                json += ",";
        }

        json += "]";

        LocalStorage.SaveLocalFile("achievements.sma", json);
    }

    /// <summary>
    /// Order matters: seed first, then apply saved progress (once, so increments made since the
    /// last save are kept), then rebuild the buttons, then save any levels gained while checking.
    /// </summary>
    public void InitializeAchievements()
    {
        // Records the state before seeding, which limits the file load to the call that first
        // builds the dictionary.
        bool seeded = isJsonInitialized;
        InitializeLocalAchievements();
        if (!seeded && LocalStorage.FileExists("achievements.sma"))
            LoadAchievementsFromLocal();

        newAchievements = 0;
        int totalCompleted = 0;

        // Destroy takes effect at the end of the frame, so childCount stays fixed and every index
        // stays valid during the loop.
        for (int I = 0; I <= gridLayout.transform.childCount - 1; I++)
        {
            Destroy(gridLayout.transform.GetChild(I).gameObject);
        }

        for (int i = 0; i < achievements.Length; i++)
        {
            string pref = achievements[i].PlayerPref_ID;

            AchievementClass a = achievements[i];
            AchievementJSONClass aJson = null;

            if (achievementsContent.ContainsKey(pref))
            {
                aJson = achievementsContent[pref];

                a.currentValue = aJson.value;
                a.currentLevel = aJson.level;
                a.achievementJson = aJson;
            }
            else
            {
                // Without a dictionary entry the achievement is neither checked nor given a
                // button, yet it still counts in the total on the label.
                a.completed = false;
                a.currentLevel = 1;
                continue;
            }

            CheckAchievement(i, a);
            // Example: with 10 achievements, of which 3 end at level 6, the label reads "3 / 10".
            if (a.currentLevel >= 6)
            {
                totalCompleted++;
            }
            GenerateAchievementButton(a);
        }

        if (newAchievements > 0)
        {
            notificationIcon.SetActive(true);
        }

        text_NumAchievements.text = totalCompleted + " / " + achievements.Length;

        // Persists any levels gained by CheckAchievement during this pass.
        SaveAchievementsOnLocal();
    }


    /// <summary>
    /// Recursive: each call stops at level 6, stops when the value is below the current target, or
    /// completes one level and checks again. Example: targetValue {5,10,20,50,100}, level 1, value
    /// 25: the targets 5, 10 and 20 are met, 50 is not, so the achievement ends at level 4 with
    /// three levels gained. The caller passes achievements[id], so both references point to the
    /// same object.
    /// </summary>
    public void CheckAchievement(int id, AchievementClass achievementClass)
    {
        AchievementClass a = achievements[id];

        
        // Also pulls a level above 6 read from the file back to 6 for display.
        if (a.currentLevel >= 6)
        {
            a.currentLevel = 6;
            achievements[id].completed = true;
            Debug.Log("Achievement " + a.description + " completed already.");
            return;
        }

        int level = a.currentLevel;

        // currentLevel must be between 1 and 5 here, because it indexes targetValue from 0.
        if (a.currentValue >= a.targetValue[level - 1])
        {
            achievementClass.isNewAchieved = true;
            CompleteLevel(id);
            CheckAchievement(id, achievementClass);
        }
        
    }

    /// <summary>
    /// Raises both the saved level and the displayed level, then clamps both to 0..6.
    /// </summary>
    private void CompleteLevel(int id)
    {
        achievements[id].achievementJson.level++;

        achievements[id].currentLevel++;
        
        newAchievements++;

        if (achievements[id].currentLevel >= 6)
        {
            // Writes the file in the middle of the pass; if ACHIEVEMENTS_COMPLETED was already
            // processed earlier in the loop, its shown value updates only on the next
            // InitializeAchievements.
            IncrementAchievementValue("ACHIEVEMENTS_COMPLETED", 1, true);
            achievements[id].completed = true;
        }

        achievements[id].achievementJson.level = Mathf.Clamp(achievements[id].achievementJson.level, 0, 6);
        achievements[id].currentLevel = Mathf.Clamp(achievements[id].currentLevel, 0, 6);
        AudioManager.PlaySound("Effects/Achievement");
        notificationIcon.SetActive(true);
    }

    public void GenerateAchievementButton(AchievementClass achievement)
    {
        GameObject _go = Instantiate(Resources.Load<GameObject>("UI/UI_Achievements/Button_Achievement"));
        // SetParent keeps the world transform by default, so the scale is reset to 1 afterwards.
        _go.transform.SetParent(gridLayout.transform);

        _go.transform.localScale = new Vector3(1, 1, 1);

        AchievementButton _achievementButton = _go.GetComponent<AchievementButton>();

        if (_achievementButton != null)
        {
            _achievementButton.InitializeButton(achievement);
        }
    }
}
