// Stands in for the NGUI UI library (not the real one): UICheckbox, a toggle. A click flips it; in a
// radio group (the checkboxes under radioButtonRoot) checking one unchecks the others and a checked
// one can't be unchecked. A change shows or hides checkSprite, calls onStateChange and sends
// functionName(state) to eventReceiver (its own object unless set).
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
    public delegate void OnStateChange(bool state);

    public UISprite checkSprite;
    public bool startsChecked = true;
    public Transform radioButtonRoot;
    public GameObject eventReceiver;
    public string functionName = "OnActivate";
    public OnStateChange onStateChange;

    bool mChecked = true;
    bool mStarted;

    public bool isChecked
    {
        get { return mChecked; }
        set
        {
            if (radioButtonRoot == null || value || !mStarted)
                Set(value);
        }
    }

    void Awake()
    {
        if (checkSprite != null)
            checkSprite.alpha = startsChecked ? 1f : 0f;
    }

    void Start()
    {
        if (eventReceiver == null)
            eventReceiver = gameObject;
        mChecked = !startsChecked;
        mStarted = true;
        Set(startsChecked);
    }

    void OnClick()
    {
        if (enabled)
            isChecked = !isChecked;
    }

    void Set(bool state)
    {
        if (!mStarted)
        {
            mChecked = state;
            startsChecked = state;
            if (checkSprite != null)
                checkSprite.alpha = state ? 1f : 0f;
            return;
        }
        if (mChecked == state)
            return;
        if (radioButtonRoot != null && state)
        {
            foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
                if (cb != this && cb.radioButtonRoot == radioButtonRoot)
                    cb.Set(false);
        }
        mChecked = state;
        if (checkSprite != null)
            checkSprite.alpha = state ? 1f : 0f;
        if (onStateChange != null)
            onStateChange(mChecked);
        if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
    }
}
