using UnityEngine;

/// <summary>
/// The menu's body tracker (disclaimer page). While active it runs the skeleton and calibrates it
/// (resets the tracker to the player's current pose) on its next Update when a calibration is due:
/// activating makes one due while automatic calibration is on, ForceNextCalibration makes one due
/// in any case. Automatic calibration is on until DesactivateAutoCalibration() switches it off;
/// DesactivateAutoCalibration(true) switches it back on.
/// </summary>
public class MenuTracker : MonoBehaviour
{
	bool active;
	bool autoCalibration = true;
	bool calibrationDue;

	public void activate()
	{
		if (!MotionSkeleton.isActive() && MotionSkeleton.Start())
			MotionSkeleton.EnableHighPreview(true);
		active = true;
		if (autoCalibration)
			calibrationDue = true;
	}

	public void desactivate()
	{
		active = false;
		calibrationDue = false;
		if (MotionSkeleton.isActive())
		{
			MotionSkeleton.EnableHighPreview(false);
			MotionSkeleton.Stop();
		}
	}

	public void ForceNextCalibration()
	{
		calibrationDue = true;
	}

	public void DesactivateAutoCalibration(bool reactivate = false)
	{
		autoCalibration = reactivate;
	}

	void Update()
	{
		if (active && calibrationDue && MotionSkeleton.isActive())
		{
			MotionSkeleton.Reset();
			calibrationDue = false;
		}
	}
}
