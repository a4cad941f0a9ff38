namespace GameCore
{
	public sealed class AchievementManager : IMotionListener
	{
		/// <summary>A medal was unlocked by the last song.</summary>
		internal bool IsFeatured { get { throw new System.NotImplementedException(); } }
		internal bool IsAchievementUnlocked(Achievement achievement) { throw new System.NotImplementedException(); }
		internal bool IsActionDone(Achievement achievement, ref int current, ref int ofActions) { throw new System.NotImplementedException(); }

		public void OnFrameReceived(ConfigFileReader reader) { throw new System.NotImplementedException(); }
		public void OnVoiceReceived(TextFileWriter writer) { throw new System.NotImplementedException(); }
	}
}
