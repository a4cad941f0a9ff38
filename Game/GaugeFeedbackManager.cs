/*
 * Plays gauge feedback for scored moves. On each ActionTriggered event it activates and restarts
 * the animation for the grade, and for Nice, Hot and Mellatro it also plays a matching clip on one
 * AudioSource added in Awake. Clips are loaded from Resources in Awake, indexed by
 * GaugeFeedbackKind, and unloaded in OnDestroy. The event subscription lasts from Start to
 * OnDestroy, and OnEnable hides every animation object until the next score.
 */
using UnityEngine;
using GameCore;

public class GaugeFeedbackManager : MonoBehaviour
{
    public Animation MissedAnimation;
    public Animation NiceAnimation;
    public Animation HotAnimation;
    public Animation MellatroAnimation;

    private AudioSource aGaugeAudio;
    /// <summary>
    /// Indexed by the Nice, Hot and Mellatro values of GaugeFeedbackKind (0 to 2); Miss has no
    /// clip.
    /// </summary>
    private AudioClip[] aSfx = new AudioClip[3];
	
	private enum GaugeFeedbackKind
	{
		Nice = 0,
		Hot = 1,
		Mellatro = 2,
		/// <summary>
		/// None (3) lies outside aSfx and marks a grade with no sound, as Miss leaves Type at None.
		/// </summary>
		None = 3
	}
	
	private void Awake()
	{
		InitializeGaugeSounds();
	}
	
	private void Start()
	{
		TrackEventKey.ActionTriggered += OnScore;
	}
	
	private void OnDestroy()
	{
		TrackEventKey.ActionTriggered -= OnScore;
		
		if(aGaugeAudio.isPlaying)
		{
			aGaugeAudio.Stop();
		}
		aGaugeAudio.clip = null;
		
		for(int i=0; i < aSfx.Length; ++i)
		{
			Resources.UnloadAsset(aSfx[i]);
		}
	}
	
	// Make sure all animations are deactivated and not playing when this component is enabled
	private void OnEnable()
	{
        MissedAnimation.gameObject.SetActive(false);
        NiceAnimation.gameObject.SetActive(false);
        HotAnimation.gameObject.SetActive(false);
        MellatroAnimation.gameObject.SetActive(false);
	
	}

    private void OnScore(MoveGrade _Score, int _ActionId, float _Time)
	{
		// Just return and do not handle score if disabled
		if(!gameObject.activeInHierarchy)
		{
			return;
		}
	
       	Animation anim = null;
        GaugeFeedbackKind Type = GaugeFeedbackKind.None;
		
		switch (_Score)
		{
		case MoveGrade.Miss:
            anim = MissedAnimation; 
			break;
		case MoveGrade.Nice:
			anim = NiceAnimation;
			Type = GaugeFeedbackKind.Nice;
			break;
		case MoveGrade.Hot:
			anim = HotAnimation;
			Type = GaugeFeedbackKind.Hot;
			break;
		case MoveGrade.Mellatro:
			anim = MellatroAnimation;
			Type = GaugeFeedbackKind.Mellatro;
			break;
		}
		
		if (anim != null)
		{
			anim.gameObject.SetActive(true);
			
			// Make sure to stop previously playing animation before playing a new one
            Animation[] animations = anim.GetComponentsInChildren<Animation>();
            // GetComponentsInChildren includes the component on anim's own object, so anim itself
            // restarts along with every child Animation.
            foreach (Animation anim2 in animations)
            {
                if (anim2.isPlaying)
                {
                    anim2.Stop();
                }	
                anim2.Play();
            }
		}
		
		if(Type != GaugeFeedbackKind.None)
		{
			// Null when Resources.Load found no clip of that name or the asset was not an
			// AudioClip; then only the animation plays.
			if(aSfx[(int)Type] != null)
			{
				// Cut previous sound and play this one if needed
				if(aGaugeAudio.isPlaying)
				{
					aGaugeAudio.Stop();
				}			
				aGaugeAudio.clip = aSfx[(int)Type];
				AudioUtility.setSourceAudioSettings(aGaugeAudio, SoundKind.Sfx);
				aGaugeAudio.Play();
			}
		}
	}
	
	private void ForceScore(MoveGrade _Score)
	{
		// For Debug
		OnScore(_Score, 0, 0f);
	}
	
	private void InitializeGaugeSounds()
	{
		// GetComponent returns the first AudioSource on this object; with no earlier source, that
		// is the one just added.
		gameObject.AddComponent<AudioSource>();
		aGaugeAudio = GetComponent<AudioSource>();
		if (aGaugeAudio)
		{
			aGaugeAudio.bypassEffects = true;
			aGaugeAudio.loop = false;
			aGaugeAudio.playOnAwake = false;
		}

		
		aSfx[(int)GaugeFeedbackKind.Nice] = Resources.Load("PowerbarNice") as AudioClip;
		aSfx[(int)GaugeFeedbackKind.Hot] = Resources.Load("PowerbarHot") as AudioClip;
		aSfx[(int)GaugeFeedbackKind.Mellatro] = Resources.Load("PowerbarMellatro") as AudioClip;
	}
}
