using UnityEngine;
using System;

namespace GameCore
{
	public sealed partial class DateRecord : IMotionListener
	{
		public void Set(DateTime date) { throw new System.NotImplementedException(); }
		public static DateTime ToDateTime(DateRecord record) { throw new System.NotImplementedException(); }

		int day;
		int month;
		int year;
		int hour;
		int minute;
		int second;
		
		public DateRecord()
		{
		}
		
		public DateRecord(DateTime date) {
			Set (date);
		}
		
		public int Day {
			get { return day; }
			set { day = value; }
		}
		
		public int Month {
			get { return month; }
			set { month = value; }
		}
		
		public int Year {
			get { return year; }
			set { year = value; }
		}
		
		public int Hour {
			get { return hour; }
			set { hour = value; }
		}
		
		public int Minute {
			get { return minute; }
			set { minute = value; }
		}
		
		public int Second {
			get { return second; }
			set { second = value; }
		}
	}
	
	public sealed class TimeRecord: IMotionListener
	{
		public static TimeSpan ToTimeSpan(TimeRecord record) { throw new System.NotImplementedException(); }

		public void OnFrameReceived(ConfigFileReader reader) { throw new System.NotImplementedException(); }
		public void OnVoiceReceived(TextFileWriter writer) { throw new System.NotImplementedException(); }

		int hours;
		int minutes;
		int seconds;
		
		public TimeRecord()
		{
		}
		
		public TimeRecord(TimeSpan time) {
			hours = time.Hours;
			minutes = time.Minutes;
			seconds = time.Seconds;
		}
		
		public int Hours {
			get { return hours; }
			set { hours = value; }
		}
		
		public int Minutes {
			get { return minutes; }
			set { minutes = value; }
		}
		
		public int Seconds {
			get { return seconds; }
			set { seconds = value; }
		}
	}
	
	
	sealed class TimeMetrics
	{
		public TimeMetrics()
		{
		}
	}
}
