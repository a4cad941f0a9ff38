/*
 * Drives a carousel of achievements and shows the name, description and completion of the one at
 * SelectedButtonIndex. Elements are plain integers from 0 to 16, cast to the Achievement enum for
 * each button. When the carousel starts moving, OnStateChanged fades the text and completion
 * widgets out. Once it settles in NORMAL state, it reloads them for the new index and fades them
 * back in. The completion widgets start transparent and are animated only when the user's
 * achievement manager reports the action as done.
 */
using UnityEngine;
using GameCore;

public class AchievementsPanel : CarouselBase 
{
#region public fields
    public UILocalize AchievementName;
    public UILocalize AchievementDescription;
    public UISlider AchievementCompletion;
    public UISprite[]   SliderSprites;
    public UILabel      SliderLabel;
    public GameObject GameCenterButtonObject;
#endregion
#region private fields
    /// <summary>
    /// Seventeen elements; InitializeElementList resets it to the same value, so indexes run from 0
    /// to 16.
    /// </summary>
    private int _ElementCount = 17;
    private bool _AchievCompleted;
    /// <summary>
    /// True while the info widgets are shown; it keeps OnStateChanged from replaying the same fade
    /// twice in a row.
    /// </summary>
    private bool _AchievementDisplayed = true;
#endregion
#region MonoBehaviour methods
    protected override void Awake()
    {
        base.Awake();
        if (GameCenterButtonObject != null)
            GameCenterButtonObject.SetActive(false);
    }
    protected override void OnEnable()
    {
        // Resets to the first achievement and hides the completion widgets before base setup, so
        // SetInformation runs for index 0 with completion invisible.
        SelectedButtonIndex = 0;
        InitializeDisplay();
        base.OnEnable();
        SetInformation();
    }
#endregion
#region CarouselBase methods
    protected override void InitializeElementList()
    {
        _ElementCount = 17;
    }

    protected override int GetElementCount()
    {
        return _ElementCount;
    }

    /// <summary>
    /// The integer element is cast straight to the Achievement enum, so element 5 becomes
    /// Achievement value 5.
    /// </summary>
    protected override void SetButton(int ButtonIndex, int CurrentElement)
    {
        ((AchievementsSelectionButton)Buttons[ButtonIndex]).SetAchievement((Achievement)CurrentElement);
    }

    protected override void OnStateChanged()
    {
        base.OnStateChanged();
        if(carouselState == CarouselState.NORMAL)
        {
            if(!_AchievementDisplayed)
            {
                if(AchievementName != null)
                {
                    SetInformation();

                    // SendMessage calls Play with true on these objects' components to run their
                    // tweens forward again; the flicking branch sends false.
                    AchievementName.gameObject.SendMessage("Play", true);
                    AchievementDescription.gameObject.SendMessage("Play", true);
                    if(_AchievCompleted)
                    {
                        for(int i = 0; i < SliderSprites.Length; i++)
                        {
                            // Reset before Play restarts the completion tweens from their
                            // beginning, so they replay after an earlier fade-out.
                            SliderSprites[i].gameObject.SendMessage("Reset");
                            SliderSprites[i].gameObject.SendMessage("Play", true);
                        }

                        SliderLabel.gameObject.SendMessage("Reset");
                        SliderLabel.gameObject.SendMessage("Play", true);
                    }
                    _AchievementDisplayed = true;
                }
            }
        }
        // Flicking
        else
        {
            if(_AchievementDisplayed)
            {
                AchievementName.gameObject.SendMessage("Play", false);
                AchievementDescription.gameObject.SendMessage("Play", false);
                // The completion widgets were faded in only for a completed achievement, so they
                // are faded out under the same test.
                if(_AchievCompleted)
                {
                    for(int i = 0; i < SliderSprites.Length; i++)
                    {
                        SliderSprites[i].gameObject.SendMessage("Play", false);
                    }

                    SliderLabel.gameObject.SendMessage("Play", false);
                }
                _AchievementDisplayed = false;
            }
        }
    }

    private void SetInformation()
    {
		GameCore.AchievementManager achMgr = null;
		GameCore.ChoreographyData profile = GameCore.Singleton<GameCore.PlaylistProvider>.Instance.GetCurrentUser();
		if(profile != null)
			achMgr = profile.Awards;
        // The index is padded to two digits, so index 3 gives the key ACHIEVEMENT_03_NAME.
        string loc = "ACHIEVEMENT_" + string.Format("{0:00}", SelectedButtonIndex) + "_NAME";
        AchievementName.key = loc;
        AchievementName.Localize();

        loc = "ACHIEVEMENT_" + string.Format("{0:00}", SelectedButtonIndex) + "_DESC";
        AchievementDescription.key  = loc;
        AchievementDescription.Localize();

        int current = 0;
        int ofActions = 0;
        // False when there is no user; in that case current and ofActions stay 0.
        _AchievCompleted = achMgr != null && achMgr.IsActionDone((Achievement)SelectedButtonIndex, ref current, ref ofActions);
        if(_AchievCompleted)
        {

            if (AchievementCompletion != null)
            {
                // Fraction done: 3 of 10 actions gives 0.3. The label puts current and ofActions
                // into the localized pattern as arguments 0 and 1.
                AchievementCompletion.sliderValue = (float)current / (float)ofActions;
                SliderLabel.text    = string.Format(Localization.instance.Get("MENU_ACHIEVEMENT_COMPLETION"), current, ofActions);
            }
        }
    }

    private void InitializeDisplay()
    {
        // Each slider sprite and the label start fully transparent and become visible only through
        // the tweens started in OnStateChanged.
        for(int i = 0; i < SliderSprites.Length;i++)
        {
            SliderSprites[i].alpha    = 0.0f;
        }

        SliderLabel.alpha = 0.0f;
    }

    private void GoToGameCenter()
    {
    }

#endregion
}
