/*
 * Runs the step-by-step tutorial play. On Enter it subscribes to track end and beat events and
 * takes the HUD's selected step. It loads that step's clip and annotation file into the track,
 * restarts the track, plays the matching dancer loop and resumes the motion detector. Each Manage
 * applies HUD step selections and speed toggles through OnRequestStepChange, which swaps clip,
 * annotations and animation together, then refreshes the detector with scoring on. Beats keep the
 * dancer's animation on the audio time, a track end restarts the track, and Exit pauses everything
 * and unsubscribes.
 */
using System;
using GameCore;
using UnityEngine;

public class LTSPlayState : AGameState
{

    public override Phase state
    {
        get { return Phase.Score; }
    }

	private Steps _actualStep;
	private Speed _actualSpeed = Speed.Slow;
	/// <summary>
	/// Number of Steps members; OnLoad fills this many annotation slots, so it must stay within the
	/// 16-slot arrays.
	/// </summary>
	private int _nbSteps = Enum.GetValues(typeof (Steps)).Length;

	private bool _needToChangeMode;

	private float _pressChangeLength = 1f;
	private float _stepPress;
	private float _speedPress;
	
	/// <summary>
	/// One clip per dance, picked by step value divided by 4, so each block of four steps shares a
	/// clip.
	/// </summary>
	private AudioClip[] _trackList = new AudioClip[ 4 ];
	private TextAsset[] _fastFileList = new TextAsset[ 16 ];
	private TextAsset[] _slowFileList = new TextAsset[ 16 ];
	
	/// <summary>
	/// Fills the tables OnRequestStepChange reads; a null annotation entry there makes a change
	/// keep the track's current annotations.
	/// </summary>
	public void OnLoad()
	{
		_trackList[0] = (AudioClip)Resources.Load("Tutorial_Salsa");
		_trackList[1] = (AudioClip)Resources.Load("Tutorial_Merengue");
		_trackList[2] = (AudioClip)Resources.Load("Tutorial_Cumbia");
		_trackList[3] = (AudioClip)Resources.Load("Tutorial_Reggaeton");
		
		for(int i = 0; i < _nbSteps ; ++i)
		{
			// Names are built from the step's enum name and the speed, the same pair PlayAnim uses
			// for animation names.
			_fastFileList[i] = (TextAsset)Resources.Load("Tutorial_"+((Steps)i).ToString()+"_Fast");
			_slowFileList[i] = (TextAsset)Resources.Load("Tutorial_"+((Steps)i).ToString()+"_Slow");
		}
	}
	
    public override void Enter()
    {

        Singleton<CameraDirector>.Instance.PlayCamera("Main Camera");
        Track.OnTrackEnd += OnTrackEnd;
        Track.OnBeat += OnBeat;

        // A different step from last time restarts at Slow; re-entering on the same step keeps the
        // last speed.
        if (_actualStep != Hud.SelectedStep)
        {
            _actualSpeed = Speed.Slow;
        }
        _actualStep = Hud.SelectedStep;

		var clip = (AudioClip)Resources.Load ("Tutorial_"+GetDanceType(_actualStep));
		
		if(Singleton<GameController>.Instance.GetTrack())
		{
			if(Singleton<GameController>.Instance.GetTrack().GetComponent<AudioSource>())
			{
				Singleton<GameController>.Instance.GetTrack().GetComponent<AudioSource>().clip = clip;
			}
		}
		
		TextAsset annotationFile = (TextAsset)Resources.Load ("Tutorial_"+_actualStep.ToString()+"_"+_actualSpeed.ToString());
		Singleton<GameController>.Instance.GetTrack().TrackFile=annotationFile;
		
		if(Singleton<GameController>.Instance.GetTrack() != null)
		{
			// Integer division maps steps to dances: step value 6 plays _trackList[1].
			AudioClip stepClip = _trackList[(int)_actualStep/4];
			Singleton<GameController>.Instance.GetTrack().StopTrack();
			Singleton<GameController>.Instance.GetTrack().GetComponent<AudioSource>().clip = stepClip;
			Singleton<GameController>.Instance.GetTrack().ReadTrackFileDynamic();
			Singleton<GameController>.Instance.GetTrack().PlayTrack();
		}
	
		PlayAnim(_actualStep, _actualSpeed);

        if (Hud)
        {
            Hud.DisplayHUD();
            Hud.UpdateLTSHUD(_actualStep, _actualSpeed);
        }
        
        if (Singleton<GameController>.Instance.skeletonScore != null) Singleton<GameController>.Instance.skeletonScore.ShowScore();
        // Manage's Refresh does nothing until the detector is resumed here.
        Singleton<GameController>.Instance.Detector.Resume();
	}
	
