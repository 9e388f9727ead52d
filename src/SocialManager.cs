using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using SimpleJSON;

/// <summary>
/// Facebook sign-in, friends, invites and sign-out. A sign-in links the account on the server and
/// moves the guest's leaderboard records to the Facebook id.
/// </summary>
public class SocialManager : MonoBehaviour
{
	[System.Serializable]
	public class FacebookFriend
	{
		public string id;
		public string name;
	}

	public static List<FacebookFriend> facebookFriends = new List<FacebookFriend>();
	public static bool friendsCollected = false;

	public static void InitializeSocial()
	{
		if (!FB.IsInitialized)
		{
			FB.Init();
		}
	}

	public void LoginOnFacebook()
	{
		FB.LogInWithReadPermissions(new List<string>() { "public_profile", "user_friends" }, OnLogin);
	}

	public void LogInForLeadboards()
	{
		LoginOnFacebook();
	}

	void OnLogin(ILoginResult result)
	{
		if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
		{
			Debug.Log("Facebook login cancelled");
			return;
		}
		FB.API("/me?fields=id,first_name", HttpMethod.GET, OnMe);
	}

	static void OnMe(IGraphResult result)
	{
		if (!string.IsNullOrEmpty(result.Error) || UserManager.user == null)
		{
			Debug.LogWarning("Facebook /me: " + result.Error);
			return;
		}

		bool wasLinked = UserManager.user.facebookLinked;
		UserManager.SetFacebookUser(result.RawResult);
		WWWManager._main.StartCoroutine(LinkAccount(wasLinked));
	}

	/// <summary>
	/// Logs in again with the Facebook id so the server links the account; a guest's records are
	/// removed and reported again under the Facebook id.
	/// </summary>
	static IEnumerator LinkAccount(bool wasLinked)
	{
		yield return UserManager.LogIn();

		FB.API("/" + UserManager.user.facebookUser.id + "/picture?type=square&width=256&height=256", HttpMethod.GET, UserManager.FbGetPicture);

		if (!wasLinked)
		{
			yield return LeadboardsManager.RemoveRecords();
			LeadboardsManager.ReportAllLeadboards();
		}

		if (PanelLeadboard._main != null && PanelLeadboard._main.gameObject.activeInHierarchy)
		{
			PanelLeadboard._main.Initialize();
		}
	}

	public static void GetMyFriends()
	{
		FB.API("/me/friends", HttpMethod.GET, OnFriends);
	}

	static void OnFriends(IGraphResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
			Debug.LogWarning("Facebook friends: " + result.Error);
			return;
		}

		JSONNode data = JSON.Parse(result.RawResult)["data"];
		facebookFriends = new List<FacebookFriend>();
		for (int i = 0; i < data.Count; i++)
		{
			FacebookFriend friend = new FacebookFriend();
			friend.id = data[i]["id"];
			friend.name = data[i]["name"];
			facebookFriends.Add(friend);
		}
		friendsCollected = true;

		if (PanelLeadboard._main != null)
		{
			PanelLeadboard._main.SearchFromFacebookFriends();
		}
	}

	//Leadboard logout button
	public void LogoutFromFacebook()
	{
		FB.LogOut();
		UserManager.LogoutUserFromFacebook();
		facebookFriends = new List<FacebookFriend>();
		friendsCollected = false;

		if (PanelLeadboard._main != null)
		{
			PanelLeadboard._main.Initialize();
		}
	}

	//Invite panel and settings button
	public void InviteFriends()
	{
		FB.AppRequest("Come and slap with me in " + AppConfig.app_name + "!", null, null, null, null, "", AppConfig.app_name, OnInvite);
	}

	/// <summary>
	/// An invite sent gives 5 gems once, as the free gems panel does.
	/// </summary>
	void OnInvite(IAppRequestResult result)
	{
		if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
		{
			return;
		}

		if (!PlayerPrefs.HasKey("RewardInvite"))
		{
			UserManager.AddCurrency(5, UserManager.Currencies.Hard, true);
			PlayerPrefs.SetInt("RewardInvite", 1);
			PlayerPrefs.Save();
			AudioManager.PlaySound("Effects/gems");
		}

		if (MenuController._main != null && MenuController._main.panelFreeGemsInviteFBFriends != null)
		{
			MenuController._main.panelFreeGemsInviteFBFriends.SetActive(false);
		}
	}
}
