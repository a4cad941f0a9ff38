using System;
using UnityEngine;

namespace GameCore
{
	sealed class CameraDirector : Singleton<CameraDirector>
	{
		internal string CurrentCameraName = string.Empty;

		internal void PlayCamera() { throw new System.NotImplementedException(); }
		internal bool PlayCamera(string cameraName) { throw new System.NotImplementedException(); }
		internal bool PlayCamera(string cameraName, bool loop) { throw new System.NotImplementedException(); }
		internal bool PlayCamera(string cameraName, Action onEnd) { throw new System.NotImplementedException(); }
		internal void StopCamera() { throw new System.NotImplementedException(); }
		internal void Freeze() { throw new System.NotImplementedException(); }
		internal void Unfreeze() { throw new System.NotImplementedException(); }
		internal void OnLoadingEnd() { throw new System.NotImplementedException(); }
		internal void ResetVpInitialized() { throw new System.NotImplementedException(); }
		internal bool SetMicVoicePortOnGameMode(string mode, bool on) { throw new System.NotImplementedException(); }
	}
}
