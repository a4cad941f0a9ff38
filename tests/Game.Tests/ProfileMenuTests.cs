/*
 * Builds the menu's profile pages in code as scene objects, wires their fields and NGUI event
 * receivers, then drives them with the messages the UI itself sends (OnClick, OnInput,
 * GoToNextPage, GoBack). The tests check labels, stored goals, decoded save files and controller
 * settings. Each test seeds saved profiles, calls Menu to build the root, header and placeholder
 * pages, and builds the page under test inactive with NewPage before activating it. It then waits
 * with Settle before navigating with Go. Settle, Go, Back and Press share the menu field and the
 * page found by its tag, so Menu must run before any of them.
 */
using System;
using System.Globalization;
using System.Linq;
using GameCore;
using UnityEngine;
using Xunit;

namespace Game.Tests;

/// <summary>The profile pages of the menu, built as the menu scene holds them and driven by NGUI's messages.</summary>
public class ProfileMenuTests : EngineTest
{
    /// <summary>
    /// Set by Menu and read by Settle and Back; each test calls Menu to build a fresh root.
    /// </summary>
    MenuRoot menu;
    CommonInfoPanel header;

    /// <summary>
    /// Creates a named object and parents it, so later Find calls by name or path (such as
    /// "Medal0/Background") resolve under the parent.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static T Add<T>(GameObject parent, string name) where T : Component { return Child(parent, name).AddComponent<T>(); }

    /// <summary>
    /// A label carrying UILocalize; the assertions compare its text against the localization keys
    /// the pages set.
    /// </summary>
    static UILocalize Loc(GameObject parent, string name) { return Add<UILabel>(parent, name).gameObject.AddComponent<UILocalize>(); }

    static string Text(Component c) { return c.GetComponent<UILabel>().text; }

    static float Alpha(Component c) { return c.GetComponent<UIWidget>().alpha; }

    /// <summary>
    /// A MenuButton named after the message it sends, with a Label child; Press finds it by that
    /// same name, and the settings test reads the label to see the sharing state.
    /// </summary>
    static GameObject Button(GameObject parent, string message)
    {
        MenuButton button = Add<MenuButton>(parent, message);
        button.MessageToSend = message;
        Add<UILabel>(button.gameObject, "Label");
        return button.gameObject;
    }

    /// <summary>
    /// SendMessage calls OnClick on every behaviour of the object, which is how a tap reaches NGUI
    /// widgets here.
    /// </summary>
    static void Click(Component c) { c.gameObject.SendMessage("OnClick"); }

    /// <summary>
    /// A checkbox in a radio group rooted at group, so checking one unchecks its siblings; it
    /// starts unchecked and gets its check sprite as a child.
    /// </summary>
    static UICheckbox Check(GameObject group, string function, string name = null)
    {
        UICheckbox box = Add<UICheckbox>(group, name ?? function);
        box.radioButtonRoot = group.transform;
        box.functionName = function;
        // The receiver of functionName is the group's parent, the page object, so the page is
        // called (OnActivateDaily and the like) on each change.
        box.eventReceiver = group.transform.parent.gameObject;
        box.startsChecked = false;
        box.checkSprite = Add<UISprite>(box.gameObject, "Check");
        return box;
    }

    /// <summary>A page object, inactive until its children and fields are in place.</summary>
    static GameObject NewPage(string name)
    {
        GameObject go = new GameObject(name);
        // Inactive so that Unity defers Awake on components added later until SetActive(true),
        // after the test has filled in their fields.
        go.SetActive(false);
        go.AddComponent<UIPanel>();
        return go;
    }

    /// <summary>
    /// A placeholder page of type T activated at once, for pages whose fields the tests leave
    /// unset.
    /// </summary>
    static T Page<T>(string name) where T : BasePanel
    {
        GameObject go = NewPage(name);
        T page = go.AddComponent<T>();
        go.SetActive(true);
        return page;
    }

    /// <summary>The menu root with its back button, header and title, the main page and plain pages the jobs lead to.</summary>
    void Menu(params string[] pages)
    {
        GameObject root = new GameObject("MenuRoot");
        menu = root.AddComponent<MenuRoot>();
        menu.BackButton = Add<BackButton>(root, "BackButton");
        GameObject info = Child(root, "CommonInfo");
        header = info.AddComponent<CommonInfoPanel>();
        header.ProfileLabel = Add<UILabel>(info, "Name");
        header.ObjectivePanel = Child(info, "Objective");
        header.ObjectiveLabel = Add<UILabel>(header.ObjectivePanel, "Percent");
        // The header's shortcut buttons; the header test presses them by these names, passing the
        // header as their parent.
        foreach (string shortcut in new[] { "GoToProfile", "GoToObjective", "GoToShop" })
            Button(info, shortcut);
        menu.CommonInfo = header;
        menu.Title = Loc(root, "Title");
        // MenuMain is always built first; the tests reach every other page from it, and saves land
        // back on it.
        foreach (string page in pages.Prepend("MenuMain"))
            Page<BasePanel>(page);
    }

    /// <summary>
    /// The shown page is the object carrying the MenuPanel tag; Go, Press and the page-name checks
    /// all depend on it.
    /// </summary>
    GameObject Current { get { return GameObject.FindGameObjectWithTag("MenuPanel"); } }

