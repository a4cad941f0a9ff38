/*
 * Each call moves the smoothed value a weight fraction toward the input, e.g. weight 0.25 from 0.4
 * toward an input of 0.8 gives 0.5; after Reset the next input is taken as is.
 */
namespace GameCore
{
	/// <summary>Exponential smoothing of one camera value.</summary>
	public sealed class MotionFilter
	{
		private float _smoothedValue;

		private float _weight;

		private bool _started;

		internal MotionFilter(float weight)
		{
			this._weight = weight;
		}

		internal float Filter(float value)
		{
			this._smoothedValue = this._started ? this._smoothedValue + this._weight * (value - this._smoothedValue) : value;
			this._started = true;
			return this._smoothedValue;
		}

		internal void Reset()
		{
			this._started = false;
		}
	}
}
