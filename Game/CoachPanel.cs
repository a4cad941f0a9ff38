/*
 * Lets the player pick a period (daily, weekly or monthly), a measure (minutes or calories) and a
 * target number, then builds the objective and stores it on the current user. On enable it copies
 * any stored objective's period and measure into the selectors and refreshes every widget. Each
 * checkbox or input callback updates the choice, re-clamps the number to the range for that period
 * and measure, and redraws the value. Saving and starting both go through SaveAndCreate. It asks
 * for confirmation when the new objective is already met, then hands over to CreateAndStart.
 */
using UnityEngine;
using GameCore;

public class CoachPanel : BasePanel
{
	/// <summary>
	/// Type of objective picked by the user.
	/// </summary>	
	ObjectivePeriod ObjectiveType = ObjectivePeriod.DAILY;
	/// <summary>
	/// Measure of the objective; together with ObjectiveType it selects the bounds in
	/// CheckValueValidity and the localization keys used for display.
	/// </summary>
	Mode LimitType = Mode.TIME;

    public UICheckbox DailyCheckbox;
    public UICheckbox WeeklyCheckbox;
    public UICheckbox MonthlyCheckbox;

    public UICheckbox TimeCheckbox;
    public UICheckbox CaloriesCheckbox;
    
    public UIInput ValueLabel;
    public UILocalize InputDescription;
    public UILocalize CheckboxesDescription;
    
    /// <summary>
    /// Target number typed by the player, read as minutes or as calories depending on LimitType; it
    /// changes only through submission or clamping, not when the measure is switched.
    /// </summary>
    int baseCalorieValue = 20;
    
    /// <summary>
    /// Lower bounds per measure, per-day upper bounds and period factors; CheckValueValidity
    /// multiplies the per-day bound by the factor chosen for the period.
    /// </summary>
    int minCalorieValue = 300;
    int minTimeValue = 20;
    int maxDailyMinutes = 60;
    int maxDailyCalories = 1000;
	int daysInDay = 1;
	int daysInWeek = 7;
	int daysInMonth = 30;
    DanceMove pickedObjective;
    
