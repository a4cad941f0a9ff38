/*
 * Pauses the game: Enter shows the pause display and freezes the camera director, Manage defers to
 * the base state, and Exit unfreezes the camera.
 */
using UnityEngine;

/**************************************************************************/
/*! 
    @class PauseState
*/
/**************************************************************************/
public class PauseState : AGameState
{

	// ------------------------------------------------------
	public PauseState() 
	{
	}


    // ------------------------------------------------------
	public override GameCore.Phase state 
    {
		get 
        {
			return GameCore.Phase.PAUSE;
		}
	}


    // ------------------------------------------------------
	public override void Enter()
	{
		if(this.Hud)
		{
			this.Hud.DisplayPause();
		}
        GameCore.Singleton<GameCore.CameraDirector>.Instance.Freeze();
	}


    // ------------------------------------------------------
	public override GameCore.Phase Manage()
	{
		return base.Manage();
	}


    // ------------------------------------------------------
	public override void Exit()
	{
		// Pairs with the Freeze in Enter, so the camera stays frozen exactly while this state is
		// active.
		GameCore.Singleton<GameCore.CameraDirector>.Instance.Unfreeze();
	}
}
