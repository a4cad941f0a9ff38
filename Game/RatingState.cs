/*
 * Shows the rating display and, once the HUD reports Continue, moves on to Reward or TrackList.
 */
using UnityEngine;

/**************************************************************************/
/*! 
    @class RatingState
*/
/**************************************************************************/
public class RatingState : AGameState
{
    private bool toManage;


	// ------------------------------------------------------
	public RatingState() 
	{
	}


	// ------------------------------------------------------
	public override GameCore.Phase state 
    {
		get 
        {
			return GameCore.Phase.Rating;
		}
	}
	
	
	// ------------------------------------------------------
	public override void Enter()
	{
		this.toManage = false;
		
		if(this.Hud)
		{
			this.Hud.DisplayRating();
		}
	}


	// ------------------------------------------------------
	public override GameCore.Phase Manage()
	{
		// Re-read on every call; the state stays put while the HUD has not signalled Continue.
		this.toManage = (this.Hud.Continue);
		
		if(this.toManage)
		{
			// ResultState sets IsLevelUp even when it chose Rating over Reward, so a level-up
			// reward still follows the rating.
			if(GameCore.Singleton<GameCore.GameController>.Instance.IsLevelUp)
			{
				// level up !!!!!
				return GameCore.Phase.Reward;
			}
			return GameCore.Phase.TrackList;
		}
		else
		{
			return base.Manage();
		}
	}
	
	
	// ------------------------------------------------------
	public override void Exit()
	{
	}
}
