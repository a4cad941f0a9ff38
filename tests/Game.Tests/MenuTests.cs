/*
 * Drives the menu scene through integration tests. Root builds the MenuRoot with its back button,
 * header, title and music, and Page builds each page inactive, fills its fields, then activates
 * it. Tests then advance the engine with Host.Step, RunFor and RunUntil, and click by sending
 * messages. They cover navigation and back-stack rules, the hubs, loading timing and tips, the
 * song, venue and extras carousels, downloads, custom playlists, the header shortcuts, the
 * disclaimer camera, scrolling credits and an ad tile. Local TcpListeners answer HTTP where a test
 * needs network replies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using GameCore;
using UnityEngine;
using Xunit;
using DS = TrackData.DownloadStatus;

namespace Game.Tests;

/// <summary>The menu scene: a "MenuRoot" with its shared elements, then the pages, built as the scene holds them.</summary>
public class MenuTests : EngineTest
{
    /// <summary>
    /// Set by Root(); Settle and Plays read it, so any test that uses them must call Root first.
    /// </summary>
    MenuRoot root;

    public MenuTests()
    {
        // MessageBox keeps its state in static fields, which the singleton reset in EngineTest
        // does not touch. Any open box is therefore closed and the result callback field cleared
        // by reflection before each menu test.
        MessageBox.CloseMessageBox();
        typeof(MessageBox).GetField("OnMessageBoxResult", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    static GameController Game => Singleton<GameController>.Instance;
    static SessionState Session => Singleton<SessionState>.Instance;

    static GameObject Obj(string name, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.parent = parent.transform;
        return go;
    }

    static T Widget<T>(string name, GameObject parent) where T : Component => Obj(name, parent).AddComponent<T>();
    /// <summary>
    /// A click is sent as the OnClick message to the whole object, so every component on it that
    /// defines OnClick receives it.
    /// </summary>
    static void Click(Component c) => c.gameObject.SendMessage("OnClick");
    static Transform Slot(Component page, int i) => page.transform.Find("Slot" + i);
    static bool Shown(Component page) => page.gameObject.activeSelf;
    static string Text(Component c) => c.GetComponent<UILabel>().text;
    /// <summary>
    /// Fails the test unless the named level becomes the loaded one within RunUntil's limit of 30.
    /// </summary>
    static void Level(string name) => Assert.True(Host.RunUntil(() => Application.loadedLevelName == name, 30));
    /// <summary>
    /// On failure the whole engine log becomes the assertion message, so each error can be read in
    /// context.
    /// </summary>
    static void NoErrors() => Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Log));
    /// <summary>
    /// CanNavigate is false from a navigation click until the page change ends, so waiting for it
    /// is how tests let a transition finish. The limit is 300.
    /// </summary>
    void Settle() => Assert.True(Host.RunUntil(() => root.CanNavigate, 300));
    /// <summary>
    /// Checks every AudioSource on the menu root, where the music, navigation and back sounds are
    /// asserted to play. A source with no clip is skipped.
    /// </summary>
    bool Plays(string clip) => root.GetComponents<AudioSource>().Any(s => s.isPlaying && s.clip != null && s.clip.name == clip);

    static MenuButton Button(GameObject page, string message, string variable = null)
    {
        // The object is named message plus variable, so GoToNextPage with MenuVenueSelection
        // becomes GoToNextPageMenuVenueSelection. Tests later find buttons by these names.
        MenuButton b = Widget<MenuButton>(message + variable, page);
        b.MessageToSend = message;
        b.VariableToSend = variable;
        return b;
    }

    void Root()
    {
        // Builds the shared elements the root links to: a back button with collider, button and
        // localized label; a header whose profile label is set while it is inactive; a localized
        // title; and two 60-second music clips named MenuMusic and GameMusic.
        GameObject go = Obj("MenuRoot");
        root = go.AddComponent<MenuRoot>();
        GameObject back = Obj("BackButton", go);
        back.AddComponent<BoxCollider>();
        back.AddComponent<UIButton>();
        Widget<UILabel>("Label", back).gameObject.AddComponent<UILocalize>();
        root.BackButton = back.AddComponent<BackButton>();
        GameObject info = Obj("CommonInfo", go);
        // The header stays inactive until ProfileLabel is assigned, so its own startup runs with
        // the label already in place.
        info.SetActive(false);
        root.CommonInfo = info.AddComponent<CommonInfoPanel>();
        root.CommonInfo.ProfileLabel = Widget<UILabel>("Profile", info);
        info.SetActive(true);
        root.Title = Widget<UILabel>("Title", go).gameObject.AddComponent<UILocalize>();
        root.MenuMusic = Host.CreateAudioClip("MenuMusic", 60f);
        root.GameMusic = Host.CreateAudioClip("GameMusic", 60f);
    }

    /// <summary>A page: its children first, then the panel (inactive until its fields are set).</summary>
    static T Page<T>(string name, Action<GameObject> children = null, Action<T> set = null) where T : BasePanel
    {
        GameObject go = Obj(name);
        // The page stays inactive while its children are added and its fields set, so the panel's
        // Awake and OnEnable run only once the page is fully configured.
        go.SetActive(false);
        children?.Invoke(go);
        T page = go.AddComponent<T>();
        // Only the page named MenuMain goes without a back button. This is why the button is
        // hidden on the main page and Escape does nothing there.
        page.NeedBackButton = name != "MenuMain";
        set?.Invoke(page);
        go.SetActive(true);
        return page;
    }

    [Fact]
    public void PagesGoForwardAndBackAlongTheStackWithTheirFlags()
    {
        Root();
        MenuButton toProgress = null, sound = null;
        MainMenuPanel main = Page<MainMenuPanel>("MenuMain", go =>
        {
            toProgress = Button(go, "GoToProgress");
            // The message is PlaySound with the variable OnNavigate; clicking it is expected to
            // play the clip named Navigate.
            sound = Button(go, "PlaySound", "OnNavigate");
        }, p => { p.TitleLocKey = "MENU_MAIN"; p.NeedBackgroundMusic = BasePanel.MusicOption.Menu; });
        BasePanel progress = Page<BasePanel>("MenuProgressTracker", null, p =>
        {
            p.BackButtonLocKey = "MENU_BACK_PROGRESS";
            p.NeedCommonInfo = false;
            p.NeedBackgroundMusic = BasePanel.MusicOption.Game;
        });
        // StaysInStack false keeps this page out of the back stack, so going back from the leaf
        // lands on the progress page.
        BasePanel passing = Page<BasePanel>("MenuPassing", null, p => p.StaysInStack = false);
        BasePanel leaf = Page<BasePanel>("MenuLeaf");
        // The user name is set before the first page shows, and the header's profile label is
        // asserted to carry it.
        Singleton<PlaylistProvider>.Instance.GetCurrentUser().Name = "Ana";
        Settle();
        Assert.True(Shown(main) && !Shown(progress) && !Shown(leaf));
        Assert.False(root.BackButton.gameObject.activeSelf);
        Assert.Equal("Ana", Text(root.CommonInfo.ProfileLabel));
        Assert.Equal("MENU_MAIN", Text(root.Title));
        Assert.True(Plays("MenuMusic"));
        Click(sound);
        Assert.True(Plays("Navigate"));

        Click(toProgress);
        // Navigation is locked as soon as the click is handled, before any engine step runs.
        Assert.False(root.CanNavigate);
        Settle();
        Assert.True(Shown(progress) && !Shown(main) && root.CurrentMenuMode == MenuRoot.MenuMode.PROGRESS_TRACKER);
        Assert.Equal("MENU_BACK_PROGRESS", root.BackButton.GetComponentInChildren<UILabel>().text);
        // NeedCommonInfo false hides the header, and the title is hidden along with it on this
        // page.
        Assert.False(root.CommonInfo.gameObject.activeSelf || root.Title.gameObject.activeSelf);
        Assert.True(Plays("GameMusic") && !Plays("MenuMusic"));
        progress.GoToNextPage("MenuPassing");
        Settle();
        passing.GoToNextPage("MenuLeaf");
        Settle();

        // A page showing its own view takes the first back press.
        leaf.CanGoBack = false;
        // With CanGoBack false the press stays on the page. Twenty steps later the leaf is still
        // shown and its CanGoBack is true again.
        Click(root.BackButton);
        Host.Step(20);
        Assert.True(Shown(leaf) && leaf.CanGoBack);
        // Back skips the page that stays out of the stack; a second press while the pages change is ignored.
        Click(root.BackButton);
        // The back sound plays at once. The next press is sent before any step, while CanNavigate
        // is false, so it must not pop a second page.
        Assert.True(Plays("BackButton"));
        Click(root.BackButton);
        Settle();
        Assert.True(Shown(progress) && !Shown(leaf) && !Shown(passing));
        // Escape counts as a back press; one step lets the key be read before the test waits for
        // the transition.
        Host.PressKey(KeyCode.Escape);
        Host.Step();
        Settle();
        Assert.True(Shown(main) && !root.BackButton.gameObject.activeSelf);
        // No back button on the main page: Escape does nothing.
        Host.PressKey(KeyCode.Escape);
        Host.Step(20);
        Assert.True(Shown(main) && root.CanNavigate);
        NoErrors();
    }

    [Fact]
    public void MainMenuOpensItsPagesLinksAndGiftOnACentredGrid()
    {
        Root();
        MenuButton[] buttons = null;
        UIGrid grid = null;
        MainMenuPanel main = Page<MainMenuPanel>("MenuMain", go =>
        {
            // The order matters: indices 0 to 2 open pages, 3 and 4 open links, and 5 is the gift
            // button.
            buttons = new[] { "GoToSingleSong", "GoToInstantClass", "GoToCoachClass", "GoToGears", "GoToMellatroApp", "GoToGift" }.Select(m => Button(go, m)).ToArray();
            grid = Widget<UIGrid>("Grid", go);
            // The grid holds three children. Gift and MoreGames are linked to the panel as buttons
            // it may hide; App is not linked.
            foreach (string name in new[] { "Gift", "MoreGames", "App" })
                Obj(name, grid.gameObject);
        }, p => { p.DynamicButtonsGrid = grid; p.GiftButton = grid.transform.Find("Gift").gameObject; p.MoreGamesButton = grid.transform.Find("MoreGames").gameObject; });
        string[] pages = { "MenuSongSelection", "MenuFullClass", "MenuCoachComment" };
        foreach (string name in pages)
            Page<BasePanel>(name);
        Settle();
        // Gift and MoreGames start hidden, so only App remains, at the origin, and the grid is not
        // shifted.
        Assert.False(main.GiftButton.activeSelf || main.MoreGamesButton.activeSelf);
        Assert.Equal(0f, grid.transform.localPosition.x);
        Assert.Equal(Vector3.zero, grid.transform.Find("App").localPosition);

        MenuRoot.MenuMode[] modes = { MenuRoot.MenuMode.PLAY, MenuRoot.MenuMode.FULL_CLASS, MenuRoot.MenuMode.COACH_CLASS };
        for (int i = 0; i < pages.Length; i++)
        {
            // The mode is set to a different value before each click, so each assertion shows that
            // the click itself sets the matching mode.
            root.CurrentMenuMode = MenuRoot.MenuMode.PROGRESS_TRACKER;
            Click(buttons[i]);
            Settle();
            Assert.True(GameObject.Find(pages[i]) != null && !Shown(main) && root.CurrentMenuMode == modes[i]);
            Click(root.BackButton);
            Settle();
        }
        // Gears and the app button each open one link, in order. The gift button opens none and
        // logs that this store has no gift page.
        Click(buttons[3]);
        Click(buttons[4]);
        Click(buttons[5]);
        Assert.Equal(new[] { "http://www.fitness-brand.example/store", "http://play.google.com/store/apps/details?id=com.example.fitness.android" }, Host.OpenedUrls);
        Assert.Contains("BillingManager: no gift page in this store", Host.Log);

        // With only the gift button to hide, two buttons stay and the grid moves half a cell left.
        main.gameObject.SetActive(false);
        // Re-enabling the panel with MoreGames shown but unlinked leaves Gift as the only button
        // it hides. App then sits at x = 110 and the grid at x = -55, so the two visible buttons
        // are 110 apart and centred on zero.
        main.MoreGamesButton.SetActive(true);
        main.MoreGamesButton = null;
        main.gameObject.SetActive(true);
        Host.Step();
        Assert.Equal(-55f, grid.transform.localPosition.x);
        Assert.Equal(new Vector3(110f, 0f, 0f), grid.transform.Find("App").localPosition);
        NoErrors();
    }

    static LoadingMgr LoadingScreen()
    {
        // The manager is added while its object is inactive, so the tip label and sprite are both
        // set before it starts.
        GameObject go = Obj("LoadingScreen");
        go.SetActive(false);
        LoadingMgr mgr = go.AddComponent<LoadingMgr>();
        mgr.TipLabel = Widget<UILabel>("Tip", go);
        mgr.TipSprite = Widget<UISprite>("TipSprite", go);
        go.SetActive(true);
        return mgr;
    }

    /// <summary>Builds the loading screen's objects when its level loads.</summary>
    static void LoadingScreens() => Host.LevelLoaded += (level, additive) => { if (level == "LoadingScreen") LoadingScreen(); };

    [Fact]
    public void LearnTheStepsLaunchesPracticeThroughTheLoadingScreen()
    {
        // The track database must exist before the click, because the practice mode picks track
        // 101 from it.
        Tracks();
        Root();
        MenuButton steps = null;
        Page<MainMenuPanel>("MenuMain", go => steps = Button(go, "GoToSteps"));
        RootSceneAudioListener jingles = Obj("AudioListener").AddComponent<RootSceneAudioListener>();
        LoadingScreens();
        Settle();
        // Tier and session length are first set to other values, so the click must overwrite both.
        Game.CurrentTier = Tier.Class;
        Game.SessionLength = 20f;

        Click(steps);
        // The practice mode uses venue NYN, although track 101's default venue is LAR, and a
        // 600-second session.
        Assert.True(Game.CurrentTier == Tier.LEARNTHESTEPS && Game.Venue == EVenue.NYN && Game.SessionLength == 600f && Game.GetTrackData().ID == 101);
        Level("LoadingScreen");
        Host.Step();
        Assert.True(LoadingMgr.IsLoadingInProgress);
        // The tip label is found by name, because the loading screen's objects are built by the
        // LevelLoaded handler.
        Assert.StartsWith("MENU_TIPS_", Text(GameObject.Find("Tip").transform));
        Level("GameRoot");
        // Timed from GameRoot's load: loading is still in progress after 2.5 s and has ended by
        // 3.1 s. A further 0.3 s removes the loading screen object.
        Host.RunFor(2.5f);
        Assert.True(LoadingMgr.IsLoadingInProgress);
        Host.RunFor(0.6f);
        Assert.False(LoadingMgr.IsLoadingInProgress);
        Host.RunFor(0.3f);
        Assert.Null(GameObject.Find("LoadingScreen"));

        // The jingle player outlives the levels.
        jingles.SendMessage("PlaySound", "LaunchGame");
        // The listener was created in the menu scene and still answers after two level loads. The
        // sound named LaunchGame plays the clip LaunchTrack.
        Assert.True(jingles.GetComponents<AudioSource>().Any(s => s.isPlaying && s.clip.name == "LaunchTrack"));
        NoErrors();
    }

    /// <summary>
    /// Requests a sub-scene load in Awake, and its Load coroutine takes 4 s, so a level holding
    /// this object is not ready before then.
    /// </summary>
    class SlowLoad : MellatroMonoBehaviour
    {
        void Awake() => RequiresSubSceneLoad();
        protected override System.Collections.IEnumerator Load() { yield return new WaitForSeconds(4f); }
    }

    [Fact]
    public void LoadingEndsOnceTheLevelIsReadyAndTheOnlineEventFinishedOrThreeSecondsPassed()
    {
        LoadingScreens();
        // Each GameRoot load gets a GameMode object carrying the 4-second SlowLoad.
        Host.LevelLoaded += (level, additive) => { if (level == "GameRoot") Obj("GameMode").AddComponent<SlowLoad>(); };
        // A plain load to MenuRoot comes first. There, a finished online event ends loading one
        // step after the level is ready.
        LoadingMgr.LoadLevel("MenuRoot");
        Level("MenuRoot");
        Host.Step();
        EventBus.Raise(LoadEvent.Id, new LoadEvent(true));
        Host.Step();
        Assert.False(LoadingMgr.IsLoadingInProgress);
        // Gives the first loading screen time to go before the second load starts.
        Host.RunFor(0.3f);

        // Without tips, to a level whose scripts load for 4 s; the online event started but did not finish.
        LoadingMgr.LoadLevel("GameRoot", false);
        // The second argument false loads without tips, so the label stays empty and the tip
        // sprite disabled.
        Level("LoadingScreen");
        Assert.Equal(string.Empty, Text(GameObject.Find("Tip").transform));
        Assert.False(GameObject.Find("TipSprite").GetComponent<UISprite>().enabled);
        // The event is raised unfinished, so it cannot end the loading by itself.
        EventBus.Raise(LoadEvent.Id, new LoadEvent(false));
        // At 3.9 s the 4-second script load still holds the screen; by 4.4 s that load is done and
        // loading has ended.
        Host.RunFor(3.9f);
        Assert.True(LoadingMgr.IsLoadingInProgress);
        Host.RunFor(0.5f);
        Assert.False(LoadingMgr.IsLoadingInProgress);
        NoErrors();
    }

    [Fact]
    public void TipsAreShownAsOftenAsTheirPriorityAndCoachSessionsGetCoachTips()
    {
        // Tips is a static list on LoadingMgr. Resetting each tip's RemainingShows to its Priority
        // makes the counts below start from full.
        var tips = (List<LoadingTip>)typeof(LoadingMgr).GetField("Tips", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        tips.ForEach(t => t.RemainingShows = t.Priority);
        // Builds n loading screens one after another and returns their tips, checking that each
        // screen's sprite matches its tip.
        string[] Show(int n) => Enumerable.Range(0, n).Select(i =>
        {
            LoadingMgr mgr = LoadingScreen();
            string tip = mgr.TipLabel.text;
            // Coach tips share one sprite. Other keys carry their number after the ten-character
            // prefix MENU_TIPS_, so MENU_TIPS_3 expects Menu_Background_Tip3.
            Assert.Equal(tip.Contains("COACH") ? "Menu_Background_TipCoach" : "Menu_Background_Tip" + int.Parse(tip.Substring(10)), mgr.TipSprite.spriteName);
            // Destroyed at once, so each pass builds its screen with the previous one already
            // gone.
            UnityEngine.Object.DestroyImmediate(mgr.gameObject);
            return tip;
        }).ToArray();

        LoadingMgr.LoadLevel("GameRoot");
        // Across 25 screens for a plain GameRoot load, each tip appears exactly as many times as
        // its Priority.
        string[] shown = Show(25);
        foreach (LoadingTip tip in tips)
            Assert.Equal(tip.Priority, shown.Count(t => t == tip.LocKey));
        // A Class tier in TIME mode gets coach tips: between 8 and 19 of the next 20 tips are
        // coach tips.
        Game.CurrentTier = Tier.Class;
        Game.SelectedMode = Mode.TIME;
        LoadingMgr.LoadLevel("GameRoot");
        Assert.InRange(Show(20).Count(t => t.StartsWith("MENU_TIPS_COACH_")), 8, 19);
        // The same tier in FULL_CLASS mode gets no coach tips at all.
        Game.SelectedMode = Mode.FULL_CLASS;
        LoadingMgr.LoadLevel("GameRoot");
        Assert.DoesNotContain(Show(20), t => t.StartsWith("MENU_TIPS_COACH_"));
    }

    [Fact]
    public void FullClassHubOpensItsPagesAndTheSummaryFollowsTheGameType()
    {
        Root();
        MenuButton[] buttons = null;
        // The hub is named MenuMain, so it is the page shown at start and has no back button.
        FullClassPanel hub = Page<FullClassPanel>("MenuMain", go => buttons = new[] { "GoToShortClass", "GoToLongClass", "GoToCustomPlaylist" }.Select(m => Button(go, m)).ToArray());
        string[] pages = { "MenuFullClassSelection", "MenuFullClassLong", "MenuSongSelection" };
        foreach (string name in pages)
            Page<BasePanel>(name);
        Settle();
        for (int i = 0; i < 3; i++)
        {
            root.CurrentMenuMode = MenuRoot.MenuMode.PLAY;
            Click(buttons[i]);
            Settle();
            // The three buttons set ClassType to 1, 2 and 3 in order, switch the mode to
            // FULL_CLASS and open their own page.
            Assert.True(Session.ClassType == i + 1 && root.CurrentMenuMode == MenuRoot.MenuMode.FULL_CLASS && GameObject.Find(pages[i]) != null && !Shown(hub));
            Click(root.BackButton);
            Settle();
        }

        // The summary panel shows the single-song part only for the SINGLE tier and the class part
        // only for Class; LEARNTHESTEPS shows neither. Each tier is checked on a fresh enable.
        GameObject summary = Obj("Summary");
        summary.SetActive(false);
        FullSinglePanel panel = summary.AddComponent<FullSinglePanel>();
        panel.SingleSongPanel = Obj("Single", summary);
        panel.FullClassPanel = Obj("Class", summary);
        foreach (Tier tier in new[] { Tier.SINGLE, Tier.Class, Tier.LEARNTHESTEPS })
        {
            Game.CurrentTier = tier;
            summary.SetActive(true);
            Assert.True(panel.SingleSongPanel.activeSelf == (tier == Tier.SINGLE) && panel.FullClassPanel.activeSelf == (tier == Tier.Class));
            summary.SetActive(false);
        }
    }

    /// <summary>Five tracks, one not owned; the playable ones sort Amor, Bamba (to download), Cumbia Night, Zeta.</summary>
    static void Tracks(bool downloadable = true)
    {
        // Tracks are created out of title order, so the sorted order seen in the carousels comes
        // from the game code.
        GameObject db = Obj("Trackdatabase");
        Track(db, 104, "Cumbia Night", DS.AVAILABLE, EVenue.LAR);
        Track(db, 101, "Amor", DS.AVAILABLE, EVenue.LAR);
        if (downloadable)
            Track(db, 103, "Bamba", DS.DOWNLOADABLE, EVenue.MYP);
        Track(db, 102, "Zeta", DS.INSTALLED, EVenue.VIP);
        // The MISSING track is not playable, which is why song numbers read out of 4.
        Track(db, 105, "Lost", DS.MISSING, EVenue.NYN);
    }

    static void Track(GameObject db, int id, string title, DS status, EVenue venue)
    {
        GameObject go = Obj("Track_" + id, db);
        go.SetActive(false);
        TrackData t = go.AddComponent<TrackData>();
        t.ID = id;
        t.SongTitle = title;
        t.DefaultVenue = venue;
        t.PreInstall = status == DS.AVAILABLE;
        t.Preview = "Preview_" + id;
        t.GooglePlayLink = "http://store.example/" + id;
        go.SetActive(true);
        // Status is assigned after activation, once the component's startup has run.
        t.Status = status;
        // Each preview is a 20-second clip registered under its Preview name, which Plays checks
        // as Preview_ followed by the id.
        Host.AddResource(t.Preview, Host.CreateAudioClip(t.Preview, 20f));
    }

    /// <summary>The song page: three song slots, stars, the song number, the venue and store buttons and the playlist panel.</summary>
    static SongSelectionPanel SongPage() => Page<SongSelectionPanel>("MenuSongSelection", go =>
    {
        // Each slot has title, music type, intensity and venue labels, a background, a buy sprite
        // and a progress mask. The intensity and venue labels also show download state and
        // percent.
        for (int i = 0; i < 3; i++)
        {
            GameObject b = Obj("Slot" + i, go);
            foreach (string n in new[] { "00_Title", "01_MusicType", "02_Intensity", "03_Venue" })
                Widget<UILabel>(n, b).gameObject.AddComponent<UILocalize>();
            Widget<UISprite>("Background", b);
            Widget<UISprite>("BuySprite", b);
            Widget<UIFilledSprite>("ProgressMask", b);
            b.AddComponent<SongSelectionButton>();
        }
        Button(go, "GoToNextPage", "MenuVenueSelection");
        Button(go, "GoToTrackStore");
        GameObject list = Obj("Playlist", go);
        list.SetActive(false);
        SongPlaylistPanel playlist = list.AddComponent<SongPlaylistPanel>();
        // Eight checkboxes in one radio group, the first checked, match one page of eight playlist
        // entries.
        playlist.SongButtons = Enumerable.Range(0, 8).Select(i =>
        {
            UICheckbox c = Widget<UICheckbox>("Check" + i, list);
            c.radioButtonRoot = list.transform;
            c.startsChecked = i == 0;
            Widget<UILabel>("Number", c.gameObject);
            return c;
        }).ToArray();
        playlist.PagesLabel = Widget<UILabel>("Pages", list);
        playlist.LeftArrow = Arrow(list, "Previous");
        playlist.RightArrow = Arrow(list, "Next");
        Button(list, "StartPlaylist");
    }, p =>
    {
        // The playlist panel and the song page are linked both ways before the page activates.
        p.PlaylistPanel = p.transform.Find("Playlist").gameObject;
        p.PlaylistPanel.GetComponent<SongPlaylistPanel>().SelectionPanel = p;
        p.Stars = Enumerable.Range(0, 5).Select(i => Widget<UISprite>("Star" + i, p.gameObject).gameObject).ToArray();
        p.SongNumber = Widget<UILabel>("Number", p.gameObject);
        foreach (GameObject fading in p.Stars.Append(p.SongNumber.gameObject))
            fading.AddComponent<TweenAlpha>();
    });

    static UIButton Arrow(GameObject list, string direction)
    {
        // The arrows send PlaylistChange with Previous or Next. The collider and UIButton give
        // them the isEnabled state that the playlist test reads.
        GameObject b = Button(list, "PlaylistChange", direction).gameObject;
        b.AddComponent<BoxCollider>();
        return b.AddComponent<UIButton>();
    }

    /// <summary>What the centre slot of a carousel shows.</summary>
    static string Centre(Component page, string part = "00_Title")
    {
        Transform t = Slot(page, 1).Find(part);
        // Parts whose names end in Sprite return the sprite name; all other parts return the label
        // text.
        return part.EndsWith("Sprite") ? t.GetComponent<UISprite>().spriteName : Text(t);
    }

    static void Turn(Component carousel)
    {
        // Starts a turn and runs 0.4 s, which in these tests is long enough for the carousel to
        // come to rest.
        carousel.SendMessage("NextElement");
        Host.RunFor(0.4f);
    }

    [Fact]
    public void SongCarouselCentresTheLastSongPreviewsItAtRestAndShowsItsStars()
    {
        Tracks();
        // A score of 2.5 on Amor later reads as two full stars, one half star and two empty ones.
        Singleton<PlaylistProvider>.Instance.GetCurrentUser().Playlist.Add(new PlaylistEntry { TrackId = 101, Score = 2.5f });
        // With QuitGame set and LastTrackId 104, the song page opens first, with Cumbia Night
        // centred as song 3 of the sorted four.
        Session.QuitGame = true;
        Session.LastTrackId = 104;
        Root();
        BasePanel main = Page<BasePanel>("MenuMain");
        SongSelectionPanel songs = SongPage();
        Settle();
        Assert.True(Shown(songs) && !Shown(main));
        Assert.Equal("Cumbia Night", Centre(songs));
        Assert.Equal("Menu_Button_Play", Centre(songs, "BuySprite"));
        Assert.Equal("3/4", Text(songs.SongNumber));

        // Back from a game the page offers the new songs; the carousel waits for the answer.
        Assert.Equal("SONG_SELECTION_POPUP_DOWNLOAD_ALL", MessageBox.Current.AssociatedMessage);
        // While the download-all question is open nothing previews, and a turn does not move the
        // carousel.
        Assert.False(Plays("Preview_104"));
        Turn(songs);
        Assert.Equal("Cumbia Night", Centre(songs));
        MessageBox.Answer(Status.NO);
        Assert.True(Plays("Preview_104"));

        // The preview stops on the first step of the turn; the next song's preview starts once the
        // carousel rests.
        songs.SendMessage("NextElement");
        Host.Step();
        Assert.False(Plays("Preview_104"));
        Host.RunFor(0.4f);
        Assert.Equal("Zeta", Centre(songs));
        // The carousel wraps around: after Zeta, the last of the four, the right slot shows Amor.
        Assert.Equal("Amor", Text(Slot(songs, 2).Find("00_Title")));
        Assert.True(Plays("Preview_102"));
        // Clicking a side slot turns the carousel to that song rather than launching it.
        Click(Slot(songs, 2));
        Host.RunFor(0.4f);
        Assert.Equal("Amor", Centre(songs));
        Assert.Equal("1/4", Text(songs.SongNumber));
        Assert.Equal(new[] { "Hud_StarsUp", "Hud_StarsUp", "Hud_StarsHalf", "Hud_StarsDown", "Hud_StarsDown" }, songs.Stars.Select(s => s.GetComponent<UISprite>().spriteName));

        // Left and opened again, the page shows the previous song and asks no more; a shuffle asked for is used once.
        Click(root.BackButton);
        // Reopened, the page keeps Amor and asks no question. PlayShuffle is then set, and the
        // next opening clears it after centring one of the four songs.
        Settle();
        main.GoToNextPage("MenuSongSelection");
        Settle();
        Assert.Equal("Amor", Centre(songs));
        Assert.Null(MessageBox.Current);
        Session.PlayShuffle = true;
        Click(root.BackButton);
        Settle();
        main.GoToNextPage("MenuSongSelection");
        Settle();
        Assert.False(Session.PlayShuffle);
        Assert.Contains(Centre(songs), new[] { "Amor", "Bamba", "Cumbia Night", "Zeta" });
        NoErrors();
    }

    static VenueSelectionPanel VenuePage() => Page<VenueSelectionPanel>("MenuVenueSelection", go =>
    {
        // The slots awake before the page shows them, as in the scene's load order.
        for (int i = 0; i < 3; i++)
        {
            GameObject b = Obj("Slot" + i);
            Widget<UISprite>("Background", b);
            Widget<UISprite>("BuySprite", b);
            b.AddComponent<VenueSelectionButton>().MessageToSend = "VenueSelected";
            b.transform.parent = go.transform;
        }
        // The name label fades in from alpha 0 over 0.1 s, so it reads 0 during a turn and 1 once
        // the fade is done.
        TweenAlpha fade = Widget<UILabel>("Name", go).gameObject.AddComponent<TweenAlpha>();
        fade.from = 0f;
        fade.duration = 0.1f;
    }, p => p.VenueName = p.transform.Find("Name").gameObject.AddComponent<UILocalize>());

    [Fact]
    public void ASongLaunchesWithTheVenueChosenOnTheVenueCarousel()
    {
        // Without Bamba, Amor is still the first song the carousel centres.
        Tracks(false);
        Root();
        MenuButton single = null;
        Page<MainMenuPanel>("MenuMain", go => single = Button(go, "GoToSingleSong"));
        SongSelectionPanel songs = SongPage();
        VenueSelectionPanel venues = VenuePage();
        Settle();
        Click(single);
        Settle();
        Assert.Equal("Amor", Centre(songs));
        Assert.Equal("MENU_SONG_VENUE_LAR", Centre(songs, "03_Venue"));
        // The store button opens the link of the centred track, 101.
        Click(songs.transform.Find("GoToTrackStore"));
        Assert.Equal("http://store.example/101", Host.OpenedUrls.Single());

        Click(songs.transform.Find("GoToNextPageMenuVenueSelection"));
        Settle();
        UILabel name = venues.VenueName.GetComponent<UILabel>();
        Assert.Equal("MENU_SONG_VENUE_LAR", name.text);
        // The venue carousel opens on the song's venue, LAR, in the centre slot; slots 0 to 2 show
        // the MYP, LAR and VIP covers.
        Assert.Equal(new[] { "Menu_Cover_MYP", "Menu_Cover_LAR", "Menu_Cover_VIP" }, Enumerable.Range(0, 3).Select(i => Slot(venues, i).Find("Background").GetComponent<UISprite>().spriteName));
        // The name is hidden during the turn; after the fade it shows the new centre, VIP.
        venues.SendMessage("NextElement");
        Host.RunFor(0.2f);
        Assert.Equal(0f, name.alpha);
        Host.RunFor(0.3f);
        Assert.Equal(1f, name.alpha);
        Assert.Equal("MENU_SONG_VENUE_VIP", name.text);
        // Clicking the centred venue selects it and returns to the song page, whose venue label
        // follows the choice.
        Click(Slot(venues, 1));
        Settle();
        Assert.True(Shown(songs) && root.SelectedVenue == EVenue.VIP);
        Assert.Equal("MENU_SONG_VENUE_VIP", Centre(songs, "03_Venue"));

        // Clicking the centred song launches it: the launch sound plays, the loading screen level
        // follows, and tier, track, venue and last track are set.
        Click(Slot(songs, 1));
        Assert.True(Plays("LaunchTrack"));
        Level("LoadingScreen");
        Assert.True(Game.CurrentTier == Tier.SINGLE && Game.GetTrackData().ID == 101 && Game.Venue == EVenue.VIP && Session.LastTrackId == 101);
        NoErrors();
    }

    /// <summary>The song page opened with Bamba and Bongo to download: it asks to download them all.</summary>
    SongSelectionPanel DownloadPage()
    {
        // Adds Bongo (106) as a second downloadable song and loads AppSettings before the menu is
        // built.
        Tracks();
        Track(GameObject.Find("Trackdatabase"), 106, "Bongo", DS.DOWNLOADABLE, EVenue.NYN);
        Singleton<AppSettings>.Instance.Load();
        Root();
        BasePanel main = Page<BasePanel>("MenuMain");
        SongSelectionPanel songs = SongPage();
        Settle();
        // The song page is opened from the main page, not shown at start, and it still asks the
        // download-all question.
        main.GoToNextPage("MenuSongSelection");
        Settle();
        return songs;
    }

    [Fact]
    public void DownloadsStartFromTheCarouselAndAFailedStartShowsTheConnectionError()
    {
        // A loopback listener on a free port gives downloads an address; nothing in this test
        // answers its requests.
        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        Host.Server = server.LocalEndpoint.ToString();
        SongSelectionPanel songs = DownloadPage();
        Assert.Equal("SONG_SELECTION_POPUP_DOWNLOAD_ALL", MessageBox.Current.AssociatedMessage);
        // While offline, answering YES to download all shows the connection error instead.
        Host.InternetReachability = NetworkReachability.NotReachable;
        MessageBox.Answer(Status.YES);
        Assert.Equal("SONG_SELECTION_POPUP_CONNEXION_ERROR", MessageBox.Current.AssociatedMessage);
        MessageBox.Answer(Status.OK);

        Turn(songs);
        Assert.Equal("Bamba", Centre(songs));
        // Bamba, now centred, shows the download sprite, and a click while offline gives the same
        // error.
        Assert.Equal("Menu_Button_Download", Centre(songs, "BuySprite"));
        Click(Slot(songs, 1));
        Assert.Equal("SONG_SELECTION_POPUP_CONNEXION_ERROR", MessageBox.Current.AssociatedMessage);
        MessageBox.Answer(Status.OK);
        Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Back online, the click starts the download with no dialog, and Bamba becomes INSTALLING.
        Click(Slot(songs, 1));
        Assert.Null(MessageBox.Current);
        Assert.Equal(DS.INSTALLING, Singleton<DownloadManager>.Instance.GetTrack(103).Status);
        // Shown again, the song spins its download sign.
        songs.SendMessage("PreviousElement");
        // Turning away and back rebuilds the centre slot from Bamba's state: the loading sprite,
        // the downloading label and 01% in the venue label.
        Host.RunFor(0.4f);
        Turn(songs);
        Assert.Equal("Menu_Button_Download_LoadingEffect", Centre(songs, "BuySprite"));
        Assert.Equal("MENU_SONG_DOWNLOADING 01%", Centre(songs, "02_Intensity") + " " + Centre(songs, "03_Venue"));
        Quaternion spin = Slot(songs, 1).Find("BuySprite").rotation;
        // Half a second later the buy sprite's rotation has changed, which shows that it spins.
        Host.RunFor(0.5f);
        Assert.NotEqual(spin, Slot(songs, 1).Find("BuySprite").rotation);

        // A second download waits for the first, shown as queued; a click on it does nothing.
        Turn(songs);
        // One turn centres Bongo. Its click is queued as PENDING because Bamba is still
        // downloading.
        Click(Slot(songs, 1));
        Assert.Equal(DS.PENDING, Singleton<DownloadManager>.Instance.GetTrack(106).Status);
        Turn(songs);
        songs.SendMessage("PreviousElement");
        Host.RunFor(0.4f);
        // Brought back to the centre, Bongo reads as queued at 00%.
        Assert.Equal("MENU_SONG_QUEUED_DOWNLOAD 00%", Centre(songs, "02_Intensity") + " " + Centre(songs, "03_Venue"));
        // Clicking a queued song opens nothing and keeps the page.
        Click(Slot(songs, 1));
        Host.Step(20);
        Assert.True(Shown(songs) && MessageBox.Current == null);
        server.Stop();
        NoErrors();
    }

    [Fact]
    public void EachSongButtonFollowsItsDownloadWithoutTheCarouselTurning()
    {
        using TestServer server = new TestServer { Reply = q => q.EndsWith("Track_103.unity3d") ? new byte[] { 1 } : null };
        // The server replies with one byte to Track_103.unity3d and with null to any other
        // request. Its gate is closed before the page opens and opened only after the labels are
        // checked.
        server.Gate.Reset();
        SongSelectionPanel songs = DownloadPage();
        MessageBox.Answer(Status.YES);
        // After YES, Bamba in the right slot shows that it is downloading.
        Assert.Equal("MENU_SONG_DOWNLOADING", Text(Slot(songs, 2).Find("02_Intensity")));
        Turn(songs);
        // After one turn Bamba is centred and the right slot shows Bongo as queued; each label
        // follows its own track, not its position.
        Assert.Equal("MENU_SONG_QUEUED_DOWNLOAD", Text(Slot(songs, 2).Find("02_Intensity")));
        server.Gate.Set();
        // StoreTest.Net waits for Bongo to return to DOWNLOADABLE. After that, Bamba shows play
        // and Bongo shows download.
        Assert.True(StoreTest.Net(() => Singleton<DownloadManager>.Instance.GetTrack(106).Status == DS.DOWNLOADABLE));
        Assert.Equal(new[] { "Menu_Button_Play", "Menu_Button_Download" }, new[] { Centre(songs, "BuySprite"), Slot(songs, 2).Find("BuySprite").GetComponent<UISprite>().spriteName });
    }

    SongSelectionPanel PlaylistPage()
    {
        Tracks();
        Root();
        // The hub's custom playlist button opens the song page in playlist mode, with the playlist
        // panel shown.
        Page<FullClassPanel>("MenuMain", go => Button(go, "GoToCustomPlaylist"));
        SongSelectionPanel songs = SongPage();
        Settle();
        Click(GameObject.Find("MenuMain").transform.Find("GoToCustomPlaylist"));
        Settle();
        return songs;
    }

    [Fact]
    public void PlaylistSlotsAreFilledReplacedAndClearedOnPagesOfEight()
    {
        ChoreographyData user = Singleton<PlaylistProvider>.Instance.GetCurrentUser();
        // Entry 0 is the first slot of page one and entry 9 the second slot of page two, since
        // each page holds eight entries.
        user.TrackIDs[0] = 104;
        user.TrackIDs[9] = 102;
        SongSelectionPanel songs = PlaylistPage();
        SongPlaylistPanel list = songs.PlaylistPanel.GetComponent<SongPlaylistPanel>();
        Func<string> numbers = () => string.Join(" ", list.SongButtons.Select(c => c.GetComponentInChildren<UILabel>().text));
        Assert.True(list.gameObject.activeSelf);
        // Cumbia Night is centred because the checked first slot holds it, and the delete sprite
        // marks the centred song as that slot's song.
        Assert.Equal("Cumbia Night", Centre(songs));
        Assert.Equal("FullClass_Button_PlaylistToDelete", Centre(songs, "BuySprite"));
        // Filled slots show a number and empty ones a dash; 104 reads as 2 here, and 102 reads as
        // 3 later.
        Assert.Equal("2 - - - - - - -", numbers());
        Assert.Equal("1 / 2", Text(list.PagesLabel));
        Assert.True(!list.LeftArrow.isEnabled && list.RightArrow.isEnabled);

        // Checking the empty second slot turns the centre's action into add, and a click fills the
        // slot with Cumbia Night.
        Click(list.SongButtons[1]);
        Assert.Equal("FullClass_Button_PlaylistToAdd", Centre(songs, "BuySprite"));
        Click(Slot(songs, 1));
        Assert.Equal("2 2 - - - - - -", numbers());
        Turn(songs);
        // With Zeta centred and the checked slot holding another song, the action is replace. A
        // second click on the same song clears the slot.
        Assert.Equal("FullClass_Button_PlaylistToReplace", Centre(songs, "BuySprite"));
        Click(Slot(songs, 1));
        Assert.Equal("2 3 - - - - - -", numbers());
        Click(Slot(songs, 1));
        Assert.Equal("2 - - - - - - -", numbers());

        // Page two shows entry 9, Zeta, in its second slot; only the left arrow is enabled there.
        Click(list.RightArrow);
        Assert.Equal("2 / 2", Text(list.PagesLabel));
        Assert.Equal("- 3 - - - - - -", numbers());
        Assert.True(list.LeftArrow.isEnabled && !list.RightArrow.isEnabled);
        Click(list.LeftArrow);
        Assert.Equal("1 / 2", Text(list.PagesLabel));
        // CurrentPlaylist holds track ids, with 0 for an empty slot.
        Assert.Equal(new[] { 104, 0 }, songs.CurrentPlaylist.Take(2));

        // Opened again, the page shows the song of the checked slot.
        Turn(songs);
        Click(root.BackButton);
        Settle();
        Click(GameObject.Find("MenuMain").transform.Find("GoToCustomPlaylist"));
        Settle();
        Assert.Equal("Cumbia Night", Centre(songs));
        NoErrors();
    }

    [Fact]
    public void APlaylistClassStartsFromItsFirstSongAndAnEmptyOneDoesNot()
    {
        SongSelectionPanel songs = PlaylistPage();
        Transform start = songs.transform.Find("Playlist/StartPlaylist");
        // Amor is centred and the first slot is empty, so starting does nothing: no launch sound
        // plays and the page stays.
        Assert.Equal("Amor", Centre(songs));
        Click(start);
        Host.Step(20);
        Assert.True(Shown(songs) && root.CanNavigate && !Plays("LaunchTrack"));

        // One turn centres the launched track 104, which is placed in the first slot before
        // starting.
        Turn(songs);
        Click(Slot(songs, 1));
        Click(start);
        Assert.True(Plays("LaunchTrack"));
        Level("LoadingScreen");
        // The class starts from the first slot's track, with that track's default venue LAR, in
        // FULL_CLASS mode. The profile is saved in the test's data folder as profile0.sav.
        Assert.True(Game.CurrentTier == Tier.Class && Game.SelectedMode == Mode.FULL_CLASS && Game.GetTrackData().ID == 104 && Game.Venue == EVenue.LAR);
        Assert.True(File.Exists(Path.Combine(DataPath, "profile0.sav")));
        Assert.Equal(104, Singleton<PlaylistProvider>.Instance.GetCurrentUser().TrackIDs[0]);
        NoErrors();
    }

    [Fact]
    public void HeaderOpensProfileObjectiveAndShopFromTheShownPage()
    {
        Root();
        BasePanel main = Page<BasePanel>("MenuMain");
        BasePanel[] pages = new[] { "MenuProfileEdition", "MenuCurrentObjective", "MenuShop" }.Select(n => Page<BasePanel>(n)).ToArray();
        Settle();
        CommonInfoPanel header = root.CommonInfo;
        // Header messages open their pages from whichever page is currently shown.
        header.SendMessage("GoToProfile");
        Settle();
        Assert.True(Shown(pages[0]));
        pages[0].GoToNextPage("MenuMain");
        Settle();
        header.SendMessage("GoToObjective");
        Settle();
        // Opening the objective from the header sets ObjectiveOpenedFromInfo; asking for it again
        // while it is shown does nothing.
        Assert.True(Shown(pages[1]) && Session.ObjectiveOpenedFromInfo);
        header.SendMessage("GoToObjective");
        Host.Step(20);
        Assert.True(Shown(pages[1]) && root.CanNavigate);
        Click(root.BackButton);
        Settle();

        // While offline, the shop request shows MENU_STORE_DISABLED and does not navigate.
        Host.InternetReachability = NetworkReachability.NotReachable;
        header.SendMessage("GoToShop");
        Assert.Equal("MENU_STORE_DISABLED", MessageBox.Current.AssociatedMessage);
        Assert.True(Shown(main) && root.CanNavigate);
        MessageBox.Answer(Status.OK);
        Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // An empty purchase refresh brings billing online, after which the shop opens.
        Singleton<BillingManager>.Instance.RefreshPurchases(new string[0]);
        Assert.True(Host.RunUntil(() => Singleton<BillingManager>.Instance.IsOnline, 30));
        header.SendMessage("GoToShop");
        Settle();
        Assert.True(Shown(pages[2]));
        NoErrors();
    }

    class Receiver : MonoBehaviour
    {
        /// <summary>
        /// Counts the messages that the extras slots and the disclaimer pages send to their object.
        /// </summary>
        internal int Extras, Pages;
        void ExtraChosen() => Extras++;
        void PageFinishedAppearing() => Pages++;
    }

    [Fact]
    public void ExtrasCarouselHidesItsNameWhileTurningAndSendsTheCentredChoice()
    {
        Root();
        // FirstPage makes the extras page the one shown at start.
        root.FirstPage = "MenuExtras";
        ExtraPanel extras = Page<ExtraPanel>("MenuExtras", go =>
        {
            for (int i = 0; i < 3; i++)
                Obj("Slot" + i, go).AddComponent<ExtraSelectionButton>().MessageToSend = "ExtraChosen";
            TweenAlpha fade = Widget<UILabel>("Name", go).gameObject.AddComponent<TweenAlpha>();
            fade.from = 0f;
            fade.duration = 0.1f;
            go.AddComponent<Receiver>();
        }, p => p.ExtraName = p.transform.Find("Name").gameObject.AddComponent<UILocalize>());
        Settle();
        Receiver got = extras.GetComponent<Receiver>();
        UILabel name = extras.ExtraName.GetComponent<UILabel>();
        // A click on the resting centre slot sends one choice.
        Click(Slot(extras, 1));
        Assert.Equal(1, got.Extras);

        // A side slot turns the carousel; the centre takes no choice until it rests.
        Click(Slot(extras, 2));
        // A side slot turns the carousel. At 0.2 s the name is hidden, and a click on the centre
        // during the turn sends nothing.
        Host.RunFor(0.2f);
        Assert.Equal(0f, name.alpha);
        Click(Slot(extras, 1));
        Host.RunFor(0.3f);
        Assert.Equal(1f, name.alpha);
        Assert.Equal(1, got.Extras);
        // Once the carousel rests after turning back, a centre click counts again.
        extras.SendMessage("PreviousElement");
        Host.RunFor(0.4f);
        Click(Slot(extras, 1));
        Assert.Equal(2, got.Extras);
        NoErrors();
    }

    [Fact]
    public void DisclaimerRunsTheCameraWhileShownAndItsPagesFadeAndReport()
    {
        Root();
        BasePanel main = Page<BasePanel>("MenuMain");
        MenuButton next = null;
        Page<DisclaimerPanel>("MenuDisclaimer", go => next = Button(go, "TriggerContinue"));
        Settle();
        // The tracker is off while the disclaimer page is not shown.
        Assert.False(MotionSkeleton.isActive());
        Device.Feed(0.2f, 0.2f, 0.8f, 0.8f);
        Device.Feed(0.3f, 0.3f, 0.6f, 0.6f);

        // Shown: high preview, and the tracker calibrates on the player's pose once.
        main.GoToNextPage("MenuDisclaimer");
        Settle();
        // Once shown, the disclaimer runs the tracker with a 640-pixel-wide preview.
        // getActRHandX(5) reads 0 right after showing and rises above 0 after a new frame and five
        // steps.
        Assert.Equal(640, MotionSkeleton.GetPreviewTexture().width);
        Assert.Equal(0f, MotionSkeleton.getActRHandX(5));
        Device.Feed(0.3f, 0.3f, 0.9f, 0.9f);
        Host.Step(5);
        Assert.True(MotionSkeleton.getActRHandX(5) > 0f);
        // TriggerContinue leaves for the main page and stops the tracker.
        Click(next);
        Settle();
        Assert.True(Shown(main) && !MotionSkeleton.isActive());

        GameObject owner = Obj("Disclaimers");
        Receiver got = owner.AddComponent<Receiver>();
        // Two pages sit under an object with a Receiver, which counts PageFinishedAppearing.
        DisclaimerPage[] pages = Enumerable.Range(0, 2).Select(i => Widget<UILabel>("Page" + i, owner).gameObject.AddComponent<DisclaimerPage>()).ToArray();
        // Disappear fades the first page: it is part-way at 0.15 s. By 0.35 s it has moved to y =
        // -1024, the second page stays at 0, and one report has been sent.
        pages[0].Disappear();
        Host.RunFor(0.15f);
        Assert.InRange(pages[0].GetComponent<UILabel>().alpha, 0.05f, 0.95f);
        Host.RunFor(0.2f);
        Assert.True(got.Pages == 1 && pages[0].transform.localPosition.y == -1024f && pages[1].transform.localPosition.y == 0f);
        // The last page fades to alpha 0 and sends the second report.
        pages[1].Disappear();
        Host.RunFor(0.4f);
        Assert.True(got.Pages == 2 && pages[1].GetComponent<UILabel>().alpha == 0f);
        NoErrors();
    }

    [Fact]
    public void CreditsLabelScrollsToItsEndAndReportsItOnce()
    {
        // A font prefab is registered at the path the first style asks for.
        GameObject fontPrefab = Host.CreatePrefab("CreditsFont");
        UIFont font = fontPrefab.AddComponent<UIFont>();
        Host.AddResource("Fonts/Credits", fontPrefab);
        UILabel label = Widget<UILabel>("Line", null);
        CreditsScrollingLabel line = label.gameObject.AddComponent<CreditsScrollingLabel>();
        // At 60 units a second the label is near y = 60 after 1 s and reaches the end offset of
        // 100 near 1.67 s. By 2.5 s it has stopped, with one end event.
        line.Speed = 60f;
        line.EndOffset = 100f;
        int ends = 0;
        line.OnLabelEnd += l => ends++;

        line.SetItem("Director", new TextStyle { Scale = 2f, ResourcePath = "Fonts/Credits" });
        Assert.True(label.text == "Director" && line.transform.localScale == new Vector3(2f, 2f, 1f) && label.font == font);
        Host.RunFor(1f);
        Assert.InRange(line.transform.localPosition.y, 59f, 61f);
        Host.RunFor(1.5f);
        Assert.True(ends == 1 && !line.Updating);
        Assert.InRange(line.transform.localPosition.y, 100f, 102f);

        // The next credit, in a style whose font is missing; stopped on the way, it reports nothing.
        line.transform.localPosition = Vector3.zero;
        // The missing font path leaves the label's font null. After 0.5 s at 60 the label is near
        // 30, and Reset stops it there with no second end event.
        line.SetItem("Music", new TextStyle { Scale = 1f, ResourcePath = "Fonts/None" });
        Assert.Null(label.font);
        Host.RunFor(0.5f);
        line.Reset();
        Host.RunFor(2f);
        Assert.InRange(line.transform.localPosition.y, 29f, 31f);
        Assert.Equal(1, ends);
    }

    [Fact]
    public void AdTileShowsThePictureFromTheServerAndOpensTheLink()
    {
        // The server answers one PNG header (64 x 32) for the logo, then "not found".
        byte[] png = new byte[33];
        new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 64, 0, 0, 0, 32 }.CopyTo(png, 0);
        // Counts the handled connections; the count advances only after a response has been
        // written.
        int served = 0;
        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        Host.Server = server.LocalEndpoint.ToString();
        System.Threading.Tasks.Task.Run(() =>
        {
            for (; ; served++)
            {
                using TcpClient client = server.AcceptTcpClient();
                // Reads the request line, then skips header lines up to the blank one. Only the
                // first request for /images/logo.png gets the image; every other request gets an
                // empty 404.
                StreamReader request = new StreamReader(client.GetStream());
                byte[] body = request.ReadLine().Contains(" /images/logo.png ") && served == 0 ? png : new byte[0];
                while (request.ReadLine() != "") { }
                // The response carries a Content-Length, so the client knows where the body ends.
                client.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + (body.Length > 0 ? "200 OK" : "404 Not Found") + "\r\nContent-Length: " + body.Length + "\r\n\r\n").Concat(body).ToArray());
            }
        });

        GameObject tile = Obj("Ad");
        UITexture picture = tile.AddComponent<UITexture>();
        AdTexture ad = tile.AddComponent<AdTexture>();
        // The tile fetches its picture from Host.Server by itself once it has been added.
        Assert.True(Host.RunUntil(() => picture.mainTexture != null, 30000));
        // The tile is scaled to the picture's 64 by 32 size and moved to (-50, 50).
        Assert.True(tile.transform.localScale == new Vector3(64f, 32f, 1f) && tile.transform.localPosition == new Vector3(-50f, 50f, 0f));
        Click(ad);
        Assert.Equal("http://www.publisher.example/", Host.OpenedUrls.Single());

        // A second tile, whose picture the server no longer has, stays as it is.
        GameObject other = Obj("Ad2");
        // Two handled connections mean the second tile's request got its 404. A short sleep and
        // two steps let the tile process it, after which it has no texture and has not moved.
        UITexture none = other.AddComponent<UITexture>();
        other.AddComponent<AdTexture>();
        Assert.True(Host.RunUntil(() => served == 2, 30000));
        System.Threading.Thread.Sleep(50);
        Host.Step(2);
        Assert.True(none.mainTexture == null && other.transform.localPosition == Vector3.zero);
        server.Stop();
        NoErrors();
    }
}
