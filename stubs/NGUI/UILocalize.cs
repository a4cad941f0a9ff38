// Stands in for the NGUI UI library (not the real one): UILocalize, which puts the localized text of
// its key into the UILabel on its object (or the sprite name into its UISprite) on Start, on each
// later enable and when Localize is called. With no key it takes the label's text as the key.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
    public string key;

    bool mStarted;

    void OnEnable()
    {
        if (mStarted)
            Localize();
    }

    void Start()
    {
        mStarted = true;
        Localize();
    }

    public void Localize()
    {
        Localization loc = Localization.instance;
        UIWidget w = GetComponent<UIWidget>();
        UILabel lbl = w as UILabel;
        UISprite sp = w as UISprite;
        if (string.IsNullOrEmpty(key) && lbl != null)
            key = lbl.text;
        string val = string.IsNullOrEmpty(key) ? string.Empty : loc.Get(key);
        if (lbl != null)
        {
            lbl.text = val;
        }
        else if (sp != null)
        {
            sp.spriteName = val;
            sp.MakePixelPerfect();
        }
    }
}
