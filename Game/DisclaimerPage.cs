/*
 * Fades a page out and then parks it. Awake sets up a disabled alpha tween from 1 to 0 that lasts
 * the shared page transition time. Disappear enables and plays it. When it finishes, the page
 * sends PageFinishedAppearing to its parents and moves itself to y=-1024.
 */
using UnityEngine;
using GameCore;

public class DisclaimerPage : MonoBehaviour
{
	#region Tweeners
	TweenAlpha disappearTweenAlpha;
	#endregion
	
	#region Tools
	bool disappearing = false;
	#endregion
   
	#region MonoBehaviour
	void Awake()
	{
		gameObject.AddComponent<TweenAlpha>();
		
		disappearTweenAlpha = GetComponent<TweenAlpha>();
		disappearTweenAlpha.from = 1;
		disappearTweenAlpha.to = 0;
		disappearTweenAlpha.method = UITweener.Method.EaseIn;
		disappearTweenAlpha.duration = Singleton<SessionState>.Instance.TransitionDuration;
		disappearTweenAlpha.onFinished += FinishedTweener;
		// Disabled so the fade waits for Disappear.
		disappearTweenAlpha.enabled = false;
		
	}
	
	void OnEnable()
	{
		
	}
	
	void OnDestroy()
	{
		// Removes the handler added in Awake.
		disappearTweenAlpha.onFinished -= FinishedTweener;
	}
	#endregion
	
	#region Controls
	public void Disappear()
	{
		disappearing = false;
		disappearTweenAlpha.enabled = true;
		disappearTweenAlpha.Play(true);
	}
    #endregion
    
	#region Tweener callbacks
	
	void FinishedTweener(UITweener tween)
	{
		if(disappearing) return;
		
		// the page is completely disappeared
		SendMessageUpwards("PageFinishedAppearing");
		transform.localPosition = new Vector3(0,-1024,0);
	}
	#endregion
} // class DisclaimerPage
