using GameCore;
using UnityEngine;

public class CalibrationState : AGameState
{
	public Phase OutState = Phase.Intro;

    private float _actualCalibrationTime;
    private bool _calibrationIsCorrect;
	private bool _validated;
	private bool _isWarmingUp = true;
    private float _warmUpTime = 1.0f;

	private GameObject _haloVenue;
	
	public override Phase state
	{
		get { return Phase.Calibration; }
	}
	
	public override void Enter()
	{
        _calibrationIsCorrect = false;
        if (display) display.DisplayCalibration();
		_actualCalibrationTime = 0f;
		_isWarmingUp = true;
		Singleton<CameraDirector>.instance.PlayCamera();
		MotionSkeleton.Reset();
		    
        if (Singleton<GameController>.instance.skeletonScore != null) Singleton<GameController>.instance.skeletonScore.ShowScore();
        _validated = false;
        MotionSkeleton.EnableHighPreview(true);

		_haloVenue = Singleton<GameController>.instance.GetCurrentVenue().gameObject;
		Renderer [] allRenderers = _haloVenue.GetComponentsInChildren<Renderer>();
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
				_actualCalibrationTime = 0f;
			}

			return base.Manage();
		}

		float successRating = Singleton<GameController>.instance.skeletonScore.getNormalizedHitValue(-2, 0);

		if (display.IsCalibrationPassed) successRating = 1f;
        _calibrationIsCorrect = (successRating >= 0.8f);
        if (!_validated && _calibrationIsCorrect)
        {
            _validated = true;
            display.ValidateCalibration();
        }
		
        if (display.Continue)
        {
            return OutState;
        }
		
		if (Singleton<GameController>.instance.skeletonScore != null) Singleton<GameController>.instance.skeletonScore.DisplayScore(false);
		
		return base.Manage();
	}
	
	public override void Exit ()
	{
		Singleton<CameraDirector>.instance.StopCamera();
		if (Singleton<GameController>.instance.skeletonScore != null) Singleton<GameController>.instance.skeletonScore.ResetSkeletonScore();
        MotionSkeleton.EnableHighPreview(false);

		_haloVenue = Singleton<GameController>.instance.GetCurrentVenue().gameObject;
		Renderer [] allRenderers = _haloVenue.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in allRenderers) {
			r.enabled = true;
		} 

    }
	
	public void SetOutState(Phase State)
	{
		OutState = State;
	}
}
