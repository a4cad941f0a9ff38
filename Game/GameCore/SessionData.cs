using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
    internal sealed class SessionData : ISaveable
    {
		internal SessionRecord CurrentRecord;
		/// <summary>Mellatro grades in a row that earn a surprise fan.</summary>
		internal const int SurpriseFanRun = 16;
		int mellatroRun;
		float lastTrackTime;

		/// <summary>Opens the record of a track.</summary>
		internal void StartTrack(int trackId)
		{
			CurrentRecord = new SessionRecord();
			CurrentRecord.TrackId = trackId;
			mellatroRun = 0;
			lastTrackTime = 0f;
		}

		/// <summary>Closes the open record when its track has played to the end.</summary>
		internal void EndTrack()
		{
			if (CurrentRecord == null)
				return;
			CatchUp();
			records.Add(CurrentRecord);
			if (!completedIds.Contains(CurrentRecord.TrackId))
				completedIds.Add(CurrentRecord.TrackId);
			CurrentRecord = null;
		}

		internal void DiscardTrack()
		{
			CurrentRecord = null;
		}

		/// <summary>Stars of the open track, or of the last one, 0..5.</summary>
		internal float GetPerformance()
		{
			SessionRecord record = LastRecord();
			return record == null ? 0f : 5f * record.Accuracy;
		}

		internal float GetPlayedSec()
		{
			SessionRecord record = LastRecord();
			return record == null ? 0f : record.PlayedSec;
		}

		/// <summary>Longest Mellatro run of the open (or last) track over SurpriseFanRun: 1 or more earns a surprise fan.</summary>
		internal float GetSurpriseFanRatio()
		{
			SessionRecord record = LastRecord();
			return record == null ? 0f : record.BestMellatroRun / (float)SurpriseFanRun;
		}

		SessionRecord LastRecord()
		{
			if (CurrentRecord != null)
				return CurrentRecord;
			return records.Count > 0 ? records[records.Count - 1] : null;
		}

		void OnActionTriggered(MoveGrade grade, int actionId, float time)
		{
			if (CurrentRecord == null)
				return;
			if (grade == MoveGrade.Miss)
				CurrentRecord.Misses++;
			else
				CurrentRecord.Moves++;
			CurrentRecord.Points += (int)grade;
			mellatroRun = grade == MoveGrade.Mellatro ? mellatroRun + 1 : 0;
			if (mellatroRun > CurrentRecord.BestMellatroRun)
				CurrentRecord.BestMellatroRun = mellatroRun;
		}

		// The played seconds follow the track's time at each beat.
		void OnBeat(int beat)
		{
			Track track = Singleton<GameController>.Instance.GetTrack();
			if (track != null)
				AdvanceTo(track.GetComponent<AudioSource>().time);
		}

		// The played seconds up to the track's time; raised first at the track's end, so the song's
		// whole time is counted before the end of the song is recorded.
		void CatchUp()
		{
			Track track = Singleton<GameController>.Instance.GetTrack();
			if (track != null)
			{
				// A clip that has played out is stopped and back at 0: it was played up to its length.
				AudioSource audio = track.GetComponent<AudioSource>();
				AdvanceTo(audio.isPlaying || audio.clip == null ? audio.time : audio.clip.length);
			}
		}

		void AdvanceTo(float trackTime)
		{
			if (CurrentRecord != null && trackTime > lastTrackTime)
				CurrentRecord.PlayedSec += trackTime - lastTrackTime;
			lastTrackTime = trackTime;
		}

		public void ReadFrom(ConfigFileReader reader)
		{
			deviceId = reader.ReadString();
			records = new List<SessionRecord>();
			int count = reader.ReadInt();
			for (int i = 0; i < count; i++)
			{
				SessionRecord record = new SessionRecord();
				reader.Read(record);
				records.Add(record);
			}
			completedIds = new List<int>();
			count = reader.ReadInt();
			for (int i = 0; i < count; i++)
				completedIds.Add(reader.ReadInt());
		}

		public void WriteTo(TextFileWriter writer)
		{
			writer.Write(deviceId);
			writer.Write(records.Count);
			foreach (SessionRecord record in records)
				writer.Write(record);
			writer.Write(completedIds.Count);
			foreach (int id in completedIds)
				writer.Write(id);
		}

        #region -----✄Constructeur✄-----
        internal SessionData ()
        {
            records = new List<SessionRecord>();
            completedIds = new List<int>();
            deviceId = SystemInfo.deviceUniqueIdentifier;
            TrackEventKey.ActionTriggered += OnActionTriggered;
            Track.OnBeat += OnBeat;
            Track.OnTrackEnd += CatchUp;
        }
        #endregion -----✄Constructeur✄-----

        #region -----✄Propriétés✄-----
        internal List<int> CompletedIds {
            get {
                return completedIds;
            }
            
            set {
                completedIds = value;
            }
        }
        
        internal List<SessionRecord> Records {
            get {
                return records;
            }
            
            set {
                records = value;
            }
        }

        internal string DeviceId {
            get {
                return deviceId;
            }
        }
        #endregion -----✄Propriétés✄-----

        #region -----✄Donnée privées✄-----
        private List<SessionRecord> records;
        private string deviceId;
        private List<int> completedIds;
        #endregion -----✄Donnée privées✄-----
    }
}
