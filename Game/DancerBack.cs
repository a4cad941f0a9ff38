/*
 * Gives this dancer a legacy Animation component, reusing one if present, and fills it with the
 * clips of the object tagged "Dancer". Each "DancerAnimation"-tagged object named with that
 * dancer's name plus "@" adds its default clip, unless the clip name starts with "Intro" or
 * "Outro". "Idles" is then started looping.
 */
using UnityEngine;

public class DancerBack : DancerBase
{	
    protected override void LoadResources()
    {
        this.LegacyAnimation = this.gameObject.GetComponent<Animation>();       
        if (!this.LegacyAnimation)
        {
            this.LegacyAnimation = this.gameObject.AddComponent<Animation>();
        }

        string lDancerName = GameObject.FindGameObjectWithTag("Dancer").name;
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
                                this.LegacyAnimation.AddClip(lClip, lClip.name);
                                // Only the first accepted clip becomes the default; later clips
                                // can be played by name alone.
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

        this.PlayAnim("Idles", WrapMode.Loop);
    }
}
