namespace GameCore
{
	public sealed class MotionFilter
	{
		private float _smoothedValue;
	}
}
