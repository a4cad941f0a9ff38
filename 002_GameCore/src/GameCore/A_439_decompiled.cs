using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace GameCore
{
	public enum ClickAction
	{
		OnClick,
		MouseDown,
		MouseUp,
		MouseEnter,
		MouseLeave,
		MouseMove,
		DragStart,
		DragEnd,
		Drop,
		Focus,
		OnDoubleClick,
		Blur,
		KeyDown,
		KeyUp
	}

	public enum Trend
	{
		Down = -1,
		Flat,
		Up
	}

	public enum Ordering
	{
		First,
		Second
	}

	public enum Sign
	{
		Negative = -1,
		Zero,
		Positive
	}

	public enum ChoiceKind
	{
		Invalid = -1,
		First,
		Second,
		Third,
		Fourth,
		Fifth
	}

	internal enum Stage
	{
		First,
		Second,
		Third,
		Fourth
	}

	public enum Tier
	{
		First,
		Second,
		Third,
		Fourth,
		Fifth
	}

	public enum Mode
	{
		First,
		Second,
		Third,
		Fourth
	}

	public enum Layout
	{
		First,
		Second,
		Third
	}

	public enum Toggle
	{
		Off,
		On
	}

	public enum Outcome
	{
		Idle,
		Running,
		Paused,
		Done,
		Failed = -1
	}

	public enum ShapeFlags
	{
		Low = 1,
		Mid,
		High = 4
	}

	public enum ViewFlags
	{
		Left = 1,
		Right,
		Center = 4
	}

	public enum Phase
	{
		Invalid = -1,
		Step0,
		Step1,
		Step2,
		Step3,
		Step4,
		Step5,
		Step6,
		Step7,
		Step8,
		Step9,
		Step10,
		Step11,
		Step12
	}

	public enum Source
	{
		First,
		Second,
		Third,
		Fourth
	}

	public interface IMotionListener
	{
		void OnFrameReceived(ConfigFileReader reader);

		void OnVoiceReceived(TextFileWriter writer);
	}

	public struct Profile
	{
		public string Title;

		public string Artist;

		public string Genre;

		public string Path;

		public bool IsLoaded;
	}

	public enum Option
	{
		First = 1,
		Second
	}

	public struct Sample
	{
		public int X;

		public int Y;

		public bool IsActive;

		public int Weight;
	}

	public enum Kind
	{
		First,
		Second,
		Third,
		Fourth
	}

	public enum Status
	{
		First,
		Second,
		Third,
		Fourth,
		Fifth
	}
}
