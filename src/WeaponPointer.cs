using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An image that follows the finger while it slaps and fades out once the finger lifts.
/// </summary>
public class WeaponPointer : MonoBehaviour
{
	public Image image;
	public float fadeSpeed = 4f;
	private bool isTouching;

	public void ActivatePointer()
	{
		isTouching = true;
		image.color = Color.white;
		gameObject.SetActive(true);
	}

	public void UpdatePointerPosition(Canvas canvas, Vector2 screenPosition)
	{
		transform.position = screenPosition;
	}

	public void UpdatePointer(Canvas canvas)
	{
		if (isTouching || !gameObject.activeSelf)
		{
			return;
		}

		Color c = image.color;
		c.a -= Time.deltaTime * fadeSpeed;
		image.color = c;

		if (c.a <= 0)
		{
			gameObject.SetActive(false);
		}
	}

	public void KillPointer()
	{
		isTouching = false;
	}
}
