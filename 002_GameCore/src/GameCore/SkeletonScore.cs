using UnityEngine;

namespace GameCore
{
	public class SkeletonScore : MonoBehaviour
	{
		public void ShowScore() { throw new System.NotImplementedException(); }
		public void HideScore() { throw new System.NotImplementedException(); }
		public void DisplayScore(bool show) { throw new System.NotImplementedException(); }
		public void ResetSkeletonScore() { throw new System.NotImplementedException(); }
		public float getNormalizedHitValue(int from, int to) { throw new System.NotImplementedException(); }
	}
}
