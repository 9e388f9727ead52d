/*
 * Shows an integer read from PlayerPrefs under playerPrefsSource in a Text, moving the shown value
 * each frame toward the stored one. Start sets the starting value, which comes from the inspector
 * or, with startOnEnd, from the stored value itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_TextAutoIncreaseIntValue : MonoBehaviour 
{
    // Inspector Assigned
    public int start;
    public string playerPrefsSource;
    public bool startOnEnd;
    //
    private int end;
    private int currentValue;
    private Text textValue;

	void Start () 
    {
        textValue = gameObject.GetComponent<Text>();
        if(startOnEnd)
            start = PlayerPrefs.GetInt(playerPrefsSource, 0);         
        currentValue = start;
	}
	
	// Update is called once per frame
	void Update () 
    {
		if(textValue != null)
        {
            // The target is read again every frame, so later changes to the stored value are
            // followed as well.
            currentValue = Utils.CountNumberIncreaseValue(PlayerPrefs.GetInt(playerPrefsSource, 0), currentValue);
            textValue.text = Utils.GetIntFormated(currentValue);
        }
	}
}
