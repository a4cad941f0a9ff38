/*
 * Wraps a legacy Animation component to play, pause, resume, stop and seek named clips,
 * remembering the last clip played as CurrentAnim. The callback overload starts a coroutine that
 * waits until playback ends. PauseAnim cancels that coroutine, and ResumeAnim starts a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public abstract class DancerBase : MellatroMonoBehaviour
{
	protected Animation LegacyAnimation;

    #region Abstrats Methods
	protected abstract void LoadResources();
    #endregion

    #region Members
	private string _CurrentAnim;

    public string CurrentAnim                
	{
		get{ return _CurrentAnim; }
		protected set{ _CurrentAnim = value; }
	}
    #endregion

    #region Ctor
	/// <summary>
	/// Every other member reads LegacyAnimation, and PlayAnim and StopAnim use it without a null
	/// check, so LoadResources must leave it assigned.
	/// </summary>
	protected override void PostLoadStart()
	{
        LoadResources();
	}
    #endregion


    /// <summary>
    /// Polls once per frame until the Animation reports nothing playing, then calls the callback.
    /// </summary>
    IEnumerator WaitAnimEnd(Action onComplete)
	{

		while(LegacyAnimation.isPlaying)
			yield return null;   

		onComplete();
	}

    public void PlayAnim(string _Anim, Action onComplete)
    {
        if (LegacyAnimation.GetClip(_Anim))
        {
		    PlayAnim(_Anim);

        	StartCoroutine(WaitAnimEnd(onComplete));
        }
        else
        {
            // With no such clip, the callback runs immediately, before this method returns.
            onComplete();
        }
    }

	public void PlayAnim(string _Anim)
	{
		PlayAnim(_Anim, WrapMode.Default, 0.2f);
	}

    public void PlayAnim(string _Anim, WrapMode _mode)
    {
        PlayAnim(_Anim, _mode, 0.2f);
    }

    protected virtual void PlayAnim(string _Anim, WrapMode _mode, float _FadeLength)
	{
        if (LegacyAnimation.GetClip(_Anim))
        {
		    CurrentAnim = _Anim;
		    LegacyAnimation.CrossFade( CurrentAnim, _FadeLength);

		    // Resetting the speed to 1 undoes an earlier PauseAnim on this clip.
		    LegacyAnimation[CurrentAnim].speed = 1.0f;
		    LegacyAnimation[CurrentAnim].wrapMode = _mode;
        }
	}

	public void PauseAnim()
	{
		if(LegacyAnimation)
		{
            if (LegacyAnimation[CurrentAnim])
            {
            	LegacyAnimation[CurrentAnim].speed = 0.0f;
            }
        }
		
		// This cancels the pending end-of-animation wait, and every other coroutine on this
		// behaviour. ResumeAnim must then supply a new callback.
		StopAllCoroutines();
	}

	public void ResumeAnim(Action onComplete)
	{

		if(LegacyAnimation)
		{
            if (LegacyAnimation[CurrentAnim])
            {
			    LegacyAnimation[CurrentAnim].speed = 1.0f;
			    StartCoroutine(WaitAnimEnd(onComplete));
            }
		}
	}


	public void StopAnim()
	{
        LegacyAnimation.Stop();
			
		StopAllCoroutines();
	}

	public float GetAnimLength()
	{
        if (null != LegacyAnimation)
        {
            if (null != LegacyAnimation.animation)
            {
                if (null != LegacyAnimation.animation[CurrentAnim])
                {
                    return LegacyAnimation.animation[CurrentAnim].length;
                }
            }
        }
        // Returns 0 when there is no Animation or no state for CurrentAnim.
        return 0.0f;
	}

    public void SeekAnim(float time)
    {
        if (null != LegacyAnimation)
        {
            if (null != LegacyAnimation.animation)
            {
                if (null != LegacyAnimation.animation[CurrentAnim])
                {
                    LegacyAnimation.animation[CurrentAnim].time = time;
                }
            }
        }
    }
}
