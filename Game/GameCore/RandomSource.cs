namespace GameCore
{
	static class RandomSource
	{
		/// <summary>A whole number from min to max, both included.</summary>
		internal static int Range(int min, int max)
		{
			return UnityEngine.Random.Range(min, max + 1);
		}
	}
}
