/*
 * Fires the attached particle smoke and music-configured sound on every rise in euphoria level.
 */
using UnityEngine;
using GameCore;

public class Firework : MonoBehaviour 
{
	ParticleSystem m_Smoke;
	AudioSource m_Sound;

	void OnDestroy()
	{
		EuphoriaTracker.OnLevelChanged -= OnEuphoryChange;
	}

	// Use this for initialization
	void Start () 
	{
		m_Smoke = GetComponent<ParticleSystem>();
		m_Sound = GetComponent<AudioSource>();
		EuphoriaTracker.OnLevelChanged += OnEuphoryChange;
	}

	void HandleTrackActionOnActionScore(MoveGrade _Score)
	{

	}

	void OnEuphoryChange(EuphoryLevel e, bool up)
	{
        // Drops are ignored. Smoke plays only when a ParticleSystem is present, and sound plays
        // only when an AudioSource with a clip is present.
        if(up)
		{
        	if(m_Smoke!=null)
        	    m_Smoke.Play();

        	if(m_Sound!=null)
            {
			    if(m_Sound.clip != null)
			    {
					AudioUtility.setSourceAudioSettings(m_Sound, SoundKind.MUSIC);
				    m_Sound.Play();
			    }
		    }
        }
	}
}
