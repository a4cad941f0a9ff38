using UnityEngine;
using GameCore;

public class TrackEventPlayer : MonoBehaviour
{
	public void ClearAllEvents() { throw new System.NotImplementedException(); }
	public void AddEvent(TrackEventBase trackEvent) { throw new System.NotImplementedException(); }
	public void ReStart() { throw new System.NotImplementedException(); }
}
