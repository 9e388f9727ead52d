using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Watches the touches for horizontal swipes.
/// </summary>
public class TouchGesture
{
	[Serializable]
	public class GestureSettings
	{
		/// <summary>
		/// Shortest horizontal move, in pixels, that counts as a swipe.
		/// </summary>
		public float minSwipeDistance = 200;
		/// <summary>
		/// Longest time, in seconds, a swipe may take.
		/// </summary>
		public float maxSwipeTime = 0.5f;
	}

	private GestureSettings settings;

	public TouchGesture(GestureSettings _settings)
	{
		settings = _settings;
	}

	/// <summary>
	/// A move past the distance within the time calls left or right when the finger lifts, or the
	/// held callback as soon as it is covered while the finger stays down. The start point then
	/// moves there, so rubbing back and forth swipes each way.
	/// </summary>
	public IEnumerator CheckHorizontalSwipes(Action<Touch> left, Action<Touch> right, Action<Touch> leftHeld, Action<Touch> rightHeld)
	{
		Dictionary<int, Vector2> startPoints = new Dictionary<int, Vector2>();
		Dictionary<int, float> startTimes = new Dictionary<int, float>();

		while (true)
		{
			foreach (Touch touch in Input.touches)
			{
				if (touch.phase == TouchPhase.Began)
				{
					startPoints[touch.fingerId] = touch.position;
					startTimes[touch.fingerId] = Time.time;
					continue;
				}

				if (!startPoints.ContainsKey(touch.fingerId))
				{
					continue;
				}

				Vector2 move = touch.position - startPoints[touch.fingerId];
				bool isSwipe = Mathf.Abs(move.x) >= settings.minSwipeDistance && Mathf.Abs(move.x) > Mathf.Abs(move.y)
					&& Time.time - startTimes[touch.fingerId] <= settings.maxSwipeTime;

				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					if (isSwipe)
					{
						if (move.x < 0) left(touch); else right(touch);
					}
					startPoints.Remove(touch.fingerId);
				}
				else if (isSwipe)
				{
					if (move.x < 0) leftHeld(touch); else rightHeld(touch);
					startPoints[touch.fingerId] = touch.position;
					startTimes[touch.fingerId] = Time.time;
				}
			}
			yield return null;
		}
	}
}
