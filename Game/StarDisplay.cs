using UnityEngine;

public class StarDisplay : MonoBehaviour
{
	public UISprite[] Stars;

	/// <summary>Lights the stars for a score of 0..1: full, half or empty stars out of Stars.Length.</summary>
	public void SetScoreCoefficient(float coefficient)
	{
		float value = coefficient * Stars.Length;
		for (int index = 0; index < Stars.Length; index++)
		{
			if (value >= index + 1.0f)
				Stars[index].spriteName = "Hud_StarsUp";
			else if (value >= index + 0.5f)
				Stars[index].spriteName = "Hud_StarsHalf";
			else
				Stars[index].spriteName = "Hud_StarsDown";
		}
	}
}
