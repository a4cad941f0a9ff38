// Stands in for the NGUI UI library (not the real one): UISprite, a widget showing one sprite of
// an atlas by name.
using UnityEngine;

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    [SerializeField] string mSpriteName;

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    public UIAtlas.Sprite GetAtlasSprite()
    {
        return atlas != null ? atlas.GetSprite(mSpriteName) : null;
    }

    /// <summary>Scales the widget to the sprite's size in pixels.</summary>
    public override void MakePixelPerfect()
    {
        UIAtlas.Sprite sp = GetAtlasSprite();
        if (sp != null)
            transform.localScale = new Vector3(Mathf.Round(sp.outer.width), Mathf.Round(sp.outer.height), 1f);
        base.MakePixelPerfect();
    }
}
