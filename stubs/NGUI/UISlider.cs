// Stands in for the NGUI UI library (not the real one): UISlider, a 0..1 value shown by its
// foreground (a filled sprite's fill amount, or the foreground's x scale). A change sends
// functionName(value) to eventReceiver and calls onValueChange.
using UnityEngine;

public class UISlider : MonoBehaviour
{
    public delegate void OnValueChange(float val);

    public Transform foreground;
    public GameObject eventReceiver;
    public string functionName = "OnSliderChange";
    public OnValueChange onValueChange;

    [SerializeField] float rawValue = 1f;
    Vector3 mFullScale;
    bool mInitDone;

    public float sliderValue
    {
        get { return rawValue; }
        set { Set(value, false); }
    }

    void Start()
    {
        Set(rawValue, true);
    }

    void Set(float input, bool force)
    {
        if (!mInitDone)
        {
            mInitDone = true;
            if (foreground != null)
                mFullScale = foreground.localScale;
        }
        float val = Mathf.Clamp01(input);
        if (val < 0.001f)
            val = 0f;
        if (!force && val == rawValue)
            return;
        rawValue = val;
        if (foreground != null)
        {
            UIFilledSprite filled = foreground.GetComponent<UIFilledSprite>();
            if (filled != null)
                filled.fillAmount = val;
            else
                foreground.localScale = new Vector3(mFullScale.x * val, mFullScale.y, mFullScale.z);
        }
        if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            eventReceiver.SendMessage(functionName, val, SendMessageOptions.DontRequireReceiver);
        if (onValueChange != null)
            onValueChange(val);
    }
}
