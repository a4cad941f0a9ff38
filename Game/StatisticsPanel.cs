/*
 * Shows the current user's activity history as histogram panels for one measure (weight, time,
 * technique, calories or score) over a span of days, weeks or months. ComputeMaximums builds
 * maximum records for each span, and GetValuesFromProfileData uses them to scale every bar.
 * UpdateDisplay changes span or measure, then UpdateAllPanels walks the child panels from oldest
 * to newest date around CurrentDate and fills each through UpdateStatisticsPanel. GoLeft and
 * GoRight shift CurrentDate by one panel's worth, refill the panels and start a slide in which
 * Update samples one tween group by hand. InitializeCheckboxes must run before UpdateDisplay,
 * which uses the four checkbox fields without null checks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GameCore;

public class StatisticsPanel : BasePanel {
	/// <summary>
	/// Only the first three values are ever reached: CycleCalendar wraps modulo 3, and the switches
	/// below handle only Days, Weeks and Months.
	/// </summary>
	private enum CalendarType {
		Days = 0, Weeks, Months, Unused,
	};
	/// <summary>
	/// Starts as Days, the enum's zero value, because it has no initializer.
	/// </summary>
	private CalendarType CurrentCalendarTimeSpan;

	private enum StatisticType {
		Weight = 0,
		Time, // Seconds
		Technique,
		Calories, // Calories
		Score, // Points
	};
	private StatisticType CurrentStatisticsValueType = StatisticType.Score;

	public UILocalize StatisticsLabel;
	public UILocalize CalendarLabel;
	public UILabel TimeSpanInformation;
	public UIButton LeftArrow;
	public UIButton RightArrow;

	/// <summary>
	/// Child panels in GetComponentsInChildren order; UpdateAllPanels treats index Length/2 as the
	/// one showing CurrentDate, with lower indices holding earlier dates.
	/// </summary>
	private StatisticsTimeSpanPanel[] Panels;
	/// <summary>
	/// Maximum records per span; each bar's Maximum is read from the record for the current span.
	/// </summary>
	private ActivityStats MaximumsDay;
	private ActivityStats MaximumsWeek;
	private ActivityStats MaximumsMonth;
	/// <summary>
	/// Today minus the user's earliest available days; the left arrow is disabled once the central
	/// panel starts on or before this date.
	/// </summary>
	private DateTime EarliestAvailableDate;
	
	private enum SlideState {
		Idle = 0, Sliding,
	};
	private SlideState SlideTweenStatus = SlideState.Idle;

	/// <summary>
	/// Tweeners of the group being slid; Step rebuilds the list and Update samples it.
	/// </summary>
	private List<UITweener> SlideTweeners = new List<UITweener>();
	private UITweener[] Tweeners;
	/// <summary>
	/// Slide length in seconds: CurrentProgress counts elapsed seconds, and RealProgress is that
	/// divided by TweenTime, running from 0 to 1.
	/// </summary>
	private float TweenTime = 0.2f;
	private float CurrentProgress;
	private float RealProgress;

	/// <summary>
	/// The date the central panel is built around; it moves by whole panel spans and is reset to
	/// today on enable.
	/// </summary>
	private DateTime CurrentDate = DateTime.Today;
	private bool CanMoveRight = true;
	private bool CanMoveLeft = true;
	/// <summary>
	/// Cleared after the first forced redraw, so every later forced redraw also sets the checkmark
	/// alpha to 1.
	/// </summary>
	private bool IsFirstUpdate = true;

	protected override void Awake() {
		// Placeholder records keep the fields non-null before ComputeMaximums has data; later the
		// week and month records are reset in place and the day record is replaced.
		MaximumsDay = new ActivityStats(DateTime.Now, 5.0f);
		MaximumsWeek = new ActivityStats(DateTime.Now, 5.0f);
		MaximumsMonth = new ActivityStats(DateTime.Now, 5.0f);
		base.Awake();
	}

	// Use this for initialization
	protected override void Start() {
		base.Start();
		// Panels are gathered here, and UpdateAllPanels returns early until Panels is set.
		Panels = this.GetComponentsInChildren<StatisticsTimeSpanPanel>();
		InitializeSlideTweeners();
		ComputeMaximums();
	}

	protected override void OnEnable () {
		base.OnEnable();
		// Maximums are recomputed each time the screen opens, so newly stored sessions rescale the
		// bars; the checkbox references are fetched again before any UpdateDisplay runs.
		ComputeMaximums();
		CurrentDate = DateTime.Today;
		InitializeCheckboxes();
	}

	// Update is called once per frame
	void Update () {
		// Advances the slide by frame time: after 0.1 s of 0.2 s each tweener is sampled at 0.5.
		// On reaching TweenTime it samples at exactly 1 and goes idle, so the final pose is always
		// reached.
		if (SlideTweenStatus == SlideState.Sliding) {
			CurrentProgress += Time.deltaTime;
			RealProgress = CurrentProgress / TweenTime;
			if (CurrentProgress >= TweenTime)
			{
				RealProgress = 1.0f;
				CurrentProgress = 0.0f;
				SlideTweenStatus = SlideState.Idle;
			}
			for (int i = 0; i < SlideTweeners.Count; ++i)
			{
				SlideTweeners[i].Sample(RealProgress, false);
			}
		}
	}

	/// <summary>
	/// The measure handlers only redraw on a true Selected; the navigation sound plays on both
	/// select and deselect.
	/// </summary>
	private void SelectWeight(bool Selected) {
		if (Selected) {
			UpdateDisplay(CurrentCalendarTimeSpan, StatisticType.Weight, false, false);
		}
		this.SendMessageUpwards("PlaySound", "OnNavigate");
	}

	private void SelectTime(bool Selected) {
		if (Selected) {
			UpdateDisplay(CurrentCalendarTimeSpan, StatisticType.Time, false, false);
		}
		this.SendMessageUpwards("PlaySound", "OnNavigate");
	}

	private void SelectTechnique(bool Selected) {
		if (Selected) {
			UpdateDisplay(CurrentCalendarTimeSpan, StatisticType.Technique, false, false);
		}
		this.SendMessageUpwards("PlaySound", "OnNavigate");
	}

	private void SelectCalories(bool Selected) {
		if (Selected) {
			UpdateDisplay(CurrentCalendarTimeSpan, StatisticType.Calories, false, false);
		}
		this.SendMessageUpwards("PlaySound", "OnNavigate");
	}

	private void SelectScore(bool Selected) {
		if (Selected) {
			UpdateDisplay(CurrentCalendarTimeSpan, StatisticType.Score, false, false);
		}
		this.SendMessageUpwards("PlaySound", "OnNavigate");
	}

	private void CycleCalendar() {
		// Steps to the next span and wraps: Months (2) + 1 = 3, and 3 % 3 = 0 gives Days.
		CalendarType NewCalendarType = (CalendarType)((((int)CurrentCalendarTimeSpan) + 1) % 3);
		UpdateDisplay(NewCalendarType, CurrentStatisticsValueType, false, false);
		this.SendMessageUpwards("PlaySound", "OnNavigate");
	}

	private void UpdateDisplay(CalendarType NewCalendarType, StatisticType NewStatisticsType, bool ForceUpdate, bool ForceAlpha) {
		// Redraws only when forced or when span or measure actually changes, so re-selecting the
		// current option does nothing.
		if (ForceUpdate || (NewCalendarType != CurrentCalendarTimeSpan || NewStatisticsType != CurrentStatisticsValueType)) {

			if (NewCalendarType != CurrentCalendarTimeSpan) {
				// Clamps CurrentDate to today before a span change, so the new span does not start
				// from a future date.
				CheckSelectedDateValidity();
			}

			// Every check is cleared first, so exactly one ends checked, or none for Weight.
			CheckRightmenuSelection.isChecked = false;
			CheckLeftmenuSelection.isChecked = false;
			CheckDownmenuSelection.isChecked = false;
			CheckUpmenuSelection.isChecked = false;

			if (StatisticsLabel != null) {
				switch (NewStatisticsType) {
					case StatisticType.Calories:
						StatisticsLabel.key = "MENU_STATS_CALORIES";
						CheckDownmenuSelection.isChecked = true;
						CheckDownmenuSelection.startsChecked = true;
						// With ForceAlpha the checkmark becomes fully visible; otherwise the
						// sprite keeps the alpha it already has.
						CheckDownmenuSelection.checkSprite.alpha = ForceAlpha ? 1.0f : CheckDownmenuSelection.checkSprite.alpha;
						break;
					case StatisticType.Score:
						StatisticsLabel.key = "MENU_STATS_SCORE";
						CheckUpmenuSelection.isChecked = true;
						CheckUpmenuSelection.startsChecked = true;
						CheckUpmenuSelection.checkSprite.alpha = ForceAlpha ? 1.0f : CheckUpmenuSelection.checkSprite.alpha;
						break;
					case StatisticType.Technique:
						StatisticsLabel.key = "MENU_STATS_TECHNIQUE";
						CheckLeftmenuSelection.isChecked = true;
						CheckLeftmenuSelection.startsChecked = true;
						CheckLeftmenuSelection.checkSprite.alpha = ForceAlpha ? 1.0f : CheckLeftmenuSelection.checkSprite.alpha;
						break;
					case StatisticType.Time:
						StatisticsLabel.key = "MENU_STATS_TIME";
						CheckRightmenuSelection.isChecked = true;
						CheckRightmenuSelection.startsChecked = true;
						CheckRightmenuSelection.checkSprite.alpha = ForceAlpha ? 1.0f : CheckRightmenuSelection.checkSprite.alpha;
						break;
					case StatisticType.Weight:
						StatisticsLabel.key = "MENU_STATS_WEIGHT";
						break;
				}
				StatisticsLabel.Localize();
			}
			if (CalendarLabel != null) {
				switch (NewCalendarType) {
					case CalendarType.Days: CalendarLabel.key = "MENU_STATS_DAYS"; break;
					case CalendarType.Weeks: CalendarLabel.key = "MENU_STATS_WEEKS"; break;
					case CalendarType.Months: CalendarLabel.key = "MENU_STATS_MONTH"; break;
				}
				CalendarLabel.Localize();
			}

			// Stored before UpdateAllPanels because the panel fill and GetValuesFromProfileData
			// read these fields, not the arguments.
			CurrentCalendarTimeSpan = NewCalendarType;
			CurrentStatisticsValueType = NewStatisticsType;
			UpdateAllPanels(true);
		}
	}

	/// <summary>
	/// Updates all panels.
	/// </summary>
	/// <param name='ShouldTweenValues'>
	/// Should tween values.
	/// </param>
	private void UpdateAllPanels(bool ShouldTweenValues) {
		if (Panels == null) { return ; }

		// loop through the panels and determine which date goes with the selected one
		int CentralPanelIndex = Panels.Length/2;
		DateTime CurrentPanelDate = CurrentDate;
		for (int i = 0; i < CentralPanelIndex; ++i) {
			CurrentPanelDate = GetDateFromPanel(CurrentPanelDate, true);
		}
		for (int i = 0; i < Panels.Length; ++i) {
			UpdateStatisticsPanel(Panels[i], CurrentPanelDate, ShouldTweenValues, i == CentralPanelIndex);
			CurrentPanelDate = GetDateFromPanel(CurrentPanelDate, false);
		}
	}

	/// <summary>
	/// Updates the statistics panel.
	/// </summary>
	/// <param name='TimeSpanPanel'>
	/// Time span panel.
	/// </param>
	/// <param name='Date'>
	/// Date.
	/// </param>
	private void UpdateStatisticsPanel(StatisticsTimeSpanPanel TimeSpanPanel, DateTime Date, bool ShouldTweenValues, bool UpdateInformation) {
		// Returns without touching the panel when there is no current user.
		ChoreographyData StatisticsData = Singleton<PlaylistProvider>.Instance.GetCurrentUser();
		if (StatisticsData == null) { return; }
		Sample[] Information = null;
		// Earliest and latest start at Date and widen as each sample's range is visited; only the
		// central panel passes them to UpdateCenterPanel.
		DateTime StartDate = DateHelper.Round_to_Beginning_of_Day(Date);
		DateTime EarliestPanelDate = Date;
		DateTime LatestPanelDate = Date;
		if (CurrentCalendarTimeSpan == CalendarType.Days) {
			DateTime CurrentDate = StartDate;
			// Days: seven consecutive days going forward from the start of Date, each looked up on
			// its own.
			Information = new Sample[7];
			for (int i = 0; i < Information.Length; ++i) {
				Information[i].Value = 0;
				ActivityStats Data = StatisticsData.GetStatisticsData(CurrentDate);
				if (Data != null) {
					Information[i] = GetValuesFromProfileData(Data);
				}
				// Sunday (0) maps to 6 and Monday (1) maps to 0, which matches the order of
				// StatisticsTimeSpan's day keys.
				Information[i].DateIndex = ((int)CurrentDate.DayOfWeek + 6) % 7; // the day of the week, from Monday
				if (CurrentDate < EarliestPanelDate) {
					EarliestPanelDate = CurrentDate;
				}
				if (CurrentDate > LatestPanelDate) {
					LatestPanelDate = CurrentDate;
				}
				CurrentDate = CurrentDate.AddDays(1.0);
			}
		}
		else if (CurrentCalendarTimeSpan == CalendarType.Weeks) {
			// Weeks: four 7-day windows filled from the last slot backwards. The last window
			// covers StartDate to StartDate+6 and each earlier one lies 7 days before, so the
			// panel spans 28 days ending six days after Date.
			Information = new Sample[4];
			DateTime CurrentPanelInitialDate = StartDate;
			DateTime CurrentPanelFinalDate = StartDate.AddDays(6);
			for (int i = Information.Length-1; i >= 0; --i) {
				Information[i].Value = 0;
				ActivityStats Data = StatisticsData.GetDataWithinRange(CurrentPanelInitialDate, CurrentPanelFinalDate);
				if (Data != null) {
					Information[i] = GetValuesFromProfileData(Data);
				}
				Information[i].DateIndex = DateHelper.GetWeekOfTheYear(CurrentPanelInitialDate); // We use the initial day's week as a representative of the 7-days interval
				if (CurrentPanelInitialDate < EarliestPanelDate) {
					EarliestPanelDate = CurrentPanelInitialDate;
				}
				if (CurrentPanelFinalDate > LatestPanelDate) {
					LatestPanelDate = CurrentPanelFinalDate;
				}
				CurrentPanelInitialDate = CurrentPanelInitialDate.AddDays(-7);
				CurrentPanelFinalDate = CurrentPanelFinalDate.AddDays(-7);
			}
		}
		else if (CurrentCalendarTimeSpan == CalendarType.Months) {
			// Months: three calendar months filled from the last slot backwards, the last being
			// Date's month. For example, a Date in February 2024 gives December 2023, January 2024
			// and February 2024.
			Information = new Sample[3];

			int CurrentMonth = Date.Month;
			int CurrentYear = Date.Year;
			int CurrentInitialDay = 1;
			int CurrentFinalDay = 31;
			for (int i = Information.Length-1; i >= 0; --i) {
				Information[i].Value = 0;
				CurrentFinalDay = GetLastMonthDay(CurrentMonth, CurrentYear);
				DateTime CurrentPanelInitialDate = new DateTime(CurrentYear, CurrentMonth, CurrentInitialDay);
				DateTime CurrentPanelFinalDate = new DateTime(CurrentYear, CurrentMonth, CurrentFinalDay);
				ActivityStats Data = StatisticsData.GetDataWithinRange(CurrentPanelInitialDate, CurrentPanelFinalDate);
				if (Data != null) {
					Information[i] = GetValuesFromProfileData(Data);
				}
				Information[i].DateIndex = CurrentMonth-1; // Zero indexing
				if (CurrentPanelInitialDate < EarliestPanelDate) {
					EarliestPanelDate = CurrentPanelInitialDate;
				}
				if (CurrentPanelFinalDate > LatestPanelDate) {
					LatestPanelDate = CurrentPanelFinalDate;
				}
				CurrentMonth -= 1;
				// Month 0 wraps to December of the previous year.
				if (CurrentMonth <= 0) {
					CurrentMonth += 12;
					CurrentYear -= 1;
				}
			}
		}

		if (UpdateInformation) {
			UpdateCenterPanel(EarliestPanelDate, LatestPanelDate);
		}

		// Shows the child span whose bar count matches what was filled above: 7 for WeekSpan, 4
		// for MonthSpan, 3 for TrimesterSpan.
		if (TimeSpanPanel) {
			switch (CurrentCalendarTimeSpan) {
				case CalendarType.Days: TimeSpanPanel.SetCurrentTimeSpan(TimeSpanPanel.WeekSpan); break;
				case CalendarType.Weeks: TimeSpanPanel.SetCurrentTimeSpan(TimeSpanPanel.MonthSpan); break;
				case CalendarType.Months: TimeSpanPanel.SetCurrentTimeSpan(TimeSpanPanel.TrimesterSpan); break;
			}
			TimeSpanPanel.SetValues(Information, ShouldTweenValues);
		}
	}

	/// <summary>
	/// Computes the maximums.
	/// </summary>
	private void ComputeMaximums() {
		// When there is no current user, the previous maxima are left in place.
		ChoreographyData StatisticsData = Singleton<PlaylistProvider>.Instance.GetCurrentUser();
		if (StatisticsData == null) { return; }

		DateTime Today = DateTime.Today;
		DateTime StartDate = DateHelper.Round_to_Beginning_of_Day(Today);
		int EarliestAvailableDaysAgo = StatisticsData.GetEarliestAvailableDaysAgo();
		// The scan covers the whole history plus two extra windows. For example, 30 days gives
		// 30/7+2 = 6 weeks and 30/28+2 = 3 months; dividing months by 28 makes their count err
		// high.
		int WeekCount = EarliestAvailableDaysAgo/7+2;
		int MonthCount = EarliestAvailableDaysAgo/28+2;
		EarliestAvailableDate = Today.AddDays(-EarliestAvailableDaysAgo);

		ActivityStats CurrentData = null;
		// Daily maxima come from the data source; week and month maxima are built below.
		MaximumsDay = StatisticsData.GetMomentaneousPeriodMaximums(EarliestAvailableDate, Today);

		DateTime CurrentPanelInitialDate = StartDate;
		// Week windows match those of the Weeks view: the first starts today, and each later one
		// is 7 days further back.
		DateTime CurrentPanelFinalDate = StartDate.AddDays(6);
		// Reset before the scan, so each field ends as the largest value of that field over any
		// window, independently of the other fields.
		MaximumsWeek.Weight = 0.0f;
		MaximumsWeek.TopTechniquePercentage = 0.0f;
		MaximumsWeek.Duration = new TimeSpan(0, 0, 0);
		MaximumsWeek.Calories = 0.0f;
		MaximumsWeek.Score = 0;
		for (int i = WeekCount - 1; i >= 0; --i)
		{
			CurrentData = StatisticsData.GetDataWithinRange(CurrentPanelInitialDate, CurrentPanelFinalDate);
			if (CurrentData != null) {
				// Update the week's maximums:
				if (CurrentData.Weight > MaximumsWeek.Weight) {
					MaximumsWeek.Weight = CurrentData.Weight;
				}
				if (CurrentData.TopTechniquePercentage > MaximumsWeek.TopTechniquePercentage) {
					MaximumsWeek.TopTechniquePercentage = CurrentData.TopTechniquePercentage;
				}
				if (CurrentData.Duration.TotalSeconds > MaximumsWeek.Duration.TotalSeconds) {
					MaximumsWeek.Duration = CurrentData.Duration;
				}
				if (CurrentData.Calories > MaximumsWeek.Calories) { // CALORIES
					MaximumsWeek.Calories = CurrentData.Calories;
				}
				if (CurrentData.Score > MaximumsWeek.Score) { // POINTS
					MaximumsWeek.Score = CurrentData.Score;
				}
			}
			CurrentPanelInitialDate = CurrentPanelInitialDate.AddDays(-7);
			CurrentPanelFinalDate = CurrentPanelFinalDate.AddDays(-7);
		}

		// Month windows are whole calendar months from the current one backwards, matching the
		// Months view.
		int CurrentMonth = Today.Month;
		int CurrentYear = Today.Year;
		int CurrentInitialDay = 1;
		int CurrentFinalDay = 31;
		MaximumsMonth.Weight = 0.0f;
		MaximumsMonth.TopTechniquePercentage = 0.0f;
		MaximumsMonth.Duration = new TimeSpan(0, 0, 0);
		MaximumsMonth.Calories = 0.0f;
		MaximumsMonth.Score = 0;
		for (int i = MonthCount - 1; i >= 0; --i)
		{
			CurrentFinalDay = GetLastMonthDay(CurrentMonth, CurrentYear);
			DateTime CurrentPanelInitialDate2 = new DateTime(CurrentYear, CurrentMonth, CurrentInitialDay);
			DateTime CurrentPanelFinalDate2 = new DateTime(CurrentYear, CurrentMonth, CurrentFinalDay);
			CurrentData = StatisticsData.GetDataWithinRange(CurrentPanelInitialDate2, CurrentPanelFinalDate2);
			if (CurrentData != null) {
				// Update the month's maximums:
				if (CurrentData.Weight > MaximumsMonth.Weight) {
					MaximumsMonth.Weight = CurrentData.Weight;
				}
				if (CurrentData.TopTechniquePercentage > MaximumsMonth.TopTechniquePercentage) { 
					MaximumsMonth.TopTechniquePercentage = CurrentData.TopTechniquePercentage;
				}
				if (CurrentData.Duration > MaximumsMonth.Duration) {
					MaximumsMonth.Duration = CurrentData.Duration;
				}
				if (CurrentData.Calories > MaximumsMonth.Calories) { // CALORIES
					MaximumsMonth.Calories = CurrentData.Calories;
				}
				if (CurrentData.Score > MaximumsMonth.Score) { // POINTS
					MaximumsMonth.Score = CurrentData.Score;
				}
			}
			CurrentMonth -= 1;
			if (CurrentMonth <= 0) {
				CurrentMonth += 12;
				CurrentYear -= 1;
			}
		}
	}

	/// <summary>
	/// Gets the values from profile data.
	/// </summary>
	/// <returns>
	/// The values from profile data.
	/// </returns>
	/// <param name='Data'>
	/// Data.
	/// </param>
	private Sample GetValuesFromProfileData(ActivityStats Data) {
		// Bars are scaled against the maximum record of the current span, chosen here.
		ActivityStats CurrentData = null;
		Sample ValueToShow = new Sample();
		switch (CurrentCalendarTimeSpan) {
			case CalendarType.Days: CurrentData = MaximumsDay; break;
			case CalendarType.Weeks: CurrentData = MaximumsWeek; break;
			case CalendarType.Months: CurrentData = MaximumsMonth; break;
		}
		switch (CurrentStatisticsValueType) {
			case StatisticType.Technique:
				// The fraction becomes a rounded percent: 0.456 gives 45.6 + 0.5 = 46.1, truncated
				// to 46.
				ValueToShow.Value = ((int)(Data.TopTechniquePercentage*100.0f + 0.5f));
				ValueToShow.Maximum = ((int)(CurrentData.TopTechniquePercentage*100.0f + 0.5f));
				ValueToShow.IsDuration = false;
				break;
			case StatisticType.Calories:
				ValueToShow.Value = (int)Data.Calories;
				ValueToShow.Maximum = (int)CurrentData.Calories;
				ValueToShow.IsDuration = false;
				break;
			case StatisticType.Score:
				ValueToShow.Value = (int)Data.Score;
				ValueToShow.Maximum = (int)CurrentData.Score;
				ValueToShow.IsDuration = false;
				break;
			case StatisticType.Time:
				// Rounds to the nearest second: 90.4 s gives 90 and 90.6 s gives 91. IsDuration
				// flags the value as a duration.
				ValueToShow.Value = (int)(Data.Duration.TotalSeconds + 0.5); // SECONDS
				ValueToShow.Maximum = (int)(CurrentData.Duration.TotalSeconds + 0.5);
				ValueToShow.IsDuration = true;
				break;
			case StatisticType.Weight:
				ValueToShow.Value = (int)Data.Weight;
				ValueToShow.Maximum = (int)CurrentData.Weight;
				ValueToShow.IsDuration = false;
				break;
		}
		return ValueToShow;
	}

	/// <summary>
	/// Gets the last month day.
	/// </summary>
	/// <returns>
	/// The last month day.
	/// </returns>
	/// <param name='CurrentMonth'>
	/// Current month.
	/// </param>
	/// <param name='CurrentYear'>
	/// Current year.
	/// </param>
	private int GetLastMonthDay(int CurrentMonth, int CurrentYear) {
		// Returns 0 for a month outside 1 to 12.
		int CurrentFinalDay = 0;
		switch (CurrentMonth) {
			case 1:
			case 3:
			case 5:
			case 7:
			case 8:
			case 10:
			case 12:
				CurrentFinalDay = 31; break;
			case 4:
			case 6:
			case 9:
			case 11:
				CurrentFinalDay = 30; break;
			case 2:
				// Gregorian leap rule: 2000 and 2024 give 29, while 1900 gives 28.
				if ((CurrentYear % 400) == 0
				    || ((CurrentYear % 4) == 0
				    && ((CurrentYear % 100) != 0))) {
					CurrentFinalDay = 29; break;
				}
				CurrentFinalDay = 28; break;
		}
		return CurrentFinalDay;
	}

	/// <summary>
	/// Goes the left.
	/// </summary>
	private void GoLeft()
	{
		// The date moves only when idle, so a click during a slide is dropped, as Step also
		// ignores it. Tween group 1 holds the leftward slide.
		if (SlideTweenStatus == SlideState.Idle)
			CurrentDate = GetDateFromPanel(CurrentDate, true);
		Step(1);
	}

	/// <summary>
	/// Goes the right.
	/// </summary>
	private void GoRight()
	{
		if (SlideTweenStatus == SlideState.Idle)
			CurrentDate = GetDateFromPanel(CurrentDate, false);
		// Tween group 2 holds the rightward slide tweeners.
		Step(2);
	}

	/// <summary>
	/// Steps the specified TweenGroup.
	/// </summary>
	/// <param name='TweenGroup'>
	/// Tween group.
	/// </param>
	private void Step(int TweenGroup)
	{
		// Panels are refilled without value tweens before the slide starts. Then only the tweeners
		// of the requested group are collected, and Update samples them frame by frame.
		if (SlideTweenStatus == SlideState.Idle) {
			UpdateAllPanels(false);
			SlideTweeners.Clear();
			for (int i = 0; i < Tweeners.Length; ++i) {
				if (Tweeners[i].tweenGroup == TweenGroup) {
					SlideTweeners.Add(Tweeners[i]);
				}
			}
			SlideTweenStatus = SlideState.Sliding;
			RealProgress = 0.0f;
			CurrentProgress = 0.0f;
		}
	}

	/// <summary>
	/// Initializes the slide tweeners.
	/// </summary>
	private void InitializeSlideTweeners() {
		// Tweeners in any non-zero group are disabled so they do not run on their own, because
		// Update drives them through Sample; group 0 tweeners stay enabled.
		Tweeners = this.GetComponentsInChildren<UITweener>();
		for (int i = 0; i < Tweeners.Length; ++i) {
			if (Tweeners[i].tweenGroup != 0) {
				Tweeners[i].enabled = false;
			}
		}
	}

	/// <summary>
	/// Sets the date to end of month.
	/// </summary>
	/// <param name='Date'>
	/// Date.
	/// </param>
	private void SetDateToEndOfMonth(ref DateTime Date) {
		// Set the date to be the final day of the month
		int DaySeparation = GetLastMonthDay(Date.Month, Date.Year) - Date.Day;
		// For example, 10 April gives 30 - 10 = 20 days added, which reaches 30 April.
		Date = Date.AddDays(DaySeparation);
	}

	/// <summary>
	/// Gets the date from panel.
	/// </summary>
	/// <returns>
	/// The date from panel.
	/// </returns>
	/// <param name='PreviousDate'>
	/// Previous date.
	/// </param>
	/// <param name='Before'>
	/// Before.
	/// </param>
	private DateTime GetDateFromPanel(DateTime PreviousDate, bool Before)
	{
		DateTime Date = new DateTime();
		// Moves one panel's worth of time: 7 days, 28 days, or 3 months snapped to month end. For
		// example, 15 November plus 3 months is 15 February, moved on to 28 or 29 February.
		int Sign = Before ? -1 : 1;
		switch (CurrentCalendarTimeSpan)
		{
		case (CalendarType.Days):
			Date = PreviousDate.AddDays(Sign*7.0);
			break;
		case (CalendarType.Weeks):
			Date = PreviousDate.AddDays(Sign*28.0);
			break;
		case (CalendarType.Months):
			Date = PreviousDate.AddMonths(Sign*3);
			SetDateToEndOfMonth(ref Date);
			break;
		}
		return Date;
	}

	/// <summary>
	/// Updates the center panel.
	/// </summary>
	/// <param name='EarliestDate'>
	/// Earliest date.
	/// </param>
	/// <param name='LatestDate'>
	/// Latest date.
	/// </param>
	private void UpdateCenterPanel(DateTime EarliestDate, DateTime LatestDate) {
		string Text = string.Empty;
		// Month names come from the shared localization keys, where index 0 is January.
		string FirstMonth = Localization.instance.Get(StatisticsTimeSpan.MonthsLocalization[EarliestDate.Month-1]);
		string LastMonth = Localization.instance.Get(StatisticsTimeSpan.MonthsLocalization[LatestDate.Month-1]);

		switch (CurrentCalendarTimeSpan) {
			case CalendarType.Days:
				// Days shows full day-month-year bounds; weeks and months show only the year, or a
				// year range when the span crosses a year boundary.
				Text = EarliestDate.Day + " " + FirstMonth + " " + EarliestDate.Year + " ~ " + LatestDate.Day + " " + LastMonth + " " + LatestDate.Year;
				break;
			case CalendarType.Weeks:
			case CalendarType.Months:
				if (EarliestDate.Year == LatestDate.Year) {
					Text = EarliestDate.Year.ToString();
				}
				else {
					Text = EarliestDate.Year.ToString() + " ~ " + LatestDate.Year.ToString();
				}
				break;
		}

		if (TimeSpanInformation) {
			TimeSpanInformation.text = Text;
		}
		if (RightArrow) {
			// Right stays enabled until the range reaches today, and left while the range starts
			// after the earliest data date. The flags are kept so ForwardTweenFinished can restore
			// them.
			CanMoveRight = LatestDate < DateTime.Today;
			RightArrow.isEnabled = CanMoveRight;
		}
		if (LeftArrow) {
			CanMoveLeft = EarliestDate > EarliestAvailableDate;
			LeftArrow.isEnabled = CanMoveLeft;
		}
	}

	/// <summary>
	/// Checks the selected date validity.
	/// </summary>
	private void CheckSelectedDateValidity() {
		if (CurrentDate > DateTime.Today) {
			CurrentDate = DateTime.Today;
		}
	}

	/// <summary>
	/// Forwards the tween finished for this object and refreshes the display.
	/// </summary>
	/// <param name='tween'>
	/// Tween.
	/// </param>
	protected override void ForwardTweenFinished(UITweener tween) {
		base.ForwardTweenFinished(tween);
		// Once the panel's own tween finishes outside navigation, this restores the arrow states
		// and forces a redraw. The first redraw leaves the checkmark alpha alone, and later ones
		// set it to 1.
		if (!isNavigating) {
			if (RightArrow) {
				RightArrow.isEnabled = CanMoveRight;
			}
			if (LeftArrow) {
				LeftArrow.isEnabled = CanMoveLeft;
			}
			UpdateDisplay(CurrentCalendarTimeSpan, CurrentStatisticsValueType, true, !IsFirstUpdate);
			IsFirstUpdate = false;
		}
	}

	private UICheckbox CheckUpmenuSelection;
	private UICheckbox CheckRightmenuSelection;
	private UICheckbox CheckLeftmenuSelection;
	private UICheckbox CheckDownmenuSelection;
	private void InitializeCheckboxes() {
		// Checkboxes are matched by object name, and all four fields must be found because
		// UpdateDisplay uses each of them.
		UICheckbox[] Checkboxes = this.GetComponentsInChildren<UICheckbox>();
		for (int i = 0; i < Checkboxes.Length; ++i) {
			if (Checkboxes[i].gameObject.name == "00_Score") {
				CheckUpmenuSelection = Checkboxes[i];
			}
			else if (Checkboxes[i].gameObject.name == "01_Time") {
				CheckRightmenuSelection = Checkboxes[i];
			}
			else if (Checkboxes[i].gameObject.name == "02_Technique") {
				CheckLeftmenuSelection = Checkboxes[i];
			}
			else if (Checkboxes[i].gameObject.name == "03_Calories") {
				CheckDownmenuSelection = Checkboxes[i];
			}
		}
	}
}
