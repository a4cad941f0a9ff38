using UnityEngine;

/// <summary>
/// The dancer-cues widget of the HUD: a small dancer (DancerCues, on this object or a child) that dances
/// the song's animation a few cue marks ahead of the music, so the player sees the moves coming.
/// </summary>
public class CuesMgr : MonoBehaviour
{
	private DancerCues dancer;

	private DancerCues Dancer
	{
		get
		{
			if (!dancer)
				dancer = GetComponentInChildren<DancerCues>();
			return dancer;
		}
	}

	/// <summary>On each cue beat, puts the cue dancer back 4 cue marks ahead of that beat.</summary>
	public void OnBeat(int beat)
	{
		if (!Dancer)
			return;
		TrackData track = GameCore.Singleton<GameCore.GameController>.Instance.GetTrackData();
		Dancer.SeekAnim((beat + 4 * track.BeatModuloFactor) * track.BeatPeriod);
	}

	/// <summary>Shows or hides the cue dancer; it keeps dancing in time while hidden.</summary>
	public void ShowCues(bool show)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
			r.enabled = show;
	}

	public void Pause(bool pause)
	{
		if (!Dancer)
			return;
		if (pause)
			Dancer.PauseAnim();
		else
			Dancer.ResumeAnim(delegate { });
	}

	public void PlayAnim(string name)
	{
		if (Dancer)
			Dancer.PlayAnim(name);
	}

	public void PauseAnim()
	{
		if (Dancer)
			Dancer.PauseAnim();
	}
}
