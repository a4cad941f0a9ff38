/*
 * Shows the reward display and returns to TrackList once the HUD reports Continue; until then it
 * defers to the base state.
 */
using UnityEngine;

/**************************************************************************/
/*! 
    @class RewardState
*/
/**************************************************************************/
public class RewardState : AGameState
{
    private bool toManage;
    public RewardState()
	{

	}
	
	
	// ------------------------------------------------------
	public override GameCore.Phase state 
    {
		get 
        {
			return GameCore.Phase.Reward;
		}
	}
	
	
	// ------------------------------------------------------
	public override void Enter()
	{
		this.toManage = false;
		if(this.Hud)
		{
			this.Hud.DisplayReward();
		}
	}
	
	
	// ------------------------------------------------------
	public override GameCore.Phase Manage()
	{
		// Polled on every call, so the reward stays up until the player continues.
		this.toManage = (this.Hud.Continue);		
		if(this.toManage)
		{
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
