/*
 * Carousel button that shows one venue's cover: it picks the background sprite by venue name and
 * resizes the buy sprite to its pixel size.
 */
using UnityEngine;

public class VenueSelectionButton : CarouselButton {
	private UISprite BackgroundSprite;
	private UISprite BuySprite;
	private EVenue WhichVenue;

	protected override void Awake() {
		base.Awake();
		UISprite[] Sprites = GetComponentsInChildren<UISprite>();
		for (int i = 0; i < Sprites.Length; ++i) {
			if (Sprites[i].gameObject.name == "BuySprite") {
				BuySprite = Sprites[i];
			}
			else if (Sprites[i].gameObject.name == "Background") {
				BackgroundSprite = Sprites[i];
			}
		}
	}
	
	protected override void CenterButtonClicked() {
		VariableToSend = null;
	}
	
	public void SetVenueIndex(EVenue NewVenue) {
		WhichVenue = NewVenue;
		// For example, a venue named X selects the sprite Menu_Cover_X.
		BackgroundSprite.spriteName = "Menu_Cover_" + WhichVenue.ToString();
		BuySprite.MakePixelPerfect();
	}
}
