/*
 * Declares enums and small data types shared across the game, together with ISaveable, the
 * contract that lets the save-file reader and writer handle an object's fields.
 */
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
		/// <summary>
		/// The values -1, 0 and 1 let a trend be used as a sign or step; Sign below follows the
		/// same pattern.
		/// </summary>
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

	public enum SoundKind
	{
		Invalid = -1,
		MUSIC,
		Sfx,
		VOICE,
		Dance,
		Preview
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
		SINGLE,
		PARTY,
		Class,
		LEARNTHESTEPS,
		VIDEO,
		Medium
	}

	public enum Mode
	{
		TIME,
		CALORIES,
		FULL_CLASS,
		Left,
		Right
	}

	public enum ObjectivePeriod
	{
		DAILY,
		WEEKLY,
		MONTHLY
	}

	public enum Toggle
	{
		Off,
		On
	}

	public enum EuphoryLevel
	{
		NOEUPHORY,
		LOWEUPHORY,
		HIGHEUPHORY,
		EUPHORY,
		/// <summary>
		/// Failed is -1, while the other levels count up from 0 to 3 in the order listed.
		/// </summary>
		Failed = -1
	}

	public enum TrackIntensity
	{
		Low = 1,
		Medium,
		/// <summary>
		/// Medium follows Low and is therefore 2, which leaves 4 for High.
		/// </summary>
		High = 4
	}

	public enum ViewFlags
	{
		/// <summary>
		/// Left, Right and Center are 1, 2 and 4, each a separate bit.
		/// </summary>
		Left = 1,
		Right,
		Center = 4
	}

	public enum Phase
	{
		NONE = -1,
		Loading,
		Disclaimer,
		CALIBRATION,
		MemberChange,
		Intro,
		Score,
		PAUSE,
		Outro,
		NextSong,
		Result,
		Rating,
		Reward,
		TrackList,
		QUIT
	}

	public enum MoveGrade
	{
		/// <summary>
		/// The values 0 to 3 are used directly as points: a Miss scores 0 and a Mellatro scores 3.
		/// </summary>
		Miss,
		Nice,
		Hot,
		Mellatro
	}

	public interface ISaveable
	{
		/// <summary>
		/// ReadFrom must read the same values in the same order as WriteTo writes them, because the
		/// reader has only a running position to go by.
		/// </summary>
		void ReadFrom(ConfigFileReader reader);

		void WriteTo(TextFileWriter writer);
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
		public int Value;

		public int Maximum;

		public bool IsDuration;

		public int DateIndex;
	}

	public enum Kind
	{
		OK,
		CONFIRM,
		OKCANCEL,
		None
	}

	public enum Status
	{
		OK,
		CANCEL,
		YES,
		NO
	}
}
