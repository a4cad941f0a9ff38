using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
	sealed class DownloadManager: Singleton<DownloadManager>, IMotionListener
	{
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
