// Stands in for the NGUI UI library (not the real one): TweenAlpha, which tweens the alpha of the
// UIPanel on its object or, without one, of the first UIWidget at or below it.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIWidget mWidget;
    UIPanel mPanel;

    public float alpha
    {
        get
        {
            Find();
            return mPanel != null ? mPanel.alpha : mWidget != null ? mWidget.alpha : 0f;
        }
        set
        {
            Find();
            if (mPanel != null)
                mPanel.alpha = value;
            else if (mWidget != null)
                mWidget.alpha = value;
        }
    }

    void Find()
    {
        if (mPanel == null)
            mPanel = GetComponent<UIPanel>();
        if (mPanel == null && mWidget == null)
            mWidget = GetComponentInChildren<UIWidget>();
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        alpha = Mathf.Lerp(from, to, factor);
    }
}