    /// <summary>Until the page has appeared and its widgets have started.</summary>
    void Settle()
    {
        // RunUntil's result is asserted, so a page transition that never finishes fails here.
        Assert.True(Host.RunUntil(() => menu.CanNavigate));
        // Two more frames let Start run on the widgets of the newly shown page before anything is
        // read.
        Host.Step(2);
    }

    void Go(string page)
    {
        // The request goes to the shown page, not to the root, and the name check confirms the
        // move finished.
        Current.SendMessage("GoToNextPage", page);
        Settle();
        Assert.Equal(page, Current.name);
    }

    /// <summary>The back button's (or back key's) message.</summary>
    void Back()
    {
        menu.gameObject.SendMessage("GoBack");
        Settle();
    }

    /// <summary>
    /// With no component given, the button is looked up under the shown page; header shortcuts and
    /// medals are passed their parent explicitly.
    /// </summary>
    void Press(string button, Component on = null) { Click((on ? on.transform : Current.transform).Find(button)); }

    /// <summary>
    /// Sends one backspace per current character to clear the field, then the text, then a newline
    /// that NGUI's input treats as submit, so functionName fires with the new value. Typing an
    /// empty string only clears and submits.
    /// </summary>
    static void Type(UIInput input, string text) { input.gameObject.SendMessage("OnInput", new string('\b', input.text.Length) + text + "\n"); }

    /// <summary>
    /// Checks which message the open box shows before answering, then steps two frames so the
    /// answer takes effect.
    /// </summary>
    static void Answer(Status status, string box)
    {
        Assert.Equal(box, MessageBox.Current.AssociatedMessage);
        MessageBox.Answer(status);
        Host.Step(2);
    }

    /// <summary>
    /// The profile the provider reports as current; SetUser changes the slot it reads, and -1
    /// leaves no user.
    /// </summary>
    static ChoreographyData User { get { return Singleton<PlaylistProvider>.Instance.GetCurrentUser(); } }

    static GameController Game { get { return Singleton<GameController>.Instance; } }

    static void SetUser(int slot) { Singleton<PlaylistProvider>.Instance.CurrentProfileIdx = slot; }

