using System;
using System.IO;
using UnityEngine;

namespace GameCore
{
	/// <summary>
	/// The profiles of the device: slot i is saved in "profile{i}.sav", the current slot's index in
	/// "profiles.sav", both in Application.persistentDataPath.
	/// </summary>
	sealed partial class PlaylistProvider : Singleton<PlaylistProvider>
	{
		/// <summary>Metabolic equivalent of dancing: kcal = MET * kg * hours danced.</summary>
		const float DanceMET = 6f;
		const string IndexFile = "profiles.sav";

		static string ProfileFile(int slot)
		{
			return "profile" + slot + ".sav";
		}

		/// <summary>Every slot whose file reads; without any, a guest profile in slot 0 (not saved until UpdateUser).</summary>
		void LoadProfiles()
		{
			NbProfiles = 0;
			for (int i = 0; i < profiles.Length; i++)
			{
				profiles[i] = null;
				ConfigFileReader reader = ConfigFileReader.Open(ProfileFile(i));
				if (reader == null)
					continue;
				ChoreographyData profile = new ChoreographyData();
				try
				{
					reader.Read(profile);
				}
				catch (InvalidDataException)
				{
					continue;
				}
				profiles[i] = profile;
				NbProfiles++;
			}

			int saved = -1;
			ConfigFileReader index = ConfigFileReader.Open(IndexFile);
			if (index != null)
				saved = index.ReadInt();
			if (saved >= 0 && saved < profiles.Length && profiles[saved] != null)
				CurrentProfileIdx = saved;
			else
				CurrentProfileIdx = Array.FindIndex(profiles, p => p != null);

			if (NbProfiles == 0)
			{
				profiles[0] = new ChoreographyData(string.Empty, Toggle.Off, DateTime.MinValue, ChoreographyData.DefaultHeight, ChoreographyData.DefaultWeight, true);
				NbProfiles = 1;
				CurrentProfileIdx = 0;
			}

			foreach (ChoreographyData profile in profiles)
			{
				if (profile != null && profile.Goal != null)
					profile.Goal.Refresh(profile.History);
			}
		}

		internal ChoreographyData GetCurrentUser()
		{
			if (CurrentProfileIdx < 0 || CurrentProfileIdx >= profiles.Length)
				return null;
			return profiles[CurrentProfileIdx];
		}

		/// <summary>The current user while it follows an objective, else null.</summary>
		internal ChoreographyData GetCurrentChoreography()
		{
			ChoreographyData user = GetCurrentUser();
			return (user != null && user.Goal != null) ? user : null;
		}

		internal AppSettings GetConfig()
		{
			return Singleton<AppSettings>.Instance;
		}

		/// <summary>Saves the current profile and which one is current.</summary>
		internal void UpdateUser()
		{
			ChoreographyData user = GetCurrentUser();
			if (user == null)
				return;
			TextFileWriter writer = new TextFileWriter(ConfigFileReader.SavePath(ProfileFile(CurrentProfileIdx)));
			writer.Write(user);
			writer.Close();
			writer = new TextFileWriter(ConfigFileReader.SavePath(IndexFile));
			writer.Write(CurrentProfileIdx);
			writer.Close();
		}

		/// <summary>
		/// At the end of a song, while the session's record is open: the song's play count and best
		/// stars, today's statistics, the objective's progress and the medals, then the save.
		/// </summary>
		internal void MarkTrackPlayed()
		{
			ChoreographyData user = GetCurrentUser();
			GameController game = Singleton<GameController>.Instance;
			TrackData track = game.GetTrackData();
			SessionRecord record = game.Session.CurrentRecord;
			if (user == null || track == null || record == null)
				return;

			float stars = Mathf.Round(game.Session.GetPerformance() * 2f) / 2f;
			PlaylistEntry entry = user.Playlist.Find(e => e.TrackId == track.ID);
			bool newSong = entry == null;
			if (newSong)
			{
				entry = new PlaylistEntry();
				entry.TrackId = track.ID;
				user.Playlist.Add(entry);
			}
			entry.PlayCount++;
			entry.Score = Mathf.Max(entry.Score, stars);

			ActivityStats today = user.GetStatisticsData(DateTime.Today);
			if (today == null)
			{
				today = new ActivityStats(DateTime.Today, LastRawWeight(user), true);
				user.History.Add(today);
			}
			float accuracy = record.Accuracy;
			today.Duration += TimeSpan.FromSeconds(record.PlayedSec);
			today.Calories += BurntCalories(record.PlayedSec);
			today.Moves += record.Moves;
			today.Score += record.Points;
			today.Sessions += 1;
			today.TopTechniquePercentage = Mathf.Max(today.TopTechniquePercentage, accuracy);

			if (user.Goal != null)
				user.Goal.Refresh(user.History);
			user.Awards.OnTrackPlayed(stars, accuracy, game.Venue, newSong, game.CurrentTier == Tier.Class, game.Euphoria.CurrLevel == EuphoryLevel.EUPHORY);
			UpdateUser();
		}

		/// <summary>The kcal the current user burns in a time danced: DanceMET * kg (of their latest day) * hours.</summary>
		internal float BurntCalories(float playedSec)
		{
			return DanceMET * LastRawWeight(GetCurrentUser()) * playedSec / 3600f;
		}

		/// <summary>The weight (kg) of the latest day of the history, 0 without one.</summary>
		static float LastRawWeight(ChoreographyData user)
		{
			ActivityStats last = null;
			foreach (ActivityStats stats in user.History)
			{
				if (last == null || stats.Date >= last.Date)
					last = stats;
			}
			return last != null ? last.RawWeight : 0f;
		}

		/// <summary>Before a scene change: the current profile is saved.</summary>
		internal void Prepare()
		{
			UpdateUser();
		}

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
