/*
 * Hub page for full classes: each entry stores the class type in SessionState (1 short, 2 long, 3
 * custom playlist), switches the menu to full-class mode and opens the matching page.
 */
using UnityEngine;
using GameCore;

public class FullClassPanel : BasePanel 
{
    private bool GoToGameOnFwdComplete = false;

    void GoToLongClass()
    {
        Singleton<SessionState>.Instance.ClassType = 2;
        menuRoot.CurrentMenuMode = MenuRoot.MenuMode.FULL_CLASS;
        GoToNextPage("MenuFullClassLong");
    }

    void GoToShortClass()
    {
        Singleton<SessionState>.Instance.ClassType = 1;
        menuRoot.CurrentMenuMode = MenuRoot.MenuMode.FULL_CLASS;
        GoToNextPage("MenuFullClassSelection");
    }

    void GoToCustomPlaylist()
    {
        Singleton<SessionState>.Instance.ClassType = 3;
        menuRoot.CurrentMenuMode = MenuRoot.MenuMode.FULL_CLASS;
        GoToNextPage("MenuSongSelection");
    }

    protected override void ForwardTweenFinished(UITweener tween)
    {
        base.ForwardTweenFinished(tween);

        // The game is launched at the end of the forward tween only when GoToGameOnFwdComplete is
        // set, and IsSimpleTransition reports that same flag inverted.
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
}
