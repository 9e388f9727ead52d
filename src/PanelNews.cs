/*
 * Fetches the newest news notice from the server and, when its id is higher than the one stored
 * under LAST_NOTIFICACION_ID, downloads the matching PNG, sets it on newsImage and activates this
 * object. Initialize sets the static _main and runs the request on WWWManager._main's coroutines.
 * The parsed notice is kept in the static lastServerNotification, which the image download reads
 * for its id. PropmNewNews goes through _main, so Initialize must have run first.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class PanelNews : MonoBehaviour {

	public static PanelNews _main;
	public GameObject panelNews;
	public static ServerNotification lastServerNotification;

	public Image newsImage;

	[Serializable]
	public class ServerNotification
	{
		public int id;
		public string text;
		public string image_url;
	}


	public void Initialize()
	{
		_main = this;

		Debug.Log("Initializing news panel...");
		// Without WWWManager._main no request is sent and no news is shown.
		if(WWWManager._main)
			WWWManager._main.StartCoroutine(GetServerLastNotification());
	}

	private void CheckForLastReceivedNotification()
	{
		if(lastServerNotification != null)
		{
			// The stored id defaults to 0, so any notice with a positive id counts as new. For
			// example, stored 4 and server 5 starts the download; server 5 again on a later run
			// does not.
			if(PlayerPrefs.GetInt("LAST_NOTIFICACION_ID", 0) < lastServerNotification.id)
				WWWManager._main.StartCoroutine(DownloadNewImage());
		}
	}

	IEnumerator GetServerLastNotification()
	{
		WWW www = new WWW(AppConfig.url_php + "query.php?query=get_last_new");
		
		yield return www;
		
		// check for errors
		if (www.error == null)
		{
			Debug.Log(www.text);
			//El servidor envía la respuesta con un OK adelante.
			if(www.text.Contains("OK"))
			{
				// Strips only the leading "OK" marker, so any "OK" inside the JSON text stays.
				string json = www.text.Remove(www.text.IndexOf("OK"), 2);
				lastServerNotification = new ServerNotification();
				JsonUtility.FromJsonOverwrite(json, lastServerNotification);

				CheckForLastReceivedNotification();
			}
		} 
		else 
		{
			Debug.LogWarning("Error getting last news: "+ www.error);
		}
	}

	IEnumerator DownloadNewImage()
	{
		string url = AppConfig.url_php + "news_images/"+ lastServerNotification.id +".png"; 

		WWW www = new WWW (url);
		
		yield return www;
		if (www.error == null && www.texture != null)
		{
			byte[] bytes = www.bytes;

			if(bytes.Length > 0)
			{
				// 512x768 is only the starting size, because LoadImage resizes the texture to the
				// PNG's own dimensions.
				Texture2D texture = new Texture2D(512, 768, TextureFormat.RGB24, false);
				texture.filterMode = FilterMode.Bilinear;
				texture.LoadImage(bytes);

				if(texture!=null)
				{
					Sprite mySprite2d = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

					newsImage.sprite = mySprite2d;

					// The id is saved only after the sprite is set, so a failed or empty download
					// keeps the old id and the image is fetched again on the next Initialize.
					PlayerPrefs.SetInt("LAST_NOTIFICACION_ID", lastServerNotification.id);

					this.gameObject.SetActive(true);
				}

			}
		}
	}
	
	public static void PropmNewNews()
	{
		_main.OpenPanelNews();
	}
	
	public void OpenPanelNews()
	{
		panelNews.SetActive(true);
		AudioManager.PlaySound("notification");
	}
	public void ClosePanelNews()
	{
		panelNews.SetActive(false);
	}
}
