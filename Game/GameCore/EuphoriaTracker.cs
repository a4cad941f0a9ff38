using UnityEngine;

namespace GameCore
{
	sealed class EuphoriaTracker
	{
		static int levelCount = 4;
		static int minLevel = (int)Outcome.NOEUPHORY;
		static int maxLevel = (int)Outcome.EUPHORY;
		protected static int defaultLevel = (int)Outcome.NOEUPHORY;
		// Good hits in a row that raise the level one step, misses in a row that lower it one step.
		const int MovesPerLevel = 8;
		const int MissesPerLevel = 2;
		int consecutiveHits;
		int consecutiveMisses;
		int totalMisses;
		int sequenceCount;
		protected Outcome nextLevel;
		int lockedLevels;
		static EuphoriaChangedHandler levelChanged;

		Outcome currentLevel;
		int movesForNextLevel;

		public EuphoriaTracker()
		{
			NbEuphoryMovesForNextLevel = MovesPerLevel;
			CurrLevel = (Outcome)defaultLevel;
			TrackEventKey.ActionTriggered += OnActionTriggered;
		}

		/// <summary>Back to the default level, without telling the listeners.</summary>
		internal void Reset()
		{
			CurrLevel = (Outcome)defaultLevel;
			consecutiveHits = 0;
			consecutiveMisses = 0;
			totalMisses = 0;
			sequenceCount = 0;
		}

		// Every grade but a miss is a good hit.
		void OnActionTriggered(Source grade, int actionId, float time)
		{
			if (grade == Source.Miss)
			{
				consecutiveHits = 0;
				consecutiveMisses++;
				totalMisses++;
				if (consecutiveMisses >= MissesPerLevel)
				{
					consecutiveMisses = 0;
					ChangeLevel((int)CurrLevel - 1);
				}
			}
			else
			{
				consecutiveMisses = 0;
				consecutiveHits++;
				if (consecutiveHits >= NbEuphoryMovesForNextLevel)
				{
					consecutiveHits = 0;
					sequenceCount++;
					ChangeLevel((int)CurrLevel + 1);
				}
			}
		}

		void ChangeLevel(int level)
		{
			level = Mathf.Clamp(level, minLevel, maxLevel);
			if (level == (int)CurrLevel)
				return;
			bool up = level > (int)CurrLevel;
			nextLevel = (Outcome)level;
			CurrLevel = nextLevel;
			if (levelChanged != null)
				levelChanged(CurrLevel, up);
		}

		internal delegate void EuphoriaChangedHandler (Outcome level, bool up);
		internal static event EuphoriaChangedHandler OnLevelChanged {
			add {
				levelChanged += value;
			}
			remove {
				levelChanged -= value;
			}
		}

		public Outcome CurrLevel
		{
			get { return currentLevel; }
			protected set { currentLevel = value; }
		}

		public int NbEuphoryMovesForNextLevel
		{
			get { return movesForNextLevel; }
			protected set { movesForNextLevel = value; }
		}
	}
}
