using System;

namespace GameCore
{
	/// <summary>
	/// Makes sure a service exists and runs its start-up callback once.
	/// </summary>
	static class Initializer
	{
		static readonly System.Collections.Generic.HashSet<object> initialized = new System.Collections.Generic.HashSet<object>();

		internal static void Ensure<T>(T instance, Action<T> onReady) where T : class
		{
			if (instance == null || !initialized.Add(instance))
				return;
			if (onReady != null)
				onReady(instance);
		}
	}
}
