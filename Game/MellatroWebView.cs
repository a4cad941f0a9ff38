using UnityEngine;

/// <summary>
/// An in-app web view of Url, shown while the object is enabled. The native web view is not part of
/// the game: showing records (and logs) the page shown.
/// </summary>
public class MellatroWebView : MonoBehaviour
{
	public string Url;

	bool showing;
	string shownUrl;

	public bool IsShowing
	{
		get { return showing; }
	}

	/// <summary>The page shown, or null while hidden.</summary>
	public string ShownUrl
	{
		get { return shownUrl; }
	}

	void OnEnable()
	{
		showing = true;
		shownUrl = Url;
		Debug.Log("Web view shows " + Url);
	}

	void OnDisable()
	{
		showing = false;
		shownUrl = null;
		Debug.Log("Web view hidden");
	}
}
