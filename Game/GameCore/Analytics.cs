using UnityEngine;

namespace GameCore
{
	/// <summary>
	/// Game events sent to the analytics service; the service itself is not part of the game, so the
	/// events are logged.
	/// </summary>
	sealed class Analytics : Singleton<Analytics>
	{
		internal void LogEvent(string eventName)
		{
			Debug.Log("Analytics: " + eventName);
		}
	}
}
