/*
 * Header element showing the current user's name and, when wanted, the rounded completion
 * percentage of their stored objective, refreshed each time the element appears. Its navigation
 * callbacks act only while the element is ACTIVE. They reach the page owner through the object
 * tagged MenuPanel via SendMessage. NeedRefresh lets a caller detect when the objective panel's
 * visibility no longer matches the stored objective.
 */
using UnityEngine;
using GameCore;

public class CommonInfoPanel : RootElement
{
	#region Public Elements
	public UILabel ProfileLabel;
	public UILabel ObjectiveLabel;
	public UnityEngine.GameObject ObjectivePanel;
	#endregion
	
	#region Private Elements
	/// <summary>
	/// When false, the objective panel stays hidden even if the user has an objective.
	/// </summary>
	bool needObjective = true;
	#endregion
	#region MonoBehaviour

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}
	#endregion
	
	#region CarouselBase implementation
	
	protected override void SpecificOnAppear()
	{
		SetInformation();
	}
	
	protected override  void SpecificOnDisappear()
	{
		
	}
	#endregion
	
	

    #region General methods
	
	public void SetProfileName(string NewName)
	{
		if(ProfileLabel)
		{
			ProfileLabel.text = NewName;
		}
	}
	#endregion
	#region UI Callbacks

    void GoToProfile()
    {
		// Clicks made in any other state are ignored.
		if (m_CurrentState != E_State.ACTIVE) return;

        GameObject menuObject = GameObject.FindGameObjectWithTag("MenuPanel");
        if(menuObject)
        {
            menuObject.SendMessage("GoToNextPage", "MenuProfileEdition");
        }
    }
    void GoToObjective()
    {
		if (m_CurrentState != E_State.ACTIVE) return;

		GameObject menuObject = GameObject.FindGameObjectWithTag("MenuPanel");
		// on evite que les objectif se lance en boucle
		if (menuObject != null) 
		{
			// Each name check skips the jump when the tagged panel is already one of the objective
			// pages.
			if(menuObject.name != "MenuCurrentObjective") 
			{
				if(menuObject.name != "MenuCoachClass") 
				{
					if(menuObject.name != "MenuInstantClassStarting") 
					{
						// Set before navigating, so the objective pages place their buttons for
						// this entry point and know to go back afterwards.
						Singleton<SessionState>.Instance.ObjectiveOpenedFromInfo = true;
						
						menuObject.SendMessage("GoToNextPage", "MenuCurrentObjective");
					}
				}
			}
		}
    }
	void GoToShop()
	{
		if (m_CurrentState != E_State.ACTIVE) return;

		// The shop page opens only when billing reports online; otherwise an information box is
		// shown.
		if(Singleton<BillingManager>.Instance.IsOnline)
		{
        GameObject menuObject = GameObject.FindGameObjectWithTag("MenuPanel");
        if(menuObject)
        {
            menuObject.SendMessage("GoToNextPage", "MenuShop");
        }
		}
		else
		{
			MessageBoxData mbData = new MessageBoxData();
			mbData.AssociatedMessage = "MENU_STORE_DISABLED";
			mbData.ButtonState = Kind.OK;
			MessageBox.DisplayMessageBox(mbData);
		}
	}
	#endregion
	#region Tools
	
	void SetInformation()
	{
		ChoreographyData currentUser = Singleton<PlaylistProvider>.Instance.GetCurrentUser();
		if(currentUser != null)
        {
            if(ProfileLabel) 
            {
                ProfileLabel.text = currentUser.Name;
            }
            
            if(ObjectivePanel)
            {
                DanceMove currentObjective = currentUser.Goal;
                ObjectivePanel.SetActive(needObjective && (currentObjective != null));
                if(needObjective && currentObjective != null)
                {
                    if(ObjectiveLabel)
                    {
			            // Rounds to the nearest whole percent, e.g. 0.456 gives 45.6 + 0.5 = 46.1,
			            // shown as 46%.
			            ObjectiveLabel.text = string.Format("{0}%",(int)((currentObjective.Completion() * 100f)+0.5f));
                    }
                }
            }
                
        }
	}
	
	public bool NeedRefresh()
	{
		bool needRefresh = false;
		ChoreographyData currentUser = Singleton<PlaylistProvider>.Instance.GetCurrentUser();
		if(currentUser != null)
        {
            if(ObjectivePanel)
            {
                DanceMove currentObjective = currentUser.Goal;
				// True when this element is shown and the panel's visibility differs from what
				// SetInformation would now choose, e.g. the objective was deleted while the panel
				// was visible.
				needRefresh = (gameObject.activeInHierarchy) && (ObjectivePanel.activeInHierarchy != (needObjective && (currentObjective != null)));
			}
		}
		return needRefresh;
	}
	
	/// <summary>
	/// Takes effect on the next SetInformation and does not redraw by itself.
	/// </summary>
	public void SetNeedObjective(bool NeedObjective)
	{
		needObjective = NeedObjective;
	}
	#endregion
}
