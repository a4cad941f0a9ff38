/*
 * Plays the intro. If the camera is not already on CamIntro, the venue camera and the dancer's
 * resumed animation both report through OnCamEnd. Manage then starts the Intro animation and the
 * CamIntro camera and plays the IntroSound object once; otherwise the resumed animation reports
 * straight through OnAnimEnd. Once the animation ends the state returns Score. Exit pauses the
 * dancer, flashes the HUD only when leaving for Score, and hides the skeleton score.
 */
using GameCore;
using UnityEngine;

public class IntroState : AGameState
{
    private bool _camEnd;
    private bool _animEnd;
    /// <summary>
    /// Not reset in Enter, so the intro sound plays at most once per instance of this state.
    /// </summary>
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

        if (Singleton<CameraDirector>.Instance.CurrentCameraName != "CamIntro")
        {
            Singleton<CameraDirector>.Instance.PlayCamera("CamIntroVenue", OnCamEnd);
            Singleton<GameController>.Instance.GetDancer().ResumeAnim(OnCamEnd);
        }
		else
		{
			Singleton<GameController>.Instance.GetDancer().ResumeAnim(OnAnimEnd);
		}
		if(Hud)
		{
			Hud.RemoveDisplay(false);
			Hud.DisplayPauseButton();
		}
		
		_Out = Phase.MemberChange;
    }

	public override Phase Manage()
	{
		if(_camEnd)
        {
            Singleton<GameController>.Instance.GetDancer().PlayAnim("Intro", OnAnimEnd);
            Singleton<CameraDirector>.Instance.PlayCamera("CamIntro");

 			if (!_soundPlayed)
            {
				GameObject go = GameObject.Find ("IntroSound");
				if (go != null)
				{
					AudioUtility.setSourceAudioSettings(go.GetComponent<AudioSource>(), SoundKind.VOICE);
					go.GetComponent<AudioSource>().Play ();		
				}
                _soundPlayed = true;
            }
            // Cleared so the animation and camera start only once per camera end.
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
		Singleton<GameController>.Instance.GetDancer().PauseAnim();
		if(_Out == Phase.Score)
		{
			if (Hud)
            {
                Hud.DisplayFlash();
            }
		}
        if (Singleton<GameController>.Instance.skeletonScore != null) Singleton<GameController>.Instance.skeletonScore.HideScore();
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
