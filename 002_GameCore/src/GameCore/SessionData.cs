using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
    internal sealed class SessionData : IMotionListener
    {
		internal SessionRecord CurrentRecord;
		internal void StartTrack(int trackId) { throw new System.NotImplementedException(); }
		internal void EndTrack() { throw new System.NotImplementedException(); }
		internal void DiscardTrack() { throw new System.NotImplementedException(); }
		internal float GetPerformance() { throw new System.NotImplementedException(); }
		internal float GetPlayedSec() { throw new System.NotImplementedException(); }
		internal float GetSurpriseFanRatio() { throw new System.NotImplementedException(); }

		public void OnFrameReceived(ConfigFileReader reader) { throw new System.NotImplementedException(); }
		public void OnVoiceReceived(TextFileWriter writer) { throw new System.NotImplementedException(); }

        #region -----✄Constructeur✄-----
        internal SessionData ()
        {
            records = new List<SessionRecord>();
            completedIds = new List<int>();
            deviceId = SystemInfo.deviceUniqueIdentifier;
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
