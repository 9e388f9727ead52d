using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Snaps a horizontal ScrollRect to the nearest of its evenly spaced items.
/// </summary>
public class ScrollRectSnap : MonoBehaviour
{
	public ScrollRect scrollRect;
	private int numItems;

	public void Initialize()
	{
		numItems = scrollRect.content != null ? scrollRect.content.childCount : 0;
	}

	public void DragEnd()
	{
		if (numItems < 2)
		{
			return;
		}

		float step = 1f / (numItems - 1);
		scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(Mathf.Round(scrollRect.horizontalNormalizedPosition / step) * step);
	}
}
