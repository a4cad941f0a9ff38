/*
 * Shows the song results and, when the HUD reports Continue, picks the next phase. The default is
 * TrackList. Reward is chosen when the current choreography's goal is completed, it is featured,
 * or the surprise fan ratio has reached 1. Rating is chosen when social sharing is on and either
 * the tier is Class or a one-in-five draw succeeds.
 */
using UnityEngine;

/**************************************************************************/
/*! 
    @class ResultState
*/
/**************************************************************************/
public class ResultState : AGameState
{

    private bool toManage;
    

	// ------------------------------------------------------
	public ResultState() 
	{
	}


	// ------------------------------------------------------
	public override GameCore.Phase state 
    {
		get 
        {
			return GameCore.Phase.Result;
		}
	}
	
	
	// ------------------------------------------------------
	public override void Enter()
	{
		this.toManage = false;
		if(this.Hud)
		{
			this.Hud.DisplayResult();
		}
	}


	// ------------------------------------------------------
	public override GameCore.Phase Manage()
	{
		this.toManage = (this.Hud.Continue);
		
		if(this.toManage)
		{
			GameCore.Phase action = GameCore.Phase.TrackList;
			
			GameCore.ChoreographyData user = GameCore.Singleton<GameCore.PlaylistProvider>.Instance.GetCurrentChoreography();
            // Cleared on every continue so a flag from an earlier song never leaks in; it is set
            // again only with the Reward choice.
            GameCore.Singleton<GameCore.GameController>.Instance.IsLevelUp = false;
            
            if (user != null)
            {
                bool isFeaturedFan = false;
                if (user.Awards != null)
                {
                    isFeaturedFan = (user.Awards != null && user.Awards.IsFeatured == true);
                }
                
                bool isSupriseFan = GameCore.Singleton<GameCore.GameController>.Instance.Session.GetSurpriseFanRatio() >= 1.0f ? true : false;
                
                // Es un evento de levelup y ha llegado a cierto score?
                if (user.Goal.IsCompleted() || isFeaturedFan || isSupriseFan)
                {
			        action = GameCore.Phase.Reward;
			        GameCore.Singleton<GameCore.GameController>.Instance.IsLevelUp = true;		
			    }
			    
			    // Random.Range with int bounds excludes 5 and gives 0 to 4, so randomValue < 1
			    // holds for 0 only: one chance in five.
			    int randomValue = Random.Range(0, 5);
			    var showRating = user.SocialSharingActivated  && (((GameCore.Singleton<GameCore.GameController>.Instance.CurrentTier == GameCore.Tier.Class) || randomValue < 1));
			    // Rating overrides Reward here; RatingState later reads IsLevelUp to reach the
			    // reward.
			    if (showRating)
			    {
			        action = GameCore.Phase.Rating;
			    }
                
            }
			
			
			return action;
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
