using System;
using UnityEngine;

namespace GameCore
{
	/// <summary>The player's coins: earned on the offer wall (TrialpayIntegration), spent on packs.</summary>
	sealed class TapPointsManager : Singleton<TapPointsManager>
	{
		internal Action<int> CreditsObtained;

		const string SaveFileName = "credits.sav";

		int credits;
		bool loaded;
		TapPointsHandler handler;

		string Vic
		{
			get { return Singleton<AppSettings>.Instance.Get("TrialpayVic", string.Empty); }
		}

		string Sid
		{
			get { return Singleton<AppSettings>.Instance.Get("TrialpaySid", string.Empty); }
		}

		/// <summary>Asks the offer wall for the points earned; the answer comes through CreditsObtained.</summary>
		internal void AskForCredits()
		{
			if (!handler)
			{
				GameObject go = new GameObject("TapPointsHandler");
				UnityEngine.Object.DontDestroyOnLoad(go);
				handler = go.AddComponent<TapPointsHandler>();
				TrialpayIntegration.SetCallbackHandler(handler);
			}
			TrialpayIntegration.query(Vic, Sid);
		}

		internal void RetireScorePoint(int amount)
		{
			Load();
			credits -= amount;
			Save();
			if (CreditsObtained != null)
				CreditsObtained(credits);
		}

		/// <summary>Opens the offer wall, where coins are earned.</summary>
		internal void AddScorePoint()
		{
			TrialpayIntegration.openOfferwall(Vic, Sid);
		}

		/// <summary>The offer wall's balance: points earned since the last reply (TrialpayIntegration
		/// withdraws them once reported), added to the coins kept here.</summary>
		internal void OnPointsReceived(string balance)
		{
			Load();
			int points = int.Parse(balance);
			if (points != 0)
			{
				credits += points;
				Save();
			}
			if (CreditsObtained != null)
				CreditsObtained(credits);
		}

		// Read once.
		void Load()
		{
			if (loaded)
				return;
			loaded = true;
			ConfigFileReader reader = ConfigFileReader.Open(SaveFileName);
			if (reader != null)
				credits = reader.ReadInt();
		}

		void Save()
		{
			TextFileWriter writer = new TextFileWriter(ConfigFileReader.SavePath(SaveFileName));
			writer.Write(credits);
			writer.Close();
		}
	}
}
