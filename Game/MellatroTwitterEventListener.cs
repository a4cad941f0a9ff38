using System;
using UnityEngine;

/// <summary>
/// Receives the result of a post from the Twitter plug-in (which calls the object by message) and
/// hands it on to the game.
/// </summary>
public class MellatroTwitterEventListener : MonoBehaviour
{
	public static event Action<bool> OnPostResult;

	void twitterPostSucceeded()
	{
		if (OnPostResult != null)
			OnPostResult(true);
	}

	void twitterPostFailed(string error)
	{
		if (OnPostResult != null)
			OnPostResult(false);
	}
}
