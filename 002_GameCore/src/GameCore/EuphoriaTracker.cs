using UnityEngine;

namespace GameCore
{
	sealed class EuphoriaTracker
	{
		internal void Reset() { throw new System.NotImplementedException(); }

		static int levelCount;
		static int minLevel;
		static int maxLevel;
		protected static int defaultLevel;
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
