// Stands in for the NGUI UI library (not the real one): UIWidget, the base of everything drawn.
// Nothing is rendered; a widget holds its color (alpha is color.a).
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
    [SerializeField] protected Color mColor = Color.white;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public float alpha
    {
        get { return mColor.a; }
        set { Color c = mColor; c.a = value; mColor = c; }
    }

    /// <summary>Rounds position and scale to whole pixels.</summary>
    public virtual void MakePixelPerfect()
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
        Vector3 s = transform.localScale;
        transform.localScale = new Vector3(Mathf.Round(s.x), Mathf.Round(s.y), 1f);
    }
}
