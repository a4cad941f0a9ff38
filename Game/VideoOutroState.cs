/*
 * Outro phase that lasts two Manage calls: the first raises toManage and returns the base phase,
 * and the next returns NextSong. Enter resets the flag so each entry restarts that count; Exit
 * does nothing.
 */
using UnityEngine;

/**************************************************************************/
/*! 
    @class VideoOutroState
*/
/**************************************************************************/
public class VideoOutroState : AGameState
{
    /// <summary>
    /// False after Enter and true after the first Manage call, whatever happens in between.
    /// </summary>
    private bool toManage;


	// ------------------------------------------------------
	public VideoOutroState() 
	{
	}


	// ------------------------------------------------------
	public override GameCore.Phase state 
    {
		get 
        {
			return GameCore.Phase.Outro;
		}
	}
	
	
	// ------------------------------------------------------
	public override void Enter()
	{
		this.toManage = false;
        float performance = GameCore.Singleton<GameCore.GameController>.Instance.Session.GetPerformance();    

        string outroAnim;

        if (performance >= 4.0f) // euphoria perfect
        {
            outroAnim = "OutroPerfect";
        }
        else if (performance >= 2.0f) // Good
        {
            outroAnim = "OutroGood";
        }
        else // ok
        {
            outroAnim = "OutroOk";
        }
	}


	// ------------------------------------------------------
	public override GameCore.Phase Manage()
	{
        // Nothing here waits for an animation or sound, so the phase ends on the second Manage
        // call after entry.
        if (this.toManage)
        {
            return GameCore.Phase.NextSong;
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

	}
}
