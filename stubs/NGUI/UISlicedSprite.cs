// Stands in for the NGUI UI library (not the real one): UISlicedSprite, a nine-sliced sprite that
// keeps its own size (pixel-perfect only rounds it).
using UnityEngine;

public class UISlicedSprite : UISprite
{
    public override void MakePixelPerfect()
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
        Vector3 s = transform.localScale;
        transform.localScale = new Vector3(Mathf.RoundToInt(s.x * 0.5f) << 1, Mathf.RoundToInt(s.y * 0.5f) << 1, 1f);
    }
}
