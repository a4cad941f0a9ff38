namespace GameCore
{
	/// <summary>
	/// What a message box shows: the localization key of its text and its buttons.
	/// </summary>
	public class MessageBoxData
	{
		public string AssociatedMessage;
		public Kind ButtonState;
	}
}
