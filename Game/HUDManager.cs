/*
 * Controls the in-game HUD. DisplayPanel keeps at most one main panel active, and each Display
 * method pairs it with the pause button and camera feedback state for that screen. Pause, the
 * Android back key, application pause and the feet-too-close motion event are routed to GameMode.
 * Flags such as Continue, NeedCycleSteps and NeedToggleSpeed are set by private methods and
 * cleared when read. Social post results are queued and shown one message box at a time. The
 * manager also forwards beats and cue events to CuesMgr and pushes the score percentage to the
 * star display each frame.
 */
using System.Collections.Generic;
using UnityEngine;
using GameCore;

public class HUDManager : MonoBehaviour
{
	public GameObject HUDPanel;
	
	public GameObject PausePanel;
    public GameObject PauseButtonPanel;

    public GameObject CalibrationPanel;
	public GameObject ResultPanel;
    public GameObject EndPanel;
    public GameObject CameraFeedbackPanel;
	public GameObject CuesPanel;
    public CuesMgr CuesMgr;
    public HUDLTS HUDLTS;

    [SerializeField]
    public GameObject TransparentBackgroundPanel;

    [SerializeField]
    public GameObject NextSongPanel;
	
	public GameObject RewardPanel;
	public GameObject DisclaimerPanel;
	public GameObject CameraWarningPanel;
	public GameObject RatingPanel;
	
	/// <summary>
	/// Found by name on the first DisplayHUD and null before that, so SetScoreCoefficient does
	/// nothing until then.
	/// </summary>
	private StarDisplay StarsDisplay;
	
	private ParticleSystem OutOfBoundsTvFlash;
	private GameMode GameMode;
	private bool bCalibrationPassed;
	private bool DisplayCues = true;
	private bool NeedToContinue;
	private bool NeedToCycleSteps;
	private bool NeedToToggleSpeed;
	/// <summary>
	/// Current step for CycleSteps; changed only by SetCurrentStep and CycleSteps, since the
	/// SelectedStep setter is empty.
	/// </summary>
	private Steps eSelectedStep;
	private SoundPlayer MenuSound = new SoundPlayer();
	
	/// <summary>
	/// Pending social results; the head entry is the current one, and a non-empty queue means this
	/// object is subscribed to MessageBox results.
	/// </summary>
	private List<SocialPostResult> SocialMessageQueue = new List<SocialPostResult>();
	
	public Steps SelectedStep
	{
		get
		{
			return eSelectedStep;
		}
		// Assignments through this setter are discarded.
		private set
		{
		}
	}
	
	public bool IsCalibrationPassed
	{
		get
		{
			// Read-once: returns the flag and clears it, so only the first read after
			// ShouldPassCalibration sees true; Continue, NeedCycleSteps and NeedToggleSpeed follow
			// the same pattern.
			bool Result = bCalibrationPassed;
			bCalibrationPassed = false;
			return Result;
		}
		// This protected setter, like those below, stores nothing.
		protected set
		{
		}
	}
	
	public bool Continue
	{
		get
		{
			bool Result = NeedToContinue;
			NeedToContinue = false;
			return Result;
		}
		protected set
		{
		}
	}
	
	public bool NeedCycleSteps
	{
		get
		{
			bool Result = NeedToCycleSteps;
			NeedToCycleSteps = false;
			return Result;
		}
		protected set
		{
		}
	}
	
	public bool NeedToggleSpeed
	{
		get
		{
			bool Result = NeedToToggleSpeed;
			NeedToToggleSpeed = false;
			return Result;
		}
		protected set
		{
		}
	}
	
