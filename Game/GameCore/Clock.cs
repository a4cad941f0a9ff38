/*
 * Holds the game's static lookup tables, filled once by the static constructor: achievements to
 * medal sprite names, and sound event keys to clip names for the menu, the game, highlights, the
 * tutorial and other uses. It also gives the real time in seconds and builds the language key of
 * an objective's wording.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
	sealed class Clock
	{
		internal static Dictionary<Achievement, string> AchievementSprites;
		internal static Dictionary<string, string> MenuSounds;

		internal static Dictionary<string, string> GameSounds;

		internal static Dictionary<string, string> HighlightSounds;

		internal static Dictionary<string, string> TutoSounds;

		internal static Dictionary<string, string> OtherSounds;

		/// <summary>In-game highlights of a song or a lesson, with the tutorial sounds.</summary>
		internal static Dictionary<string, string> HighlightAndTutoSounds;

		/// <summary>The current time in seconds.</summary>
		internal static float GetTime()
		{
			// realtimeSinceStartup keeps running while Time.timeScale is zero, so times taken from
			// it are not held back by a pause.
			return Time.realtimeSinceStartup;
		}

		/// <summary>The time the given seconds from now; a negative delay gives an end that never comes.</summary>
		internal static float GetTime(int delaySeconds)
		{
			// For example, at 12.5 s a delay of 3 gives 15.5. The float.MaxValue given for a
			// negative delay is never reached by the current time.
			return delaySeconds < 0 ? float.MaxValue : GetTime() + delaySeconds;
		}

		/// <summary>The language key of an objective's wording, by measure and period ("{0}" takes its target).</summary>
		internal static string GetObjectiveKey(DanceMove objective)
		{
			// Kind and Length are joined by their string forms, so renaming either value changes
			// the key that is looked up.
			return "MENU_OBJECTIVE_" + objective.Kind + "_" + objective.Length;
		}

		static Clock() {
			// Each Add throws on a repeated key, so a second entry for the same achievement fails
			// the static constructor and with it every use of the class.
			Dictionary<Achievement, string> dictionary = new Dictionary<Achievement, string>();
			dictionary.Add(Achievement.BronzeStar, "Menu_Medal_Star_Bronze");
			dictionary.Add(Achievement.SilverStar, "Menu_Medal_Star_Silver");
			dictionary.Add(Achievement.GoldStar, "Menu_Medal_Star_Gold");
			dictionary.Add(Achievement.WorldTraveler, "Menu_Medal_WorldTraveler");
			dictionary.Add(Achievement.TotalDancer, "Menu_Medal_TotalDancer");
			dictionary.Add(Achievement.BronzeClass, "Menu_Medal_Class_Bronze");
			dictionary.Add(Achievement.SilverClass, "Menu_Medal_Class_Silver");
			dictionary.Add(Achievement.GoldClass, "Menu_Medal_Class_Gold");
			dictionary.Add(Achievement.MellatroFan, "Menu_Medal_MellatroFan_Bronze");
			dictionary.Add(Achievement.MellatroLover, "Menu_Medal_MellatroLover_Silver");
			dictionary.Add(Achievement.MellatroAfficionado, "Menu_Medal_MellatroAfficionado_Gold");
			dictionary.Add(Achievement.MellatroExpert, "Menu_Medal_MellatroExpert_Bronze");
			dictionary.Add(Achievement.MellatroPro, "Menu_Medal_MellatroPro_Silver");
			dictionary.Add(Achievement.MellatroMaster, "Menu_Medal_MellatroMaster_Gold");
			dictionary.Add(Achievement.MellatroHeat, "Menu_Medal_MellatroHeat_Bronze");
			dictionary.Add(Achievement.MellatroFire, "Menu_Medal_MellatroFire_Silver");
			dictionary.Add(Achievement.MellatroInferno, "Menu_Medal_MellatroInferno_Gold");
			AchievementSprites = dictionary;

			MenuSounds = new Dictionary<string, string>
			{
				{ "GoBack", "BackButton" },
				{ "CarouselNavigate", "CarouselNavigate" },
				{ "Go", "GoButton" },
				{ "OnNavigate", "Navigate" },
				{ "ProfileSelect", "PlayerSelect" },
				{ "OffFrame", "Off-Frame" },
				{ "VenueSelect", "VenueSelect" }
			};

			GameSounds = new Dictionary<string, string>
			{
				{ "Pause", "Pause" },
				{ "OffFrame", "Off-Frame" },
				{ "Go", "GoButton" }
			};

			HighlightSounds = new Dictionary<string, string>
			{
				{ "OnCue", "VisualCue" },
				{ "OnResult", "ResultScreen" },
				{ "Star01", "OSD_ResultsStar1" },
				{ "Star02", "OSD_ResultsStar2" },
				{ "Star03", "OSD_ResultsStar3" },
				{ "Star04", "OSD_ResultsStar4" },
				{ "Star05", "OSD_ResultsStar5" },
				{ "OnAward", "SFX_AwardGain_01" },
				{ "OnExtra", "Extra" },
				{ "OnObjective", "A. \u0003" }
			};

			TutoSounds = new Dictionary<string, string> {
				{"OnMove", "TUT_SelectUp"},
				{"OnStyle", "TUT_SelectLeft"},
				{"OnBeat", "Beat"}
			};

			OtherSounds = new Dictionary<string, string>
			{
				{"LaunchGame", "LaunchTrack"}

			};

			// Starts as a copy of the highlight sounds and adds the tutorial ones with Add, so a
			// key present in both tables would throw here; the two source tables stay unchanged.
			HighlightAndTutoSounds = new Dictionary<string, string>(HighlightSounds);
			foreach (KeyValuePair<string, string> sound in TutoSounds)
				HighlightAndTutoSounds.Add(sound.Key, sound.Value);
		}
	}
}
