namespace GameCore
{
	sealed class MotionTuning
	{
	}
}