	private void Awake()
	{
		// Requires a scene object named GameMode; if Find returns null this line throws, and the
		// same holds for ParticleFlash below.
		GameMode = GameObject.Find("GameMode").GetComponent<GameMode>();
		
	    bCalibrationPassed = false;
        // DisplayPanel(null) hides every main panel; RemoveDisplay(true) repeats that and also
        // hides the pause button, camera feedback and camera warning.
        DisplayPanel(null);
		RemoveDisplay(true);

        if (CuesPanel)
        {
		    CuesPanel.SetActive(true);
            // DisplayCues still holds its default true here, so OnCue reaches CuesMgr and hides
            // the cues before the config value is read.
            OnCue(false);
        }

        OutOfBoundsTvFlash = GameObject.Find("ParticleFlash").GetComponent<ParticleSystem>();
        DisplayCues = Singleton<PlaylistProvider>.Instance.GetConfig().EnableDancerCues;
		
		MotionDetector.MotionTypeChanged += OnOutOfBounds;
		
		InitializeMenuSounds();
		
		// Social listeners are added in Awake, but cue and beat events only in Start; all are
		// removed in OnDestroy.
		MellatroTwitterEventListener.OnPostResult += OnTwitterResult;
		MellatroFacebookEventListener.OnPostResult += OnFacebookResult;
	}

	// Use this for initialization
	void Start()
	{
	    CueEvent.CueActivated += OnCue;
		Track.OnBeat += OnBeat;
	}
	
	private void OnDestroy()
	{
		CueEvent.CueActivated -= OnCue;
		Track.OnBeat -= OnBeat;
		MotionDetector.MotionTypeChanged -= OnOutOfBounds;
		// Removing a handler that was never added is a no-op, so this also covers a social queue
		// still non-empty at destroy.
		MessageBox.OnMessageBoxResult -= SocialResultMessageResult;
		
		MellatroTwitterEventListener.OnPostResult -= OnTwitterResult;
		MellatroFacebookEventListener.OnPostResult -= OnFacebookResult;
	}
	
