using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
	/// <summary>
	/// The application's configuration, read from the text resource "AppSettings" ("Key = value" lines).
	/// </summary>
	sealed class AppSettings : Singleton<AppSettings>
	{
		readonly Dictionary<string, string> values = new Dictionary<string, string>();

		AppSettings()
		{
		}

		internal void Load()
		{
			values.Clear();
			TextAsset file = Resources.Load("AppSettings") as TextAsset;
			if (file == null)
				return;
			foreach (string line in file.text.Split('\n'))
			{
				int eq = line.IndexOf('=');
				if (eq > 0 && !line.TrimStart().StartsWith("#"))
					values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
			}
		}

		internal string Get(string key, string fallback)
		{
			string value;
			return values.TryGetValue(key, out value) ? value : fallback;
		}

		/// <summary>Where downloadable track bundles are served from.</summary>
		internal string TrackContentUrl
		{
			get { return Get("TrackContentUrl", string.Empty); }
		}

		/// <summary>The store the build is published in: "Google" or "Amazon".</summary>
		internal bool IsAmazonMarket
		{
			get { return Get("Market", "Google") == "Amazon"; }
		}

		internal bool EnableDancerCues
		{
			get { return Get("EnableDancerCues", "true") == "true"; }
		}
	}
}
