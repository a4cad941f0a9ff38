using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
	/// <summary>
	/// The calibration gauge of the HUD: while shown, it checks every frame whether the player holds the
	/// calibration pose (both hands above the head). Its visuals are the children of its object.
	/// </summary>
	public class SkeletonScore : MonoBehaviour
	{
		/// <summary>Filled with the share of the last 2 seconds the pose was held.</summary>
		public UIFilledSprite Gauge;
		/// <summary>The same share in percent, shown on request.</summary>
		public UILabel ScoreLabel;

		const float KeptSec = 10f;

		struct PoseSample
		{
			internal float Time;
			internal bool Held;
		}

		readonly List<PoseSample> samples = new List<PoseSample>();
		bool shown;

		void Awake()
		{
			// The scene's gauge, also when the HUD loads after GameController.Init.
			Singleton<GameController>.Instance.skeletonScore = this;
		}

		void Update()
		{
			if (!shown)
				return;
			PoseSample sample;
			sample.Time = Time.time;
			sample.Held = MotionSkeleton.getLHandY() > MotionSkeleton.getHeadY() && MotionSkeleton.getRHandY() > MotionSkeleton.getHeadY();
			samples.Add(sample);
			samples.RemoveAll(s => s.Time < Time.time - KeptSec);
		}

		public void ShowScore()
		{
			Show(true);
		}

		public void HideScore()
		{
			Show(false);
		}

		/// <summary>Refreshes the gauge; the score in percent is shown only when `show`.</summary>
		public void DisplayScore(bool show)
		{
			float value = getNormalizedHitValue(-2, 0);
			if (Gauge != null)
				Gauge.fillAmount = value;
			if (ScoreLabel != null)
			{
				ScoreLabel.text = Mathf.RoundToInt(value * 100f) + "%";
				ScoreLabel.enabled = show;
			}
		}

		public void ResetSkeletonScore()
		{
			samples.Clear();
			if (Gauge != null)
				Gauge.fillAmount = 0f;
		}

		/// <summary>Share (0..1) of the frames from `from` to `to` seconds relative to now in which the pose was held; 0 without frames.</summary>
		public float getNormalizedHitValue(int from, int to)
		{
			int frames = 0;
			int held = 0;
			foreach (PoseSample sample in samples)
			{
				if (sample.Time >= Time.time + from && sample.Time <= Time.time + to)
				{
					frames++;
					if (sample.Held)
						held++;
				}
			}
			return frames == 0 ? 0f : held / (float)frames;
		}

		void Show(bool show)
		{
			shown = show;
			foreach (Transform child in transform)
				child.gameObject.SetActive(show);
		}
	}
}
