using UnityEngine;

/// <summary>
/// A button of a page: a click (NGUI OnClick) sends MessageToSend (with VariableToSend, unless that
/// is empty) up to the page, unless the button is Inactive.
/// </summary>
public class MenuButton : MonoBehaviour
{
	public string MessageToSend;
	public string VariableToSend;
	public bool Inactive;

	void OnClick()
	{
		if (Inactive || string.IsNullOrEmpty(MessageToSend))
			return;
		if (string.IsNullOrEmpty(VariableToSend))
			SendMessageUpwards(MessageToSend, SendMessageOptions.DontRequireReceiver);
		else
			SendMessageUpwards(MessageToSend, VariableToSend, SendMessageOptions.DontRequireReceiver);
	}

	public void SetLabel(string text)
	{
		UILabel label = GetComponentInChildren<UILabel>();
		if (label != null)
			label.text = text;
	}

	public void SetSprite(string spriteName)
	{
		UISprite sprite = GetComponentInChildren<UISprite>();
		if (sprite != null)
			sprite.spriteName = spriteName;
	}

	/// <summary>Applies Inactive: an inactive button takes no click.</summary>
	public void CheckState()
	{
		UIButton button = GetComponent<UIButton>();
		if (button != null)
		{
			button.isEnabled = !Inactive;
		}
		else
		{
			Collider buttonCollider = GetComponent<Collider>();
			if (buttonCollider != null)
				buttonCollider.enabled = !Inactive;
		}
	}

	void CheckStateAfterApparition()
	{
		CheckState();
	}
}
