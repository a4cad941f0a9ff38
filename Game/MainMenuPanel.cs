/*
 * Main menu page. Most handlers set the menu mode and open a page, while others open an external
 * link or show the gift panel. GoToSteps instead prepares practice-mode data and plays the forward
 * tween with GoToGameOnFwdComplete set, so ForwardTweenFinished launches the game and
 * IsSimpleTransition reports a transition that is not simple. DisplayButtons hides the optional
 * buttons and recentres the grid before the base enable runs.
 */
using UnityEngine;
using GameCore;

public class MainMenuPanel : BasePanel 
{
    public UIGrid DynamicButtonsGrid;
    public GameObject MellatroAppButton;
    public GameObject MoreGamesButton;
    public GameObject GiftButton;

    private bool GoToGameOnFwdComplete = false;
    /// <summary>
    /// Cell width in pixels for the dynamic button grid, also used to centre it.
    /// </summary>
    private int ButtonSize = 110;

    // Overrides ----------------------------------------------------------------------

    protected override void OnEnable()
    {
        DisplayButtons();
        base.OnEnable();
    }

    // ---------------------------------------------------------------------- Overrides

    // Metodos de cambio de pagina (pasan por aqui porque pueden contener data extra)
    void GoToSingleSong()
    {
        menuRoot.CurrentMenuMode = MenuRoot.MenuMode.PLAY;
        GoToNextPage("MenuSongSelection");
    }

    void GoToInstantClass()
    {
        menuRoot.CurrentMenuMode = MenuRoot.MenuMode.FULL_CLASS;
        GoToNextPage("MenuFullClass");
    }

    void GoToCoachClass()
    {
        menuRoot.CurrentMenuMode = MenuRoot.MenuMode.COACH_CLASS;
        GoToNextPage("MenuCoachComment");
    }

    void GoToSteps()
    {
        // The reset comes first so that it cannot overwrite the practice settings written after
        // it.
        Singleton<GameController>.Instance.ResetDataToDefaults();
        Singleton<GameController>.Instance.CurrentTier = Tier.LEARNTHESTEPS;
        Singleton<GameController>.Instance.Venue = EVenue.NYN;
        Singleton<GameController>.Instance.SetTrack(101);
        GoToGameOnFwdComplete = true;
        ForwardTweener.Play(false);
    }

    void GoToProgress()
    {
        menuRoot.CurrentMenuMode = MenuRoot.MenuMode.PROGRESS_TRACKER;
        GoToNextPage("MenuProgressTracker");
    }

    protected override void ForwardTweenFinished(UITweener tween)
    {
        base.ForwardTweenFinished(tween);

        if (GoToGameOnFwdComplete)
        {
            if (menuRoot)
            {
                menuRoot.SendMessage("LaunchGame");
            }
        }
    }

    protected override bool IsSimpleTransition()
    {
        return !GoToGameOnFwdComplete;
    }

    void GoToGears()
    {
        Application.OpenURL("http://www.fitness-brand.example/store");
    }

    void GoToMoreGames()
    {

    }

    void GoToGift()
    {
        Singleton<BillingManager>.Instance.ShowGiftPanel();
    }

    void GoToMellatroApp()
    {
        string url = "http://play.google.com/store/apps/details?id=com.example.fitness.android";
        Application.OpenURL(url);
    }

    void DisplayButtons()
    {
        // Starts from three buttons and drops one for each optional button that is assigned, since
        // those are hidden here.
        int nButtons = 3;
        if (GiftButton)
        {
            GiftButton.SetActive(false);
            nButtons--;
        }
        if (MoreGamesButton)
        {
            MoreGamesButton.SetActive(false);
            nButtons--;
        }

        if (DynamicButtonsGrid)
        {
            DynamicButtonsGrid.cellWidth = ButtonSize;
            Vector3 NewPos = DynamicButtonsGrid.transform.localPosition;
            // Uses integer arithmetic: 2 buttons give x = -55 and 1 button gives x = 0, which
            // centres the visible row.
            NewPos.x = -(ButtonSize / 2) * (nButtons - 1);
            DynamicButtonsGrid.transform.localPosition = NewPos;
            DynamicButtonsGrid.Reposition();
        }

    }
}
