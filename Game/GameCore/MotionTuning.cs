namespace GameCore
{
	/// <summary>The numbers of the motion detection. Positions are in image units (0..1, y up).</summary>
	sealed class MotionTuning
	{
		/// <summary>Weight of a new camera value in the smoothed one (1 = no smoothing).</summary>
		internal float Smoothing = 0.5f;
		/// <summary>Smoothed body width above which the player stands too close to the camera.</summary>
		internal float TooCloseWidth = 0.5f;
		/// <summary>Track seconds of scoring samples kept for the grading.</summary>
		internal float HistorySec = 5f;
		/// <summary>Frames a move is measured over when its key gives no EvalDuration.</summary>
		internal int MoveFrames = 10;
		/// <summary>Movement (sum of position changes) that makes a Nice and a Mellatro; Hot is halfway.</summary>
		internal float MoveNice = 0.05f;
		internal float MoveMellatro = 0.15f;
		/// <summary>Strict moves count this share of the movement, so they need more of it.</summary>
		internal float StrictScale = 0.5f;
		/// <summary>A hand is strictly up this much above the head, strictly down this much below "down".</summary>
		internal float StrictMargin = 0.1f;
		/// <summary>A hand is down this much below the head.</summary>
		internal float DownDrop = 0.25f;
		/// <summary>The body is centred within this distance of the image centre, left or right beyond SideOffset.</summary>
		internal float CenterTolerance = 0.1f;
		internal float SideOffset = 0.15f;
	}
}
