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

		/// <summary>What kind of game is played: a song, a class, a lesson, a video or a party.</summary>
		internal Tier CurrentTier;
		internal bool IsLevelUp;
		/// <summary>True from the start of the application until the first game has loaded.</summary>
		internal bool applicationInitialized = true;
		/// <summary>The store package a class plays, and its first track.</summary>
		internal string PackageID;
		internal int FirstTrackIndex;
		internal float StartTime;
		internal float EndTime;
		internal SessionData Session = new SessionData();
		internal ScoreManager ScoreManager = new ScoreManager();
		internal SkeletonScore skeletonScore;
		bool replayTrack;
		Track sceneTrack;
		DancerBase sceneDancer;

		void ResetSession()
		{
			ElapsedTime = 0f;
			IsPaused = false;
			IsLevelUp = false;
			playList.Clear();
			currentPlayListIndex = -1;
			replayTrack = false;
		}

		/// <summary>Back to the settings of a new game: one song, the default venue, no class.</summary>
		internal void ResetDataToDefaults()
		{
			ResetSession();
			CurrentTier = Tier.SINGLE;
			SelectedMode = Mode.FULL_CLASS;
			Venue = EVenue.VIP;
			SessionLength = 600f;
			PackageID = null;
			FirstTrackIndex = 0;
			currentTrackId = -1;
			currentTrack = null;
		}

		/// <summary>Starts a new game from the menu: the class, if any, starts from its first track.</summary>
		internal void StartGame()
		{
			ResetSession();
		}

		/// <summary>Set-up of a game scene: the track of this game, a fresh score and euphoria, the scene's skeleton score.</summary>
		internal void Init()
		{
			if (CurrentTier == Tier.Class && !replayTrack)
			{
				if (playList.Count == 0)
					BuildPlaylist();
				if (playList.Count > 0)
				{
					currentPlayListIndex++;
					SetTrack(playList[currentPlayListIndex % playList.Count]);
				}
			}
			replayTrack = false;
			ScoreManager.Reset();
			Euphoria.Reset();
			if (currentTrack != null)
				Session.StartTrack(currentTrack.ID);
			skeletonScore = Object.FindObjectOfType<SkeletonScore>();
		}

		/// <summary>The tracks of the class: its package, else the player's playlist, else every playable track.</summary>
		void BuildPlaylist()
		{
			Package package;
			if (!string.IsNullOrEmpty(PackageID) && Singleton<StoreManager>.Instance.Packages.TryGetValue(PackageID, out package))
			{
				for (int i = FirstTrackIndex; i < package.Tracks.Count; i++)
					playList.Add(package.Tracks[i].ID);
				return;
			}
			ChoreographyData user = Singleton<PlaylistProvider>.Instance.GetCurrentUser();
			if (user != null)
			{
				foreach (int id in user.TrackIDs)
					if (id != 0)
						playList.Add(id);
			}
			if (playList.Count > 0)
				return;
			DownloadManager downloads = Singleton<DownloadManager>.Instance;
			for (int i = 0; i < downloads.GetTrackCount(); i++)
			{
				TrackData track = downloads.GetTrackAt(i);
				if (track.Status == TrackData.DownloadStatus.AVAILABLE || track.Status == TrackData.DownloadStatus.INSTALLED)
					playList.Add(track.ID);
			}
		}

		/// <summary>The same song again: the next game scene replays it with a fresh score.</summary>
		internal void ReStartSong()
		{
			replayTrack = true;
			Session.DiscardTrack();
		}

		internal void SetTrack(int trackId)
		{
			currentTrackId = trackId;
			currentTrack = Singleton<DownloadManager>.Instance.GetTrack(trackId);
			if (currentTrack != null)
				Dancer = currentTrack.Dancer;
		}

		internal TrackData GetTrackData()
		{
			if (currentTrack == null && currentTrackId >= 0)
				currentTrack = Singleton<DownloadManager>.Instance.GetTrack(currentTrackId);
			return currentTrack;
		}

		/// <summary>The playing track of the game scene, found again once the scene that held it is gone.</summary>
		internal Track GetTrack()
		{
			if (!sceneTrack)
				sceneTrack = Object.FindObjectOfType<Track>();
			return sceneTrack;
		}

		/// <summary>The main dancer of the game scene (the object tagged "Dancer"), found again once it is gone.</summary>
		internal DancerBase GetDancer()
		{
			if (!sceneDancer)
			{
				GameObject dancer = GameObject.FindGameObjectWithTag("Dancer");
				sceneDancer = dancer != null ? dancer.GetComponent<DancerBase>() : null;
			}
			return sceneDancer;
		}

		/// <summary>The dancer object's name, which prefixes its animations ("name@clip").</summary>
		internal string GetCurrentDancerName()
		{
			return Dancer.ToString();
		}

		internal int currentPlayListIndex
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
		/// <summary>Fade time of the menu pages and of the store preview, in seconds.</summary>
		internal float TransitionDuration = 0.3f;
		internal float ShopPanelDuration = 0.3f;
		/// <summary>The objective page was opened from the header rather than the coach page.</summary>
		internal bool ObjectiveOpenedFromInfo;
		/// <summary>Classes offered on the class page: 1 short, 2 long, 3 both.</summary>
		internal int ClassType = 1;
		/// <summary>Packs with up to this many tracks make short classes.</summary>
		internal int ClassSize = 5;
		/// <summary>On the next visit the song page centres the last track, or a random one.</summary>
		internal bool ReturnToLastTrack;
		internal bool PlayShuffle;
		/// <summary>Set when a game ends by choosing another song, so the menu reopens the song page.</summary>
		internal bool QuitGame;

		public SessionState()
		{
		}
	}
}
