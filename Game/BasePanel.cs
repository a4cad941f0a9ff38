/*
 * Base for menu pages that registers each page with the MenuRoot and runs page transitions through
 * one forward tweener. Enabling a page plays the tweener forward. Leaving through GoToNextPage or
 * GoBack sets isNavigating and plays it backward. When a tween ends, ForwardTweenFinished uses
 * isNavigating to tell MenuRoot either to load the next page or that the transition finished,
 * after which active child menu buttons get CheckStateAfterApparition. Subclasses override the
 * virtual hooks and call the base versions.
 */
using UnityEngine;
using GameCore;

public class BasePanel : MonoBehaviour
{
    public enum MusicOption
    {
        Silent = 0,
        Menu = 1,
        Game = 2,
    }

#region public fields
    public UITweener ForwardTweener;
    public bool NeedBackButton;
    public MusicOption NeedBackgroundMusic;
    public string BackButtonLocKey = "MENU_ROOT_BACK";
    public bool NeedCommonInfo = true;
    public bool DisplayObjectiveShortcut = true;
    public bool StaysInStack = true;
    public string TitleLocKey = string.Empty;
    /// <summary>
    /// Hidden from the inspector; a panel clears it while an overlay is open, and ClickedBack sets
    /// it again.
    /// </summary>
    [HideInInspector]
    public bool CanGoBack = true;
#endregion
#region protected fields
    /// <summary>
    /// True from the start of a leave transition until the next OnEnable; it decides which MenuRoot
    /// message follows the tween.
    /// </summary>
    protected bool isNavigating;
    protected MenuRoot menuRoot;
#endregion
#region private fields
    private MenuButton[] menuButtons;
#endregion

#region MonoBehaviour methods
    protected virtual void Awake()
    {
        // Every panel ends up with the MenuPanel tag, whatever tag the scene gave it.
        if (gameObject.tag != "MenuPanel")
        {
            gameObject.tag = "MenuPanel";
        }

        menuRoot = GameObject.Find("MenuRoot").GetComponent<MenuRoot>();
        if (menuRoot != null)
        {
            menuRoot.AddMenuPageObject(gameObject);
        }

        // When no tweener is assigned, a TweenAlpha is created that fades in from 0 over the
        // session's transition duration.
        if (ForwardTweener == null)
        {
            gameObject.AddComponent<TweenAlpha>();
            TweenAlpha alphaTween = GetComponent<TweenAlpha>();
            ForwardTweener = alphaTween;
            alphaTween.from = 0f;
            ForwardTweener.duration = Singleton<SessionState>.Instance.TransitionDuration;
        }

        if (ForwardTweener != null)
        {
            // The older callback fields are cleared, so the end of a tween is reported only
            // through the onFinished handler registered next.
            ForwardTweener.eventReceiver = null;
            ForwardTweener.callWhenFinished = null;
            ForwardTweener.onFinished += ForwardTweenFinished;
        }
    }

    private void OnDestroy()
    {
        if (ForwardTweener != null)
        {
            ForwardTweener.onFinished -= ForwardTweenFinished;
        }
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnEnable()
    {
        if (menuButtons == null)
        {
            // Looked up once, on the first enable, and only active children are found; buttons
            // added or activated later are not in the list.
            menuButtons = GetComponentsInChildren<MenuButton>();
        }

        ForwardTweener.Play(true);
        isNavigating = false;
    }
#endregion

#region Local methods
    public virtual void GoToNextPage(string MenuName)
    {
        // Does nothing while MenuRoot refuses navigation.
        if (menuRoot.CanNavigate)
        {
            isNavigating = true;
            ForwardTweener.Play(false);
            menuRoot.SendMessage("GoToNextPage", MenuName);
        }
    }

    public void OpenUrl(string url)
    {
        Application.OpenURL(url);
    }

    protected virtual void ForwardTweenFinished(UITweener tween)
    {
        // The same handler fires for both directions. After a backward play started by leaving,
        // MenuRoot loads the next page; after a forward play, it is told the transition finished.
        if (isNavigating)
        {
            menuRoot.SendMessage("LoadNextPage");
        }
        else if (IsSimpleTransition())
        {
            menuRoot.SendMessage("TransitionFinished");
            if (menuButtons != null)
            {
                for (int i = 0; i < menuButtons.Length; i++)
                {
                    if (menuButtons[i] != null && menuButtons[i].gameObject.activeInHierarchy)
                    {
                        menuButtons[i].SendMessage("CheckStateAfterApparition");
                    }
                }
            }
        }
    }

    private void BackwardTweenFinished()
    {
        if (isNavigating)
        {
            menuRoot.SendMessage("LoadNextPage");
        }
        else
        {
            menuRoot.SendMessage("TransitionFinished");
        }
    }

    private void FromBack()
    {
    }

    protected virtual void GoBack()
    {
        // Unlike GoToNextPage, this does not check CanNavigate and sends nothing to MenuRoot
        // directly; the next page load comes from ForwardTweenFinished.
        isNavigating = true;
        ForwardTweener.Play(false);
    }

    /// <summary>
    /// A subclass returns false to skip the TransitionFinished message and the button notifications
    /// after a forward play.
    /// </summary>
    protected virtual bool IsSimpleTransition()
    {
        return true;
    }

    private void LaunchGame()
    {
        if (menuRoot != null)
        {
            menuRoot.SendMessage("LaunchGame");
        }
    }

    private void PlaySound(string Sound)
    {
        if (menuRoot != null)
        {
            menuRoot.PlaySound(Sound);
        }
    }

    public virtual void ClickedBack()
    {
        CanGoBack = true;
    }
#endregion
}
