/*
 * Holds one user's saved profile: personal data, units, goal, awards, a day-by-day activity
 * history, settings and track choices, plus the per-day ActivityStats and per-track PlaylistEntry
 * records inside it. Each class writes its fields in WriteTo and reads them back in ReadFrom in
 * exactly the same order, so a field added to one method must be added to the other at the same
 * place. Weights are stored in kilograms and heights in centimetres. The Weight and Height
 * properties convert them to pounds and inches when the units in force are not metric. The history
 * queries scan the whole list and compare calendar days only.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace GameCore
{
	/// <summary>
	/// One calendar day of activity: time danced, calories, moves, score, sessions, the weight
	/// recorded that day and the best technique percentage.
	/// </summary>
	sealed class ActivityStats : ISaveable
	{
		internal float TopTechniquePercentage;

		/// <summary>
		/// Reads in the order WriteTo writes; the duration passes through a TimeRecord because that
		/// is its stored form.
		/// </summary>
		public void ReadFrom(ConfigFileReader reader)
		{
			TimeRecord time = new TimeRecord();
			reader.Read(date);
			reader.Read(time);
			DurationTime = time;
			calories = reader.ReadFloat();
			moves = reader.ReadInt();
			score = reader.ReadFloat();
			sessions = reader.ReadInt();
			weight = reader.ReadFloat();
			TopTechniquePercentage = reader.ReadFloat();
		}

		public void WriteTo(TextFileWriter writer)
		{
			writer.Write(date);
			writer.Write(DurationTime);
			writer.Write(calories);
			writer.Write(moves);
			writer.Write(score);
			writer.Write(sessions);
			writer.Write(weight);
			writer.Write(TopTechniquePercentage);
		}

		/// <summary>
		/// Kept as a DateRecord so it can be serialised; the Date property converts to and from
		/// DateTime.
		/// </summary>
		protected DateRecord date;
		TimeSpan duration;
		float calories;
		int moves;
		float score;
		int sessions;
		/// <summary>
		/// Kept in kilograms; Weight converts to the units in force, RawWeight does not.
		/// </summary>
		float weight;

		internal ActivityStats()
		{
			date = new DateRecord();
		}

		/// <summary>An empty day with a weight in the given units, whoever the current user is.</summary>
		internal ActivityStats(DateTime day, float userWeight, bool metric) : this()
		{
			Date = day;
			// Pounds are divided by 2.2046225 to give kilograms, so 154.3 lb is stored as about 70
			// kg; the units come from the argument, not from the current user.
			weight = metric ? userWeight : userWeight / 2.2046225f;
		}

		/// <summary>
		/// Unlike the constructor above, this one takes the weight in the current user's units
		/// through the Weight setter. It does not chain to the parameterless constructor, so it
		/// creates the DateRecord itself.
		/// </summary>
		internal ActivityStats(DateTime day, float userWeight)
		{
			Duration = new TimeSpan(0, 0, 0);
			Calories = 0f;
			Moves = 0;
			Score = 0f;
			Sessions = 0;
			weight = 0f;
			// The DateRecord must exist before the Date setter below calls Set on it.
			date = new DateRecord();
			Date = day;
			Weight = userWeight;
		}

		internal DateTime Date
		{
			get { return DateRecord.ToDateTime(date); }
			// Only the day is kept and the time of day is dropped; the day comparisons in
			// ChoreographyData rely on this.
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
			// Converts between the TimeSpan held in memory and the TimeRecord form that ReadFrom
			// and WriteTo use.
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

		/// <summary>
		/// The stored kilograms with no conversion; the range totals and maximums use this so the
		/// current user's units never enter the sums.
		/// </summary>
		internal float RawWeight
		{
			get { return weight; }
			set { weight = value; }
		}

		internal float Weight
		{
			get
			{
				// Asks the current user, not the profile that owns this record, which units to
				// use; 70 kg reads as about 154.3 when that user is not metric.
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

	/// <summary>
	/// A profile's play record for one track: how often it was played and a score, serialised as
	/// id, count, score.
	/// </summary>
	sealed class PlaylistEntry : ISaveable
	{
		public void ReadFrom(ConfigFileReader reader)
		{
			trackId = reader.ReadInt();
			playCount = reader.ReadInt();
			score = reader.ReadFloat();
		}

		public void WriteTo(TextFileWriter writer)
		{
			writer.Write(trackId);
			writer.Write(playCount);
			writer.Write(score);
		}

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

	sealed class ChoreographyData : ISaveable
	{
		/// <summary>
		/// Sixteen slots to begin with; ReadFrom replaces the array with one of the stored length.
		/// </summary>
		internal int[] TrackIDs = new int[16];
		internal bool SocialSharingActivated = true;
		/// <summary>A profile is registered once it has a name; the guest profile has none.</summary>
		internal bool isRegistered { get { return !string.IsNullOrEmpty(name); } }

		/// <summary>The current user's units; metric without a user.</summary>
		internal static bool IsMetric()
		{
			// With no current user, metric is assumed.
			ChoreographyData user = Singleton<PlaylistProvider>.Instance.GetCurrentUser();
			return user == null || user.UsesMetric;
		}

		/// <summary>
		/// Returns the first history entry for the calendar day of the argument, or null when that
		/// day has none; the argument's time of day is ignored.
		/// </summary>
		internal ActivityStats GetStatisticsData(DateTime day)
		{
			foreach (ActivityStats stats in history)
			{
				if (stats.Date == day.Date)
					return stats;
			}
			return null;
		}

		/// <summary>The days from `from` to `to` inclusive added up (weight: the last day's, technique: the best), or null without any.</summary>
		internal ActivityStats GetDataWithinRange(DateTime from, DateTime to)
		{
			// Stays null until an entry in range is found, so an empty range returns null rather
			// than zeros. It is built with metric true so its weight starts at a raw zero, and it
			// is dated `from`.
			ActivityStats total = null;
			DateTime last = DateTime.MinValue;
			foreach (ActivityStats stats in history)
			{
				if (stats.Date < from.Date || stats.Date > to.Date)
					continue;
				if (total == null)
					total = new ActivityStats(from, 0f, true);
				total.Duration += stats.Duration;
				total.Calories += stats.Calories;
				total.Score += stats.Score;
				total.Moves += stats.Moves;
				total.Sessions += stats.Sessions;
				total.TopTechniquePercentage = Mathf.Max(total.TopTechniquePercentage, stats.TopTechniquePercentage);
				// Weight is not summed: the latest date wins, and with >= a later list entry for
				// the same day replaces an earlier one. For example, 70 kg on the 3rd and 69.5 kg
				// on the 5th give 69.5.
				if (stats.Date >= last)
				{
					last = stats.Date;
					total.RawWeight = stats.RawWeight;
				}
			}
			return total;
		}

		internal int GetEarliestAvailableDaysAgo()
		{
			// Starting at today means an empty history, or one with only today and later days,
			// gives 0; an oldest entry three days back gives 3.
			DateTime earliest = DateTime.Today;
			foreach (ActivityStats stats in history)
			{
				if (stats.Date < earliest)
					earliest = stats.Date;
			}
			return (DateTime.Today - earliest).Days;
		}

		/// <summary>The best single day of the range for each value; zero without any day.</summary>
		internal ActivityStats GetMomentaneousPeriodMaximums(DateTime from, DateTime to)
		{
			// Every maximum starts at zero, so a value with no entry above zero comes back as
			// zero; the result is dated `from`.
			ActivityStats max = new ActivityStats(from, 0f, true);
			foreach (ActivityStats stats in history)
			{
				if (stats.Date < from.Date || stats.Date > to.Date)
					continue;
				if (stats.Duration > max.Duration)
					max.Duration = stats.Duration;
				max.Calories = Mathf.Max(max.Calories, stats.Calories);
				max.Score = Mathf.Max(max.Score, stats.Score);
				max.Moves = Math.Max(max.Moves, stats.Moves);
				max.Sessions = Math.Max(max.Sessions, stats.Sessions);
				// Compared in kilograms whatever units are in force.
				max.RawWeight = Mathf.Max(max.RawWeight, stats.RawWeight);
				max.TopTechniquePercentage = Mathf.Max(max.TopTechniquePercentage, stats.TopTechniquePercentage);
			}
			return max;
		}

		/// <summary>The objective is preceded by its Kind, or -1 for none.</summary>
		public void ReadFrom(ConfigFileReader reader)
		{
			DateRecord birth = new DateRecord();
			name = reader.ReadString();
			gender = (Toggle)reader.ReadInt();
			reader.Read(birth);
			birthDate = DateRecord.ToDateTime(birth);
			height = reader.ReadFloat();
			usesMetric = reader.ReadBool();
			// A Kind of TIME creates a duration goal and CALORIES an amount goal; any other value,
			// including the -1 written for no goal, leaves goal null and reads no goal data.
			int goalKind = reader.ReadInt();
			if (goalKind == (int)Mode.TIME)
				goal = new DurationDanceMove();
			else if (goalKind == (int)Mode.CALORIES)
				goal = new AmountDanceMove();
			else
				goal = null;
			if (goal != null)
				reader.Read(goal);
			// Awards, history and playlist are replaced by new objects, so anything held before
			// the read is dropped.
			awards = new AchievementManager();
			reader.Read(awards);
			history = new List<ActivityStats>();
			int count = reader.ReadInt();
			for (int i = 0; i < count; i++)
			{
				ActivityStats stats = new ActivityStats();
				reader.Read(stats);
				history.Add(stats);
			}
			// Counters and TrackIDs take the length stored in the file, not the sixteen slots they
			// start with.
			counters = new int[reader.ReadInt()];
			for (int i = 0; i < counters.Length; i++)
				counters[i] = reader.ReadInt();
			soundEnabled = reader.ReadBool();
			musicEnabled = reader.ReadBool();
			playlist = new List<PlaylistEntry>();
			count = reader.ReadInt();
			for (int i = 0; i < count; i++)
			{
				PlaylistEntry entry = new PlaylistEntry();
				reader.Read(entry);
				playlist.Add(entry);
			}
			tutorialEnabled = reader.ReadBool();
			notificationsEnabled = reader.ReadBool();
			TrackIDs = new int[reader.ReadInt()];
			for (int i = 0; i < TrackIDs.Length; i++)
				TrackIDs[i] = reader.ReadInt();
			SocialSharingActivated = reader.ReadBool();
		}

		public void WriteTo(TextFileWriter writer)
		{
			writer.Write(name);
			writer.Write((int)gender);
			writer.Write(new DateRecord(birthDate));
			writer.Write(height);
			writer.Write(usesMetric);
			// -1 marks no goal; otherwise the Kind goes first so ReadFrom knows which class to
			// create before reading the goal.
			writer.Write(goal == null ? -1 : (int)goal.Kind);
			if (goal != null)
				writer.Write(goal);
			writer.Write(awards);
			writer.Write(history.Count);
			foreach (ActivityStats stats in history)
				writer.Write(stats);
			writer.Write(counters.Length);
			foreach (int counter in counters)
				writer.Write(counter);
			writer.Write(soundEnabled);
			writer.Write(musicEnabled);
			writer.Write(playlist.Count);
			foreach (PlaylistEntry entry in playlist)
				writer.Write(entry);
			writer.Write(tutorialEnabled);
			writer.Write(notificationsEnabled);
			writer.Write(TrackIDs.Length);
			foreach (int id in TrackIDs)
				writer.Write(id);
			writer.Write(SocialSharingActivated);
		}

		static int profileCount;
		/// <summary>The guest's size: cm and kg.</summary>
		internal static float DefaultHeight = 170f;
		internal static float DefaultWeight = 70f;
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

		/// <summary>
		/// The given weight becomes the first history entry, dated now, converted to kilograms with
		/// the units passed in.
		/// </summary>
		internal ChoreographyData(string profileName, Toggle profileGender, DateTime birthday, float profileHeight, float profileWeight, bool metric)
		{
			Name = profileName;
			Gender = profileGender;
			BirthDate = birthday;
			// UsesMetric must be set before Height because the Height setter converts by it: with
			// metric false, 67 in is stored as about 170.2 cm.
			UsesMetric = metric;
			Height = profileHeight;
			history.Add(new ActivityStats(DateTime.Now, profileWeight, metric));
			awards = new AchievementManager();
		}

		internal ChoreographyData(string profileName, Toggle profileGender, DateTime birthday, float profileHeight, float profileWeight, DateTime weightDate, bool metric)
		{
			Name = profileName;
			Gender = profileGender;
			BirthDate = birthday;
			UsesMetric = metric;
			Height = profileHeight;
			// The same as above, except the starting weight is dated weightDate instead of now.
			history.Add(new ActivityStats(weightDate, profileWeight, metric));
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
			// Only the day of the birth date is kept.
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

		/// <summary>
		/// Unlike Weight, this converts by the profile's own units: 170 cm reads as about 66.9
		/// inches when the profile is not metric.
		/// </summary>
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
