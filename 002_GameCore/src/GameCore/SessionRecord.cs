namespace GameCore
{
	/// <summary>What the player did during one track.</summary>
	sealed class SessionRecord : IMotionListener
	{
		internal int TrackId;
		internal float PlayedSec;
		/// <summary>Actions graded better than a miss, and misses.</summary>
		internal int Moves;
		internal int Misses;
		/// <summary>Sum of the grades: Nice 1, Hot 2, Mellatro 3.</summary>
		internal int Points;

		/// <summary>Points over the best possible points, 0..1.</summary>
		internal float Accuracy { get { throw new System.NotImplementedException(); } }

		public void OnFrameReceived(ConfigFileReader reader) { throw new System.NotImplementedException(); }
		public void OnVoiceReceived(TextFileWriter writer) { throw new System.NotImplementedException(); }
	}
}
