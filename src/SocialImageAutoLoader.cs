using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

/// <summary>
/// Shows a Facebook user's profile picture on the Image of this object.
/// </summary>
public class SocialImageAutoLoader : MonoBehaviour
{
	public void SetUserAndLoad(string facebookId)
	{
		if (string.IsNullOrEmpty(facebookId))
		{
			return;
		}
		FB.API("/" + facebookId + "/picture?type=square&width=256&height=256", HttpMethod.GET, OnPicture);
	}

	void OnPicture(IGraphResult result)
	{
		Image image = this != null ? GetComponent<Image>() : null;
		if (image != null && result.Texture != null)
		{
			image.sprite = Sprite.Create(result.Texture, new Rect(0, 0, result.Texture.width, result.Texture.height), new Vector2(0.5f, 0.5f));
		}
	}
}
