/*
 * Loads the cue dancer's clips the same way as the back dancer, but also skips names starting with
 * "Idle" and starts nothing after loading. toStart stays true until the first PlayAnim call. That
 * call forwards to the base and then seeks by four beat periods times the track's
 * BeatModuloFactor, so later PlayAnim calls are not shifted.
 */
using UnityEngine;
using GameCore;

public class DancerCues : DancerBase
{
    private bool toStart = true;

    public static int CueDisplayNbBeats;
    
    protected override void LoadResources()
    {
        this.LegacyAnimation = this.gameObject.GetComponent<Animation>();       
        if (!this.LegacyAnimation)
        {
            this.LegacyAnimation = this.gameObject.AddComponent<Animation>();
        }

        GameObject lDancerGo = GameObject.FindGameObjectWithTag("Dancer");
        // With no tagged dancer the method stops here, leaving the Animation component in place
        // but empty.
        if (null == lDancerGo)
            return;

        string lDancerName = lDancerGo.name;
		GameObject[] lAnimationObjects = GameObject.FindGameObjectsWithTag("DancerAnimation");

		foreach(GameObject lObj in lAnimationObjects)
		{
			if(lObj.name.StartsWith(lDancerName + "@"))
            {
                Animation lPrefabAnim = lObj.GetComponent<Animation>();
                if(lPrefabAnim != null)
                {
                    AnimationClip lClip = lPrefabAnim.clip;
                    if(lClip)
                    {
                        if(!lClip.name.StartsWith("Intro"))
                        {
                            if (!lClip.name.StartsWith("Outro"))
                            {
                                if (!lClip.name.StartsWith("Idle"))
                                {
                                    this.LegacyAnimation.AddClip(lClip, lClip.name);
                                    if (this.LegacyAnimation.clip == null)
                                    {
                                        this.LegacyAnimation.clip = lClip;
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }
    }

    protected override void PlayAnim(string _Anim, WrapMode _mode, float _FadeLength)
    {
        base.PlayAnim(_Anim, _mode, _FadeLength);


        if (this.toStart)
        {
            TrackData track = GameCore.Singleton<GameCore.GameController>.Instance.GetTrackData();
            // Example: BeatPeriod 0.5 and BeatModuloFactor 2 give 0.5 × 4 × 2 = 4 passed to
            // SeekAnim.
            this.SeekAnim(track.BeatPeriod * 4 * track.BeatModuloFactor);
            this.toStart = false;
        }
    }

}
