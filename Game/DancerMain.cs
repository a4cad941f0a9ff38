/*
 * Builds the main dancer's clips from "DancerAnimation"-tagged objects named with this object's
 * own name plus "@". Every clip is kept except Intro variants whose trailing digit differs from a
 * random value from 1 to 3. The kept intro is renamed "Intro", its matching camera becomes
 * "CamIntro", and "Idles" starts looping.
 */
using UnityEngine;

public class DancerMain : DancerBase
{
    protected override void LoadResources()
    {
        this.LegacyAnimation = this.gameObject.AddComponent<Animation>();
	
		GameObject[] lAnimationObjects = GameObject.FindGameObjectsWithTag("DancerAnimation");
			
		Random.seed = (int) (Time.realtimeSinceStartup * Time.renderedFrameCount);
		// Random.Range with float bounds can return 3.0, which gives 4 after the +1; the clamp
		// below turns that into 3, so the value ends up from 1 to 3.
		int lRandomValue = (int) Random.Range(0, 3f) + 1;
		
		if(lRandomValue < 1)
		{
			lRandomValue = 1;
		}
		else if(lRandomValue > 3)
		{
			lRandomValue = 3;
		}

		foreach(GameObject lObj in lAnimationObjects)
		{
			if(lObj.name.StartsWith(this.gameObject.name + "@"))
            {
                Animation lPrefabAnim = lObj.GetComponent<Animation>();
                if(lPrefabAnim != null)
                {
                    AnimationClip lClip = lPrefabAnim.clip;
                    if(lClip.name.StartsWith("Intro"))
                    {
                        int lClipValue = lClip.name[lClip.name.Length - 1] - '0';
                        if(lClipValue != lRandomValue)
                        {
                            continue;
                        }
                        GameObject lIntroCam = GameObject.Find("Cam" + lClip.name);
					    if(lIntroCam)
					    {
						    lIntroCam.name = "CamIntro";			
					    }	
					    lClip.name = "Intro";	
				    }

                    this.LegacyAnimation.AddClip(lClip, lClip.name);

                    if (this.LegacyAnimation.clip == null)
                    {
                        this.LegacyAnimation.clip = lClip;
                    }

                }
            }
        }

        this.PlayAnim("Idles", WrapMode.Loop);
    }
}
