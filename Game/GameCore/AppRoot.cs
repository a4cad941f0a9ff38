using UnityEngine;

namespace GameCore
{
	/// <summary>
	/// The application's root object, kept across scenes; made again if a scene change lost it.
	/// </summary>
	sealed class AppRoot : MonoBehaviour
	{
		static AppRoot current;

		internal static AppRoot Current
		{
			get
			{
				if (current == null)
				{
					GameObject root = new GameObject("AppRoot");
					DontDestroyOnLoad(root);
					current = root.AddComponent<AppRoot>();
				}
				return current;
			}
		}
	}
}
