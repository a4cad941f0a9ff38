using UnityEngine;
using GameCore;

public class MenuRoot : MonoBehaviour
{
	public enum MenuMode
	{
		PLAY,
		FULL_CLASS,
		COACH_CLASS,
		PROGRESS_TRACKER
	}

	public MenuMode CurrentMenuMode;
	public EVenue SelectedVenue = EVenue.None;
	public EVenue CurrentTrackVenue = EVenue.None;
	public bool ObjectiveJustCreated;
	public bool NeedToCheckTracks = true;
	public MenuTracker Tracker;

	public bool CanNavigate { get { throw new System.NotImplementedException(); } }

	public void AddMenuPageObject(GameObject page) { throw new System.NotImplementedException(); }
	public void PlaySound(string key) { throw new System.NotImplementedException(); }
	public void PlayMusic(int trackId, bool preview) { throw new System.NotImplementedException(); }
	public void StopMusic() { throw new System.NotImplementedException(); }
	public void MuteMusic(bool mute) { throw new System.NotImplementedException(); }
	public void LaunchGameJingle() { throw new System.NotImplementedException(); }
}
