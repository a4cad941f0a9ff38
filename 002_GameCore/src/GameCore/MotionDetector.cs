using System;

namespace GameCore
{
	public sealed class MotionDetector
	{
		internal void Resume() { throw new System.NotImplementedException(); }
		internal void Suspend() { throw new System.NotImplementedException(); }
		internal void Refresh() { throw new System.NotImplementedException(); }
		internal void Refresh(bool scoring) { throw new System.NotImplementedException(); }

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

		private string[] _actionNames;

		private float _horizontalValue;

		private float _verticalValue;

		private bool _isMovingHorizontally;

		private float _horizontalTime;

		private float _verticalTime;

		private bool _isMovingVertically;

		private MotionDetector.MotionType _currentMotion;

		private MotionTuning _tuning = new MotionTuning();

		private MotionThresholds _thresholds = new MotionThresholds();

		private float _leftHandHeight;

		private float _rightHandHeight;

		private float _bodyHorizontal;

		private float _bodyDepth;

		private float _lastMotionTime;

		public string[] ActionNames
		{
			get
			{
				return this._actionNames;
			}
		}

		public static event MotionDetector.MotionTypeHandler MotionTypeChanged;

		public MotionDetector()
		{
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
		}
	}
}
