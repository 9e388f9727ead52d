using UnityEngine;

namespace TORVONO
{
	/// <summary>
	/// Analytics sessions and events. The analytics service can't be had here, so they are logged.
	/// </summary>
	public class AnalyticsManager
	{
		public static void InitializeAnalitycsSessions()
		{
			Debug.Log("Analytics session started");
		}

		public static void ReportEvent(string eventName)
		{
			Debug.Log("Analytics event: " + eventName);
		}
	}
}
