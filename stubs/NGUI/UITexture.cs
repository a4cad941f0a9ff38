// Stands in for the NGUI UI library (not the real one): UITexture, a widget showing a whole texture.
using UnityEngine;

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }

    /// <summary>Scales the widget to the texture's size in pixels.</summary>
    public override void MakePixelPerfect()
    {
        if (mTexture != null)
            transform.localScale = new Vector3(mTexture.width, mTexture.height, 1f);
        base.MakePixelPerfect();
    }
}
