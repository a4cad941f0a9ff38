using UnityEngine;
using System.Collections.Generic;

namespace GameCore
{
	sealed partial class GameController : Singleton<GameController>
	{
		internal EDancer Dancer;
		TrackData currentTrack;
		int currentTrackId;
		internal Mode SelectedMode;
		internal float ElapsedTime;
		internal bool IsPaused;
		int playListIndex;
		MotionDetector detector = new MotionDetector();
		internal EuphoriaTracker Euphoria = new EuphoriaTracker();
		internal Tier Difficulty = Tier.Medium;
		internal EVenue Venue = EVenue.VIP;
		internal int NbPlayers = 1;
		internal bool ShowCues = true;
		List<int> playList = new List<int>();
		internal float SessionLength = 600f;
		internal int SelectedVenueIdx = -1;
		internal string PlaylistName = string.Empty;
		internal int SelectedProfileIdx = -1;

		public GameController()
		{
			ResetSession();
			currentTrackId = -1;
		}

		internal MotionDetector Detector
		{
			get { return detector; }
		}

		int currentPlayListIndex
		{
			get { return playListIndex; }
			set { playListIndex = value; }
		}
	}

	sealed class SessionState : Singleton<SessionState>
	{
		internal bool TutorialDone;
		internal bool ResultsShown;
		internal bool MusicOn = true;
		internal bool SoundOn = true;
		internal int LastTrackId = -1;
		internal float CueTolerance = 0.2f;
		internal int LastVenueIdx = -1;
		internal int NbDaysHistory = 7;
		internal int NbDaysGoal = 7;
		internal int NbStars = 3;
		internal int NbRecentTracks = 10;

		public SessionState()
		{
		}
	}
}
