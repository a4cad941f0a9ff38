using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
	/// <summary>
	/// The cameras of the game scene are objects found by name ("Main Camera", "CamIntroVenue", "CamIntro",
	/// "CamEuphoria", "CamOutro..."), each with an optional Animation holding its camera move. Playing a
	/// camera makes it the only active one of the cameras the director knows and plays its move.
	/// </summary>
	sealed class CameraDirector : Singleton<CameraDirector>
	{
		internal string CurrentCameraName = string.Empty;

		// The cameras the game plays by name; the dancer's intro camera becomes "CamIntro" later and is known once played.
		static readonly string[] SceneCameras = { "Main Camera", "CamIntroVenue", "CamEuphoria", "CamOutroPerfect", "CamOutroGood", "CamOutroOk", "CamOutroVenue" };

		readonly List<GameObject> cameras = new List<GameObject>();
		GameObject current;
		bool currentLoop;

		/// <summary>Plays the current camera's move again.</summary>
		internal void PlayCamera()
		{
			if (CurrentCameraName != string.Empty)
				Play(CurrentCameraName, currentLoop, true, null);
		}

		internal bool PlayCamera(string cameraName)
		{
			return Play(cameraName, false, true, null);
		}

		internal bool PlayCamera(string cameraName, bool loop)
		{
			return Play(cameraName, loop, true, null);
		}

		/// <summary>onEnd runs when the move ends, at once when there is no move to wait for (no camera, or no Animation).</summary>
		internal bool PlayCamera(string cameraName, Action onEnd)
		{
			return Play(cameraName, false, true, onEnd);
		}

		internal void StopCamera()
		{
			if (current == null)
				return;
			current.GetComponent<CameraMove>().OnEnd = null;
			Animation anim = current.GetComponent<Animation>();
			if (anim != null)
				anim.Stop();
		}

		internal void Freeze()
		{
			SetSpeed(0f);
		}

		internal void Unfreeze()
		{
			SetSpeed(1f);
		}

		/// <summary>A game scene has loaded: forget the previous scene's cameras and know this one's.</summary>
		internal void OnLoadingEnd()
		{
			ForgetCameras();
			foreach (string cameraName in SceneCameras)
				Find(cameraName);
		}

		/// <summary>Forgets the cameras and the current camera, as when a new scene starts.</summary>
		internal void ForgetCameras()
		{
			cameras.Clear();
			current = null;
			CurrentCameraName = string.Empty;
			currentLoop = false;
		}

		/// <summary>Makes the named camera the current one; its move plays only when `animate`. False when there is no such camera.</summary>
		internal bool SelectCamera(string cameraName, bool animate)
		{
			return Play(cameraName, false, animate, null);
		}

		bool Play(string cameraName, bool loop, bool animate, Action onEnd)
		{
			GameObject cam = Find(cameraName);
			if (cam == null)
			{
				if (onEnd != null)
					onEnd();
				return false;
			}

			foreach (GameObject other in cameras)
			{
				if (other != cam)
					other.SetActive(false);
			}
			cam.SetActive(true);
			current = cam;
			CurrentCameraName = cameraName;
			currentLoop = loop;

			CameraMove move = cam.GetComponent<CameraMove>();
			if (move == null)
				move = cam.AddComponent<CameraMove>();
			move.OnEnd = null;

			Animation anim = cam.GetComponent<Animation>();
			if (!animate || anim == null || anim.clip == null)
			{
				if (onEnd != null)
					onEnd();
				return true;
			}

			anim.Stop();
			anim.Play();
			anim[anim.clip.name].wrapMode = loop ? WrapMode.Loop : WrapMode.Once;
			anim[anim.clip.name].speed = 1f;
			move.OnEnd = onEnd;
			return true;
		}

		// A known camera of that name, else the active scene object of that name (then known).
		GameObject Find(string cameraName)
		{
			cameras.RemoveAll(c => c == null);
			foreach (GameObject cam in cameras)
			{
				if (cam.name == cameraName)
					return cam;
			}
			GameObject found = GameObject.Find(cameraName);
			if (found != null)
				cameras.Add(found);
			return found;
		}

		void SetSpeed(float speed)
		{
			if (current == null)
				return;
			Animation anim = current.GetComponent<Animation>();
			if (anim != null && anim.clip != null && anim[anim.clip.name] != null)
				anim[anim.clip.name].speed = speed;
		}

		/// <summary>Calls back when the camera's move has ended (a frozen move is still playing).</summary>
		sealed class CameraMove : MonoBehaviour
		{
			internal Action OnEnd;

			void Update()
			{
				if (OnEnd == null || GetComponent<Animation>().isPlaying)
					return;
				Action onEnd = OnEnd;
				OnEnd = null;
				onEnd();
			}
		}
	}
}
