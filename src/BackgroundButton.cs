using UnityEngine;

/// <summary>
/// A shop button for one background; a "BG_&lt;id&gt;" key means it is owned.
/// </summary>
public class BackgroundButton : MonoBehaviour
{
	public int id;
	public string title;
	public string description;
	public GameObject lockIcon;

	void Start()
	{
		Initialize();
	}

	public void Initialize()
	{
		lockIcon.SetActive(!PlayerPrefs.HasKey("BG_" + id));
	}

	public void OnClick()
	{
		PanelShop._main.SelectBackground(id, this);
	}
}
