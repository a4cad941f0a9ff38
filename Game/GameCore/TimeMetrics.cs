/*
 * Holds dates and time spans as plain integer fields so they can be saved and loaded through
 * ISaveable, to whole-second precision. DateRecord keeps a DateTime as six ints, and TimeRecord
 * keeps a TimeSpan as hours, minutes and seconds. Each class writes its fields and reads them back
 * in one fixed order.
 */
using UnityEngine;
using System;

namespace GameCore
{
	public sealed partial class DateRecord : ISaveable
	{
		public void Set(DateTime date)
		{
			day = date.Day;
			month = date.Month;
			year = date.Year;
			hour = date.Hour;
			minute = date.Minute;
			// Milliseconds are dropped, so a round trip loses any fraction of a second.
			second = date.Second;
		}

		public static DateTime ToDateTime(DateRecord record)
		{
			// A DateRecord from the parameterless constructor has year, month and day 0, which
			// DateTime rejects with ArgumentOutOfRangeException.
			return new DateTime(record.year, record.month, record.day, record.hour, record.minute, record.second);
		}

		public void ReadFrom(ConfigFileReader reader)
		{
			day = reader.ReadInt();
			month = reader.ReadInt();
			year = reader.ReadInt();
			hour = reader.ReadInt();
			minute = reader.ReadInt();
			second = reader.ReadInt();
		}

		public void WriteTo(TextFileWriter writer)
		{
			writer.Write(day);
			writer.Write(month);
			writer.Write(year);
			writer.Write(hour);
			writer.Write(minute);
			writer.Write(second);
		}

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
	
	public sealed class TimeRecord: ISaveable
	{
		public static TimeSpan ToTimeSpan(TimeRecord record)
		{
			return new TimeSpan(record.hours, record.minutes, record.seconds);
		}

		public void ReadFrom(ConfigFileReader reader)
		{
			hours = reader.ReadInt();
			minutes = reader.ReadInt();
			seconds = reader.ReadInt();
		}

		public void WriteTo(TextFileWriter writer)
		{
			writer.Write(hours);
			writer.Write(minutes);
			writer.Write(seconds);
		}

		int hours;
		int minutes;
		int seconds;
		
		public TimeRecord()
		{
		}
		
		public TimeRecord(TimeSpan time) {
			// Whole days fold into the hours field: 1 day 2 hours 30 minutes stores 26, 30, 0,
			// which ToTimeSpan turns back into the same span.
			hours = (int)time.TotalHours;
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
	
	
	/// <summary>
	/// Has no members beyond an empty constructor.
	/// </summary>
	sealed class TimeMetrics
	{
		public TimeMetrics()
		{
		}
	}
}
