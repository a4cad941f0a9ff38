namespace GameCore
{
	sealed partial class PlaylistProvider : Singleton<PlaylistProvider>
	{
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
