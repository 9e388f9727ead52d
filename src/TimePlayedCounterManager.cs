/*
 * Keeps one object alive across scene loads that adds one minute to the total time played, in both
 * achievements and player prefs, every sixty seconds. Initialize only creates a GameObject
 * carrying the component; that object's Start registers it as _main and schedules the repeating
 * call.
 */
using UnityEngine;

public class TimePlayedCounterManager : MonoBehaviour 
{
    public static TimePlayedCounterManager _main;

    // Use this for initialization
    public static void Initialize()
    {
        if(_main == null)
        {
            GameObject goGameMngr = new GameObject();
            goGameMngr.name = "TimePlayedCounterManager";
            goGameMngr.AddComponent<TimePlayedCounterManager>();
        }        
    }

    void Start () 
    {
        if(_main == null)
        {
            DontDestroyOnLoad(this);
            _main = this;
            // The first call comes after 60 seconds, not at once. The method is looked up by its
            // name string, so renaming StatsAddMinutePlaying stops the counting.
            InvokeRepeating("StatsAddMinutePlaying", 60, 60); // 1 minute spend playing        
        }            
    }
    private void StatsAddMinutePlaying()
    {
        Debug.Log("Addding one minute to total minutes played...");
        AchievementsManager.IncrementAchievementValue("TOTAL_TIME_PLAYING", 1);
        PlayerPrefsManager.IncrementPlayerPrefsValue("TOTAL_TIME_PLAYING", 1);
    }
}
