// Stands in for the NGUI UI library (not the real one): UIButton, a clickable widget. isEnabled is
// its collider's state (no collider: never enabled); its target widget takes defaultColor, hover or
// pressed color as the pointer moves, and disabledColor while disabled.
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public GameObject tweenTarget;
    public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
    public Color pressed = Color.gray;
    public Color disabledColor = Color.gray;

    Color mColor;
    bool mInitDone;

    public Color defaultColor
    {
        get
        {
            Init();
            return mColor;
        }
        set
        {
            Init();
            mColor = value;
        }
    }

    public bool isEnabled
    {
        get
        {
            Collider col = collider;
            return col != null && col.enabled;
        }
        set
        {
            Collider col = collider;
            if (col == null || col.enabled == value)
                return;
            col.enabled = value;
            Apply(value ? defaultColor : disabledColor);
        }
    }

    void Init()
    {
        if (mInitDone)
            return;
        mInitDone = true;
        if (tweenTarget == null)
            tweenTarget = gameObject;
        UIWidget w = tweenTarget.GetComponent<UIWidget>();
        mColor = w != null ? w.color : Color.white;
    }

    void Apply(Color c)
    {
        Init();
        UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
        if (w != null)
            w.color = c;
    }

    void OnEnable()
    {
        Apply(isEnabled ? defaultColor : disabledColor);
    }

    void OnHover(bool isOver)
    {
        if (isEnabled)
            Apply(isOver ? hover : defaultColor);
    }

    void OnPress(bool isPressed)
    {
        if (isEnabled)
            Apply(isPressed ? pressed : defaultColor);
    }
}
