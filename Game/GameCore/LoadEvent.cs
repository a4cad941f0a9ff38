namespace GameCore
{
	/// <summary>
	/// Raised on the EventBus while online content is loaded: once when it starts and once when it ends.
	/// </summary>
	sealed class LoadEvent
	{
		internal const string Id = "LoadEvent";
		readonly bool finished;

		internal LoadEvent(bool isFinished)
		{
			finished = isFinished;
		}

		internal bool IsFinished()
		{
			return finished;
		}
	}
}
