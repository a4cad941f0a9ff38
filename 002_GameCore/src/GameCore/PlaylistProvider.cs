namespace GameCore
{
	sealed partial class PlaylistProvider : Singleton<PlaylistProvider>
	{
		void LoadProfiles() { throw new System.NotImplementedException(); }
		internal ChoreographyData GetCurrentUser() { throw new System.NotImplementedException(); }
		internal ChoreographyData GetCurrentChoreography() { throw new System.NotImplementedException(); }
		internal AppSettings GetConfig() { throw new System.NotImplementedException(); }
		internal void UpdateUser() { throw new System.NotImplementedException(); }
		internal void MarkTrackPlayed() { throw new System.NotImplementedException(); }
		internal void Prepare() { throw new System.NotImplementedException(); }

		internal static int NbProfiles;
		int currentProfileIdx;
		ChoreographyData[] profiles = new ChoreographyData[6];

		public PlaylistProvider()
		{
			CurrentProfileIdx = -1;
			LoadProfiles();
		}

		internal int CurrentProfileIdx
		{
			get { return currentProfileIdx; }
			set { currentProfileIdx = value; }
		}
	}
}
