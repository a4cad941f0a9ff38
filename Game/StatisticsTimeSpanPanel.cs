/*
 * Switches between three child histogram sets for the week, month and trimester views, found by
 * object name, and forwards values to whichever one is current. Awake finds them and leaves only
 * the week set shown. OnEnable caches each set's bars and then hides all three until
 * StatisticsPanel picks one through SetCurrentTimeSpan.
 */
using UnityEngine;
using GameCore;

public class StatisticsTimeSpanPanel : MonoBehaviour {
	public StatisticsTimeSpan WeekSpan;
	public StatisticsTimeSpan MonthSpan;
	public StatisticsTimeSpan TrimesterSpan;
	private StatisticsTimeSpan CurrentTimeSpan;

	private void Awake() {
		StatisticsTimeSpan[] TimeSpans = this.GetComponentsInChildren<StatisticsTimeSpan>();
		for (int i = 0; i < TimeSpans.Length; ++i) {
			if (TimeSpans[i].gameObject.name == "Week") {
				WeekSpan = TimeSpans[i];
			}
			else if (TimeSpans[i].gameObject.name == "Month") {
				MonthSpan = TimeSpans[i];
			}
			else if (TimeSpans[i].gameObject.name == "Trimester") {
				TrimesterSpan = TimeSpans[i];
			}
		}
		WeekSpan.gameObject.SetActive(true);
		MonthSpan.gameObject.SetActive(true);
		TrimesterSpan.gameObject.SetActive(true);
		SetCurrentTimeSpan(WeekSpan);
	}
	
	private void OnEnable() {
		// Bars are cached while the sets are still active and before they are hidden, because
		// GetComponentsInChildren skips inactive objects by default and CheckBars looks them up
		// only on its first call.
		WeekSpan.CheckBars();
		WeekSpan.gameObject.SetActive(false);
		MonthSpan.CheckBars();
		MonthSpan.gameObject.SetActive(false);
		TrimesterSpan.CheckBars();
		TrimesterSpan.gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start () {
	}

	public void SetValues(Sample[] Values, bool ShouldTweenValues) {
		if (CurrentTimeSpan) {
			CurrentTimeSpan.SetValues(Values, ShouldTweenValues);
			// Labels are refreshed after the values because they read each bar's stored DateIndex.
			CurrentTimeSpan.UpdateDisplayedDates();
		}
	}

	/// <summary>
	/// Passing null hides all three sets but keeps the previous CurrentTimeSpan.
	/// </summary>
	public void SetCurrentTimeSpan(StatisticsTimeSpan NewTimeSpan) {
		if (WeekSpan) {
			WeekSpan.gameObject.SetActive(NewTimeSpan == WeekSpan);
		}
		if (MonthSpan) {
			MonthSpan.gameObject.SetActive(NewTimeSpan == MonthSpan);
		}
		if (TrimesterSpan) {
			TrimesterSpan.gameObject.SetActive(NewTimeSpan == TrimesterSpan);
		}
		if (NewTimeSpan) {
			CurrentTimeSpan = NewTimeSpan;
		}
	}
}
