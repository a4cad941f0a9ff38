/*
 * Keeps the known tracks and their download state, and remembers each track's status in
 * downloads.sav between runs. Registering a track restores its saved status. A download request
 * marks the track PENDING and queues it, and DownloadNext runs the queue one track at a time in a
 * coroutine on a hidden object that survives scene loads, writing the bundle under the persistent
 * data path. Progress and results reach the menu page by message and other code through the two
 * static events. Save merges the live statuses into the saved table and rewrites the whole file.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GameCore
{
	sealed class DownloadManager: Singleton<DownloadManager>, ISaveable
	{
		const string SaveFileName = "downloads.sav";

		/// <summary>Adds a track once (by ID) and gives it back its saved status.</summary>
		internal bool Register(TrackData track)
		{
			// A track whose ID is already registered is refused, and the existing one is kept.
			if (GetTrack(track.ID))
				return false;
			// Entries that test false as objects are dropped before the new track is added.
			tracks.RemoveAll(t => !t);
			LoadStatuses();
			TrackData.DownloadStatus saved;
			// Pre-installed tracks keep the status they came with; the saved table is read from
			// disk only on the first registration.
			if (!track.PreInstall && savedStatus.TryGetValue(track.ID, out saved))
			{
				// A download cut short starts again; an installed bundle must still be there.
				if (saved == TrackData.DownloadStatus.PENDING || saved == TrackData.DownloadStatus.INSTALLING
					|| (saved == TrackData.DownloadStatus.INSTALLED && !File.Exists(LocalFile(track.ID))))
					saved = TrackData.DownloadStatus.DOWNLOADABLE;
				track.Status = saved;
			}
			tracks.Add(track);
			return true;
		}

		internal TrackData GetTrack(int id)
		{
			foreach (TrackData t in tracks)
				if (t && t.ID == id)
					return t;
			return null;
		}

		internal int GetTrackCount()
		{
			return tracks.Count;
		}

		internal TrackData GetTrackAt(int index)
		{
			// No bounds check: valid indexes run from 0 to GetTrackCount() - 1.
			return tracks[index];
		}

		/// <summary>Queues the download of a track that is owned and not on the device yet.</summary>
		internal bool CheckAndDownloadTrack(TrackData track)
		{
			// Returns false when offline or when the track is in any state but DOWNLOADABLE.
			// Marking it PENDING at once means a second request for the same track is refused.
			if (Application.internetReachability == NetworkReachability.NotReachable)
				return false;
			if (track.Status != TrackData.DownloadStatus.DOWNLOADABLE)
				return false;
			track.Status = TrackData.DownloadStatus.PENDING;
			queue.Add(track);
			ShowStatus(track);
			DownloadNext();
			return true;
		}

		internal bool DownloadAllTracks()
		{
			bool started = false;
			// Iterates a copy of the list and returns true if at least one download was queued.
			foreach (TrackData track in tracks.ToArray())
				if (track.Status == TrackData.DownloadStatus.DOWNLOADABLE)
					started |= CheckAndDownloadTrack(track);
			return started;
		}

		/// <summary>The downloaded bundle; a pre-installed track that is not on the device is read
		/// from the content server. "" when there is none.</summary>
		internal string GetLocalBundlePath(int id)
		{
			string path = LocalFile(id);
			if (File.Exists(path))
				return path;
			TrackData track = GetTrack(id);
			// With no local file, the server address is returned only for an AVAILABLE track;
			// every other case gives the empty string.
			if (track && track.Status == TrackData.DownloadStatus.AVAILABLE)
				return RemoteFile(id);
			return string.Empty;
		}

		internal void RemoveInLocalBundle(int id)
		{
			string path = LocalFile(id);
			if (File.Exists(path))
				File.Delete(path);
			TrackData track = GetTrack(id);
			// Pre-installed tracks keep their status after their file is removed; the new state is
			// written to disk at once.
			if (track && !track.PreInstall)
				track.Status = TrackData.DownloadStatus.DOWNLOADABLE;
			Save();
		}

		public void ReadFrom(ConfigFileReader reader)
		{
			// The table is cleared, then filled from a count followed by that many id and status
			// pairs; a repeated id keeps the later status.
			savedStatus.Clear();
			for (int i = reader.ReadInt(); i > 0; i--)
			{
				int id = reader.ReadInt();
				savedStatus[id] = (TrackData.DownloadStatus)reader.ReadInt();
			}
		}

		public void WriteTo(TextFileWriter writer)
		{
			writer.Write(savedStatus.Count);
			foreach (KeyValuePair<int, TrackData.DownloadStatus> item in savedStatus)
			{
				writer.Write(item.Key);
				writer.Write((int)item.Value);
			}
		}

		static string LocalFile(int id)
		{
			downloadPath = Application.persistentDataPath;
			return Path.Combine(downloadPath, "Track_" + id + ".unity3d");
		}

		static string RemoteFile(int id)
		{
			return Singleton<AppSettings>.Instance.TrackContentUrl + "Track_" + id + ".unity3d";
		}

		// One download at a time, on a hidden object kept across scenes.
		void DownloadNext()
		{
			// A download running on a living host blocks a new start. If the host object was
			// destroyed, its coroutine ended with it, so the flag is cleared and the queue goes
			// on.
			if (isDownloading && host)
				return;
			isDownloading = false;
			if (queue.Count == 0)
				return;
			if (!host)
			{
				GameObject go = new GameObject("DownloadManager");
				Object.DontDestroyOnLoad(go);
				host = go.AddComponent<CoroutineScheduler>();
			}
			// First in, first out.
			TrackData track = queue[0];
			queue.RemoveAt(0);
			isDownloading = true;
			host.StartCoroutine(Download(track));
		}

		IEnumerator Download(TrackData track)
		{
			WWW www = new WWW(RemoteFile(track.ID));
			track.InstallProgress = 1;
			if (startedDownload != null)
				startedDownload(track);
			ShowStatus(track);
			while (!www.isDone)
			{
				int shown = track.InstallProgress;
				// Progress is held between 1 and 99 while the request runs, so 100 appears only
				// once the file is written: a progress of 0.456 shows as 45. The menu is told only
				// when the shown number changes.
				track.InstallProgress = Mathf.Clamp((int)(www.progress * 100f), 1, 99);
				if (track.InstallProgress != shown)
					ShowStatus(track);
				yield return null;
			}
			// On failure nothing is written and the track goes back to DOWNLOADABLE, so it can be
			// requested again.
			if (www.error == null)
			{
				File.WriteAllBytes(LocalFile(track.ID), www.bytes);
				track.InstallProgress = 100;
			}
			else
			{
				Debug.Log("DownloadManager: track " + track.ID + " could not be downloaded: " + www.error);
				track.Status = TrackData.DownloadStatus.DOWNLOADABLE;
			}
			// The status is saved and the listeners told before the next queued download starts.
			Save();
			ShowStatus(track);
			isDownloading = false;
			if (finishedDownload != null)
				finishedDownload(track);
			DownloadNext();
		}

		// The menu page on screen redraws the track's button (not every frame: the button's spinner would stop).
		static void ShowStatus(TrackData track)
		{
			// Only an object tagged "MenuPanel" is sent OnUpdateDataBase; with no such object or
			// no receiver, nothing happens.
			GameObject page = GameObject.FindGameObjectWithTag("MenuPanel");
			if (page)
				page.SendMessage("OnUpdateDataBase", track, SendMessageOptions.DontRequireReceiver);
		}

		// Read once.
		void LoadStatuses()
		{
			if (statusesLoaded)
				return;
			statusesLoaded = true;
			ConfigFileReader reader = ConfigFileReader.Open(SaveFileName);
			if (reader != null)
				reader.Read(this);
		}

		void Save()
		{
			// Loading first keeps the saved statuses of tracks not registered in this run, since
			// only registered tracks overwrite their entries.
			LoadStatuses();
			foreach (TrackData t in tracks)
				if (t)
					savedStatus[t.ID] = t.Status;
			TextFileWriter writer = new TextFileWriter(ConfigFileReader.SavePath(SaveFileName));
			writer.Write(this);
			writer.Close();
		}

		Dictionary<int, TrackData.DownloadStatus> savedStatus = new Dictionary<int, TrackData.DownloadStatus>();
		bool statusesLoaded;
		List<TrackData> queue = new List<TrackData>();
		CoroutineScheduler host;

		static string downloadPath;
		List<TrackData> tracks = new List<TrackData>();
		bool isDownloading;
		
		static DownloadManager.StartedDownloadHandler startedDownload;
		internal static event DownloadManager.StartedDownloadHandler OnStartedDownloadAsset{ 
			add { 
				startedDownload += value;
			} 
			remove { 
				startedDownload -= value;
			} 
		}
		
		static DownloadManager.FinishedDownloadHandler finishedDownload;
		internal static event DownloadManager.FinishedDownloadHandler OnFinishedDownloadAsset{ 
			add { 
				finishedDownload += value;
			} 
			remove { 
				finishedDownload -= value;
			} 
		}
		
		internal static int CurrentInstallingTrack {
			get {
				// The first INSTALLING track found gives its ID; 0 means none.
				foreach (TrackData t in Singleton<DownloadManager>.Instance.tracks) {
					if ( t.Status == TrackData.DownloadStatus.INSTALLING )
						return t.ID;
				}
				return 0;
			}
		}
		
		internal delegate void StartedDownloadHandler(TrackData trackdata);
		internal delegate void FinishedDownloadHandler(TrackData trackdata);
	}
}
