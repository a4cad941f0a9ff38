using GameCore;
using UnityEngine;

public class IntroState : AGameState
{
    private bool _camEnd;
    private bool _animEnd;
    private bool _soundPlayed;
	private Phase _Out = Phase.MemberChange;

	public override Phase state
    {
        get { return Phase.Intro; }
    }
	
	public override void Enter()
    {
        _camEnd = false;
        _animEnd = false;

        if (Singleton<CameraDirector>.instance.actualCam != "CamIntro")
        {
            Singleton<CameraDirector>.instance.PlayCamera("CamIntroVenue", OnCamEnd);
        }
		else
		{
			Singleton<GameController>.instance.GetCurrentVenue().ResumeAnim(OnAnimEnd);
		}
        Singleton<GameController>.instance.GetCurrentVenue().ResumeAnim(OnCamEnd);
		if(display)
		{
			display.RemoveDisplay(false);
			display.DisplayPauseButton();
		}
		
		_Out = Phase.MemberChange;
    }

	public override Phase Manage()
	{
		if(_camEnd)
        {
            Singleton<GameController>.instance.GetCurrentVenue().PlayAnim("Intro", OnAnimEnd);
            Singleton<CameraDirector>.instance.PlayCamera("CamIntro");

 			if (!_soundPlayed)
            {
				GameObject go = GameObject.Find ("IntroSound");
				if (go != null)
				{
					AudioUtility.SetVolume(go.GetComponent<AudioSource>(), ChoiceKind.VOICE);
					go.GetComponent<AudioSource>().Play ();		
				}
                _soundPlayed = true;
            }
            _camEnd = false;
        }
        else if (_animEnd)
        {   
			_Out = Phase.Score;
            return Phase.Score;
        }
        return base.Manage();
    }

    public override void Exit()
    {
		Singleton<GameController>.instance.GetCurrentVenue().PauseAnim();
		if(_Out == Phase.Score)
		{
			if (display)
            {
                display.DisplayFlash();
            }
		}
        if (Singleton<GameController>.instance.skeletonScore != null) Singleton<GameController>.instance.skeletonScore.HideScore();
    }

    private void OnCamEnd()
    {
        _camEnd = true;
    }

    private void OnAnimEnd()
    {
        _animEnd = true;
    }
}
