/*
 * Loading-screen controller. LoadLevel stores the target scene and tip settings in static fields,
 * then loads the LoadingScreen scene. The instance in that scene picks a weighted random tip in
 * Awake, survives the scene change and starts an async load of the target in Start. Update waits
 * for loading to finish and the shared IsReady flag to be set, then for an online LoadEvent to
 * report finished or for 3 seconds to pass. The object destroys itself 0.2 s after that, and
 * IsLoadingInProgress exposes the state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameCore;

namespace GameCore
{
    /// <summary>
    /// A tip with a weight: Priority biases the random order and also sets how many times the tip
    /// may be shown before all counters are refilled.
    /// </summary>
    public sealed class LoadingTip
    {
        public int Priority;
        public string LocKey;
        public string SpriteName;
        public int RemainingShows;

        public LoadingTip(int _Priority, string _LocKey, string _SpriteName)
        {
            Priority = _Priority;
            LocKey = _LocKey;
            SpriteName = _SpriteName;
            RemainingShows = _Priority;
        }
    }
}

public class LoadingMgr : MonoBehaviour
{
    /// <summary>
    /// Static, so the RemainingShows counters carry over from one loading screen to the next during
    /// a run.
    /// </summary>
    private static List<LoadingTip> Tips;
    private static List<LoadingTip> TipsCoach;

    #region variables
    public UILabel TipLabel;
    public UISprite TipSprite;
    private float TimeElapsed = 0;
    /// <summary>
    /// Holds the time at which loading ended and then keeps counting up; the object is destroyed
    /// once this passes TimeElapsed by 0.2 s.
    /// </summary>
    private float TimeToKill;
    private AsyncOperation AO;

    public static string LevelToLoad = "LogosRoot";
    private static bool loadingStatus = false;
	private static bool ShowTips = true;
    private static bool UseCoachTips = false;
	private bool OnlineCloseTimeIsUp;

    public static bool IsLoadingInProgress
    {
        get { return loadingStatus; }
        private set { ; }
    }
    #endregion
    #region constructors
    static LoadingMgr() 
    {        
        Tips = new List<LoadingTip>();
        TipsCoach = new List<LoadingTip>();
        Tips.Add(new LoadingTip(3, "MENU_TIPS_01", "Menu_Background_Tip1"));
        Tips.Add(new LoadingTip(3, "MENU_TIPS_02", "Menu_Background_Tip2"));
        Tips.Add(new LoadingTip(3, "MENU_TIPS_03", "Menu_Background_Tip3"));
        Tips.Add(new LoadingTip(2, "MENU_TIPS_04", "Menu_Background_Tip4"));
        Tips.Add(new LoadingTip(2, "MENU_TIPS_05", "Menu_Background_Tip5"));
        Tips.Add(new LoadingTip(2, "MENU_TIPS_06", "Menu_Background_Tip6"));
        Tips.Add(new LoadingTip(2, "MENU_TIPS_07", "Menu_Background_Tip7"));
        Tips.Add(new LoadingTip(2, "MENU_TIPS_08", "Menu_Background_Tip8"));        
        Tips.Add(new LoadingTip(1, "MENU_TIPS_09", "Menu_Background_Tip9"));
        Tips.Add(new LoadingTip(1, "MENU_TIPS_10", "Menu_Background_Tip10"));
        Tips.Add(new LoadingTip(1, "MENU_TIPS_11", "Menu_Background_Tip11"));
        Tips.Add(new LoadingTip(1, "MENU_TIPS_12", "Menu_Background_Tip12"));
        Tips.Add(new LoadingTip(1, "MENU_TIPS_13", "Menu_Background_Tip13"));
        Tips.Add(new LoadingTip(1, "MENU_TIPS_14", "Menu_Background_Tip14"));
        TipsCoach.Add(new LoadingTip(3, "MENU_TIPS_COACH_01", "Menu_Background_TipCoach"));
        TipsCoach.Add(new LoadingTip(2, "MENU_TIPS_COACH_02", "Menu_Background_TipCoach"));
        TipsCoach.Add(new LoadingTip(1, "MENU_TIPS_COACH_03", "Menu_Background_TipCoach"));
        TipsCoach.Add(new LoadingTip(3, "MENU_TIPS_COACH_04", "Menu_Background_TipCoach"));
        TipsCoach.Add(new LoadingTip(2, "MENU_TIPS_COACH_05", "Menu_Background_TipCoach"));
        TipsCoach.Add(new LoadingTip(1, "MENU_TIPS_COACH_06", "Menu_Background_TipCoach"));
    }
    #endregion

	void Awake() 
	{
		DontDestroyOnLoad(this);
        OnlineCloseTimeIsUp = false;
        
        // Whenever a LoadEvent arrives, the listener updates OnlineCloseTimeIsUp, which Update
        // checks.
        EventBus.AddListener<LoadEvent>(LoadEvent.Id, SetOnlineIsReady);

        if (!ShowTips)
        {
            TipLabel.text = string.Empty;
            TipSprite.enabled = false;
        }
        else
        {
            LoadingTip TipToDisplay = GetTipToDisplay();
            if (null != TipToDisplay)
            {
                if (null != TipLabel)
                {
                    TipLabel.text = Localization.instance.Get(TipToDisplay.LocKey);
                }
            }

            if (TipToDisplay.SpriteName != string.Empty)
            {
                TipSprite.enabled = true;
                TipSprite.spriteName = TipToDisplay.SpriteName;
                TipSprite.MakePixelPerfect();

            }
            else
            {
                TipSprite.enabled = false;
            }
        }
    }

    LoadingTip GetTipToDisplay()
    {
        // With coach tips enabled, the coach list is used 70% of the time and the general list the
        // rest.
        List<LoadingTip> aux = Tips;

        if (UseCoachTips)
        {
            if(Random.value < 0.7)
            {
                aux = TipsCoach;
            }
        }

        // Sorting with the random comparer shuffles the shared list in place, with a bias toward
        // high priorities, and the new order is kept.
        aux.Sort(RandomPrioritySort);

        // The first tip in shuffled order that has shows left is taken and its counter is
        // decremented. The general list allows 25 shows (3*3 + 5*2 + 6*1) before a refill, and the
        // coach list allows 12.
        for (int i = 0; i < aux.Count; i++)
        {
           if(aux[i].RemainingShows > 0)
            {
                aux[i].RemainingShows--;
                return aux[i];
            }
        }

        // Once every counter is 0, all are refilled to their Priority and the first shuffled tip
        // is returned without a decrement.
        for (int i = 0; i < aux.Count; i++)
        {
            aux[i].RemainingShows = aux[i].Priority;
        }
        return aux[0];
    }

    public static int RandomPrioritySort(LoadingTip x, LoadingTip y)
    {
        int aux = 1;
        // x is placed first with probability x.Priority / (x.Priority + y.Priority), so a
        // priority-3 tip beats a priority-1 tip 75% of the time.
        if(Random.value * (x.Priority + y.Priority) < x.Priority)
        {
            aux = -1;
        }
        return aux;
    }

	void Start () 
	{
        loadingStatus = true;
		TimeElapsed = 0.0f;
        // The most negative float keeps the destroy check in Update false while loading is still
        // in progress.
        TimeToKill = float.MinValue;
        AO = null;
        StartCoroutine(StartLoading());
    }

    IEnumerator StartLoading()
    {
        AO = Application.LoadLevelAsync(LevelToLoad);
        yield return AO;
    }

    private void SetOnlineIsReady(LoadEvent Data)
    {
        OnlineCloseTimeIsUp = Data.IsFinished();
    }

    void OnDestroy()
    {
        EventBus.RemoveListener<LoadEvent>(LoadEvent.Id, SetOnlineIsReady);
    }

	void Update () 
    {
        if (loadingStatus)
        {
            TimeElapsed += Time.deltaTime;
            if (AO != null)
            {
                // Loading ends only after the async load has started, the level has stopped
                // loading and IsReady is set, and then only once the online event has finished or
                // 3 seconds have passed.
                if (!Application.isLoadingLevel)  
                {
                    if (MellatroMonoBehaviour.IsReady)
                    {
                        if (OnlineCloseTimeIsUp || (TimeElapsed >= 3.0f))
                        {
                            // From here on TimeToKill counts up from the finish time, so the
                            // object lives 0.2 s longer.
                            TimeToKill = TimeElapsed;
                            loadingStatus = false;
                        }
                    }
                }
            }
        }
        else
        {
            TimeToKill += Time.deltaTime;
        }
        if (TimeToKill > TimeElapsed + 0.2)
        {
            Destroy(gameObject);
        }
    }
	
	public static void LoadLevel( string _LevelToLoad ) 
	{
		LoadLevel ( _LevelToLoad, true );
    }

    public static void LoadLevel(string _LevelToLoad, bool showTips)
    {
        UseCoachTips = false;
        // Coach tips are used only in sessions that are not full classes.
        if (Singleton<GameController>.Instance.CurrentTier == Tier.Class)
        {
            if (Singleton<GameController>.Instance.SelectedMode != Mode.FULL_CLASS)
            {
                UseCoachTips = true;
            }
        }
        ShowTips = showTips;
        Singleton<PlaylistProvider>.Instance.Prepare();
        LevelToLoad = _LevelToLoad;
        // The instance in the loading scene reads LevelToLoad and ShowTips in Awake and Start, so
        // both must be set before this call.
        Application.LoadLevel("LoadingScreen");
    }
}