	public override Phase Manage()
	{
		if(Hud)
		{
			if (Hud.SelectedStep != _actualStep)
			{
				OnRequestStepChange(Hud.SelectedStep);
			}
			
			if(Hud.NeedToggleSpeed)
			{
				// A toggle sets the press level to twice the change length, so the ratio below
				// reaches 2 and the speed flips on this same frame.
				_speedPress = _pressChangeLength*2;
			}
			
			if(_speedPress<0)
				_speedPress = 0;
			
            var speedRatio = _speedPress / _pressChangeLength;

			if (speedRatio >= 1)
            {
				// The cast maps 0 to 1 and 1 to 0, switching between the first two Speed values.
				OnRequestSpeedChange((Speed)(1 - (int)_actualSpeed));
                _speedPress = 0;
            }
				
			if(_stepPress < 0)
				_stepPress = 0;
			
            var stepRatio = _stepPress / _pressChangeLength;

			if (stepRatio >= 1)
            {
                Hud.CycleSteps();
                _stepPress = 0;
            }
			// A fill level is sent only once its ratio passes 0.99; otherwise 0 is sent.
			Hud.SetStepAndSpeedFilling(stepRatio > 0.99f ? stepRatio : 0, speedRatio > 0.99f ? speedRatio : 0);
			
		}   
		
		if (Singleton<GameController>.Instance.skeletonScore != null) Singleton<GameController>.Instance.skeletonScore.DisplayScore(false);
		// Scoring on: each frame's sample is recorded against the track time for grading.
		Singleton<GameController>.Instance.Detector.Refresh(true);
		return base.Manage();
	}
	
	public override void Exit()
	{
        Singleton<GameController>.Instance.GetTrack().PauseTrack();
        Singleton<GameController>.Instance.GetDancer().PauseAnim();
        Singleton<GameController>.Instance.Detector.Suspend();

        Track.OnTrackEnd -= OnTrackEnd;
        Track.OnBeat -= OnBeat;
        if (Singleton<GameController>.Instance.skeletonScore != null) Singleton<GameController>.Instance.skeletonScore.ResetSkeletonScore();
	}
	
	public void OnRequestStepChange(Steps step)
	{
		// Changing step always resets speed to Slow.
		OnRequestStepChange(step, Speed.Slow);
	}

	public void OnRequestSpeedChange(Speed speed)
	{
		OnRequestStepChange(_actualStep, speed);
	}

    protected void OnRequestStepChange(Steps step, Speed speed)
    {
        if (Singleton<GameController>.Instance.GetDancer() != null)
        {
            Singleton<GameController>.Instance.GetDancer().PlayAnim("Idles", WrapMode.Loop);
        }
		Singleton<GameController>.Instance.GetTrack().AnnotPlayer.ClearAllEvents();
		
		var clip = _trackList[(int)step/4];
		
		Singleton<GameController>.Instance.GetTrack().StopTrack();
		Singleton<GameController>.Instance.GetTrack().GetComponent<AudioSource>().clip = clip;
		// This read still uses the previous TrackFile; the new file is read further down when one
		// exists for the step and speed.
		Singleton<GameController>.Instance.GetTrack().ReadTrackFileDynamic();
		Singleton<GameController>.Instance.GetTrack().PlayTrack();
		
		_actualStep = step;
		_actualSpeed = speed;
		// Set and cleared within this call, so the block below always runs.
		_needToChangeMode = true;

        if (_needToChangeMode)
        {
            PlayAnim(_actualStep, _actualSpeed);

            TextAsset annotationFile = null;
            if (_actualSpeed == Speed.Fast)
            {
                annotationFile = _fastFileList[(int)_actualStep];
            }
            else
            {
                annotationFile = _slowFileList[(int)_actualStep];
            }
			
			if(annotationFile != null)
			{
				Singleton<GameController>.Instance.GetTrack().AnnotPlayer.ClearAllEvents();
                Singleton<GameController>.Instance.GetTrack().TrackFile=annotationFile;
                
                Singleton<GameController>.Instance.GetTrack().ReadTrackFileDynamic();
			}
			
            _needToChangeMode = false;

            // Frees assets no longer referenced after the swap.
            Resources.UnloadUnusedAssets();
        }

        if (Hud)
        {
            Hud.UpdateLTSHUD(_actualStep, _actualSpeed);
        }
    }

    private static string GetDanceType(Steps step)
    {
        // The dance name is the part of the step's enum name before its first underscore.
        return step.ToString().Split( new Char [] {'_'} )[0];
    }

    public void OnBeat(int beat)
    {
        if (Singleton<GameController>.Instance.GetDancer() != null)
        {
            var pos = (Singleton<GameController>.Instance.GetTrack().GetComponent<AudioSource>().time);
            // Seeks to the audio time modulo the animation length so the loop stays aligned with
            // the music; e.g. 13 s of audio with a 4 s animation seeks to 1 s.
            Singleton<GameController>.Instance.GetDancer().SeekAnim(pos % Singleton<GameController>.Instance.GetDancer().GetAnimLength());
        }
    }

    private void PlayAnim(Steps step, Speed speed)
    {
        string anim = step.ToString() + "_" + speed.ToString();

        if (Singleton<GameController>.Instance.GetDancer() != null)
        {
            Singleton<GameController>.Instance.GetDancer().PlayAnim(anim, WrapMode.Loop);
        }
    }

    private void OnTrackEnd()
    {
        // Restarting both the track and the annotation player makes the tutorial loop.
        Singleton<GameController>.Instance.GetTrack().StopTrack();
        Singleton<GameController>.Instance.GetTrack().PlayTrack();
        Singleton<GameController>.Instance.GetTrack().AnnotPlayer.ReStart();
    }
}
