using UnityEngine;

/// <summary>
/// A slot of a carousel. Clicked on the centre slot of a carousel at rest, it sends MessageToSend
/// (with VariableToSend, unless that is empty) up to the page; clicked on a side slot, it turns the
/// carousel to itself.
/// </summary>
public class CarouselButton : MonoBehaviour
{
	public string MessageToSend;
	public string VariableToSend;

	/// <summary>Set by the carousel when it collects its buttons.</summary>
	internal CarouselBase Carousel;
	internal int Slot;

	protected virtual void Awake()
	{
	}

	/// <summary>Called on a click on the centred button, before the send: it may set MessageToSend and VariableToSend.</summary>
	protected virtual void CenterButtonClicked()
	{
	}

	void OnClick()
	{
		// Outside a carousel (a page's plain row of buttons) a click always sends.
		if (Carousel != null && !Carousel.IsCentredAtRest(Slot))
		{
			Carousel.TurnTo(Slot);
			return;
		}

		CenterButtonClicked();
		if (string.IsNullOrEmpty(MessageToSend))
			return;
		if (string.IsNullOrEmpty(VariableToSend))
			SendMessageUpwards(MessageToSend, SendMessageOptions.DontRequireReceiver);
		else
			SendMessageUpwards(MessageToSend, VariableToSend, SendMessageOptions.DontRequireReceiver);
	}
}
