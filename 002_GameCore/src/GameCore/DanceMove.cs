using System;

namespace GameCore
{
	public abstract partial class DanceMove : IMotionListener
	{
		void UpdateDates() { throw new System.NotImplementedException(); }
		public float Completion() { throw new System.NotImplementedException(); }
		public float Remaining() { throw new System.NotImplementedException(); }
		public bool IsCompleted() { throw new System.NotImplementedException(); }

		bool reached;
		Layout length;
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

		protected DanceMove(Layout moveLength)
		{
			Length = moveLength;
			UpdateDates();
		}

		public Layout Length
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
			private set { }
		}
	}

	public sealed class AmountDanceMove : DanceMove
	{
		float target;
		float progress;

		public AmountDanceMove()
		{
		}

		public AmountDanceMove(float amount, Layout moveLength) : base(moveLength)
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
		TimeSpan target;
		TimeSpan progress;

		public DurationDanceMove()
		{
		}

		public DurationDanceMove(float minutes, Layout moveLength) : base(moveLength)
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
