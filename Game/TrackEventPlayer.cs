using System.Collections.Generic;
using UnityEngine;
using GameCore;

/// <summary>
/// Plays the events of the track (keys to grade, dancer cues): each frame the track plays, every pending
/// event that is due at the track's time is evaluated once, in the order of their hit times.
/// </summary>
public class TrackEventPlayer : MonoBehaviour
{
	private List<TrackEventBase> events = new List<TrackEventBase>();
	private List<TrackEventBase> pending = new List<TrackEventBase>();

	public void ClearAllEvents()
	{
		events.Clear();
		pending.Clear();
	}

	public void AddEvent(TrackEventBase trackEvent)
	{
		events.Add(trackEvent);
		Insert(pending, trackEvent);
	}

	/// <summary>Every event is pending again, as the track starts over.</summary>
	public void ReStart()
	{
		pending.Clear();
		foreach (TrackEventBase trackEvent in events)
			Insert(pending, trackEvent);
	}

	private void Update()
	{
		Track track = Singleton<GameController>.Instance.GetTrack();
		if (track == null)
			return;
		AudioSource audio = track.GetComponent<AudioSource>();
		if (audio == null || !audio.isPlaying)
			return;

		float time = audio.time;
		for (int i = 0; i < pending.Count; )
		{
			TrackEventBase trackEvent = pending[i];
			if (trackEvent.IsDue(time))
			{
				pending.RemoveAt(i);
				trackEvent.Evaluate(time);
			}
			else
			{
				i++;
			}
		}
	}

	private static void Insert(List<TrackEventBase> list, TrackEventBase trackEvent)
	{
		int index = list.Count;
		while (index > 0 && list[index - 1].HitTime > trackEvent.HitTime)
			index--;
		list.Insert(index, trackEvent);
	}
}
