namespace GameCore
{
	/// <summary>The score of the song being played: Nice 1, Hot 2, Mellatro 3 points per graded action.</summary>
	sealed class ScoreManager
	{
		int points;
		int graded;

		internal ScoreManager()
		{
			TrackEventKey.ActionTriggered += OnActionTriggered;
		}

		internal void Reset()
		{
			points = 0;
			graded = 0;
		}

		/// <summary>Points over the best possible points so far, 0..1 (0 before the first grade).</summary>
		internal float ScorePercentage()
		{
			return graded == 0 ? 0f : points / (3f * graded);
		}

		void OnActionTriggered(MoveGrade grade, int actionId, float time)
		{
			points += (int)grade;
			graded++;
		}
	}
}
