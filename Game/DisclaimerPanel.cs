/*
 * Runs body tracking while the disclaimer is shown. Enabling starts the skeleton, turns on the
 * high preview, and activates the tracker with a forced calibration. Each frame then updates the
 * skeleton and turns automatic calibration off, and disabling undoes all of it. Continuing sends
 * GoBack to the menu root.
 */
using UnityEngine;

/// <summary>
/// Panel displaying a disclaimer
/// </summary>
public class DisclaimerPanel : BasePanel
{
	#region UI Callbacks
	void TriggerContinue()
	{
		if(!menuRoot) 
			return;

        menuRoot.SendMessage("GoBack");
	}

	#endregion
    #region Monobehaviour
    
	protected override void OnEnable()
	{
        if(MotionSkeleton.Start())
        {
            MotionSkeleton.EnableHighPreview(true);
        }

		// Checked separately, so the tracker is activated whenever the skeleton is running, even
		// if Start did not return true here.
		if (MotionSkeleton.isActive()) {
			menuRoot.Tracker.activate ();
			menuRoot.Tracker.ForceNextCalibration ();
		}
    
        base.OnEnable();
    }
    
    void OnDisable()
    {
		if (MotionSkeleton.isActive()) {
			menuRoot.Tracker.desactivate ();
			menuRoot.Tracker.DesactivateAutoCalibration ();
		}
			
        if(MotionSkeleton.isActive())          
        {
            MotionSkeleton.EnableHighPreview(false);
            MotionSkeleton.Stop();
        }
    }
    
    void Update()
    {
        // Nothing is updated each frame unless the skeleton is running.
        if(!MotionSkeleton.isActive())            
        {
            return;
        }

        MotionSkeleton.Update();
		menuRoot.Tracker.DesactivateAutoCalibration (false);
    }  
    
    #endregion
    
} // class DisclaimerPanel
