/*
 * Shows the current user's stored objective: its measure, completion slider and percentage, limit,
 * duration text and remaining amount. From here the player can start it, change it on the coach
 * page, or delete it after a confirmation. The shared ObjectiveOpenedFromInfo flag decides whether
 * the start button is shown and where deletion returns to, and GoBack clears it.
 * DisplayObjectiveInfo runs on every enable, so the values match the objective stored at that
 * moment.
 */
using UnityEngine;
using GameCore;

public class CurrentObjectivePanel : BasePanel
{
	public UILocalize CurrentObjectiveTypeLabel;
	public UISlider CompletionSlider;
	public UILabel ObjectiveValue;
	public UILabel CommentLabel;
	public UILabel ObjectiveDetails;
	public UILabel CompletionLabel;
	public GameObject StartObject;
  
	protected override void OnEnable()
	{
		base.OnEnable();

		// Kept in the navigation stack while the objective exists; deletion sets this to false
		// before leaving.
		StaysInStack = true;
		
		DisplayObjectiveInfo();
	}
	
	#region Controls

	void StartCurrentObjective()
	{
		ChoreographyData currentUser = Singleton<PlaylistProvider>.Instance.GetCurrentUser();

         // store objective info in the game settings
        DanceMove objective = currentUser.Goal;
        if(objective != null)
        {
            Singleton<GameController>.Instance.SelectedMode = objective.Kind;
            // Time limits become minutes times 60, truncated, e.g. 30 gives 1800; calorie limits
            // are only truncated, e.g. 450.7 gives 450.
            Singleton<GameController>.Instance.SessionLength = (int)((objective.Kind == Mode.TIME) ? objective.Target * 60f : objective.Target);
        }
        
        GoToNextPage("MenuInstantClassStarting");
	}

	#endregion
	#region Tools
	void DisplayObjectiveInfo()
	{
		// retrieve the current objective
		ChoreographyData currentUser = Singleton<PlaylistProvider>.Instance.GetCurrentUser();
        DanceMove objective = currentUser.Goal;
        
        // invalid input
        if(objective == null) return;
                
        if(CurrentObjectiveTypeLabel)
        {
            CurrentObjectiveTypeLabel.key = (objective.Kind == Mode.CALORIES) ? "MENU_COACH_INPUT_CALORIES" : "MENU_COACH_INPUT_TIME";
            CurrentObjectiveTypeLabel.Localize();
        }
		
		// set slider state
		if(CompletionSlider)
		{
            CompletionSlider.sliderValue = objective.Completion();
		}
		
		// set objective detailed information
		if(ObjectiveDetails)
		{
            string objectiveKey = Clock.GetObjectiveKey(objective);
			// Clock picks the duration key from the objective, and the raw limit fills it.
			ObjectiveDetails.text = string.Format(Localization.instance.Get(objectiveKey),objective.Target);
		}
		
		// set objective value (X time ; X calories)
		if (ObjectiveValue) 
		{
            string type = (objective.Kind == Mode.TIME) ? "MENU_FULL_INSTANT_MINUTE" : "MENU_FULL_COACH_CALORIES";
			ObjectiveValue.text = string.Format(Localization.instance.Get(type),(int)objective.Target);
		}
		
		//set confirmation visibility
		if (StartObject) 
		{
			Vector3 pos = new Vector3(0f,0f,0f);
            // Same placement rule as CoachPanel's start button: moved to y=-1024 when opened from
            // the info panel.
            if (Singleton<SessionState>.Instance.ObjectiveOpenedFromInfo) 
            {
				pos.y = -1024;
			}
			else
            {
				pos.y = 0;
            }
			
			StartObject.transform.localPosition = pos;
		}
		
		// set objective comment		
		if(CommentLabel)
		{
            string type = (objective.Kind == Mode.TIME) ? "MENU_FULL_INSTANT_MINUTE" : "MENU_FULL_COACH_CALORIES";
			CommentLabel.text = string.Empty;
			// The remaining amount is rounded to the nearest unit, e.g. 12.6 gives 13.
			CommentLabel.text += "\n"+Localization.instance.Get("MENU_OBJECTIVE_REMAINING")+" "+string.Format(Localization.instance.Get(type), (int)(objective.Remaining()+0.5f));
		}
		
		// set objective completion
		if (CompletionLabel) 
		{
			// Example: 0.994 gives 99.4 + 0.5 = 99.9, shown as 99%.
			int completion = (int)((objective.Completion()*100f)+0.5f);
			
			CompletionLabel.text = Localization.instance.Get("MENU_OBJECTIVE_ACHIEVED")+"\n"+completion+"%";
		}
	}

	void DeleteObjective()
	{
		MessageBoxData mbData = new MessageBoxData();
		mbData.AssociatedMessage = "MENU_OBJECTIVE_DELETION";
		mbData.ButtonState = Kind.CONFIRM;
		MessageBox.DisplayMessageBox(mbData);
		
		// The callback unsubscribes itself first, so each confirmation is handled once.
		MessageBox.OnMessageBoxResult += ObjectiveDeletionCallback;
	}
	
	void ConfigureObjective()
	{
		GoToNextPage("MenuCoachClass");
	}
	
	void ObjectiveDeletionCallback( Status Result)
	{
		// unsubscribe
		MessageBox.OnMessageBoxResult -= ObjectiveDeletionCallback;

		// Any answer other than YES keeps the objective.
		if(Result != Status.YES) return;

		ChoreographyData currentUser = Singleton<PlaylistProvider>.Instance.GetCurrentUser();
		
		// reset current profile objective
        currentUser.Goal = null;
        Singleton<PlaylistProvider>.Instance.UpdateUser();
		
		StaysInStack = false;
		
        // From the info panel the player returns where they came from; otherwise they go straight
        // to setting a new objective.
        if(Singleton<SessionState>.Instance.ObjectiveOpenedFromInfo)
		{
			menuRoot.SendMessage("GoBack");
		}
		else
		{
			GoToNextPage("MenuCoachClass");
		}
	}
	
	protected override void GoBack()
	{
		base.GoBack();
        if(Singleton<SessionState>.Instance.ObjectiveOpenedFromInfo)
		{
            // Cleared after navigating back, so a later opening from elsewhere uses the normal
            // layout.
            Singleton<SessionState>.Instance.ObjectiveOpenedFromInfo = false;
		}
	}
	#endregion
	
} // class CurrentObjectivePanel
