// Stands in for the NGUI UI library (not the real one): UILabel, a widget showing text in a font.
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField] UIFont mFont;
    [SerializeField] string mText = string.Empty;

    public UIFont font
    {
        get { return mFont; }
        set { mFont = value; }
    }

    public string text
    {
        get { return mText; }
        set { mText = value ?? string.Empty; }
    }
}
