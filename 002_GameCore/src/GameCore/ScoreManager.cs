namespace GameCore
{
	sealed class ScoreManager
	{
		internal void Reset() { throw new System.NotImplementedException(); }
		internal float ScorePercentage() { throw new System.NotImplementedException(); }
	}
}
