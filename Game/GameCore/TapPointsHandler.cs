using UnityEngine;

namespace GameCore
{
	/// <summary>Receives the messages TrialpayIntegration sends to its handler, for TapPointsManager.</summary>
	sealed class TapPointsHandler : MonoBehaviour
	{
		void TrialpayConnectSuccess(string unused)
		{
			Debug.Log("TapPointsHandler: offer wall connected");
		}

		// No credits then: the store pages keep the coin purchase locked.
		void TrialpayConnectFail(string unused)
		{
			Debug.Log("TapPointsHandler: offer wall not reachable");
		}

		void TapPointsLoaded(string balance)
		{
			Singleton<TapPointsManager>.Instance.OnPointsReceived(balance);
		}

		void TapPointsAwarded(string balance)
		{
			Singleton<TapPointsManager>.Instance.OnPointsReceived(balance);
		}
	}
}
