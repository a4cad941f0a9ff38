using UnityEngine;

public class CarouselButton : MonoBehaviour
{
	public string MessageToSend;
	public string VariableToSend;

	protected virtual void Awake()
	{
	}

	protected virtual void CenterButtonClicked()
	{
	}
}
