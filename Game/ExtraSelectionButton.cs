/*
 * Carousel button that sets VariableToSend to null when the centered button is clicked.
 */
using UnityEngine;

/// <summary>
/// Button used to select an extra
/// </summary>
public class ExtraSelectionButton : CarouselButton
{
    protected override void CenterButtonClicked()
	{
		VariableToSend = null;
	}
	
} // class ExtraSelectionButton
