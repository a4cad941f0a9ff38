using System;
using UnityEngine;

/// <summary>
/// Receives the result of a post from the Facebook plug-in (which calls the object by message) and
/// hands it on to the game.
/// </summary>
public class MellatroFacebookEventListener : MonoBehaviour
{
	public static event Action<bool> OnPostResult;

	void facebookPostSucceeded()
	{
		if (OnPostResult != null)
			OnPostResult(true);
	}

	void facebookPostFailed(string error)
	{
		if (OnPostResult != null)
			OnPostResult(false);
	}
}
