namespace GameCore
{
	/// <summary>What the player did during one track.</summary>
	sealed class SessionRecord : ISaveable
	{
		internal int TrackId;
		internal float PlayedSec;
		/// <summary>Actions graded better than a miss, and misses.</summary>
		internal int Moves;
		internal int Misses;
		/// <summary>Sum of the grades: Nice 1, Hot 2, Mellatro 3.</summary>
		internal int Points;
		/// <summary>Longest run of Mellatro grades in a row.</summary>
		internal int BestMellatroRun;

		/// <summary>Points over the best possible points, 0..1.</summary>
		internal float Accuracy
		{
			get { return Moves + Misses == 0 ? 0f : Points / (3f * (Moves + Misses)); }
		}

		public void ReadFrom(ConfigFileReader reader)
		{
			TrackId = reader.ReadInt();
			PlayedSec = reader.ReadFloat();
			Moves = reader.ReadInt();
			Misses = reader.ReadInt();
			Points = reader.ReadInt();
			BestMellatroRun = reader.ReadInt();
		}

		public void WriteTo(TextFileWriter writer)
		{
			writer.Write(TrackId);
			writer.Write(PlayedSec);
			writer.Write(Moves);
			writer.Write(Misses);
			writer.Write(Points);
			writer.Write(BestMellatroRun);
		}
	}
}
