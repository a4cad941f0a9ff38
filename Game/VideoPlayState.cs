/*
 * Score phase without beat handling, euphoria effects or detector control. Enter shows the HUD and
 * starts the track, whose end event sets toManage so that Manage returns Outro. Exit pauses the
 * track and detaches the handler.
 */
using UnityEngine;

/**************************************************************************/
/*! 
    @class VideoPlayState
*/
/**************************************************************************/
public class VideoPlayState : AGameState
{
    private bool toManage;			// when the play is over for the game state manager


	// ------------------------------------------------------
	public VideoPlayState() 
	{
	}


	// ------------------------------------------------------
	public override GameCore.Phase state 
    {
		get 
        {
			return GameCore.Phase.Score;
		}
	}
	
	
	// ------------------------------------------------------
	public override void Enter()
	{
		this.toManage = false;
		// The track event is static, so this handler stays attached until Exit removes it.
		Track.OnTrackEnd += this.OnTrackEnd;
		
		if(this.Hud)
		{
			this.Hud.DisplayHUD();
		}

		if (GameCore.Singleton<GameCore.GameController>.Instance.GetTrack() != null)
		{
			// PlayTrack with no argument listens for the track end, which this state needs in
			// order to leave.
			GameCore.Singleton<GameCore.GameController>.Instance.GetTrack().PlayTrack();
		}
	}


	// ------------------------------------------------------
	public override GameCore.Phase Manage()
	{
		if(this.toManage)
		{
			return GameCore.Phase.Outro;
		}
		else
		{
			return base.Manage();
		}
	}
	
	
	// ------------------------------------------------------
	public override void Exit()
	{
		if (GameCore.Singleton<GameCore.GameController>.Instance.GetTrack() != null) GameCore.Singleton<GameCore.GameController>.Instance.GetTrack().PauseTrack();
		Track.OnTrackEnd -= this.OnTrackEnd;
	}


	private void OnTrackEnd()
	{
		this.toManage = true;
	}
}
