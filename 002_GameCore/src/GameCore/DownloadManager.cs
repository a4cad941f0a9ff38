using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
	sealed class DownloadManager: Singleton<DownloadManager>, IMotionListener
	{
		internal bool Register(TrackData track) { throw new System.NotImplementedException(); }
		internal TrackData GetTrack(int id) { throw new System.NotImplementedException(); }
		internal int GetTrackCount() { throw new System.NotImplementedException(); }
		internal TrackData GetTrackAt(int index) { throw new System.NotImplementedException(); }
		internal bool CheckAndDownloadTrack(TrackData track) { throw new System.NotImplementedException(); }
		internal bool DownloadAllTracks() { throw new System.NotImplementedException(); }
		internal string GetLocalBundlePath(int id) { throw new System.NotImplementedException(); }
		internal void RemoveInLocalBundle(int id) { throw new System.NotImplementedException(); }

		public void OnFrameReceived(ConfigFileReader reader) { throw new System.NotImplementedException(); }
		public void OnVoiceReceived(TextFileWriter writer) { throw new System.NotImplementedException(); }

		static string downloadPath;
		List<TrackData> tracks;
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
