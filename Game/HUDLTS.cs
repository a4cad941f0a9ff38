/*
 * Drives the LTS HUD. SetNewStep and SetNewSpeed relocalize their labels and, on a real change,
 * send an OnMove sound upward and play a block tween forward, which BlockTweenFinished reverses
 * once it completes. Two setters clamp fill amounts for the step and speed bars, and the speed
 * setter also plays the Mellatro gauge hiding tween on every call.
 */
using UnityEngine;

public class HUDLTS : MonoBehaviour
{
    public UILocalize DanceLabel;
    public UILocalize StepLabel;
    public UILocalize SpeedNameLabel;
    public UIFilledSprite StepFilling;
    public UIFilledSprite SpeedFilling;
    private Steps SelectedStep;
    public UITweener NewStepBlockTweener;
    public UITweener NewSpeedBlockTweener;
    public UITweener MellatroGaugeHidingTweener;
    /// <summary>
    /// Starts at Slow, so a first SetNewSpeed(Slow) counts as no change and skips the label and
    /// block tween.
    /// </summary>
    private Speed SelectedSpeed = Speed.Slow;

    private void Awake()
    {
	    if(NewStepBlockTweener)
	    {
   	        // Both block tweens share BlockTweenFinished and stay disabled until played.
   	        NewStepBlockTweener.Reset();
            NewStepBlockTweener.onFinished += BlockTweenFinished;
            NewStepBlockTweener.enabled = false;
	    }

	    if(NewSpeedBlockTweener)
	    {
   	        NewSpeedBlockTweener.Reset();
            NewSpeedBlockTweener.onFinished += BlockTweenFinished;
            NewSpeedBlockTweener.enabled = false;
	    }
    }
	
    public void SetNewStep(Steps NewStep)
    {
	    if(SelectedStep != NewStep)
	    {
		    SelectedStep = NewStep;
            if (DanceLabel != null)
		    {
                if (StepLabel != null)
                {
                    string NewStepString = SelectedStep.ToString();
                    // Step names must have two underscore-separated parts: a value named
                    // Salsa_Basic gives keys DANCE_SALSA and DANCE_SALSA_BASIC, while a name with
                    // no underscore makes SplittedStep[1] throw.
                    string[] SplittedStep = NewStepString.Split('_');
                    DanceLabel.key = "DANCE_" + SplittedStep[0].ToUpper();
                    DanceLabel.Localize();
                    StepLabel.key = DanceLabel.key + "_" + SplittedStep[1].ToUpper();
                    StepLabel.Localize();
                    if (NewStepBlockTweener)
                    {
                        SendMessageUpwards("PlaySound", "OnMove");
                        NewStepBlockTweener.Play(true);
                    }
                }
		    }
	    }
    }
	
	public void SetNewSpeed(Speed NewSpeed)
	{
        if (SelectedSpeed != NewSpeed)
        {
	        SelectedSpeed = NewSpeed;
	        if(SpeedNameLabel)
	        {
	            SpeedNameLabel.key = SelectedSpeed == Speed.Fast ? "HUD_LTS_SPEED_NORMAL" : "HUD_LTS_SPEED_SLOW";
	            SpeedNameLabel.Localize();
	        }
            if (NewSpeedBlockTweener)
            {
                SendMessageUpwards("PlaySound", "OnMove");
                NewSpeedBlockTweener.Play(true);
            }
        }
        if (MellatroGaugeHidingTweener)
        {
            MellatroGaugeHidingTweener.enabled = true;
            // Plays forward for any speed other than Fast and in reverse for Fast, and runs even
            // when the speed did not change.
            MellatroGaugeHidingTweener.Play(SelectedSpeed != Speed.Fast);
        }
    }

    public void SetSpeedFilling(float Filling)
    {
        float NewValue = Mathf.Clamp01(Filling);
        SpeedFilling.fillAmount = NewValue;
    }

    public void SetStepFilling(float Filling)
    {
        float NewValue = Mathf.Clamp01(Filling);
        StepFilling.fillAmount = NewValue;
    }

    private void BlockTweenFinished(UITweener Tween)
    {
	    // Only a tween that ended at its forward end (factor above 0.98) is reversed, so the
	    // finish of the reverse run does not start it again.
	    if(Tween.tweenFactor > 0.98f)
	    {
		    Tween.Play(false);
	    }
    }
}
