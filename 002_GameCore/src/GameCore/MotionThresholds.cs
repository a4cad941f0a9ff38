namespace GameCore
{
	public sealed class MotionThresholds
	{
		private float _lowThreshold;

		private float _highThreshold;

		private float _scale = 1f;
	}
}
