/*
 * Holds one set of histogram bars, fills them and labels them; the bar count picks the mode, 7 for
 * days, 4 for weeks and 3 for months. The owning panel calls SetValues and then
 * UpdateDisplayedDates, which reads back each bar's DateIndex to choose its label. CheckBars
 * caches the bars once and is called from Awake, OnEnable and the owning panel.
 */
using UnityEngine;
using System;
using GameCore;

public class StatisticsTimeSpan : MonoBehaviour {
	private HistogramBar[] bars;
	private string[] DaysOfTheWeek = {
		"MENU_STATS_MONDAY", 
		"MENU_STATS_TUESDAY", 
		"MENU_STATS_WEDNESDAY", 
		"MENU_STATS_THURSDAY", 
		"MENU_STATS_FRIDAY", 
		"MENU_STATS_SATURDAY", 
		"MENU_STATS_SUNDAY" 
	};

	public static string[] MonthsLocalization = {
		"MENU_STATS_JANUARY", 
		"MENU_STATS_FEBRUARY", 
		"MENU_STATS_MARCH", 
		"MENU_STATS_APRIL", 
		"MENU_STATS_MAY", 
		"MENU_STATS_JUNE", 
		"MENU_STATS_JULY", 
		"MENU_STATS_AUGUST", 
		"MENU_STATS_SEPTEMBER", 
		"MENU_STATS_OCTOBER", 
		"MENU_STATS_NOVEMBER", 
		"MENU_STATS_DECEMBER"
	};

	private void Awake() {
		CheckBars();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	private void OnEnable() {
		UpdateBarsSprites();
	}
	
	/// <summary>
	/// Values must hold at least as many samples as there are bars.
	/// </summary>
	public void SetValues(Sample[] Values, bool ShouldTweenValues) {
		for (int i = 0; i < bars.Length; ++i) {
			bars[i].SetValue(Values[i], ShouldTweenValues);
		}
	}

	public void UpdateDisplayedDates() {
		if (bars.Length == 7) {
			for (int i = 0; i < bars.Length; ++i) {
				// DateIndex 0 is Monday, matching how StatisticsPanel numbers the days.
				bars[i].SetLocalization(DaysOfTheWeek[bars[i].GetHistogramValue().DateIndex]);
			}
		}
		else if (bars.Length == 4) {
			string Text = string.Empty;
			for (int i = 0; i < bars.Length; ++i) {
				// The 0,0 format gives at least two digits, so week 5 shows as 05.
				Text = Localization.instance.Get("MENU_STATS_WEEK") + " " + string.Format("{0:0,0}", bars[i].GetHistogramValue().DateIndex);
				bars[i].SetLocalization(Text);
			}
		}
		else if (bars.Length == 3) {
			for (int i = 0; i < bars.Length; ++i) {
				// DateIndex is the zero-based month set by StatisticsPanel.
				bars[i].SetLocalization(StatisticsTimeSpan.MonthsLocalization[bars[i].GetHistogramValue().DateIndex]);
			}
		}
	}

	private void UpdateBarsSprites() {
		CheckBars();
		string Suffix = "_Day";
		if (bars.Length == 4) {
			Suffix = "_Week";
		}
		else if (bars.Length == 3) {
			Suffix = "_Month";
		}
		for (int i = 0; i < bars.Length; ++i) {
			bars[i].SetSprites(Suffix);
		}
	}
	
	public void CheckBars() {
		if (bars == null) {
			bars = this.GetComponentsInChildren<HistogramBar>();
		}
	}
}
