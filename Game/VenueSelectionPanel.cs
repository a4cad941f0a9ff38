/*
 * Carousel over five venues that starts on the track's current venue, stores the chosen venue in
 * the menu root and then asks the root to go back. Carousel indices run one above EVenue values,
 * so element 1 is venue 0. The venue name label tweens out while the carousel moves and tweens
 * back in, refreshed, once it returns to NORMAL.
 */
using UnityEngine;

public class VenueSelectionPanel : CarouselBase {

	public UILocalize VenueName;
	private UITweener VenueNameTween;

	private int NumberOfVenues = 5;
	/// <summary>
	/// Set true after the forward tween and false on leaving NORMAL, so each tween plays once per
	/// state change.
	/// </summary>
	private bool VenueNameTweenedOut = true;

	protected override void Awake() {
		base.Awake();
		if (VenueName) {
			VenueNameTween = VenueName.gameObject.GetComponent<UITweener>();
		}
	}

	protected override void OnEnable() {
		// Converts the venue to a carousel index with the +1 offset used throughout.
		SelectedButtonIndex = ((int)menuRoot.CurrentTrackVenue) + 1;
		base.OnEnable();
		SetVenueName();
	}

	private void VenueSelected() {
		menuRoot.SelectedVenue = (EVenue)(SelectedButtonIndex-1);
		menuRoot.SendMessage("GoBack");
	}

	protected override void InitializeElementList() {
		NumberOfVenues = 5;
	}
	
	protected override int GetElementCount () {
		return NumberOfVenues;
	}
	
	protected override void SetButton(int ButtonIndex, int CurrentElement) {
		((VenueSelectionButton)Buttons[ButtonIndex]).SetVenueIndex(((EVenue)(CurrentElement-1)));
	}

	protected override void OnStateChanged () {
		base.OnStateChanged();
		if (carouselState == CarouselState.NORMAL) {
			if (!VenueNameTweenedOut) {
				if (VenueName != null) {
					SetVenueName();
					if (VenueNameTween) {
						VenueNameTween.Play(true);
					}
					VenueNameTweenedOut = true;
				}
			}
		}
		else {
			if (VenueNameTweenedOut) {
				if (VenueNameTween) {
					VenueNameTween.Play(false);
				}
			}
			VenueNameTweenedOut = false;
		}
	}

	private void SetVenueName() {
		EVenue WhichVenue = (EVenue)(SelectedButtonIndex-1);
		// The key ends in the upper-cased EVenue name.
		VenueName.key = "MENU_SONG_VENUE_" + WhichVenue.ToString().ToUpper();
		VenueName.Localize();
	}
}
