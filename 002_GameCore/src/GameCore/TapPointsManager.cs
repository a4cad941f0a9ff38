using System;
using UnityEngine;

namespace GameCore
{
	sealed class TapPointsManager : Singleton<TapPointsManager>
	{
		internal Action<int> CreditsObtained;

		internal void AskForCredits() { throw new System.NotImplementedException(); }
		internal void RetireScorePoint(int amount) { throw new System.NotImplementedException(); }
		internal void AddScorePoint() { throw new System.NotImplementedException(); }
	}
}
