/*
 * Runs the calibration phase: entry shows the calibration display, starts the camera, resets the
 * motion skeleton, turns its high preview on and hides every renderer under the dancer. Each
 * Manage call first waits out a warm-up, then grades the skeleton score and validates the HUD once
 * the rating is good enough. It stays in this phase until the HUD reports Continue, then returns
 * OutState. Exit undoes the entry steps and shows the dancer again.
 */
using GameCore;
using UnityEngine;

public class CalibrationState : AGameState
{
	/// <summary>
	/// Phase returned when the player continues; SetOutState can change it, and Enter does not
	/// reset it.
	/// </summary>
	public Phase OutState = Phase.Intro;

    private float _actualCalibrationTime;
    private bool _calibrationIsCorrect;
	/// <summary>
	/// Latches so ValidateCalibration runs once per Enter, even while the rating stays above the
	/// bar.
	/// </summary>
	private bool _validated;
	private bool _isWarmingUp = true;
    private float _warmUpTime = 1.0f;

	private GameObject _dancer;
	
	public override Phase state
	{
		get { return Phase.CALIBRATION; }
	}
	
	public override void Enter()
	{
        _calibrationIsCorrect = false;
        if (Hud) Hud.DisplayCalibration();
		_actualCalibrationTime = 0f;
		_isWarmingUp = true;
		Singleton<CameraDirector>.Instance.PlayCamera();
		MotionSkeleton.Reset();
		    
        if (Singleton<GameController>.Instance.skeletonScore != null) Singleton<GameController>.Instance.skeletonScore.ShowScore();
        _validated = false;
        MotionSkeleton.EnableHighPreview(true);

		_dancer = Singleton<GameController>.Instance.GetDancer().gameObject;
		Renderer [] allRenderers = _dancer.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in allRenderers) {
			r.enabled = false;
		} 
	}
	
	public override Phase Manage()
	{
		if(_isWarmingUp)
		{
			_actualCalibrationTime += Time.deltaTime;
			if (_actualCalibrationTime > _warmUpTime)
			{
				_isWarmingUp = false;
				// Restarting the timer at zero leaves no leftover warm-up time for later frames.
				_actualCalibrationTime = 0f;
			}

			return base.Manage();
		}

		float successRating = Singleton<GameController>.Instance.skeletonScore.getNormalizedHitValue(-2, 0);

		// A HUD pass overrides the measured rating, so the 0.8 check below succeeds whatever the
		// skeleton shows.
		if (Hud.IsCalibrationPassed) successRating = 1f;
        _calibrationIsCorrect = (successRating >= 0.8f);
        if (!_validated && _calibrationIsCorrect)
        {
            _validated = true;
            Hud.ValidateCalibration();
        }
		
        if (Hud.Continue)
        {
            return OutState;
        }
		
		if (Singleton<GameController>.Instance.skeletonScore != null) Singleton<GameController>.Instance.skeletonScore.DisplayScore(false);
		
		return base.Manage();
	}
	
	public override void Exit ()
	{
		Singleton<CameraDirector>.Instance.StopCamera();
		if (Singleton<GameController>.Instance.skeletonScore != null) Singleton<GameController>.Instance.skeletonScore.ResetSkeletonScore();
        MotionSkeleton.EnableHighPreview(false);

		_dancer = Singleton<GameController>.Instance.GetDancer().gameObject;
		Renderer [] allRenderers = _dancer.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in allRenderers) {
			r.enabled = true;
		} 

    }
	
	public void SetOutState(Phase State)
	{
		OutState = State;
	}
}
