using UnityEngine;
using System;
using System.Collections.Generic;

namespace GameCore
{
	sealed class ActivityStats : IMotionListener
	{
		internal float TopTechniquePercentage;

		public void OnFrameReceived(ConfigFileReader reader) { throw new System.NotImplementedException(); }
		public void OnVoiceReceived(TextFileWriter writer) { throw new System.NotImplementedException(); }

		protected DateRecord date;
		TimeSpan duration;
		float calories;
		int moves;
		float score;
		int sessions;
		float weight;

		internal ActivityStats()
		{
			date = new DateRecord();
		}

		internal ActivityStats(DateTime day, float userWeight)
		{
			Duration = new TimeSpan(0, 0, 0);
			Calories = 0f;
			Moves = 0;
			Score = 0f;
			Sessions = 0;
			weight = 0f;
			date = new DateRecord();
			Date = day;
			Weight = userWeight;
		}

		internal DateTime Date
		{
			get { return DateRecord.ToDateTime(date); }
			set { date.Set(value.Date); }
		}

		internal TimeSpan Duration
		{
			get { return duration; }
			set { duration = value; }
		}

		internal TimeRecord DurationTime
		{
			get { return new TimeRecord(duration); }
			set { duration = TimeRecord.ToTimeSpan(value); }
		}

		internal float Calories
		{
			get { return calories; }
			set { calories = value; }
		}

		internal int Moves
		{
			get { return moves; }
			set { moves = value; }
		}

		internal float Score
		{
			get { return score; }
			set { score = value; }
		}

		internal int Sessions
		{
			get { return sessions; }
			set { sessions = value; }
		}

		internal float RawWeight
		{
			get { return weight; }
			set { weight = value; }
		}

		internal float Weight
		{
			get
			{
				if (ChoreographyData.IsMetric())
					return weight;
				return weight * 2.2046225f;
			}
			set
			{
				if (ChoreographyData.IsMetric())
					weight = value;
				else
					weight = value / 2.2046225f;
			}
		}
	}

	sealed class PlaylistEntry : IMotionListener
	{
		public void OnFrameReceived(ConfigFileReader reader) { throw new System.NotImplementedException(); }
		public void OnVoiceReceived(TextFileWriter writer) { throw new System.NotImplementedException(); }

		int trackId;
		int playCount;
		float score;

		public PlaylistEntry()
		{
		}

		internal int TrackId
		{
			get { return trackId; }
			set { trackId = value; }
		}

		internal int PlayCount
		{
			get { return playCount; }
			set { playCount = value; }
		}

		internal float Score
		{
			get { return score; }
			set { score = value; }
		}
	}

	sealed class ChoreographyData : IMotionListener
	{
		internal int[] TrackIDs = new int[16];
		internal bool SocialSharingActivated = true;
		internal bool isRegistered { get { throw new System.NotImplementedException(); } }
		internal AchievementManager FeaturedMove { get { throw new System.NotImplementedException(); } }
		internal static bool IsMetric() { throw new System.NotImplementedException(); }
		internal ActivityStats GetStatisticsData(DateTime day) { throw new System.NotImplementedException(); }
		internal ActivityStats GetDataWithinRange(DateTime from, DateTime to) { throw new System.NotImplementedException(); }
		internal int GetEarliestAvailableDaysAgo() { throw new System.NotImplementedException(); }
		internal ActivityStats GetMomentaneousPeriodMaximums(DateTime from, DateTime to) { throw new System.NotImplementedException(); }

		public void OnFrameReceived(ConfigFileReader reader) { throw new System.NotImplementedException(); }
		public void OnVoiceReceived(TextFileWriter writer) { throw new System.NotImplementedException(); }

		static int profileCount;
		internal static float DefaultHeight;
		internal static float DefaultWeight;
		string name;
		Toggle gender;
		DateTime birthDate;
		float height;
		DanceMove goal;
		AchievementManager awards;
		bool usesMetric;
		List<ActivityStats> history = new List<ActivityStats>();
		int[] counters = new int[16];
		bool soundEnabled = true;
		bool musicEnabled = true;
		List<PlaylistEntry> playlist = new List<PlaylistEntry>();
		bool tutorialEnabled = true;
		bool notificationsEnabled = true;

		internal ChoreographyData()
		{
		}

		internal ChoreographyData(string profileName, Toggle profileGender, DateTime birthday, float profileHeight, float profileWeight, bool metric)
		{
			Name = profileName;
			Gender = profileGender;
			BirthDate = birthday;
			UsesMetric = metric;
			Height = profileHeight;
			history.Add(new ActivityStats(DateTime.Now, profileWeight));
			awards = new AchievementManager();
		}

		internal ChoreographyData(string profileName, Toggle profileGender, DateTime birthday, float profileHeight, float profileWeight, DateTime weightDate, bool metric)
		{
			Name = profileName;
			Gender = profileGender;
			BirthDate = birthday;
			UsesMetric = metric;
			Height = profileHeight;
			history.Add(new ActivityStats(weightDate, profileWeight));
			awards = new AchievementManager();
		}

		internal string Name
		{
			get { return name; }
			set { name = value; }
		}

		internal Toggle Gender
		{
			get { return gender; }
			set { gender = value; }
		}

		internal DateTime BirthDate
		{
			get { return birthDate; }
			set { birthDate = value.Date; }
		}

		internal float RawHeight
		{
			get { return height; }
			set { height = value; }
		}

		internal List<ActivityStats> History
		{
			get { return history; }
			set { history = value; }
		}

		internal DanceMove Goal
		{
			get { return goal; }
			set { goal = value; }
		}

		internal AchievementManager Awards
		{
			get { return awards; }
			set { awards = value; }
		}

		internal int[] Counters
		{
			get { return counters; }
			set { counters = value; }
		}

		internal bool MusicEnabled
		{
			get { return musicEnabled; }
			set { musicEnabled = value; }
		}

		internal bool SoundEnabled
		{
			get { return soundEnabled; }
			set { soundEnabled = value; }
		}

		internal float Height
		{
			get
			{
				if (UsesMetric)
					return height;
				return height * 0.39370078f;
			}
			set
			{
				if (UsesMetric)
					height = value;
				else
					height = value / 0.39370078f;
			}
		}

		internal List<PlaylistEntry> Playlist
		{
			get { return playlist; }
			set { playlist = value; }
		}

		internal bool UsesMetric
		{
			get { return usesMetric; }
			set { usesMetric = value; }
		}

		internal bool TutorialEnabled
		{
			get { return tutorialEnabled; }
			set { tutorialEnabled = value; }
		}

		internal bool NotificationsEnabled
		{
			get { return notificationsEnabled; }
			set { notificationsEnabled = value; }
		}
	}
}
