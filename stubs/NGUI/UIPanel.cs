// Stands in for the NGUI UI library (not the real one): UIPanel, the container whose alpha applies
// to every widget below it.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    [SerializeField] float mAlpha = 1f;

    public float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }
}
