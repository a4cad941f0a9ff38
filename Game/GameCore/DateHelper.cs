/*
 * Calendar helpers: the start of a day, the week number, and the Monday that opens a week.
 */
using System;
using System.Globalization;

namespace GameCore
{
	static class DateHelper
	{
		internal static DateTime Round_to_Beginning_of_Day(DateTime date)
		{
			return date.Date;
		}

		internal static int GetWeekOfTheYear(DateTime date)
		{
			return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
		}

		/// <summary>Monday 00:00 of the week holding the date.</summary>
		internal static DateTime BeginningOfWeek(DateTime date)
		{
			// DayOfWeek counts Sunday as 0, so (0 + 6) % 7 steps a Sunday back 6 days and a Monday
			// back 0.
			return date.Date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
		}
	}
}
