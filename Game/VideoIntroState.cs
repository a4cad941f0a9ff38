/*
 * Intro phase that clears the HUD display on entry and lasts two Manage calls: the first sets
 * toManage and returns the base phase, and the second returns Score. Exit shows a flash.
 */
using UnityEngine;

/**************************************************************************/
/*! 
    @class VideoIntroState
*/
/**************************************************************************/
public class VideoIntroState : AGameState
{

    private bool toManage;

	// ------------------------------------------------------
	public VideoIntroState() 
	{
	}


    // ------------------------------------------------------
	public override GameCore.Phase state 
    {
		get 
        {
			return GameCore.Phase.Intro;
		}
	}
	
	
    // ------------------------------------------------------
	public override void Enter()
	{
		this.toManage = false;
		
		if(this.Hud)
		{
			this.Hud.RemoveDisplay(false);
		}
	}


    // ------------------------------------------------------
	public override GameCore.Phase Manage()
	{
		// The flag is raised only in the else branch, so Score is never returned on the first call
		// after Enter.
		if(this.toManage)
		{
			return GameCore.Phase.Score;
		}
		else
		{
            this.toManage = true;
			return base.Manage();
		}
	}
	
	
	// ------------------------------------------------------
	public override void Exit()
	{
		if(this.Hud)
		{
			this.Hud.DisplayFlash();
		}		
	}
}
