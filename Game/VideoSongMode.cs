/*
 * Loads a video song by additively loading the scene named Track_Video_ followed by the track id.
 */
using UnityEngine;
using System.Collections;

using GameCore;

public class VideoSongMode : GameMode
{
	public override Tier gameMode { get { return Tier.VIDEO; } }
	
	
	protected override void PreLoadStart()
	{
		base.PreLoadStart();
		string name = Singleton<GameController>.Instance.GetTrackData().SongTitle;
	}

	protected override IEnumerator Load()
	{
		string trackBundle = "Track_Video_";
		trackBundle+=Singleton<GameController>.Instance.GetTrackData().ID;
		AsyncOperation LevelLoaderASync = Application.LoadLevelAdditiveAsync(trackBundle);
		yield return LevelLoaderASync;
	}
}
