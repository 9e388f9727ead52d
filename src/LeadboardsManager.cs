/*
 * Sends the local player's totals to the leaderboard endpoint and can ask it to drop guest
 * records. ReportAllLeadboards gathers six totals into a fixed-order array and runs Report as a
 * coroutine hosted on WWWManager._main. Report maps array positions to form fields, so both
 * methods must agree on that order. The player is identified by guest name unless linked to
 * Facebook. The Leadboards enum numbers the same six boards from 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;





public class LeadboardsManager
{
	public static void ReportAllLeadboards()
	{
		// Order is a contract with Report: index 0 coins (gold plus silver), 1 love, 2 hate, 3
		// gems, 4 knockouts, 5 trophies.
		int[] scores = new int[]{
			PlayerPrefsManager.TryGetPlayerPrefabInt ("TOTAL_LOVE_COINS") + PlayerPrefsManager.TryGetPlayerPrefabInt ("TOTAL_HATE_COINS"), // TOTAL COINS
			PlayerPrefsManager.TryGetPlayerPrefabInt ("TOTAL_LOVE_COINS"), // TOTAL_LOVE_COINS
			PlayerPrefsManager.TryGetPlayerPrefabInt ("TOTAL_HATE_COINS"), // TOTAL_HATE_COINS
			PlayerPrefsManager.TryGetPlayerPrefabInt ("TOTAL_GEMS"), // TOTAL_GEMS
			PlayerPrefsManager.TryGetPlayerPrefabInt ("TOTAL_KNOCKOUTS"), // TOTAL_KNOCKOUTS
			UserManager.GetUserTrophies() // MP_TROPHIES

		};
		// Coroutines need a MonoBehaviour host; this class has none of its own, so it borrows
		// WWWManager._main.
		WWWManager._main.StartCoroutine (Report (scores));
	}

	public static IEnumerator RemoveRecords()
	{
		if (UserManager.user == null) {
			yield break;
		}

		Debug.Log("LeadboardsManager: Removing records >> "+UserManager.user.guest_name);
		WWWForm form = new WWWForm ();
		form.AddField("query", "REMOVE_GUEST_RECORDS");
		form.AddField ("facebookId", UserManager.user.guest_name);

		WWW www = new WWW(AppConfig.url_php + "leadboard.php", form);
		yield return www;
		// Only a successful reply is logged; an error reply ends the coroutine with no retry.
		if (www.error == null) 
		{
			Debug.Log("LeadboardsManager Removing records Get: "+www.text);
		}
	}

	public static IEnumerator Report(int[] scores)
	{
		Debug.Log("LeadboardsManager: Reporting >> "+scores.toJson());

		WWWForm form = new WWWForm ();
		form.AddField ("query", "SUBMIT");

		// A guest's guest_name serves as both id and display name; a linked user sends the
		// Facebook id and first name.
		if (!UserManager.user.facebookLinked) {
			
			form.AddField ("facebookId", UserManager.user.guest_name);
			form.AddField ("facebookName", WWW.EscapeURL(UserManager.user.guest_name));
		} else {
			
			form.AddField ("facebookId", UserManager.user.facebookUser.id.ToString ());
			form.AddField ("facebookName", WWW.EscapeURL(UserManager.user.facebookUser.first_name));
		}
		form.AddField ("TOTAL_COINS", scores[0]);
		form.AddField ("TOTAL_LOVE", scores[1]);
		form.AddField ("TOTAL_HATE", scores[2]);
		form.AddField ("TOTAL_GEMS", scores[3]);
		form.AddField ("TOTAL_KNOCKOUTS", scores[4]);
		form.AddField ("MP_TROPHIES", scores[5]);
		// PanelLeadboard reads OS == 1 to pick the second platform icon, so Android maps to its
		// first icon.
		if (Application.platform == RuntimePlatform.Android)
			form.AddField ("OS", "0");
		else form.AddField ("OS", "1");

		WWW www = new WWW(AppConfig.url_php + "leadboard.php", form);
		yield return www;
		if (www.error == null) 
		{
			Debug.Log("LeadboardsManager Get: "+www.text);
		}
	}

	/// <summary>
	/// Values start at 1, so the panel subtracts 1 to index its icon array; the enum name itself is
	/// sent as LEADBOARD_KEY.
	/// </summary>
	public enum Leadboards
	{
		TOTAL_COINS = 1,
		TOTAL_LOVE,
		TOTAL_HATE,
		TOTAL_GEMS,
		TOTAL_KNOCKOUTS,
		MP_TROPHIES
	}
}
