using UnityEngine;
using GameCore;

/// <summary>
/// The modal message box: shows one localized text with the buttons its kind names; the box's
/// buttons answer through Answer, which closes it and raises OnMessageBoxResult once.
/// </summary>
public static class MessageBox
{
	public delegate void MessageBoxResultHandler(Status result);

	public static event MessageBoxResultHandler OnMessageBoxResult;

	/// <summary>The box on screen, or null.</summary>
	public static MessageBoxData Current { get; private set; }

	public static string Text { get; private set; }

	public static void DisplayMessageBox(MessageBoxData data)
	{
		Current = data;
		Text = Localization.instance.Get(data.AssociatedMessage);
		Debug.Log("MessageBox (" + data.ButtonState + "): " + Text);
	}

	public static void CloseMessageBox()
	{
		Current = null;
		Text = null;
	}

	/// <summary>A press on one of the box's buttons.</summary>
	public static void Answer(Status result)
	{
		if (Current == null)
			return;
		CloseMessageBox();
		if (OnMessageBoxResult != null)
			OnMessageBoxResult(result);
	}
}
