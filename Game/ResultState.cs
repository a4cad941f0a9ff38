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
			
			GameCore.ChoreographyData class_event = GameCore.Singleton<GameCore.PlaylistProvider>.Instance.GetCurrentChoreography();
            GameCore.Singleton<GameCore.GameController>.Instance.IsLevelUp = false;
            
            if (class_event != null)
            {
                bool isFeaturedFan = false;
                if (class_event.FeaturedMove != null)
                {
                    isFeaturedFan = (class_event.FeaturedMove != null && class_event.FeaturedMove.IsFeatured == true);
                }
                
                bool isSupriseFan = GameCore.Singleton<GameCore.GameController>.Instance.Session.GetSurpriseFanRatio() >= 1.0f ? true : false;
                
                // Es un evento de levelup y ha llegado a cierto score?
                if (class_event.Goal.IsCompleted() || isFeaturedFan || isSupriseFan)
                {
			        action = GameCore.Phase.Reward;
			        GameCore.Singleton<GameCore.GameController>.Instance.IsLevelUp = true;		
			    }
			    
			    int randomValue = Random.Range(0, 5);
			    var isAsolShow = class_event.SocialSharingActivated  && (((GameCore.Singleton<GameCore.GameController>.Instance.CurrentTier == GameCore.Tier.Class) || randomValue < 1));
			    if (isAsolShow)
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
