namespace GameCore
{
	/// <summary>Grade of an amount of motion: Nice from the low threshold, Mellatro from the high one, Hot from halfway between.</summary>
	public sealed class MotionThresholds
	{
		private float _lowThreshold;

		private float _highThreshold;

		private float _scale = 1f;

		internal MotionThresholds(float low, float high, float scale)
		{
			this._lowThreshold = low;
			this._highThreshold = high;
			this._scale = scale;
		}

		internal MoveGrade Grade(float amount)
		{
			float value = amount * this._scale;
			if (value >= this._highThreshold)
				return MoveGrade.Mellatro;
			if (value >= (this._lowThreshold + this._highThreshold) / 2f)
				return MoveGrade.Hot;
			if (value >= this._lowThreshold)
				return MoveGrade.Nice;
			return MoveGrade.Miss;
		}
	}
}