    [Fact]
    public void CoachPageClampsSavesPreselectsAndStartsTheObjective()
    {
        // Slot 0 is current; its single history entry is today with 30 minutes played, which later
        // makes a 20-minute daily goal already met.
        Profiles.Saved(0, Profiles.Make("Ana", (0, 30, 50f, 0f, 0f)), Profiles.Make("Ben"));
        Menu("MenuCoachComment");
        // The coach page stays inactive while its two radio groups, input field, description and
        // buttons are wired, so its Awake sees them all.
        GameObject go = NewPage("MenuCoachClass"), period = Child(go, "Period"), measure = Child(go, "Measure");
        CoachPanel coach = go.AddComponent<CoachPanel>();
        UICheckbox daily = coach.DailyCheckbox = Check(period, "OnActivateDaily"), weekly = coach.WeeklyCheckbox = Check(period, "OnActivateWeekly");
        UICheckbox monthly = coach.MonthlyCheckbox = Check(period, "OnActivateMonthly");
        UICheckbox time = coach.TimeCheckbox = Check(measure, "OnActivateTime"), kcal = coach.CaloriesCheckbox = Check(measure, "OnActivateCalories");
        UIInput input = coach.ValueLabel = Add<UIInput>(go, "Value");
        Add<UILabel>(input.gameObject, "Label");
        input.functionName = "OnSubmitObjective";
        input.eventReceiver = go;
        coach.InputDescription = Loc(go, "InputDescription");
        coach.StartObject = Button(go, "StartCoachClass");
        coach.SaveObject = Button(go, "SaveObjective");
        go.SetActive(true);
        Settle();
        Go("MenuCoachClass");
        // With no stored goal the page opens on daily and time, showing the 20-minute floor.
        Assert.True(daily.isChecked && time.isChecked && !weekly.isChecked);
        Assert.Equal(("20 min", "MENU_COACH_INPUT_TIME", -1024f), (input.text, Text(coach.InputDescription), coach.SaveObject.transform.localPosition.y));

        // The typed number is clamped to the range of the period and the measure, again when they change.
        (UICheckbox period, UICheckbox measure, string typed, string shown)[] cases =
        {
            (daily, time, "10", "20 min"), (weekly, time, "500", "420 min"), (monthly, time, "2000", "1800 min"), (monthly, kcal, "40000", "30000 kcal"),
            (weekly, kcal, null, "7000 kcal"), (daily, kcal, "100", "300 kcal"), (weekly, time, "400", "400 min"), (daily, time, null, "60 min"), (daily, time, "60 min", "20 min"),
        };
        // Boxes are clicked only when unchecked, so each click is a real change. Ranges seen:
        // daily time 20–60 min, weekly time up to 420, monthly up to 1800, daily kcal from 300,
        // weekly kcal up to 7000, monthly up to 30000. For example, weekly 400 min switched to
        // daily clamps to 60, and "60 min" typed with its unit ends at 20.
        foreach (var c in cases)
        {
            if (!c.period.isChecked) Click(c.period);
            if (!c.measure.isChecked) Click(c.measure);
            if (c.typed != null) Type(input, c.typed);
            Assert.Equal(c.shown, input.text);
        }
        // Weekly calories of 1500 lies inside its range, so saving stores it unchanged and returns
        // to the main page.
        Click(kcal);
        Click(weekly);
        Type(input, "1500");
        Press("SaveObjective");
        Settle();
        Assert.Equal(("MenuMain", Mode.CALORIES, ObjectivePeriod.WEEKLY, 1500f), (Current.name, User.Goal.Kind, User.Goal.Length, User.Goal.Target));
        // The saved profile file is decoded and must hold the target on a line of its own.
        Assert.Contains("\n1500\n", Profiles.Decoded("profile0.sav"));
        // The stored objective's period and measure come back on each visit.
        Go("MenuCoachClass");
        // Changing the boxes and leaving with Back does not save, so the next visit must show the
        // stored weekly calories goal again.
        Click(daily);
        Click(time);
        Back();
        Go("MenuCoachClass");
        Assert.True(weekly.isChecked && kcal.isChecked && !daily.isChecked && !time.isChecked);

        // Starting an objective already met asks first: NO keeps the old one, YES stores it and opens the comment page.
        Click(daily);
        Click(time);
        // The cleared input falls back to the daily time floor of 20 min; the 30 minutes already
        // played today meet it, so starting asks first.
        Type(input, "");
        Press("StartCoachClass");
        Answer(Status.NO, "MENU_OBJECTIVE_POPUP_COMPLETE");
        // NO leaves the page open and the 1500 target in place.
        Assert.Equal(("MenuCoachClass", 1500f), (Current.name, User.Goal.Target));
        Press("StartCoachClass");
        Answer(Status.YES, "MENU_OBJECTIVE_POPUP_COMPLETE");
        Settle();
        Assert.Equal(("MenuCoachComment", true, true), (Current.name, menu.ObjectiveJustCreated, User.Goal.IsReached));
        // The class length is the target in seconds, 20 × 60 = 1200, and the selected mode follows
        // the goal's measure.
        Assert.Equal((Mode.TIME, 20f, 1200f, Mode.TIME), (User.Goal.Kind, User.Goal.Target, Game.SessionLength, Game.SelectedMode));
        // The new goal is written to the file, replacing the 1500 target.
        Assert.DoesNotContain("\n1500\n", Profiles.Decoded("profile0.sav"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CurrentObjectivePageShowsStartsChangesAndDeletesTheObjective()
    {
        // Both profiles have one entry today; the goals give a time case and a calories case with
        // a fractional target.
        ChoreographyData ana = Profiles.Make("Ana", (0, 40, 550f, 0f, 0f)), ben = Profiles.Make("Ben", (0, 20, 100f, 0f, 0f));
        ana.Goal = new AmountDanceMove(800.6f, ObjectivePeriod.MONTHLY);
        ben.Goal = new DurationDanceMove(30f, ObjectivePeriod.DAILY);
        // Slot 1 is current, so the page first shows the 30-minute daily goal.
        Profiles.Saved(1, ana, ben);
        Menu("MenuInstantClassStarting", "MenuCoachClass");
        GameObject go = NewPage("MenuCurrentObjective");
        CurrentObjectivePanel page = go.AddComponent<CurrentObjectivePanel>();
        page.CurrentObjectiveTypeLabel = Loc(go, "Type");
        page.CompletionSlider = Add<UISlider>(go, "Slider");
        page.ObjectiveValue = Add<UILabel>(go, "Value");
        page.CommentLabel = Add<UILabel>(go, "Comment");
        page.ObjectiveDetails = Add<UILabel>(go, "Details");
        page.CompletionLabel = Add<UILabel>(go, "Completion");
        page.StartObject = Button(go, "StartCurrentObjective");
        Button(go, "ConfigureObjective");
        Button(go, "DeleteObjective");
        go.SetActive(true);
        Func<(string, string, string, string, string)> shown = () => (Text(page.CurrentObjectiveTypeLabel), page.ObjectiveDetails.text, page.ObjectiveValue.text, page.CommentLabel.text, page.CompletionLabel.text);
        Settle();
        Go("MenuCurrentObjective");
        // 20 of 30 minutes played leaves 10, and 20/30 rounds to 67%, while the slider takes the
        // exact 2/3.
        Assert.Equal(("MENU_COACH_INPUT_TIME", "30 minutes a day", "30 min", "\nMENU_OBJECTIVE_REMAINING 10 min", "MENU_OBJECTIVE_ACHIEVED\n67%"), shown());
        Assert.Equal(2f / 3f, page.CompletionSlider.sliderValue, 4);
        Press("StartCurrentObjective");
        Settle();
        // A time goal starts a class of 30 × 60 = 1800 seconds.
        Assert.Equal(("MenuInstantClassStarting", 1800f, Mode.TIME), (Current.name, Game.SessionLength, Game.SelectedMode));
        // Switching user and going back twice makes the next visit show the other profile's goal.
        SetUser(0);
        Back();
        Back();
        Go("MenuCurrentObjective");
        // 550 of 800.6 kcal leaves 250.6, rounded to 251, and 550/800.6 ≈ 0.687 rounds to 69%; the
        // value line shows 800 without the fraction.
        Assert.Equal(("MENU_COACH_INPUT_CALORIES", "800.6 kcal a month", "800 kcal", "\nMENU_OBJECTIVE_REMAINING 251 kcal", "MENU_OBJECTIVE_ACHIEVED\n69%"), shown());
        Press("StartCurrentObjective");
        Settle();
        // A calories goal passes 800, without the fraction, as the session length, in calories
        // mode.
        Assert.Equal((800f, Mode.CALORIES), (Game.SessionLength, Game.SelectedMode));
        Back();
        Press("ConfigureObjective");
        Settle();
        Assert.Equal("MenuCoachClass", Current.name);
        Back();

        // Deletion asks first; only YES removes and saves it, then the coach page opens.
        Press("DeleteObjective");
        Answer(Status.NO, "MENU_OBJECTIVE_DELETION");
        Assert.NotNull(User.Goal);
        Press("DeleteObjective");
        Answer(Status.YES, "MENU_OBJECTIVE_DELETION");
        Settle();
        Assert.Equal(("MenuCoachClass", true), (Current.name, User.Goal == null));
        // After deletion the saved file holds -1 where the goal was.
        Assert.Contains("\n-1\n", Profiles.Decoded("profile0.sav"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HeaderShowsTheUserAndItsShortcutsActOnlyWhileShown()
    {
        ChoreographyData ana = Profiles.Make("Ana", (0, 10, 50f, 0f, 0f));
        ana.Goal = new DurationDanceMove(30f, ObjectivePeriod.DAILY);
        Profiles.Saved(0, ana, Profiles.Make("Ben"));
        Menu("MenuProfileEdition", "MenuShop", "MenuCurrentObjective");
        // A plain page with the objective shortcut turned off, visited near the end of the test.
        Page<BasePanel>("MenuPlain").DisplayObjectiveShortcut = false;
        // Not shown yet: the shortcuts do nothing.
        Press("GoToObjective", header);
        Press("GoToShop", header);
        Assert.False(Singleton<SessionState>.Instance.ObjectiveOpenedFromInfo);
        Assert.Null(MessageBox.Current);
        Settle();
        // Once shown, the header names the current user and shows 10 of 30 minutes as 33%.
        Assert.Equal(("Ana", true, "33%"), (header.ProfileLabel.text, header.ObjectivePanel.activeSelf, header.ObjectiveLabel.text));

        // With billing not yet online, the shop shortcut opens an OK-only box instead of the shop.
        Press("GoToShop", header);
        Assert.Equal(Kind.OK, MessageBox.Current.ButtonState);
        Answer(Status.OK, "MENU_STORE_DISABLED");
        Press("GoToProfile", header);
        Settle();
        Assert.Equal("MenuProfileEdition", Current.name);
        // A second press while already on the objective page must leave it there and record that
        // it was opened from the header.
        Press("GoToObjective", header);
        Settle();
        Press("GoToObjective", header);
        Settle();
        Assert.Equal(("MenuCurrentObjective", true), (Current.name, Singleton<SessionState>.Instance.ObjectiveOpenedFromInfo));
        Back();
        Back();
        // Refreshing purchases and waiting until billing reports online is what lets the shop
        // shortcut navigate.
        Singleton<BillingManager>.Instance.RefreshPurchases(new[] { "pack.core" });
        Assert.True(Host.RunUntil(() => Singleton<BillingManager>.Instance.IsOnline));
        Press("GoToShop", header);
        Settle();
        Assert.Equal("MenuShop", Current.name);

        // Another user, a page without the objective shortcut, then no user at all.
        SetUser(1);
        Back();
        // The second profile has no goal, so the header hides the objective and reports nothing to
        // refresh.
        Assert.Equal(("Ben", false, false), (header.ProfileLabel.text, header.ObjectivePanel.activeSelf, header.NeedRefresh()));
        // Giving the current user a goal makes the header report that a refresh is needed; the
        // next page change redraws it.
        User.Goal = new AmountDanceMove(400f, ObjectivePeriod.DAILY);
        Assert.True(header.NeedRefresh());
        Go("MenuPlain");
        // On a page that hides the shortcut, the objective panel stays off and no refresh is
        // pending, even though the user has a goal.
        Assert.False(header.ObjectivePanel.activeSelf || header.NeedRefresh());
        SetUser(-1);
        Back();
        // With no user selected, the header keeps the last name shown and asks for no refresh.
        Assert.Equal(("Ben", false), (header.ProfileLabel.text, header.NeedRefresh()));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SettingsToggleSharingShowTheWebPagesAndRestorePurchases()
    {
        Profiles.Saved(0, Profiles.Make("Ana"), Profiles.Make("Ben"));
        Menu();
        GameObject go = NewPage("MenuSettings");
        AboutPanel about = go.AddComponent<AboutPanel>();
        foreach (string message in new[] { "ToggleSharing", "Save", "ShowTOS", "ShowPP", "GoToFAQ", "RestorePurchases" })
            Button(go, message);
        about.SharingButton = go.transform.Find("ToggleSharing").GetComponent<MenuButton>();
        // Both web views start inactive and are opened by their buttons.
        MellatroWebView tos = about.TOSWebviewObject = Add<MellatroWebView>(go, "TOS"), pp = about.PPWebviewObject = Add<MellatroWebView>(go, "PP");
        tos.gameObject.SetActive(false);
        pp.gameObject.SetActive(false);
        about.RestoreButton = Child(go, "Restore");
        go.SetActive(true);
        // Reads the sharing button's Label child, whose key names the current state.
        Func<string> sharing = () => Text(about.SharingButton.transform.Find("Label"));
        Settle();
        Go("MenuSettings");
        // The first profile starts with sharing on, and one press flips the shown state.
        Assert.Equal("MENU_SETTINGS_CUES_ON", sharing());
        Press("ToggleSharing");
        Assert.Equal("MENU_SETTINGS_CUES_OFF", sharing());

        // Back closes a web view, not the page.
        Press("ShowTOS");
        Press("ShowPP");
        Assert.Equal(("http://www.publisher.example/mobile_app_tos.htm", "http://publisher.example/mobile-privacy-policy.html"), (tos.ShownUrl, pp.ShownUrl));
        Back();
        Assert.Equal(("MenuSettings", false, false), (Current.name, tos.IsShowing, pp.IsShowing));
        Press("GoToFAQ");
        Assert.Contains("http://publisher.example/faqs", Host.OpenedUrls);
        // The counter is subscribed only after billing is online and five more frames have passed,
        // so it counts the inventory update that the restore button triggers.
        int inventories = 0;
        Singleton<BillingManager>.Instance.RefreshPurchases(new[] { "pack.core" });
        Assert.True(Host.RunUntil(() => Singleton<BillingManager>.Instance.IsOnline));
        Host.Step(5);
        Singleton<BillingManager>.Instance.InventoryUpdated += products => inventories++;
        Press("RestorePurchases");
        Assert.True(Host.RunUntil(() => inventories == 1));

        Press("Save");
        Settle();
        Assert.Equal(("MenuMain", false), (Current.name, User.SocialSharingActivated));
        // The sharing flag is saved as 0 on the last value line before the file's end marker.
        Assert.EndsWith("\n0\nend", Profiles.Decoded("profile0.sav"));
        SetUser(1);
        Go("MenuSettings");
        // The other profile's sharing was not changed, so its page shows it on.
        Assert.Equal("MENU_SETTINGS_CUES_ON", sharing());
        SetUser(-1);
        // Saving with no user still returns to the main page without errors.
        Press("Save");
        Settle();
        Assert.Equal("MenuMain", Current.name);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void InstantClassSliderSetsTheLengthOfTheClass()
    {
        Menu("MenuInstantClassStarting");
        GameObject go = NewPage("MenuInstantClass");
        InstantClassPanel page = go.AddComponent<InstantClassPanel>();
        UISlider slider = Add<UISlider>(go, "Slider");
        slider.eventReceiver = go;
        Button(go, "StartInstantClass");
        page.DurationLabel = Add<UILabel>(go, "Duration");
        go.SetActive(true);
        Settle();
        Go("MenuInstantClass");
        // The slider's default shows a 60-minute class, and at 0 it shows 20 minutes, so it spans
        // 20 to 60 minutes.
        Assert.Equal("60 min", page.DurationLabel.text);
        slider.sliderValue = 0f;
        Assert.Equal("20 min", page.DurationLabel.text);
        // Half way gives 40 min; elapsed time is set beforehand to see that starting resets it.
        slider.sliderValue = 0.5f;
        Game.ElapsedTime = 300f;
        Press("StartInstantClass");
        Settle();
        Assert.Equal(("MenuInstantClassStarting", "40 min"), (Current.name, page.DurationLabel.text));
        // 40 × 60 = 2400 seconds, the full-class mode, and the playlist index set to -1.
        Assert.Equal((2400f, 0f, Mode.FULL_CLASS, -1), (Game.SessionLength, Game.ElapsedTime, Game.SelectedMode, Game.currentPlayListIndex));
        Back();
        slider.sliderValue = 0.25f;
        Press("StartInstantClass");
        Settle();
        // A quarter of the way gives 20 + 0.25 × 40 = 30 min, so 1800 seconds.
        Assert.Equal(1800f, Game.SessionLength);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AchievementsPageShowsTheMedalsAndTheProgressOfThoseUnderWay()
    {
        ChoreographyData ana = Profiles.Make("Ana");
        // Two tracks played give the first profile one earned medal and progress on others before
        // it is saved.
        ana.Awards.OnTrackPlayed(3f, 0.5f, EVenue.NYN, true, true, false);
        ana.Awards.OnTrackPlayed(2f, 0.5f, EVenue.MYP, true, true, false);
        Profiles.Saved(0, ana, Profiles.Make("Ben"));
        Menu();
        GameObject go = NewPage("MenuAchievements");
        for (int i = 0; i < 5; i++)
        {
            // Awake before the page, as the scene loads them.
            GameObject medal = new GameObject("Medal" + i);
            Add<UISprite>(medal, "Background");
            medal.AddComponent<AchievementsSelectionButton>();
            medal.transform.parent = go.transform;
        }
        AchievementsPanel page = go.AddComponent<AchievementsPanel>();
        page.AchievementName = Loc(go, "Name");
        page.AchievementDescription = Loc(go, "Description");
        page.AchievementCompletion = Add<UISlider>(go, "Completion");
        page.SliderSprites = new[] { Add<UISprite>(go, "SliderBack"), Add<UISprite>(go, "SliderFront") };
        page.SliderLabel = Add<UILabel>(go, "SliderLabel");
        // Each text and slider element fades from alpha 0 over 0.2 s; the tween is left disabled
        // until the page plays it on a move.
        foreach (Component c in new Component[] { page.AchievementName, page.AchievementDescription, page.SliderSprites[0], page.SliderSprites[1], page.SliderLabel })
        {
            TweenAlpha fade = c.gameObject.AddComponent<TweenAlpha>();
            (fade.from, fade.duration, fade.enabled) = (0f, 0.2f, false);
        }
        go.SetActive(true);
        // Lists the five medal backgrounds' sprite names from left to right, without their common
        // prefix.
        Func<string> medals = () => string.Join(" ", Enumerable.Range(0, 5).Select(i => go.transform.Find("Medal" + i + "/Background").GetComponent<UISprite>().spriteName.Replace("Menu_Medal_", "")));
        Settle();
        Go("MenuAchievements");
        // The centre medal is the selected achievement, 00, earned at bronze; its slider label
        // stays hidden since nothing is under way.
        Assert.Equal("Locked Locked Star_Bronze Locked Locked", medals());
        Assert.Equal(("ACHIEVEMENT_00_NAME", "ACHIEVEMENT_00_DESC", 0f), (Text(page.AchievementName), Text(page.AchievementDescription), page.SliderLabel.alpha));

        // Moving hides the texts; at rest the medal shows, with its progress when under way.
        page.SendMessage("NextElement");
        // After 0.25 s the texts have faded out; 0.4 s later the selection has moved one step and
        // the texts are back.
        Host.RunFor(0.25f);
        Assert.Equal(0f, Alpha(page.AchievementName));
        Host.RunFor(0.4f);
        // Achievement 00 moved one slot left, and 01, under way at 3 of 4, is now centred with its
        // slider shown.
        Assert.Equal("Locked Star_Bronze Locked Locked Locked", medals());
        Assert.Equal(("ACHIEVEMENT_01_NAME", 1f, 0.75f), (Text(page.AchievementName), Alpha(page.AchievementName), page.AchievementCompletion.sliderValue));
        Assert.Equal(("3/4", 1f, 1f), (page.SliderLabel.text, page.SliderLabel.alpha, page.SliderSprites[1].alpha));
        // Tapping the rightmost medal moves two steps, to achievement 03 at 2 of 4.
        Press("Medal4", page);
        Host.RunFor(0.25f);
        Assert.Equal(0f, page.SliderLabel.alpha);
        Host.RunFor(0.4f);
        Assert.Equal(("ACHIEVEMENT_03_DESC", "2/4", 1f), (Text(page.AchievementDescription), page.SliderLabel.text, page.SliderLabel.alpha));
        // Two taps on the leftmost medal go back four steps, wrapping past 00 to 16. Medal 00 then
        // sits right of centre, and 16 is not under way, so its slider sprites stay hidden.
        Press("Medal0", page);
        Host.RunFor(0.6f);
        Press("Medal0", page);
        Host.RunFor(0.6f);
        Assert.Equal(("ACHIEVEMENT_16_NAME", "Locked Locked Locked Star_Bronze Locked", 0f), (Text(page.AchievementName), medals(), page.SliderSprites[0].alpha));

        // With no user, every medal is locked and no progress shows.
        SetUser(-1);
        Back();
        Go("MenuAchievements");
        page.SendMessage("PreviousElement");
        Host.RunFor(0.6f);
        Assert.Equal(("Locked Locked Locked Locked Locked", 0f), (medals(), page.SliderLabel.alpha));

        // The medal the page opens on shows its progress without a turn.
        Back();
        SetUser(1);
        // The second profile plays a track while the page is closed, so its progress must show on
        // the medal the page opens on.
        Singleton<PlaylistProvider>.Instance.GetCurrentUser().Awards.OnTrackPlayed(2f, 0.5f, EVenue.NYN, true, false, false);
        Go("MenuAchievements");
        Assert.Equal(("2/3", 1f, 1f), (page.SliderLabel.text, page.SliderLabel.alpha, page.SliderSprites[1].alpha));
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Builds the statistics page: four statistic checkboxes with score preselected, and an atlas
    /// with day, week and month histogram sprites. Left, centre and right panels each hold a week
    /// view of 7 bars, a month view of 4 and a trimester view of 3. Two slide tweens and the arrows
    /// complete it.
    /// </summary>
    StatisticsPanel StatisticsPage()
    {
        GameObject go = NewPage("MenuStatistics"), checks = Child(go, "Checks");
        UIAtlas atlas = new GameObject("Atlas").AddComponent<UIAtlas>();
        foreach (string suffix in new[] { "_Day", "_Week", "_Month" })
            atlas.spriteList.Add(new UIAtlas.Sprite { name = "Menu_Histogram" + suffix });
        Check(checks, "SelectScore", "00_Score").startsChecked = true;
        Check(checks, "SelectTime", "01_Time");
        Check(checks, "SelectTechnique", "02_Technique");
        Check(checks, "SelectCalories", "03_Calories");
        foreach (string side in new[] { "Left", "Centre", "Right" })
        {
            // The views and their bars awake before their panel hides them, as the scene loads them.
            GameObject panel = new GameObject(side);
            foreach (var view in new[] { ("Week", 7), ("Month", 4), ("Trimester", 3) })
            {
                GameObject bars = Child(panel, view.Item1);
                for (int i = 0; i < view.Item2; i++)
                {
                    GameObject bar = Child(bars, "Bar" + i);
                    Add<UILabel>(bar, "Value");
                    Loc(bar, "Name");
                    UISlicedSprite sprite = Add<UISlicedSprite>(bar, "Sprite");
                    sprite.atlas = atlas;
                    TweenScale height = sprite.gameObject.AddComponent<TweenScale>();
                    (height.from, height.to) = (new Vector3(1f, 0f, 1f), new Vector3(1f, 100f, 1f));
                    bar.AddComponent<HistogramBar>().Sprite = sprite;
                }
                bars.AddComponent<StatisticsTimeSpan>();
            }
            panel.AddComponent<StatisticsTimeSpanPanel>();
            panel.transform.parent = go.transform;
        }
        Add<TweenScale>(go, "SlideLeft").tweenGroup = 1;
        Add<TweenScale>(go, "SlideRight").tweenGroup = 2;
        StatisticsPanel page = go.AddComponent<StatisticsPanel>();
        page.StatisticsLabel = Loc(go, "Statistic");
        page.CalendarLabel = Loc(go, "Calendar");
        page.TimeSpanInformation = Add<UILabel>(go, "Range");
        // Each arrow gets a collider because UIButton reports isEnabled through it.
        page.LeftArrow = Add<BoxCollider>(go, "Left").gameObject.AddComponent<UIButton>();
        page.RightArrow = Add<BoxCollider>(go, "Right").gameObject.AddComponent<UIButton>();
        go.SetActive(true);
        return page;
    }

    /// <summary>What the bars of a view show: "value/height" ("-" for a hidden bar), or their names.</summary>
    static string[] Bars(StatisticsPanel page, string view, string panel = "Centre", bool names = false)
    {
        // A hidden bar is one whose sprite is inactive; the height is the sprite's y scale rounded
        // to a whole number.
        return page.transform.Find(panel + "/" + view).GetComponentsInChildren<HistogramBar>().Select(b => names ? Text(b.transform.Find("Name"))
            : b.Sprite.gameObject.activeSelf ? Text(b.transform.Find("Value")) + "/" + Mathf.RoundToInt(b.Sprite.transform.localScale.y) : "-").ToArray();
    }

    /// <summary>
    /// Localization keys for seven consecutive days starting at from, in the order the week view
    /// lays them out.
    /// </summary>
    static string[] Days(DateTime from) { return Enumerable.Range(0, 7).Select(i => "MENU_STATS_" + from.AddDays(i).DayOfWeek.ToString().ToUpperInvariant()).ToArray(); }

    static string Month(DateTime day) { return "MENU_STATS_" + CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(day.Month).ToUpperInvariant(); }

    /// <summary>
    /// Formats day, month key and year at both ends of a seven-day span, the end being six days
    /// after from.
    /// </summary>
    static string Range(DateTime from)
    {
        DateTime to = from.AddDays(6);
        return from.Day + " " + Month(from) + " " + from.Year + " ~ " + to.Day + " " + Month(to) + " " + to.Year;
    }

    [Fact]
    public void StatisticsShowEachStatisticByDayWeekAndMonthAndScroll()
    {
        // Each entry starts with its age in days; today's entry shows as 30 min, 200 kcal, score
        // 300 and technique 80.
        ChoreographyData ana = Profiles.Make("Ana", (0, 30, 200f, 300f, 0.8f), (1, 45, 250f, 150f, 0.9f), (2, 60, 400f, 600f, 0.7f),
            (9, 20, 100f, 100f, 0.6f), (40, 10, 50f, 50f, 0.5f), (100, 5, 20f, 20f, 0.3f));
        // A single heavier weight, 62, gives the weight view its maximum.
        ana.History[2].RawWeight = 62f;
        // Slot 1 is current here, the profile with history.
        Profiles.Saved(1, Profiles.Make("Ben"), ana);
        Menu();
        StatisticsPanel page = StatisticsPage();
        Settle();
        Go("MenuStatistics");
        Host.RunFor(0.6f);
        DateTime today = DateTime.Today;
        Assert.Equal(("MENU_STATS_SCORE", "MENU_STATS_DAYS", Range(today)), (Text(page.StatisticsLabel), Text(page.CalendarLabel), page.TimeSpanInformation.text));
        // The centre week starts today, so only its first bar has data: a score of 300 against the
        // best day's 600 is 50 high.
        Assert.Equal(new[] { "300/50", "-", "-", "-", "-", "-", "-" }, Bars(page, "Week"));
        // The left panel holds the previous seven days: the score of 600 two days ago is the
        // tallest, and yesterday's 150 is 25.
        Assert.Equal(new[] { "600/100", "150/25" }, Bars(page, "Week", "Left").Skip(5));
        Assert.Equal(Days(today), Bars(page, "Week", names: true));
        // Older data exists and nothing is newer, so only the left arrow is enabled.
        Assert.Equal((true, false), (page.LeftArrow.isEnabled, page.RightArrow.isEnabled));

        // Each statistic, scaled to the best day.
        (string box, string key, string shown)[] statistics =
        {
            ("01_Time", "MENU_STATS_TIME", "0:30/50"), ("02_Technique", "MENU_STATS_TECHNIQUE", "80/89"), ("03_Calories", "MENU_STATS_CALORIES", "200/50"),
            (null, "MENU_STATS_WEIGHT", "60/97"), ("00_Score", "MENU_STATS_SCORE", "300/50"),
        };
        // Weight has no checkbox and is selected by message. Technique 0.8 shows 80, and 80/90
        // rounds to 89; time 30 of 60 minutes shows 0:30 at 50; weight 60 against 62 is 97.
        foreach (var stat in statistics)
        {
            if (stat.box == null)
                page.SendMessage("SelectWeight", true);
            else
                Click(page.transform.Find("Checks/" + stat.box));
            Host.RunFor(0.6f);
            Assert.Equal((stat.key, stat.shown), (Text(page.StatisticsLabel), Bars(page, "Week")[0]));
        }

        // Weeks up to today's, then the last three months, scaled to the best week or month.
        page.SendMessage("CycleCalendar");
        Host.RunFor(0.6f);
        // Weekly score sums with 750 the best: 300 is 40 and 100 is 13, and the first bar has no
        // data.
        Assert.Equal(new[] { "-", "100/13", "750/100", "300/40" }, Bars(page, "Month"));
        // The third bar is the week before today's, named by its week number with Monday starts
        // and the first-four-day rule, zero-padded.
        int week = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(today.AddDays(-7), CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        Assert.Equal(("MENU_STATS_WEEKS", "MENU_STATS_WEEK " + week.ToString("00")), (Text(page.CalendarLabel), Bars(page, "Month", names: true)[2]));
        page.SendMessage("CycleCalendar");
        Host.RunFor(0.6f);
        Assert.Equal("MENU_STATS_MONTH", Text(page.CalendarLabel));
        Assert.Equal(new[] { Month(today.AddMonths(-2)), Month(today.AddMonths(-1)), Month(today) }, Bars(page, "Trimester", names: true));
        string[] months = Bars(page, "Trimester").Where(v => v != "-").ToArray();
        // The shown months sum to 1200, every score except that of the entry 100 days ago, which
        // falls outside the three months; the best month is 100 high.
        Assert.Equal(1200, months.Sum(v => int.Parse(v.Split('/')[0], NumberStyles.AllowThousands, CultureInfo.InvariantCulture)));
        Assert.Contains(months, v => v.EndsWith("/100"));
        Assert.Equal((true, false), (page.LeftArrow.isEnabled, page.RightArrow.isEnabled));
        // Three months back, then the days from the end of that month.
        page.SendMessage("GoLeft");
        Host.RunFor(0.3f);
        Assert.True(page.RightArrow.isEnabled);
        page.SendMessage("CycleCalendar");
        Host.RunFor(0.6f);
        // After one step left in month view, the day view starts at the last day of the month
        // three months back.
        DateTime end = today.AddMonths(-3);
        end = new DateTime(end.Year, end.Month, DateTime.DaysInMonth(end.Year, end.Month));
        Assert.Equal(Range(end), page.TimeSpanInformation.text);
        Assert.Equal(Days(end), Bars(page, "Week", names: true));

        // From today's days to the oldest and back one week.
        Back();
        Go("MenuStatistics");
        // The loop is capped at 20 steps; 15 steps of seven days reach the oldest week, which
        // starts 105 days ago.
        for (int i = 0; i < 20 && page.LeftArrow.isEnabled; i++)
        {
            page.SendMessage("GoLeft");
            Host.RunFor(0.3f);
        }
        // The entry from 100 days ago is the sixth bar, its score of 20 against the best day's 600
        // rounding to 3.
        Assert.Equal((Range(today.AddDays(-105)), "20/3", true), (page.TimeSpanInformation.text, Bars(page, "Week")[5], page.RightArrow.isEnabled));
        page.SendMessage("GoRight");
        Host.RunFor(0.3f);
        // One step right moves a week forward and enables the left arrow again.
        Assert.Equal((Range(today.AddDays(-98)), true), (page.TimeSpanInformation.text, page.LeftArrow.isEnabled));
        // With no user the page still opens and logs no errors.
        SetUser(-1);
        Back();
        Go("MenuStatistics");
        Host.RunFor(0.6f);
        Assert.Empty(Host.Errors);
    }
}
