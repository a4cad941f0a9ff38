/*
 * Keeps a list of handlers for each string id and calls those of the matching type when an event
 * with that id is raised.
 */
using System;
using System.Collections.Generic;

namespace GameCore
{
	/// <summary>
	/// Delivers events by id to the listeners added for that id.
	/// </summary>
	static class EventBus
	{
		static readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

		internal static void AddListener<T>(string id, Action<T> handler)
		{
			List<Delegate> list;
			if (!listeners.TryGetValue(id, out list))
				listeners[id] = list = new List<Delegate>();
			// The same handler may be added more than once and is then called once per addition;
			// RemoveListener takes out one copy.
			list.Add(handler);
		}

		internal static void RemoveListener<T>(string id, Action<T> handler)
		{
			List<Delegate> list;
			if (listeners.TryGetValue(id, out list))
				list.Remove(handler);
		}

		internal static void Raise<T>(string id, T data)
		{
			List<Delegate> list;
			if (!listeners.TryGetValue(id, out list))
				return;
			// Runs over a copy, so handlers may add or remove listeners during the call; handlers
			// added under this id with another type argument are skipped.
			foreach (Delegate d in list.ToArray())
			{
				Action<T> handler = d as Action<T>;
				if (handler != null)
					handler(data);
			}
		}
	}
}
