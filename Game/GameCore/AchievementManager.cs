namespace GameCore
{
	/// <summary>The medals of a profile: counters fed at the end of every song, each medal unlocked when its counter reaches its threshold.</summary>
	public sealed class AchievementManager : ISaveable
	{
		enum Counter
		{
			BestStars,		// best stars of a song (whole stars)
			Venues,			// bit per EVenue danced in
			Songs,			// different songs danced
			Plays,			// songs played
			ClassSongs,		// songs played within a class
			BestTechnique,	// best accuracy of a song, in percent (rounded as the statistics show it)
			EuphoriaSongs,	// songs ended in full euphoria
			Count
		}

		/// <summary>The rule of each medal, in the order of Achievement: the counter it reads and the value that unlocks it.</summary>
		static readonly int[,] Rules =
		{
			{ (int)Counter.BestStars, 3 },			// BronzeStar
			{ (int)Counter.BestStars, 4 },			// SilverStar
			{ (int)Counter.BestStars, 5 },			// GoldStar
			{ (int)Counter.Venues, (int)EVenue.Count },	// WorldTraveler
			{ (int)Counter.Songs, 10 },				// TotalDancer
			{ (int)Counter.ClassSongs, 5 },			// BronzeClass
			{ (int)Counter.ClassSongs, 25 },		// SilverClass
			{ (int)Counter.ClassSongs, 100 },		// GoldClass
			{ (int)Counter.Plays, 10 },				// MellatroFan
			{ (int)Counter.Plays, 50 },				// MellatroLover
			{ (int)Counter.Plays, 100 },			// MellatroAfficionado
			{ (int)Counter.BestTechnique, 80 },		// MellatroExpert
			{ (int)Counter.BestTechnique, 90 },		// MellatroPro
			{ (int)Counter.BestTechnique, 100 },	// MellatroMaster
			{ (int)Counter.EuphoriaSongs, 1 },		// MellatroHeat
			{ (int)Counter.EuphoriaSongs, 10 },		// MellatroFire
			{ (int)Counter.EuphoriaSongs, 25 }		// MellatroInferno
		};

		int[] counters = new int[(int)Counter.Count];
		bool featured;

		/// <summary>A medal was unlocked by the last song.</summary>
		internal bool IsFeatured { get { return featured; } }

		internal bool IsAchievementUnlocked(Achievement achievement)
		{
			return Value((Counter)Rules[(int)achievement, 0]) >= Rules[(int)achievement, 1];
		}

		/// <summary>True while the medal is on its way: some of it is done but not all.</summary>
		internal bool IsActionDone(Achievement achievement, ref int current, ref int ofActions)
		{
			current = Value((Counter)Rules[(int)achievement, 0]);
			ofActions = Rules[(int)achievement, 1];
			return current > 0 && current < ofActions;
		}

		/// <summary>Counts a finished song: its stars (0..5), accuracy (0..1), venue, whether it is new to the profile, played in a class, ended in full euphoria.</summary>
		internal void OnTrackPlayed(float stars, float accuracy, EVenue venue, bool newSong, bool classSong, bool euphoria)
		{
			bool[] before = new bool[Rules.GetLength(0)];
			for (int i = 0; i < before.Length; i++)
				before[i] = IsAchievementUnlocked((Achievement)i);

			counters[(int)Counter.BestStars] = System.Math.Max(counters[(int)Counter.BestStars], (int)stars);
			if (venue > EVenue.None && venue < EVenue.Count)
				counters[(int)Counter.Venues] |= 1 << (int)venue;
			if (newSong)
				counters[(int)Counter.Songs]++;
			counters[(int)Counter.Plays]++;
			if (classSong)
				counters[(int)Counter.ClassSongs]++;
			counters[(int)Counter.BestTechnique] = System.Math.Max(counters[(int)Counter.BestTechnique], (int)(accuracy * 100f + 0.5f));
			if (euphoria)
				counters[(int)Counter.EuphoriaSongs]++;

			featured = false;
			for (int i = 0; i < before.Length; i++)
				if (!before[i] && IsAchievementUnlocked((Achievement)i))
					featured = true;
		}

		int Value(Counter counter)
		{
			int value = counters[(int)counter];
			if (counter != Counter.Venues)
				return value;
			int venues = 0;
			for (; value != 0; value >>= 1)
				venues += value & 1;
			return venues;
		}

		public void ReadFrom(ConfigFileReader reader)
		{
			int count = reader.ReadInt();
			for (int i = 0; i < count; i++)
			{
				int value = reader.ReadInt();
				if (i < counters.Length)
					counters[i] = value;
			}
		}

		public void WriteTo(TextFileWriter writer)
		{
			writer.Write(counters.Length);
			foreach (int value in counters)
				writer.Write(value);
		}
	}
}
