/*
 * Runs the pre-match choice between a hate and a love weapon, writing the pick to
 * OnlineGameController.selectedWeaponType and growing the chosen button toward 1.2 scale in
 * Update. The two icons come from the weapons last stored in PlayerPrefs. A once-per-second
 * countdown starts at 7; when it runs out, the client disconnects, returns to the arenas panel and
 * shows the online error panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PanelPreGameSelectWeapon : MonoBehaviour {

	public Image controllerHate;
	public Image controllerLove;
	
	public Image imageHate;
	public Image imageLove;
	
	private Transform selectedWeapon;

	public Text countDownText;

	int counter=0;

	// Use this for initialization
	void Start () {
		counter = 7;
		// Hate is the default pick each time the screen starts.
		SelectHate();
		InvokeRepeating("CountDown", 1.0f, 1.0f);

		imageHate.sprite = GetWeaponImage(PlayerPrefs.GetString("LAST_WEAPON_HATE", "Hate_Slap"));
		imageLove.sprite = GetWeaponImage(PlayerPrefs.GetString("LAST_WEAPON_LOVE", "Love_ThumbUp"));
		
	}

	private Sprite GetWeaponImage(string weaponName)
	{
		// Creates a full weapon instance only to read its sprite, then destroys it.
		GameObject go = Instantiate(Resources.Load("Weapons/"+weaponName)) as GameObject;
		WeaponClass weaponClass = go.GetComponent<WeaponClass>();
		Destroy(go);

		// Destroy takes effect at the end of the frame, so the component can still be read here.
		return weaponClass.imagePointer;
	}

	void CountDown()
	{
		countDownText.text = counter.ToString();
		
		// Trace: the screen shows 7 at one second and 0 at eight seconds. At nine seconds it shows
		// -1 and counter drops to -2, which triggers the disconnect.
		counter--;
		
		if(counter<-1)	//Auto-Disconnect
		{
			PhotonServerController.DisconnectFromServer();
			
			MenuUIController._main.Open_PanelArenas();
			
			MenuUIController._main.panel_OnlineError.SetActive(true);
			
			counter = 7;
			CancelInvoke("CountDown");
		}
	}
	
	public void SelectHate()
	{
		controllerHate.color = new Color(1,1,1,1);
		controllerLove.color = new Color(1,1,1,0.6f);
		selectedWeapon = controllerHate.transform;
		OnlineGameController.selectedWeaponType = SlapController.WEAPON_TYPES.HATE;
	}
	
	public void SelectLove()
	{
		controllerLove.color = new Color(1,1,1,1);
		controllerHate.color = new Color(1,1,1,0.6f);
		selectedWeapon = controllerLove.transform;
		OnlineGameController.selectedWeaponType = SlapController.WEAPON_TYPES.LOVE;
	}
	
	void Update()
	{
		if(selectedWeapon == controllerHate.transform)
		{
			// A factor of deltaTime*4 closes about 6.7% of the remaining scale gap per frame at 60
			// fps.
			controllerHate.transform.localScale = Vector3.Lerp(controllerHate.transform.localScale, new Vector3(1.2f,1.2f,1.2f), Time.deltaTime*4);
			controllerLove.transform.localScale = Vector3.Lerp(controllerLove.transform.localScale, new Vector3(1f,1f,1f), Time.deltaTime*4);
		}
		else
		{
			controllerLove.transform.localScale = Vector3.Lerp(controllerLove.transform.localScale, new Vector3(1.2f,1.2f,1.2f), Time.deltaTime*4);
			controllerHate.transform.localScale = Vector3.Lerp(controllerHate.transform.localScale, new Vector3(1f,1f,1f), Time.deltaTime*4);
		}
	}
}
