// Stands in for the NGUI UI library (not the real one): UITweener, the base of the tweens. It runs
// over frames while enabled: after the delay its factor moves by deltaTime / duration in the play
// direction and the tween samples it through the easing method. A Once run that leaves 0..1 is
// clamped, calls onFinished and eventReceiver.callWhenFinished(this), and disables itself unless
// those calls played it again; Loop wraps around, PingPong turns back.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }

    public enum Style { Once, Loop, PingPong }

    public delegate void OnFinished(UITweener tween);

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public int tweenGroup;
    public GameObject eventReceiver;
    public string callWhenFinished;
    public OnFinished onFinished;

    bool mStarted;
    float mStartTime;
    float mLastTime;
    float mAmountPerDelta = 1f;
    float mFactor;

    public float tweenFactor { get { return mFactor; } }

    float amountPerDelta
    {
        get
        {
            float amount = duration > 0f ? 1f / duration : 1000f;
            return mAmountPerDelta < 0f ? -amount : amount;
        }
    }

    void OnEnable()
    {
        mLastTime = Time.realtimeSinceStartup;
    }

    void OnDisable()
    {
        mStarted = false;
    }

    void Start()
    {
        Update();
    }

    // Time since the last step, so that steps within one frame (Start, Play) add nothing.
    float StepDelta()
    {
        float now = Time.realtimeSinceStartup;
        float delta = Mathf.Max(0f, now - mLastTime);
        mLastTime = now;
        return delta;
    }

    void Update()
    {
        float time = Time.realtimeSinceStartup;
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = time + delay;
            // A tween (re)started counts from now, not from before it was disabled.
            mLastTime = time;
        }
        float delta = StepDelta();
        if (time < mStartTime)
            return;
        mAmountPerDelta = amountPerDelta;
        mFactor += mAmountPerDelta * delta;
        if (style == Style.Loop)
        {
            if (mFactor > 1f)
                mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
                mAmountPerDelta = -mAmountPerDelta;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= Mathf.Floor(mFactor);
                mAmountPerDelta = -mAmountPerDelta;
            }
        }
        if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            if (onFinished != null)
                onFinished(this);
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
            if ((mFactor == 1f && mAmountPerDelta > 0f) || (mFactor == 0f && mAmountPerDelta < 0f))
                enabled = false;
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    /// <summary>Applies the tween at the factor (0..1) through the easing method.</summary>
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        if (method == Method.EaseIn)
            val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
        else if (method == Method.EaseOut)
            val = Mathf.Sin(0.5f * Mathf.PI * val);
        else if (method == Method.EaseInOut)
            val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
        OnUpdate(val, isFinished);
    }

    /// <summary>Plays from the current factor towards 1 (forward) or 0.</summary>
    public void Play(bool forward)
    {
        mAmountPerDelta = forward ? 1f : -1f;
        enabled = true;
        Update();
    }

    /// <summary>Goes back to the start of the current direction and applies it.</summary>
    public void Reset()
    {
        mStarted = false;
        mFactor = mAmountPerDelta < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);
}
