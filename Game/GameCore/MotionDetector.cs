/*
 * Turns per-frame camera positions of the player into motion grades. While resumed, Refresh reads
 * seven skeleton values and smooths each through its own MotionFilter. It raises MotionTypeChanged
 * when the body width crosses the too-close limit and, when scoring, records the smoothed position
 * against the track's audio time. Grades walks the recorded window and grades each sample for an
 * EMotionAction: moves against a sample a span earlier, activity by summed changes, poses by
 * positions relative to head and body. Resume must come before Refresh does anything; Suspend
 * stops sampling but keeps the recorded samples.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
	public sealed class MotionDetector
	{

		/// <summary>
		/// This class itself only ever sets None and FeetTooClose.
		/// </summary>
		public enum MotionType
		{
			None = 0,
			Left = 1,
			Right = 2,
			Up = 3,
			Down = 4,
			Forward = 5,
			Backward = 6,
			Both = 7,
			FeetTooClose = 8
		}

		public delegate void MotionTypeHandler(MotionDetector.MotionType type);

		/// <summary>
		/// Display names looked up by EMotionAction value; the constructor fills indices 0 to 54.
		/// </summary>
		private string[] _actionNames;

		private float _horizontalValue;

		private float _verticalValue;

		private bool _isMovingHorizontally;

		private float _horizontalTime;

		private float _verticalTime;

		private bool _isMovingVertically;

		private MotionDetector.MotionType _currentMotion;

		/// <summary>
		/// Source of every tuned value used here: smoothing, thresholds, history length, move span
		/// and pose margins.
		/// </summary>
		private MotionTuning _tuning = new MotionTuning();

		/// <summary>
		/// Grades moves at scale 1; _strictThresholds uses the same limits but multiplies the
		/// amount by StrictScale first.
		/// </summary>
		private MotionThresholds _thresholds;

		private MotionThresholds _strictThresholds;

		// The smoothed camera values of a sample, by index.
		private const int BodyX = 0, HeadY = 1, LHandX = 2, LHandY = 3, RHandX = 4, RHandY = 5, Width = 6, Coordinates = 7;

		private struct Sample
		{
			internal float Time;
			/// <summary>
			/// Smoothed values indexed by the BodyX to Width constants.
			/// </summary>
			internal float[] Position;
		}

		/// <summary>
		/// One filter per coordinate, so each value is smoothed independently of the others.
		/// </summary>
		private MotionFilter[] _filters = new MotionFilter[Coordinates];

		// Scoring samples of the last HistorySec track seconds, oldest first.
		private List<Sample> _samples = new List<Sample>();

		/// <summary>
		/// Refresh does nothing until Resume sets this.
		/// </summary>
		private bool _resumed;

		private float _leftHandHeight;

		private float _rightHandHeight;

		private float _bodyHorizontal;

		/// <summary>
		/// Last smoothed body width, compared against TooCloseWidth.
		/// </summary>
		private float _bodyDepth;

		private float _lastMotionTime;

		public string[] ActionNames
		{
			get
			{
				return this._actionNames;
			}
		}

		/// <summary>
		/// Static, so every detector instance shares the same subscribers; raised only when the
		/// motion actually changes.
		/// </summary>
		public static event MotionDetector.MotionTypeHandler MotionTypeChanged;

		public MotionDetector()
		{
			// Sized by the EMotionAction member count so a name can be looked up by action value.
			this._actionNames = new string[Enum.GetValues(typeof(EMotionAction)).Length];
			this._actionNames[0] = "none";
			this._actionNames[1] = "Body-Left";
			this._actionNames[2] = "Body-Right";
			this._actionNames[3] = "Hand-Left";
			this._actionNames[4] = "Hand-Right";
			this._actionNames[5] = "HandL-Up";
			this._actionNames[6] = "HandL-Down";
			this._actionNames[7] = "HandR-Up";
			this._actionNames[8] = "HandR-Down";
			this._actionNames[9] = "Body-Center";
			this._actionNames[10] = "HandL-isUp";
			this._actionNames[11] = "HandR-isUp";
			this._actionNames[12] = "HandL-isLeft";
			this._actionNames[13] = "HandR-isRight";
			this._actionNames[14] = "Hands-Up";
			this._actionNames[15] = "Hands-Down";
			this._actionNames[16] = "HandL-isStrictUp";
			this._actionNames[17] = "HandR-isStrictUp";
			this._actionNames[18] = "Hands-areUp";
			this._actionNames[19] = "Hands-areStrictUp";
			this._actionNames[20] = "HandL-isDown";
			this._actionNames[21] = "HandR-isDown";
			this._actionNames[22] = "Hands-areDown";
			this._actionNames[23] = "HandL-isStrictDown";
			this._actionNames[24] = "HandR-isStrictDown";
			this._actionNames[25] = "Hands-areStrictDown";
			this._actionNames[26] = "Hands-areLeftRight";
			this._actionNames[27] = "Crouch";
			this._actionNames[28] = "Forward";
			this._actionNames[29] = "Backward";
			this._actionNames[30] = "Body-isLeft";
			this._actionNames[31] = "Body-isRight";
			this._actionNames[32] = "Body-movesLeft";
			this._actionNames[33] = "Body-movesRight";
			this._actionNames[34] = "Body-movesAny";
			this._actionNames[35] = "Hands-areStrictUpDown";
			this._actionNames[36] = "Hands-areAnyWhere";
			this._actionNames[37] = "AnyHand-LeftRight";
			this._actionNames[38] = "AnyHand-isStrictUp";
			this._actionNames[39] = "AnyHand-isStrictDown";
			this._actionNames[40] = "AnyHand-isUp";
			this._actionNames[41] = "AnyHand-isDown";
			this._actionNames[42] = "AnyHand-isStrictUpDown";
			this._actionNames[43] = "AnyHand-isAnyWhere";
			this._actionNames[44] = "AnyBody-StrictMoves";
			this._actionNames[45] = "AnyBody-Moves-AnyHandIsUp";
			this._actionNames[46] = "AnyBody-Moves-AnyHandIsStrictUp";
			this._actionNames[47] = "AnyBody-Moves-AnyHandIsStrictUpOrUp";
			this._actionNames[48] = "AnyBody-StrictMoves-AnyHandIsUp";
			this._actionNames[49] = "AnyBody-StrictMoves-AnyHandIsStrictUp";
			this._actionNames[50] = "AnyBody-StrictMoves-AnyHandIsStrictUpOrUp";
			this._actionNames[51] = "AnyNoise";
			this._actionNames[52] = "AnyHandMoves-UpDown";
			this._actionNames[53] = "AnyHandMoves-LeftRight";
			this._actionNames[54] = "AnyHandMoves-UpDownLeftRight";
			// Both threshold sets share the Nice and Mellatro limits; only the scale applied to
			// the amount differs.
			this._thresholds = new MotionThresholds(this._tuning.MoveNice, this._tuning.MoveMellatro, 1f);
			this._strictThresholds = new MotionThresholds(this._tuning.MoveNice, this._tuning.MoveMellatro, this._tuning.StrictScale);
			for (int i = 0; i < Coordinates; i++)
				this._filters[i] = new MotionFilter(this._tuning.Smoothing);
		}

		internal void Resume()
		{
			// Clearing each filter's start flag makes the first sample after resuming be taken as
			// is rather than blended with values from before the pause. The motion is reset
			// without raising the event, so a later FeetTooClose is reported again.
			this._resumed = true;
			foreach (MotionFilter filter in this._filters)
				filter.Reset();
			this._currentMotion = MotionType.None;
		}

		internal void Suspend()
		{
			this._resumed = false;
		}

		internal void Refresh()
		{
			this.Refresh(false);
		}

		/// <summary>Samples the camera once while resumed. A scoring sample is kept, at the track's time, for the grading.</summary>
		internal void Refresh(bool scoring)
		{
			if (!this._resumed)
				return;

			// The order of these reads must match the BodyX to Width index constants.
			float[] raw = { MotionSkeleton.getBodyX(), MotionSkeleton.getHeadY(), MotionSkeleton.getLHandX(), MotionSkeleton.getLHandY(), MotionSkeleton.getRHandX(), MotionSkeleton.getRHandY(), MotionSkeleton.getWidth() };
			float[] position = new float[Coordinates];
			for (int i = 0; i < Coordinates; i++)
				position[i] = this._filters[i].Filter(raw[i]);

			// A wide body in the image means the player stands too close.
			this._bodyDepth = position[Width];
			// SetMotion raises the event only on a change, so a player who stays too close
			// triggers it once, not every frame.
			this.SetMotion(this._bodyDepth > this._tuning.TooCloseWidth ? MotionType.FeetTooClose : MotionType.None);

			if (scoring)
				this.Record(position);
		}

		private void SetMotion(MotionType type)
		{
			if (type == this._currentMotion)
				return;
			this._currentMotion = type;
			if (MotionDetector.MotionTypeChanged != null)
				MotionDetector.MotionTypeChanged(type);
		}

		/// <summary>
		/// Appends a sample at the track's playback time, then drops those older than HistorySec
		/// before it; e.g. with a HistorySec of 4 and time 10.5, samples before 6.5 are removed.
		/// </summary>
		private void Record(float[] position)
		{
			Track track = Singleton<GameController>.Instance.GetTrack();
			// Without a track there is no time base, so nothing is recorded.
			if (track == null)
				return;

			float time = track.GetComponent<AudioSource>().time;
			// The track went back (restart, loop): the older samples are of another pass.
			if (this._samples.Count > 0 && time < this._samples[this._samples.Count - 1].Time)
				this._samples.Clear();

			Sample sample;
			sample.Time = time;
			sample.Position = position;
			this._samples.Add(sample);

			int old = 0;
			// The loop stops at the newest sample at the latest, since its time is not below time
			// minus a non-negative HistorySec.
			while (this._samples[old].Time < time - this._tuning.HistorySec)
				old++;
			this._samples.RemoveRange(0, old);
		}

		/// <summary>
		/// The grade the motion reaches for the action (an EMotionAction) at each scoring sample taken from
		/// `from` to `to` (track seconds), with the sample's time. Moves are measured over the `frames`
		/// samples before (MotionTuning.MoveFrames when 0) and graded by amount (MotionThresholds).
		/// A pose held at the sample is a Mellatro, else a Miss.
		/// </summary>
		internal IEnumerable<KeyValuePair<float, MoveGrade>> Grades(int action, int frames, float from, float to)
		{
			// A frames value of zero or less falls back to the tuned span.
			int span = frames > 0 ? frames : this._tuning.MoveFrames;
			for (int i = 0; i < this._samples.Count; i++)
			{
				// Both bounds are inclusive and samples come oldest first; the enumeration is
				// lazy, so it sees the sample list as it is when iterated.
				if (this._samples[i].Time >= from && this._samples[i].Time <= to)
					yield return new KeyValuePair<float, MoveGrade>(this._samples[i].Time, this.Grade((EMotionAction)action, i, span));
			}
		}

		// Image directions: left is towards x = 0, up towards y = 1; "forward" is towards the camera (a wider body).
		private MoveGrade Grade(EMotionAction action, int index, int span)
		{
			float[] now = this._samples[index].Position;
			// Near the start of the list the baseline clamps to the oldest sample, so a move there
			// is measured over fewer samples; at index 0 the sample is compared with itself and
			// the amount is 0.
			float[] before = this._samples[Math.Max(0, index - span)].Position;

			switch (action)
			{
			case EMotionAction.BODY_LEFT:
			case EMotionAction.BODY_MOVES_LEFT:
				// Left is a decreasing x, so the amount is before minus now; e.g. x going from 0.6
				// to 0.5 gives 0.1, and a move right gives a negative amount.
				return this.Move(before[BodyX] - now[BodyX]);
			case EMotionAction.BODY_RIGHT:
			case EMotionAction.BODY_MOVES_RIGHT:
				return this.Move(now[BodyX] - before[BodyX]);
			case EMotionAction.HAND_LEFT:
				// Either hand moving left is enough: the larger of the two displacements is
				// graded.
				return this.Move(Math.Max(before[LHandX] - now[LHandX], before[RHandX] - now[RHandX]));
			case EMotionAction.HAND_RIGHT:
				return this.Move(Math.Max(now[LHandX] - before[LHandX], now[RHandX] - before[RHandX]));
			case EMotionAction.HANDL_UP:
				return this.Move(now[LHandY] - before[LHandY]);
			case EMotionAction.HANDL_DOWN:
				return this.Move(before[LHandY] - now[LHandY]);
			case EMotionAction.HANDR_UP:
				return this.Move(now[RHandY] - before[RHandY]);
			case EMotionAction.HANDR_DOWN:
				return this.Move(before[RHandY] - now[RHandY]);
			case EMotionAction.HANDS_UP:
				// Both hands must rise: the smaller rise is graded, so one lagging hand caps the
				// grade.
				return this.Move(Math.Min(now[LHandY] - before[LHandY], now[RHandY] - before[RHandY]));
			case EMotionAction.HANDS_DOWN:
				return this.Move(Math.Min(before[LHandY] - now[LHandY], before[RHandY] - now[RHandY]));
			case EMotionAction.CROUCH:
				// A crouch lowers the head, which is a drop in y.
				return this.Move(before[HeadY] - now[HeadY]);
			case EMotionAction.FORWARD:
				// Forward shows as a growing body width in the image.
				return this.Move(now[Width] - before[Width]);
			case EMotionAction.BACKWARD:
				return this.Move(before[Width] - now[Width]);
			case EMotionAction.BODY_MOVES_ANY:
				// Direction-free: total travel of the body x over the span, so swaying back and
				// forth counts too.
				return this.Move(this.Activity(index, span, BodyX));
			case EMotionAction.ANYBODY_STRICT_MOVES:
				// Same travel as BODY_MOVES_ANY, but scaled by StrictScale before grading.
				return this._strictThresholds.Grade(this.Activity(index, span, BodyX));
			case EMotionAction.ANYBODY_MOVES_ANYHAND_IS_UP:
			case EMotionAction.ANYBODY_MOVES_ANYHAND_IS_STRICT_UP_OR_UP:
				// Body activity counts only while a hand is above the head; otherwise the amount
				// is 0, which grades Miss unless the Nice threshold is 0 or less.
				return this.Move(this.IsUp(now, LHandY) || this.IsUp(now, RHandY) ? this.Activity(index, span, BodyX) : 0f);
			case EMotionAction.ANYBODY_MOVES_ANYHAND_IS_STRICT_UP:
				return this.Move(this.IsStrictUp(now, LHandY) || this.IsStrictUp(now, RHandY) ? this.Activity(index, span, BodyX) : 0f);
			case EMotionAction.ANYBODY_STRICT_MOVES_ANYHAND_IS_UP:
			case EMotionAction.ANYBODY_STRICT_MOVES_ANYHAND_IS_STRICT_UP_OR_UP:
				return this._strictThresholds.Grade(this.IsUp(now, LHandY) || this.IsUp(now, RHandY) ? this.Activity(index, span, BodyX) : 0f);
			case EMotionAction.ANYBODY_STRICT_MOVES_ANYHAND_IS_STRICT_UP:
				return this._strictThresholds.Grade(this.IsStrictUp(now, LHandY) || this.IsStrictUp(now, RHandY) ? this.Activity(index, span, BodyX) : 0f);
			case EMotionAction.ANYNOISE:
				// Sums the activity of six coordinates, leaving the width out.
				return this.Move(this.Activity(index, span, BodyX) + this.Activity(index, span, HeadY) + this.Activity(index, span, LHandX) + this.Activity(index, span, LHandY) + this.Activity(index, span, RHandX) + this.Activity(index, span, RHandY));
			case EMotionAction.ANY_HANDMOVES_UP_DOWN:
				return this.Move(Math.Max(this.Activity(index, span, LHandY), this.Activity(index, span, RHandY)));
			case EMotionAction.ANY_HANDMOVES_LEFT_RIGHT:
				return this.Move(Math.Max(this.Activity(index, span, LHandX), this.Activity(index, span, RHandX)));
			case EMotionAction.ANY_HANDMOVES_UP_DOWN_LEFT_RIGHT:
				// Per hand the x and y activity are added, then the busier hand is graded.
				return this.Move(Math.Max(this.Activity(index, span, LHandX) + this.Activity(index, span, LHandY), this.Activity(index, span, RHandX) + this.Activity(index, span, RHandY)));

			case EMotionAction.BODY_CENTER:
				// Poses ignore the span and test only the current sample; e.g. with a
				// CenterTolerance of 0.1, a body x from 0.4 to 0.6 counts as centered.
				return Pose(Math.Abs(now[BodyX] - 0.5f) <= this._tuning.CenterTolerance);
			case EMotionAction.BODY_IS_LEFT:
				// x = 0.5 is the image middle; SideOffset leaves a zone on each side of it that is
				// neither left nor right.
				return Pose(now[BodyX] < 0.5f - this._tuning.SideOffset);
			case EMotionAction.BODY_IS_RIGHT:
				return Pose(now[BodyX] > 0.5f + this._tuning.SideOffset);
			case EMotionAction.HANDL_IS_UP:
				return Pose(this.IsUp(now, LHandY));
			case EMotionAction.HANDR_IS_UP:
				return Pose(this.IsUp(now, RHandY));
			case EMotionAction.HANDS_ARE_UP:
				return Pose(this.IsUp(now, LHandY) && this.IsUp(now, RHandY));
			case EMotionAction.ANYHAND_IS_UP:
				return Pose(this.IsUp(now, LHandY) || this.IsUp(now, RHandY));
			case EMotionAction.HANDL_IS_STRICT_UP:
				return Pose(this.IsStrictUp(now, LHandY));
			case EMotionAction.HANDR_IS_STRICT_UP:
				return Pose(this.IsStrictUp(now, RHandY));
			case EMotionAction.HANDS_ARE_STRICT_UP:
				return Pose(this.IsStrictUp(now, LHandY) && this.IsStrictUp(now, RHandY));
			case EMotionAction.ANYHAND_IS_STRICT_UP:
				return Pose(this.IsStrictUp(now, LHandY) || this.IsStrictUp(now, RHandY));
			case EMotionAction.HANDL_IS_DOWN:
				return Pose(this.IsDown(now, LHandY));
			case EMotionAction.HANDR_IS_DOWN:
				return Pose(this.IsDown(now, RHandY));
			case EMotionAction.HANDS_ARE_DOWN:
				return Pose(this.IsDown(now, LHandY) && this.IsDown(now, RHandY));
			case EMotionAction.ANYHAND_IS_DOWN:
				return Pose(this.IsDown(now, LHandY) || this.IsDown(now, RHandY));
			case EMotionAction.HANDL_IS_STRICT_DOWN:
				return Pose(this.IsStrictDown(now, LHandY));
			case EMotionAction.HANDR_IS_STRICT_DOWN:
				return Pose(this.IsStrictDown(now, RHandY));
			case EMotionAction.HANDS_ARE_STRICT_DOWN:
				return Pose(this.IsStrictDown(now, LHandY) && this.IsStrictDown(now, RHandY));
			case EMotionAction.ANYHAND_IS_STRICT_DOWN:
				return Pose(this.IsStrictDown(now, LHandY) || this.IsStrictDown(now, RHandY));
			case EMotionAction.HANDS_ARE_STRICT_UP_DOWN:
				// Each hand must be strictly up or strictly down, and the two hands may differ.
				return Pose((this.IsStrictUp(now, LHandY) || this.IsStrictDown(now, LHandY)) && (this.IsStrictUp(now, RHandY) || this.IsStrictDown(now, RHandY)));
			case EMotionAction.ANYHAND_IS_STRICT_UP_DOWN:
				return Pose(this.IsStrictUp(now, LHandY) || this.IsStrictDown(now, LHandY) || this.IsStrictUp(now, RHandY) || this.IsStrictDown(now, RHandY));
			case EMotionAction.HANDL_IS_LEFT:
				return Pose(IsLeftOut(now));
			case EMotionAction.HANDR_IS_RIGHT:
				return Pose(IsRightOut(now));
			case EMotionAction.HANDS_ARE_LEFT_RIGHT:
				return Pose(IsLeftOut(now) && IsRightOut(now));
			case EMotionAction.ANYHAND_LEFT_RIGHT:
				return Pose(IsLeftOut(now) || IsRightOut(now));
			default:
				// NONE, HANDS_ARE_ANY_WHERE, ANYHAND_IS_ANY_WHERE: nothing is asked.
				return MoveGrade.Mellatro;
			}
		}

		private MoveGrade Move(float amount)
		{
			return this._thresholds.Grade(amount);
		}

		/// <summary>
		/// A pose has only two outcomes, never Nice or Hot.
		/// </summary>
		private static MoveGrade Pose(bool held)
		{
			return held ? MoveGrade.Mellatro : MoveGrade.Miss;
		}

		// Sum of the changes of one value over the `span` samples up to `index`.
		private float Activity(int index, int span, int coordinate)
		{
			float sum = 0f;
			for (int i = Math.Max(1, index - span + 1); i <= index; i++)
				sum += Math.Abs(this._samples[i].Position[coordinate] - this._samples[i - 1].Position[coordinate]);
			return sum;
		}

		private bool IsUp(float[] p, int hand)
		{
			// Up means above the head in image y, where a larger y is higher.
			return p[hand] > p[HeadY];
		}

		private bool IsStrictUp(float[] p, int hand)
		{
			return p[hand] > p[HeadY] + this._tuning.StrictMargin;
		}

		private bool IsDown(float[] p, int hand)
		{
			// Down needs the hand DownDrop below the head, so a hand between head level and that
			// drop is neither up nor down.
			return p[hand] < p[HeadY] - this._tuning.DownDrop;
		}

		private bool IsStrictDown(float[] p, int hand)
		{
			// Strict down adds StrictMargin beyond the plain down limit.
			return p[hand] < p[HeadY] - this._tuning.DownDrop - this._tuning.StrictMargin;
		}

		private static bool IsLeftOut(float[] p)
		{
			// Left out means the hand is past the body's left edge, taken as body x minus half the
			// body width.
			return p[LHandX] < p[BodyX] - p[Width] / 2f;
		}

		private static bool IsRightOut(float[] p)
		{
			return p[RHandX] > p[BodyX] + p[Width] / 2f;
		}
	}
}
