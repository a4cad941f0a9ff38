using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
	/// <summary>
	/// Game events sent to the analytics service; the service itself is not part of the game, so the
	/// events are logged and kept for the session.
	/// </summary>
	sealed class Analytics : Singleton<Analytics>
	{
		internal readonly List<string> Events = new List<string>();

		internal void LogEvent(string eventName)
		{
			Events.Add(eventName);
			Debug.Log("Analytics: " + eventName);
		}
	}
}
