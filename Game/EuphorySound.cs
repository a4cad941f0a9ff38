/*
 * Plays a music-configured sound whenever the euphoria level rises.
 */
using UnityEngine;
using GameCore;

public class EuphorySound : MonoBehaviour {

    [HideInInspector]
	public AudioSource[] Sounds = new AudioSource[3];
	
	void OnDestroy()
	{
        EuphoriaTracker.OnLevelChanged -= OnEuphoryChange;
	}

	// Use this for initialization
	void Start () {
		EuphoriaTracker.OnLevelChanged += OnEuphoryChange;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnEuphoryChange(EuphoryLevel e, bool up)
	{
        if(up)
		{
			try{
				// The level's integer value minus one selects the slot, so level value 1 plays
				// Sounds[0]. Empty slots are skipped, and the unassigned-reference exception is
				// swallowed.
				if(Sounds[(int)e-1])
				{
					AudioUtility.setSourceAudioSettings(Sounds[(int)e-1], SoundKind.MUSIC);
					Sounds[(int)e-1].Play();
				}
			}catch(UnassignedReferenceException){}
		}
	}
}
