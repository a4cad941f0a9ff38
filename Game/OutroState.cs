/*
 * Plays the end-of-song outro chosen from the session's performance score and waits for the
 * dancer's outro clip to finish. Enter plays that clip with OnAnimEnd as its completion callback
 * and switches to the camera named "Cam" plus the clip name. It also plays the "OutroSound" source
 * with dance audio settings if it exists, and flashes and clears the HUD. Manage moves to NextSong
 * with the venue camera once the callback has fired.
 */
using UnityEngine;

/**************************************************************************/
/*! 
    @class OutroState
*/
/**************************************************************************/
public class OutroState : AGameState
{
    private bool toManage;


	// ------------------------------------------------------
	public OutroState() 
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

        // Example: a performance of 3.5 fails the first test and passes the second, selecting
        // "OutroGood"; anything below 2 selects "OutroOk".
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

        GameCore.Singleton<GameCore.GameController>.Instance.GetDancer().PlayAnim(outroAnim, this.OnAnimEnd);
        GameCore.Singleton<GameCore.CameraDirector>.Instance.PlayCamera("Cam" + outroAnim);

        GameObject obj = GameObject.Find("OutroSound");

        if (obj != null)
        {
            GameCore.AudioUtility.setSourceAudioSettings(obj.GetComponent<AudioSource>(), GameCore.SoundKind.Dance);
            obj.GetComponent<AudioSource>().Play();
        }

        if (this.Hud)
        {
            this.Hud.DisplayFlash();
            this.Hud.RemoveDisplay(true);
        }

        if (GameCore.Singleton<GameCore.GameController>.Instance.Detector != null)
        {
            GameCore.Singleton<GameCore.GameController>.Instance.Detector.Refresh();
        }
	}


    // ------------------------------------------------------
	public override GameCore.Phase Manage()
	{
		if(this.toManage)
		{
			GameCore.Singleton<GameCore.CameraDirector>.Instance.PlayCamera("CamOutroVenue");
			return GameCore.Phase.NextSong;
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
	
	
    /// <summary>
    /// The only place that sets toManage, so the phase cannot advance before the outro clip ends.
    /// </summary>
    private void OnAnimEnd()
	{
		this.toManage = true;
	}

}
