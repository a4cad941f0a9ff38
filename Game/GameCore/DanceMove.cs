/*
 * Defines a periodic activity objective: a period length with its start and deadline, plus a
 * target and a progress. The subclass sets their units: kilocalories for AmountDanceMove, minutes
 * for DurationDanceMove. Refresh recomputes progress from a profile's daily history, first moving
 * to the current period once the deadline passes, and IsCompleted feeds it the current user's
 * history. ReadFrom and WriteTo share one field order so a saved objective reads back unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
	public abstract partial class DanceMove : ISaveable
	{
		/// <summary>The current day, week (from Monday) or month; the deadline is the start of the next one.</summary>
		void UpdateDates()
		{
			DateTime today = DateTime.Today;
			switch (Length)
			{
				case ObjectivePeriod.DAILY:
					StartDate = today;
					Deadline = today.AddDays(1);
					break;
				case ObjectivePeriod.WEEKLY:
					StartDate = DateHelper.BeginningOfWeek(today);
					Deadline = StartDate.AddDays(7);
					break;
				// Any period other than daily or weekly is treated as monthly, running from the
				// 1st of this month to the 1st of the next.
				default:
					StartDate = new DateTime(today.Year, today.Month, 1);
					Deadline = StartDate.AddMonths(1);
					break;
			}
		}

		public float Completion()
		{
			// For example a target of 30 with progress 45 gives 1.5, which is clamped to 1.
			return Mathf.Clamp01(Progress / Target);
		}

		public float Remaining()
		{
			// Progress past the target gives 0 rather than a negative amount; target 30 with
			// progress 12 leaves 18.
			return Mathf.Max(0f, Target - Progress);
		}

		/// <summary>Progress from the current user's activity in the period, then whether it meets the target.</summary>
		public bool IsCompleted()
		{
			ChoreographyData user = Singleton<PlaylistProvider>.Instance.GetCurrentUser();
			if (user != null)
				Refresh(user.History);
			else
				IsReached = Progress >= Target;
			return IsReached;
		}

		/// <summary>Moves to the current period once the deadline has passed, and sums the days within it: minutes danced or calories.</summary>
		internal void Refresh(List<ActivityStats> history)
		{
			// UpdateDates jumps straight to the period containing today, so periods missed
			// entirely are skipped rather than stepped through.
			if (DateTime.Now >= Deadline)
				UpdateDates();
			float sum = 0f;
			foreach (ActivityStats day in history)
			{
				// The period is half-open: a day dated exactly at the deadline belongs to the next
				// period.
				if (day.Date >= StartDate && day.Date < Deadline)
					sum += (Kind == Mode.TIME) ? (float)day.Duration.TotalMinutes : day.Calories;
			}
			// Progress is replaced by the sum rather than added to, so calling Refresh repeatedly
			// gives the same result.
			Progress = sum;
			IsReached = Progress >= Target;
		}

		/// <summary>The subclass is not written: the owner writes Kind before the objective.</summary>
		public void ReadFrom(ConfigFileReader reader)
		{
			DateRecord date = new DateRecord();
			Length = (ObjectivePeriod)reader.ReadInt();
			// One DateRecord serves both dates; each is converted before the next read overwrites
			// it.
			reader.Read(date);
			StartDate = DateRecord.ToDateTime(date);
			reader.Read(date);
			Deadline = DateRecord.ToDateTime(date);
			reached = reader.ReadBool();
			Target = reader.ReadFloat();
			Progress = reader.ReadFloat();
		}

		public void WriteTo(TextFileWriter writer)
		{
			// Must stay in the same order as ReadFrom: period, start, deadline, reached flag,
			// target, progress.
			writer.Write((int)Length);
			writer.Write(new DateRecord(StartDate));
			writer.Write(new DateRecord(Deadline));
			writer.Write(reached);
			writer.Write(Target);
			writer.Write(Progress);
		}

		bool reached;
		ObjectivePeriod length;
		DateTime startDate;
		DateTime deadline;

		public abstract Mode Kind
		{
			get;
		}

		public abstract float Progress
		{
			get;
			set;
		}

		public abstract float Target
		{
			get;
			set;
		}

		protected DanceMove()
		{
		}

		protected DanceMove(ObjectivePeriod moveLength)
		{
			Length = moveLength;
			// Places a new objective in the period containing today.
			UpdateDates();
		}

		public ObjectivePeriod Length
		{
			get { return length; }
			set { length = value; }
		}

		public DateTime StartDate
		{
			get { return startDate; }
			set { startDate = value; }
		}

		public DateTime Deadline
		{
			get { return deadline; }
			set { deadline = value; }
		}

		public bool IsReached
		{
			get { return reached; }
			private set { reached = value; }
		}
	}

	public sealed class AmountDanceMove : DanceMove
	{
		float target;
		float progress;

		public AmountDanceMove()
		{
		}

		public AmountDanceMove(float amount, ObjectivePeriod moveLength) : base(moveLength)
		{
			Target = amount;
		}

		public override Mode Kind
		{
			get { return Mode.CALORIES; }
		}

		public override float Progress
		{
			get { return progress; }
			set { progress = value; }
		}

		public override float Target
		{
			get { return target; }
			set { target = value; }
		}
	}

	public sealed class DurationDanceMove : DanceMove
	{
		/// <summary>
		/// Stored as TimeSpans but read and written in minutes: setting 12.5 stores 12 minutes 30
		/// seconds and reads back 12.5.
		/// </summary>
		TimeSpan target;
		TimeSpan progress;

		public DurationDanceMove()
		{
		}

		public DurationDanceMove(float minutes, ObjectivePeriod moveLength) : base(moveLength)
		{
			Target = minutes;
		}

		public override float Progress
		{
			get { return (float)progress.TotalMinutes; }
			set { progress = TimeSpan.FromMinutes(value); }
		}

		public override float Target
		{
			get { return (float)target.TotalMinutes; }
			set { target = TimeSpan.FromMinutes(value); }
		}

		public override Mode Kind
		{
			get { return Mode.TIME; }
		}
	}
}
