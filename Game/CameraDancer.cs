/*
 * Places the camera each frame around the dancer's "Hips" transform, choosing the placement from
 * the euphoria level. Follow keeps a fixed framing in front of the target. Orbit frames the target
 * from a randomized distance and sideways offset that are re-rolled on every triggered action.
 * Suspended freezes the camera where it is. Euphoria changes and action events both arrive through
 * static events, which are subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;
using GameCore;

public class CameraDancer : MonoBehaviour
{
	public Transform target;
	public float height = 0.5f;
	public float lookatOffset = 0.5f;
	public float distance = 1f;
	public float rotationDamping = 2f;
	public float heightDamping = 1f;
	public float distanceDamping = 1f;

	public float height2 = 0.1f;
	public float lookatOffset2 = 0.3f;
	public float distanceMin2 = 1.2f;
	public float distanceMax2 = 2.3f;
	public float OffsetRange2 = 1f;
	public float rotationDamping2 = 0.9f;
	public float heightDamping2 = 0.05f;
	public float distanceDamping2 = 0.75f;

	/// <summary>
	/// Smoothed copy of the target position. Vector3.zero means "not set yet", so the first compute
	/// snaps it to the target.
	/// </summary>
	private Vector3 lastTargetPosition = Vector3.zero;
	private enum CameraState
	{
		Follow,
		Orbit,
		Suspended
	}
	private CameraState cameraStateType;
    /// <summary>
    /// Orbit distance, drawn between distanceMin2 and distanceMax2.
    /// </summary>
    float distanceNew ;
    /// <summary>
    /// Sideways orbit offset being aimed at, and the smoothed value that approaches it.
    /// </summary>
    float OffsetRangeTarget;
    float OffsetRangeNew;

	public bool isActive = true;

	// Use this for initialization
	void Start()
	{
		distanceNew = Random.Range(distanceMin2, distanceMax2);
        cameraStateType = CameraState.Follow;

		EuphoriaTracker.OnLevelChanged += OnEuphoryChange;
        TrackEventKey.ActionTriggered += OnActionScore;
	}

	void OnDestroy()
	{
		EuphoriaTracker.OnLevelChanged -= OnEuphoryChange;
        TrackEventKey.ActionTriggered -= OnActionScore;
	}

	void OnEuphoryChange(EuphoryLevel pEuphory, bool pIsUp)
	{
		bool wasEuphory = false;
		// Leaving Suspended for a lower level makes the new mode snap to its framing at once
		// instead of easing in from the frozen spot.
		if (cameraStateType == CameraState.Suspended
			&& pEuphory != EuphoryLevel.EUPHORY)
		{
			wasEuphory = true;
		}
		switch (pEuphory)
		{
			case EuphoryLevel.NOEUPHORY:
			case EuphoryLevel.LOWEUPHORY:
				cameraStateType = CameraState.Follow;
				if (wasEuphory)
				{
					ComputePosition (false);
				}
				break;
			case EuphoryLevel.HIGHEUPHORY:
				cameraStateType = CameraState.Orbit;
				if (wasEuphory)
				{
					ComputePosition2 (false);
				}
				break;
			case EuphoryLevel.EUPHORY:
				// LateUpdate handles neither Follow nor Orbit here, so the camera simply stays
				// where it was.
				cameraStateType = CameraState.Suspended;
				break;
		}
	}

	// Update is called once per frame
	void LateUpdate()
	{
        // On the frame the dancer is first found, placement skips damping so the camera does not
        // drift in from its start pose.
        bool doLerp = true;
		if (null == target)
		{
            GameObject dancer = GameObject.FindGameObjectWithTag("Dancer");
			if (dancer != null)
			{
				target = dancer.transform.Find("Hips");
                doLerp = false;
			}
		}
		if (null != target && isActive)
		{
			if (cameraStateType == CameraState.Follow)
			{
                ComputePosition (doLerp);
			}
			else if (cameraStateType == CameraState.Orbit)
			{
                ComputePosition2(doLerp);
			}
		}
	}

    private void ComputePosition(bool damping)
    {
        if (lastTargetPosition == Vector3.zero)
        {
            lastTargetPosition = target.position;
        }

        // Every lerp uses damping times deltaTime. With distanceDamping 1 at 60 fps, it closes
        // about 1/60 of the remaining gap per frame.
        lastTargetPosition = (damping) ? Vector3.Lerp(this.lastTargetPosition, target.position, distanceDamping * Time.deltaTime) : target.position;
        Vector3 lookatPoint = lastTargetPosition;
        lookatPoint.y += lookatOffset;

        float wantedHeight = lookatPoint.y + height;
        float currentHeight = this.transform.position.y;

        float finalHeight = (damping) ? Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime) : wantedHeight;

        // The offset is along world +Z, not the dancer's facing, so the framing ignores how the
        // dancer turns.
        Vector3 finalPosition = lookatPoint + Vector3.forward * distance;
        finalPosition.y = finalHeight;

        this.transform.position = (damping) ? Vector3.Lerp(this.transform.position, finalPosition, distanceDamping * Time.deltaTime) : finalPosition;

        // The rotation is computed after the move, so it aims from the camera's new position.
        Quaternion rotation = Quaternion.LookRotation(lookatPoint - this.transform.position);
        this.transform.rotation = (damping) ? Quaternion.Slerp(this.transform.rotation, rotation, rotationDamping * Time.deltaTime) : rotation;
    }

    private void ComputePosition2(bool damping)
    {
        if (lastTargetPosition == Vector3.zero)
        {
            lastTargetPosition = target.position;
        }

        lastTargetPosition = (damping) ? Vector3.Lerp(this.lastTargetPosition, target.position, distanceDamping2 * Time.deltaTime) : target.position;
        Vector3 lookatPoint = lastTargetPosition;
        lookatPoint.y += lookatOffset2;

        float wantedHeight = lookatPoint.y + height2;
        float currentHeight = this.transform.position.y;

        float finalHeight = (damping) ? Mathf.Lerp(currentHeight, wantedHeight, heightDamping2 * Time.deltaTime) : wantedHeight;

        // Cross((0,0,-1), up) is (1,0,0), so the sideways shift is along X. With distanceNew 2 and
        // OffsetRangeNew 0.5, finalOffset is (0.5,0,-2) and the camera goes to lookat +
        // (-0.5,0,2), with y then replaced by the damped height.
        Vector3 finalOffset = -Vector3.forward * distanceNew;
        OffsetRangeNew = (damping) ? Mathf.Lerp(OffsetRangeNew, OffsetRangeTarget, distanceDamping2 * Time.deltaTime) : OffsetRangeTarget;
        finalOffset += OffsetRangeNew * Vector3.Cross(finalOffset.normalized, Vector3.up.normalized);
        Vector3 finalPosition = lookatPoint - finalOffset;
        finalPosition.y = finalHeight;

        this.transform.position = (damping) ? Vector3.Lerp(this.transform.position, finalPosition, distanceDamping2 * Time.deltaTime) : finalPosition;

        Quaternion rotation = Quaternion.LookRotation(lookatPoint - this.transform.position);
        this.transform.rotation = (damping) ? Quaternion.Slerp(this.transform.rotation, rotation, rotationDamping2 * Time.deltaTime) : rotation;
    }

	void OnActionScore(MoveGrade _Score, int _ActionId, float _Time) 
	{
        // Only Orbit re-rolls its framing on actions. With the defaults, the distance falls in
        // [1.2,2.3] and the offset in [-1,1], and ComputePosition2 eases toward them.
        if (cameraStateType != CameraState.Orbit)
            return;
		distanceNew = Random.Range(distanceMin2, distanceMax2);
        OffsetRangeTarget = Random.Range(-OffsetRange2, OffsetRange2);
	}
}
