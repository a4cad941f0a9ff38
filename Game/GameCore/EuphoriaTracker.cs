/*
 * Follows the player's euphoria level from the grade of each move raised by
 * TrackEventKey.ActionTriggered. Eight good moves in a row raise it one step and two misses in a
 * row lower it one step, kept between NOEUPHORY and EUPHORY. Each change goes out through the
 * static OnLevelChanged event with its direction.
 */
using UnityEngine;

namespace GameCore
{
	sealed class EuphoriaTracker
	{
		static int levelCount = 4;
		static int minLevel = (int)EuphoryLevel.NOEUPHORY;
		static int maxLevel = (int)EuphoryLevel.EUPHORY;
		protected static int defaultLevel = (int)EuphoryLevel.NOEUPHORY;
		// Good hits in a row that raise the level one step, misses in a row that lower it one step.
		const int MovesPerLevel = 8;
		const int MissesPerLevel = 2;
		int consecutiveHits;
		int consecutiveMisses;
		int totalMisses;
		int sequenceCount;
		protected EuphoryLevel nextLevel;
		int lockedLevels;
		static EuphoriaChangedHandler levelChanged;

		EuphoryLevel currentLevel;
		int movesForNextLevel;

		public EuphoriaTracker()
		{
			NbEuphoryMovesForNextLevel = MovesPerLevel;
			CurrLevel = (EuphoryLevel)defaultLevel;
			// Each new tracker subscribes to the static event, so every live tracker receives
			// every graded move.
			TrackEventKey.ActionTriggered += OnActionTriggered;
		}

		/// <summary>Back to the default level, without telling the listeners.</summary>
		internal void Reset()
		{
			// The level is set directly, so no OnLevelChanged is raised.
			CurrLevel = (EuphoryLevel)defaultLevel;
			consecutiveHits = 0;
			consecutiveMisses = 0;
			totalMisses = 0;
			sequenceCount = 0;
		}

		// Every grade but a miss is a good hit.
		void OnActionTriggered(MoveGrade grade, int actionId, float time)
		{
			if (grade == MoveGrade.Miss)
			{
				consecutiveHits = 0;
				consecutiveMisses++;
				totalMisses++;
				// A hit clears the miss run and a miss clears the hit run, so only unbroken runs
				// count: hit, miss, hit, miss never changes the level.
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
			// At either end the clamp gives back the current level and nothing is raised; eight
			// hits at EUPHORY still count a sequence and clear the run.
			level = Mathf.Clamp(level, minLevel, maxLevel);
			if (level == (int)CurrLevel)
				return;
			bool up = level > (int)CurrLevel;
			nextLevel = (EuphoryLevel)level;
			CurrLevel = nextLevel;
			if (levelChanged != null)
				levelChanged(CurrLevel, up);
		}

		internal delegate void EuphoriaChangedHandler (EuphoryLevel level, bool up);
		internal static event EuphoriaChangedHandler OnLevelChanged {
			add {
				levelChanged += value;
			}
			remove {
				levelChanged -= value;
			}
		}

		public EuphoryLevel CurrLevel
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
