using UnityEngine;
using System.Collections;

using GameCore;

public class VideoSongMode : GameMode
{
	public override Tier gameMode { get { return Tier.videosong; } }
	
	
	protected override void PreLoadStart()
	{
		base.PreLoadStart();
		string name = Singleton<GameController>.instance.GetCurrentSongInfos().SongTitle;
	}

	protected override IEnumerator Load()
	{
		string trackBundle = "Track_Video_";
		trackBundle+=Singleton<GameController>.instance.GetCurrentSongInfos().ID;
		AsyncOperation LevelLoaderASync = Application.LoadLevelAdditiveAsync(trackBundle);
		yield return LevelLoaderASync;
	}
}