    public GameObject StartObject;
    public GameObject SaveObject;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Runs before UpdateDisplay so the checkboxes show an existing objective's period and
        // measure rather than the defaults.
        CheckObjectiveExistence();
        UpdateDisplay();
    }
    
    #region UI methods
    void UpdateCheckboxes()
    {
        DailyCheckbox.isChecked = (ObjectiveType == ObjectivePeriod.DAILY);
        WeeklyCheckbox.isChecked = (ObjectiveType == ObjectivePeriod.WEEKLY);
        MonthlyCheckbox.isChecked = (ObjectiveType == ObjectivePeriod.MONTHLY);

		TimeCheckbox.isChecked = (LimitType == Mode.TIME);
		CaloriesCheckbox.isChecked = (LimitType == Mode.CALORIES);
    }
    
    void UpdateValue()
    {
        if(ValueLabel)
        {
            string baseKey = (LimitType == Mode.CALORIES) ? "MENU_FULL_COACH_CALORIES" : "MENU_FULL_INSTANT_MINUTE";
            // The same number fills either the calories or the minutes format string, so switching
            // measure changes only the unit text.
            ValueLabel.text = string.Format(Localization.instance.Get(baseKey), baseCalorieValue);
        }
    }
    
    void UpdateInfo()
    {
        if(InputDescription)
        {
            InputDescription.key = (LimitType == Mode.CALORIES) ? "MENU_COACH_INPUT_CALORIES" : "MENU_COACH_INPUT_TIME";
            InputDescription.Localize();
        }
        if(CheckboxesDescription)
        {
            CheckboxesDescription.key = (LimitType == Mode.CALORIES) ? "MENU_COACH_CHECKBOXES_CALORIES" : "MENU_COACH_CHECKBOXES_TIME";
            CheckboxesDescription.Localize();
        }
    }
    
    void UpdateDisplay()
    {
        UpdateCheckboxes();
        UpdateValue();
        UpdateInfo();
        UpdateConfirmation();
    }
    
    void CheckValueValidity()
    {
        int maxValue = 0;
        int minValue = 0;
        
        // retrieve the correct factor
        int daysInPeriod = daysInDay;
        if(ObjectiveType == ObjectivePeriod.WEEKLY) daysInPeriod = daysInWeek; else if(ObjectiveType == ObjectivePeriod.MONTHLY) daysInPeriod = daysInMonth;
        
        // limit the max and min values of the objective
        if(LimitType == Mode.TIME)
        {
			maxValue = maxDailyMinutes * daysInPeriod;
            minValue = minTimeValue;
        }
        else if(LimitType == Mode.CALORIES)
        {
			maxValue = maxDailyCalories * daysInPeriod;
            minValue = minCalorieValue;
        }
        
        // Example: weekly time gives a range of 20 to 60 * 7 = 420, so 500 becomes 420 and 10
        // becomes 20; daily calories gives 300 to 1000.
        if(baseCalorieValue < minValue)
        {
            baseCalorieValue = minValue;
        }
        else if(baseCalorieValue > maxValue)
        {
            baseCalorieValue = maxValue;
        }
        
    }
    
    #endregion
    
    #region UI callbacks
    void OnActivateDaily(bool Checked)
    {
        // Only a checked event changes the period, so the sibling checkbox's unchecked event
        // leaves ObjectiveType alone while still re-clamping.
        if(Checked) ObjectiveType = ObjectivePeriod.DAILY;
       
        SendMessageUpwards("PlaySound", "OnNavigate");
        
        // Re-clamping is needed because the upper bound depends on the period, e.g. 400 minutes is
        // valid weekly but drops to 60 when daily is picked.
        CheckValueValidity();
		UpdateValue();
    }
    
    void OnActivateWeekly(bool Checked)
    {
        if (Checked) ObjectiveType = ObjectivePeriod.WEEKLY;
        
        SendMessageUpwards("PlaySound", "OnNavigate");
       
        CheckValueValidity();
		UpdateValue();
    }
    
    void OnActivateMonthly(bool Checked)
    {
        if (Checked) ObjectiveType = ObjectivePeriod.MONTHLY;
       
        SendMessageUpwards("PlaySound", "OnNavigate");
       
        CheckValueValidity();
		UpdateValue();
	}
    
    void OnActivateCalories(bool Checked)
    {
		if(Checked) LimitType = Mode.CALORIES;
        // Description keys follow the measure at once; the value is then re-clamped because the
        // calorie and minute ranges differ.
        UpdateInfo();
       
        CheckValueValidity();
        UpdateValue();
        
        SendMessageUpwards("PlaySound", "OnNavigate");
    }
    
    void OnActivateTime(bool Checked)
    {
		if(Checked) LimitType = Mode.TIME;
        // Example: 300 calories under daily becomes 60 minutes after switching to time.
        UpdateInfo();
       
        CheckValueValidity();
		UpdateValue();
        
        SendMessageUpwards("PlaySound", "OnNavigate");
	}
    
    void OnSubmitObjective(string NewValue)
    {
        // An empty or unreadable submission leaves 0, which CheckValueValidity raises to the measure's minimum.
        baseCalorieValue = 0;
        if (NewValue != string.Empty)
        {
            if(NewValue.Length > 0)
            {
                int.TryParse(NewValue, out baseCalorieValue);
            }
        }
        CheckValueValidity();
        UpdateValue();
    }
    
    void StartCoachClass()
    {
        SaveAndCreate(true);    
    }
    
    /// <summary>
    /// Creates the actul objective corresponding to the parameters entered by the user.
    /// </summary>
    /// <param name="Launch">if set to <c>true</c> you want to launch the coach session.</param>
    void CreateAndStart(bool Launch)
    {
        // Save
        ChoreographyData cProfile = Singleton<PlaylistProvider>.Instance.GetCurrentUser();    
        if(cProfile != null)
        {    
            // Stores the objective built by SaveAndCreate, so pickedObjective must already be set
            // when this runs.
            cProfile.Goal = pickedObjective;
            Singleton<PlaylistProvider>.Instance.UpdateUser();
            
            // Game settings
            Singleton<GameController>.Instance.ElapsedTime = 0f;
            // Launching marks the objective as freshly created and moves to the comment page;
            // saving only returns to the previous page.
            if(Launch)
            {
                menuRoot.ObjectiveJustCreated = true;
                GoToNextPage("MenuCoachComment");
            }
            else if(menuRoot != null) menuRoot.SendMessage("GoBack");
        }
    }
    
    void OnObjectiveCompleteResult(Status Result)
    {
        // unsubscribe
        MessageBox.OnMessageBoxResult -= OnObjectiveCompleteResult;
        
        // Any answer but YES drops the new objective, and nothing is stored on the user.
        if(Result != Status.YES) return;
        // startBoxAnswer carries the Launch flag across the message box, since this callback
        // receives only the answer.
        CreateAndStart(startBoxAnswer);
    }
    
    #endregion
    #region Tools

    void CheckObjectiveExistence()
    {
        DanceMove objective = Singleton<PlaylistProvider>.Instance.GetCurrentUser().Goal;
        // if the player already has an objective
        if (objective != null) 
        {
            // Only period and measure are restored; the target number keeps its current value.
            ObjectiveType = objective.Length;
            LimitType = objective.Kind;
        }
    }

	void UpdateConfirmation()
	{
		if (StartObject != null) 
		{
			if(SaveObject != null) 
			{
				Vector3 pos = new Vector3(0f,0f,0f);
                // When opened from the info panel, SaveObject sits at y=0 and StartObject at
                // y=-1024; otherwise it is the reverse, so only one of the two buttons is at the
                // origin.
                if (Singleton<SessionState>.Instance.ObjectiveOpenedFromInfo) 
                {
					pos.y = 0;
				}
				else
                {
					pos.y = -1024;
                }

				SaveObject.transform.localPosition = pos;
				
                if (Singleton<SessionState>.Instance.ObjectiveOpenedFromInfo) 
                {
					pos.y = -1024f;
				}
				else
                {
					pos.y = 0f;
				}
                
				StartObject.transform.localPosition = pos;
			}
		}
	}
    
    void SaveObjective()
    {
        SaveAndCreate(false);
    }
    
    /// <summary>
    /// Launch flag kept for OnObjectiveCompleteResult.
    /// </summary>
    bool startBoxAnswer = false;
    void SaveAndCreate(bool Launch)
    {
        startBoxAnswer = Launch;
		ChoreographyData cProfile = Singleton<PlaylistProvider>.Instance.GetCurrentUser();    
		if(cProfile != null)
		{    
            // generate objective
            if(LimitType == Mode.TIME)
            {
                pickedObjective = new DurationDanceMove(baseCalorieValue,ObjectiveType);
                // Time targets are stored as minutes times 60, e.g. 30 minutes gives 1800; calorie
                // targets are stored unchanged.
                Singleton<GameController>.Instance.SessionLength = 60f * baseCalorieValue;
                Singleton<GameController>.Instance.SelectedMode = Mode.TIME;
            }
            else
            {
                pickedObjective = new AmountDanceMove(baseCalorieValue,ObjectiveType);
                Singleton<GameController>.Instance.SessionLength = baseCalorieValue;
                Singleton<GameController>.Instance.SelectedMode = Mode.CALORIES;
            }
             
            // the objective is already reached
            if(pickedObjective.IsCompleted())
            {
                // An objective already counted as completed needs confirmation; the handler is
                // subscribed before the box is displayed so the answer is caught.
                MessageBoxData mbData = new MessageBoxData();
                mbData.ButtonState = Kind.CONFIRM;
                mbData.AssociatedMessage = "MENU_OBJECTIVE_POPUP_COMPLETE";
                
                MessageBox.OnMessageBoxResult += OnObjectiveCompleteResult;
                MessageBox.DisplayMessageBox(mbData);
            }
            else
            {
                CreateAndStart(Launch);
            }
		}
		
	}
    #endregion
    
    
} // class CoachPanel