	// Update is called once per frame
	void Update()
	{
		// Runs every frame; SetScoreCoefficient clamps the value to 0..1.
		SetScoreCoefficient(Singleton<GameController>.Instance.ScoreManager.ScorePercentage());
	    if (Application.platform == RuntimePlatform.Android)
        {
            // On Android, Escape is the back button; it toggles between pause and resume.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                TogglePause();
            }
        }
	}

	public void OnBeat(int beat)
	{
        if (this.CuesMgr)
        {
            // Only every BeatModuloFactor-th beat reaches CuesMgr: with a factor of 4, beats 0, 4
            // and 8 pass and 1 to 3 are dropped; a factor of zero would throw.
            if (beat % Singleton<GameController>.Instance.GetTrackData().BeatModuloFactor == 0)
            {
                this.CuesMgr.OnBeat(beat);
            }
        }
	}
	
	private void TogglePause()
	{
		if (GameMode)
		{
			// Any state but PAUSE pauses; PAUSE resumes.
			if(GameMode.State != Phase.PAUSE)
			{
				Pause();
			}
			else
			{
				Resume();
			}
		}
	}

    private void Pause()
    {
        if (GameMode)
        {
           	PlaySound("Pause");
            GameMode.PauseGame();
        }
    }

    private void GoToCalibration()
    {
        if (GameMode)
        {
            GameMode.GoToCalibration();
        }
    }

    private void Resume()
    {
        if (GameMode)
        {
            GameMode.ResumeGame();
        }
    }

    void OnCue(bool _active)
    {
        if (DisplayCues)
        {
            if (this.CuesMgr)
            {
                this.CuesMgr.ShowCues(_active);
            }
        }
    }

    public void RemoveDisplay(bool RemoveFeedback)
    {
        DisplayPanel(null);

        if (PauseButtonPanel)
        {
            PauseButtonPanel.SetActive(false);
        }

		if(RemoveFeedback)
		{
	        if (CameraFeedbackPanel)
	        {
	            CameraFeedbackPanel.SetActive(false);
	        }
		}
		if(RemoveFeedback)
		{
	        if (CameraWarningPanel)
	        {
	            CameraWarningPanel.SetActive(false);
	        }	
		}
    }

    public void DisplayPause()
    {
        DisplayPanel(PausePanel);

        // Cue animation stays paused while the pause panel is up; DisplayHUD unpauses it.
        if (this.CuesMgr != null)
        {
            this.CuesMgr.Pause(true);
        }
        if (PauseButtonPanel)
        {
            PauseButtonPanel.SetActive(false);
        }
        if (CameraFeedbackPanel)
        {
            CameraFeedbackPanel.SetActive(false);
        }
    }

    public void DisplayPauseButton()
    {
        DisplayPanel(null); 
        if (PauseButtonPanel)
        {
            PauseButtonPanel.SetActive(true);
        }
    }

    public void DisplayHUD()
    {
        DisplayPanel(HUDPanel);
		// StarsDisplay and CuesMgr are looked up by name only once the HUD is shown, and are kept
		// once found.
		if(!StarsDisplay)
		{
			GameObject StarDisplayGameObject = GameObject.Find("StarDisplay");
			if(StarDisplayGameObject)
			{
				StarsDisplay = StarDisplayGameObject.GetComponent<StarDisplay>();
			}
		}
        if (!this.CuesMgr)
        {
            GameObject CuesMgrGameObj = GameObject.Find("Cues");
            if (CuesMgrGameObj != null)
            {
                this.CuesMgr = CuesMgrGameObj.GetComponent<CuesMgr>();
            }
        }
        if (CameraFeedbackPanel)
        {
            CameraFeedbackPanel.SetActive(true);
        }
        if (PauseButtonPanel)
        {
            PauseButtonPanel.SetActive(true);
        }
        if (this.CuesMgr)
        {
            this.CuesMgr.Pause(false);
        }
    }

    public void DisplayDisclaimer()
    {
        DisplayPanel(DisclaimerPanel);
		
		if (CameraFeedbackPanel)
		{
			CameraFeedbackPanel.SetActive(false);
		}  		
		
        if (PauseButtonPanel)
        {
            PauseButtonPanel.SetActive(false);
        }
    }

    public void DisplayCalibration()
    {
        DisplayPanel(CalibrationPanel);
        if (this.CuesMgr)
        {
            this.CuesMgr.Pause(true);
        }

        if (CameraFeedbackPanel)
        {
            CameraFeedbackPanel.SetActive(false);
        }

        // Unlike the other screens, calibration keeps the pause button visible.
        if (PauseButtonPanel)
        {
            PauseButtonPanel.SetActive(true);
        }
    }

    public void DisplayResult()
    {
        DisplayPanel(ResultPanel);
		
		if (CameraFeedbackPanel)
		{
			CameraFeedbackPanel.SetActive(false);
		}
		
        if (PauseButtonPanel)
        {
            PauseButtonPanel.SetActive(false);
        }
       	PlaySound("OnResult");
    }

	public void DisplayNextSong()
	{
        DisplayPanel(NextSongPanel);

		if (CameraFeedbackPanel)
		{
			CameraFeedbackPanel.SetActive(false);
		}

        if (PauseButtonPanel)
        {
            PauseButtonPanel.SetActive(false);
        }
	}
	
	public void DisplayReward()
	{
        DisplayPanel(RewardPanel);
		
		if (CameraFeedbackPanel)
		{
			CameraFeedbackPanel.SetActive(false);
		}
		
        if (PauseButtonPanel)
        {
            PauseButtonPanel.SetActive(false);
        }
	}

	public void DisplayRating()
	{
        DisplayPanel(RatingPanel);
		
		if (CameraFeedbackPanel)
		{
			CameraFeedbackPanel.SetActive(false);
		}
		
        if (PauseButtonPanel)
        {
            PauseButtonPanel.SetActive(false);
        }
	}
	
    public void DisplayEnd()
    {
        DisplayPanel(EndPanel);
		
		if (CameraFeedbackPanel)
		{
			CameraFeedbackPanel.SetActive(false);
		}
		
        if (PauseButtonPanel)
        {
            PauseButtonPanel.SetActive(false);
        }
    }
        
    void DisplayPanel(GameObject PanelToDisplay )
    {
        // Passing null deactivates every listed panel. TransparentBackgroundPanel shows only for
        // calibration, and CameraWarningPanel for calibration or the HUD. If CalibrationPanel is
        // unassigned, a null argument equals it, so both are then shown.
        bool isCalibration = (PanelToDisplay == CalibrationPanel);

        bool NeedHUD = PanelToDisplay == CalibrationPanel || PanelToDisplay == HUDPanel;
		
		if (HUDPanel)
        {
            HUDPanel.SetActive(PanelToDisplay == HUDPanel);
        }
		
		if (DisclaimerPanel)
        {
            DisclaimerPanel.SetActive(PanelToDisplay == DisclaimerPanel);
        }

        if (CalibrationPanel)
        {
            CalibrationPanel.SetActive(PanelToDisplay == CalibrationPanel);
        }

        if (PausePanel)
        {
            PausePanel.SetActive(PanelToDisplay == PausePanel);
        }

        if (ResultPanel)
        {
            ResultPanel.SetActive(PanelToDisplay == ResultPanel);
        }

		if (NextSongPanel)
        {
            NextSongPanel.SetActive(PanelToDisplay == NextSongPanel);
        }
		
		if (RewardPanel)
        {
            RewardPanel.SetActive(PanelToDisplay == RewardPanel);
        }
		
		if (RatingPanel)
        {
            RatingPanel.SetActive(PanelToDisplay == RatingPanel);
        }
		
        if (EndPanel)
        {
            EndPanel.SetActive(PanelToDisplay == EndPanel);
        }
		
		if(TransparentBackgroundPanel)
		{
			TransparentBackgroundPanel.SetActive(isCalibration);
		}

		if(CameraWarningPanel)
		{
			CameraWarningPanel.SetActive(NeedHUD);
		}
    }

    // Quit current game and return to the main menu
    private void Quit()
    {
        // Quit and ChangeSong both load MenuRoot and differ only in the QuitGame flag left for the
        // menu: false here, true there.
        Singleton<SessionState>.Instance.QuitGame = false;
        LoadingMgr.LoadLevel("MenuRoot");
    }

    // restart the current combo
    private void Restart()
    {
        // Restart the game
        Singleton<GameController>.Instance.ReStartSong();
        LoadingMgr.LoadLevel("GameRoot");
    }

    // Change The songs
    private void ChangeSong()
    {
        // Then Show the song selection
        Singleton<SessionState>.Instance.QuitGame = true;
        LoadingMgr.LoadLevel("MenuRoot");
    }

    public void ValidateCalibration()
    {
        
        // PlayMellatro is sent only while the calibration panel is active in the hierarchy;
        // otherwise the call does nothing.
        if (CalibrationPanel.activeInHierarchy)
        {
            CalibrationPanel.SendMessage("PlayMellatro");
        }
    }

    /// <summary>
    /// Sets the flag that IsCalibrationPassed returns once.
    /// </summary>
    private void ShouldPassCalibration()
    {
        bCalibrationPassed = true;
    }
    
	private void TriggerContinue()
	{
		NeedToContinue = true;
	}
	
	public void SetScoreCoefficient(float Coefficient)
	{
		float NewValue = Mathf.Clamp01(Coefficient);
		if(StarsDisplay != null)
		StarsDisplay.SetScoreCoefficient(NewValue);
	}
	
    public void PlayDancerCuesAnim(string Anim)
    {
        if (this.CuesMgr)
        {
            this.CuesMgr.PlayAnim(Anim);
        }
    }
	
    public void PauseDancerCuesAnim()
    {
        if (this.CuesMgr)
        {
            this.CuesMgr.PauseAnim();
        }
    }
	
	public void DisplayFlash()
	{
		if(OutOfBoundsTvFlash)
		{
			// Advances the system by one full duration, then plays from there.
			OutOfBoundsTvFlash.Simulate(OutOfBoundsTvFlash.duration);
			OutOfBoundsTvFlash.Play();
		}
	}
	
	private void OnOutOfBounds(MotionDetector.MotionType type)
	{
		// Only FeetTooClose sends the player back to calibration; other motion types are ignored.
		if(type == MotionDetector.MotionType.FeetTooClose)
		{
			GoToCalibration();
		}
	}
	
	private void OnApplicationPause(bool _Pause)
	{
		if(_Pause)
		{
			// Only losing focus pauses; regaining focus does not resume.
			Pause();
		}
	}
	
	private void SetCurrentStep(Steps NewStep)
	{
		eSelectedStep = NewStep;
	}
	
	private void ToggleSpeed()
	{
		NeedToToggleSpeed = true;
	}
 
 	public void CycleSteps()
 	{
		NeedToCycleSteps = true;
		
		// Wraps to the first value: with five Steps values, ids run 0 to 4 and step 4 goes back to
		// 0, which requires the values to be numbered 0 to Count-1 with no gaps.
		int StepCount = System.Enum.GetValues(typeof(Steps)).Length;
		int CurrentStepId = (int)eSelectedStep + 1;
		if(CurrentStepId >= StepCount)
		{
			CurrentStepId = 0;
		}
		eSelectedStep = (Steps)CurrentStepId;
 	}

	public void UpdateLTSHUD(Steps NewStep, Speed NewSpeed)
	{
		if(HUDLTS)
		{
			HUDLTS.SetNewStep(NewStep);
			HUDLTS.SetNewSpeed(NewSpeed);
		}
	}

	public void SetStepAndSpeedFilling(float StepFilling, float SpeedFilling)
	{
		if(HUDLTS)
		{
			HUDLTS.SetStepFilling(StepFilling);
			HUDLTS.SetSpeedFilling(SpeedFilling);
		}
	}

	private void InitializeMenuSounds()
	{
		MenuSound.Init(gameObject, 1);

		MenuSound.AddMenuSfx(Clock.GameSounds);
		
		// Game sounds are always added; the Class tier adds the HighlightSounds set and any other
		// tier adds HighlightAndTutoSounds.
		if (Singleton<GameController>.Instance.CurrentTier == Tier.Class)
		{
			MenuSound.AddMenuSfx(Clock.HighlightSounds);
		}
		else
		{
			MenuSound.AddMenuSfx(Clock.HighlightAndTutoSounds);
		}
	}
	
	public void PlaySound(string SoundName)
	{
		MenuSound.PlayMenuSound(SoundName);
	}
	
	private void OnTwitterResult(bool Result)
	{
		AddSocialPostResult(SocialPostResult.SocialPostType.Twitter, Result);
	}

	private void OnFacebookResult(bool Result)
	{
		AddSocialPostResult(SocialPostResult.SocialPostType.Facebook, Result);
	}
	
	private void AddSocialPostResult(SocialPostResult.SocialPostType Type, bool Result)
	{
		int Size = SocialMessageQueue.Count;
		SocialPostResult MsgData = new SocialPostResult();
		MsgData.PostType = Type;
		MsgData.Succeeded = Result;
		SocialMessageQueue.Add(MsgData);	
		// Only the first entry into an empty queue subscribes and shows a box; later entries wait
		// for SocialResultMessageResult to advance the queue.
		if(Size == 0)
		{
			MessageBox.OnMessageBoxResult += SocialResultMessageResult;
			SendNextSocialMessage();
		}
	}
	
	private void SocialResultMessageResult(Status Result)
	{
		if(SocialMessageQueue.Count > 0)
		{
			// Drops the entry whose box just closed, whatever Status the box returned.
			SocialMessageQueue.RemoveAt(0);
		}
		if(SocialMessageQueue.Count > 0)
		{
			SendNextSocialMessage();
		}
		else
		{
			// Unsubscribes once the queue is empty, so later message boxes no longer trigger this
			// handler.
			MessageBox.OnMessageBoxResult -= SocialResultMessageResult;
		}
	}
	
	private void SendNextSocialMessage()
	{
		if(SocialMessageQueue.Count > 0)
		{
			if(SocialMessageQueue[0].PostType != SocialPostResult.SocialPostType.NoPost)
			{
				string MsgStr = "HUD_";
				MessageBoxData DisplayParams = new MessageBoxData();
				DisplayParams.ButtonState = Kind.OK;
				
				if(SocialMessageQueue[0].PostType == SocialPostResult.SocialPostType.Facebook)
				{
					MsgStr += "FACEBOOK_";
				}
				else if(SocialMessageQueue[0].PostType == SocialPostResult.SocialPostType.Twitter)
				{
					MsgStr += "TWITTER_";
				}
				// Builds the message key; a failed Facebook post, for example, gives
				// HUD_FACEBOOK_FAILED.
				MsgStr += SocialMessageQueue[0].Succeeded ? "SUCCEED" : "FAILED"; 
				DisplayParams.AssociatedMessage = MsgStr;
				
				MessageBox.DisplayMessageBox(DisplayParams);
			}
		}
	}
}
