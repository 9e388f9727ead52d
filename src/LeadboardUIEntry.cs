/*
 * Fills one leaderboard row from a decoded entry: name, formatted score, rank and platform icon,
 * then starts the profile picture load when a loader is assigned.
 */
using UnityEngine;
using System;
using UnityEngine.UI;



public class LeadboardUIEntry : MonoBehaviour
{
	public Text text_Name;
	public Text text_Score;
	public Text text_Rank;
	public SocialImageAutoLoader imageUserProfile;
	/// <summary>
	/// Not set by Initialize; the panel that builds the row assigns its sprite before calling it.
	/// </summary>
	public Image icon_Ranking;
	public Image icon_Os;

	public void Initialize(PanelLeadboard.LeadboardEntry entry, Sprite spriteOS)
	{
		text_Name.text = entry.facebook_name;
		// The score arrives as text. Convert.ToInt32 gives 0 for null and throws for non-numeric
		// text.
		text_Score.text = Utils.GetIntFormated (Convert.ToInt32 (entry.score));
		text_Rank.text = entry.ranking.ToString ();
		icon_Os.sprite = spriteOS;

		if (imageUserProfile != null) {
			imageUserProfile.SetUserAndLoad (entry.facebook_id);
		}
	}
}
