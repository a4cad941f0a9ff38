/*
 * Shows one page of the current playlist on a row of checkboxes. Each checkbox is labelled with
 * its track's 1-based position in SelectionPanel's list, or "-" for an empty slot holding 0. A
 * slot index is page times checkbox count plus checkbox index into SelectionPanel.CurrentPlaylist,
 * which this panel both reads and writes. Checking a box makes SelectionPanel jump to that slot's
 * track. The arrows change the page and reselect the first box. UpdatePlaylistWithTrackID writes
 * or clears a track in the last checked slot.
 */
using UnityEngine;
using GameCore;

public class SongPlaylistPanel : MonoBehaviour {

	// Arrow to change playlist.
	public UIButton LeftArrow;
	public UIButton RightArrow;
	
	// Checkboxes
	public UICheckbox[] SongButtons;
	
	// Labels on the Buttons
	private UILabel[] _songNumbers;

	public UILabel PagesLabel;
	public SongSelectionPanel SelectionPanel;

	private int _lastButtonCheck = 0;
	private int _currentPlaylistPage = 0;
	private int _playlistPageCount = 1;

	// Use this for initialization
	void OnEnable ()
	{	
		ChoreographyData mySelection = Singleton<PlaylistProvider>.Instance.GetCurrentUser();
		_songNumbers = new UILabel[SongButtons.Length];
		for (int counter = 0 ; counter < SongButtons.Length ; ++counter)
		{
			// Each checkbox's first child label shows its slot's track number.
			_songNumbers[counter] = SongButtons[counter].GetComponentInChildren<UILabel>();
		}

		if (mySelection != null)
		{
			// This holds the last page index rather than a count: 16 track ids over 8 buttons give
			// 16 / 8 - 1 = 1, so pages 0 and 1.
			_playlistPageCount = mySelection.TrackIDs.Length / SongButtons.Length - 1;
			UpdateInformation();
		}
	}
	
	// Set the display information
	private void UpdateInformation()
	{
		if (LeftArrow)
		{
			LeftArrow.isEnabled = _currentPlaylistPage > 0;
		}
		
		if (RightArrow)
		{
			RightArrow.isEnabled = _currentPlaylistPage < _playlistPageCount;
		}
		
		if (PagesLabel)
		{
			// Both numbers are shown 1-based, so page 0 with a last index of 1 reads "1 / 2".
			PagesLabel.text = (_currentPlaylistPage + 1).ToString() + " / " + (_playlistPageCount + 1).ToString();
		}

		int currentSelection = 0;
		int tabPosition = _currentPlaylistPage * SongButtons.Length;
		
		for (int counter = 0 ; counter < _songNumbers.Length ; ++counter)
		{
			if (SelectionPanel.CurrentPlaylist.Length > 0)
			{
				// CurrentPlaylist must cover every slot of every page; on page 1 with 8 buttons
				// the labels read slots 8 to 15.
				currentSelection = SelectionPanel.CurrentPlaylist[tabPosition + counter];
				if (currentSelection != 0)
				{
					_songNumbers[counter].text = (SelectionPanel.GetIndexFromID(currentSelection) + 1).ToString();
				}
				else
				{
					_songNumbers[counter].text = "-";
				}
			}
		}
	}
	
	// Plug (or unplug) all Checkboxes.
	// pragma MARK - Checkbox
	public void PlugCheckboxes(bool Plug)
	{
		if (Plug)
		{
			// Each checkbox has its own handler because onStateChange passes only the new state,
			// not which checkbox changed. This requires at least eight checkboxes.
			SongButtons[0].onStateChange += this.StateChanged00;
			SongButtons[1].onStateChange += this.StateChanged01;
			SongButtons[2].onStateChange += this.StateChanged02;
			SongButtons[3].onStateChange += this.StateChanged03;
			SongButtons[4].onStateChange += this.StateChanged04;
			SongButtons[5].onStateChange += this.StateChanged05;
			SongButtons[6].onStateChange += this.StateChanged06;
			SongButtons[7].onStateChange += this.StateChanged07;
		}
		else
		{
			SongButtons[0].onStateChange -= this.StateChanged00;
			SongButtons[1].onStateChange -= this.StateChanged01;
			SongButtons[2].onStateChange -= this.StateChanged02;
			SongButtons[3].onStateChange -= this.StateChanged03;
			SongButtons[4].onStateChange -= this.StateChanged04;
			SongButtons[5].onStateChange -= this.StateChanged05;
			SongButtons[6].onStateChange -= this.StateChanged06;
			SongButtons[7].onStateChange -= this.StateChanged07;
		}
	}
	
	// All the StateChanged below are for each checkbox.
	private void StateChanged00(bool Checked)
	{
		// Only checking reacts; unchecking, which happens when another box is checked, is ignored.
		if (Checked)
		{
			UpdateChecking(0);
		}
	}
	private void StateChanged01(bool Checked)
	{
		if (Checked)
		{
			UpdateChecking(1);
		}
	}
	private void StateChanged02(bool Checked)
	{
		if (Checked)
		{
			UpdateChecking(2);
		}
	}
	private void StateChanged03(bool Checked)
	{
		if (Checked)
		{
			UpdateChecking(3);
		}
	}
	private void StateChanged04(bool Checked)
	{
		if (Checked)
		{
			UpdateChecking(4);
		}
	}
	private void StateChanged05(bool Checked)
	{
		if (Checked)
		{
			UpdateChecking(5);
		}
	}
	private void StateChanged06(bool Checked)
	{
		if (Checked)
		{
			UpdateChecking(6);
		}
	}
	private void StateChanged07(bool Checked)
	{
		if (Checked)
		{
			UpdateChecking(7);
		}
	}
	
	// Control the current Selection.
	private void UpdateChecking(int CheckboxIndex)
	{
		// Page 1 with 8 buttons and checkbox 3 gives slot 11.
		int key = _currentPlaylistPage * SongButtons.Length + CheckboxIndex;
		int trackId = SelectionPanel.CurrentPlaylist[key];
		
		SelectionPanel.CurrentlySelectedPlaylistTrackID = trackId;
		// A 0 id is an empty slot, so the selection panel only refreshes instead of jumping to a
		// track.
		if (trackId != 0)
		{
			SelectionPanel.GoToIndex(SelectionPanel.GetIndexFromID(trackId));
		}
		else
		{
			SelectionPanel.RefreshDisplay();
		}

		// This is remembered as the slot that UpdatePlaylistWithTrackID writes into.
		_lastButtonCheck = CheckboxIndex;
	}
	
	// pragma MARK - Arrows
	// Function received when clicking on an arrow for playlist change.
	private void PlaylistChange(string Direction)
	{
		// Any other direction string leaves the page unchanged but still reselects the first
		// checkbox.
		if (Direction == "Next")
		{
			_currentPlaylistPage++;
		}
		else if (Direction == "Previous")
		{
			_currentPlaylistPage--;
		}

		if (_currentPlaylistPage < 0)
		{
			_currentPlaylistPage = 0;
		}
		else if (_currentPlaylistPage > _playlistPageCount)
		{
			_currentPlaylistPage = _playlistPageCount;
		}
		
		
		// Clearing and then setting the first checkbox leaves it checked even if it already was.
		// UpdateChecking(0) then selects the first slot of the new page directly.
		SongButtons[0].isChecked = false;
		SongButtons[0].isChecked = true;
		UpdateChecking(0);
		UpdateInformation ();

	}
	
	// pragma MARK - Track Selection
	private void UpdatePlaylistWithTrackID (int TrackID)
	{
		// Update Playlist.
		int key = _currentPlaylistPage * SongButtons.Length;
		// update (or not) current checkbox position.
		int buttonKey = key + _lastButtonCheck;

		// Choosing a different track writes it into the slot. Choosing the track already there
		// clears the slot to 0 and the selection with it.
		if (SelectionPanel.CurrentPlaylist[buttonKey] != TrackID)
		{
			SelectionPanel.CurrentPlaylist[buttonKey] = TrackID;
			SelectionPanel.CurrentlySelectedPlaylistTrackID = TrackID;

			GoToNextFreeTrack();
		}
		else
		{
			SelectionPanel.CurrentPlaylist[buttonKey] = 0;
			SelectionPanel.CurrentlySelectedPlaylistTrackID = 0;
		}
		
		UpdateInformation();
	}
	
	private void GoToNextFreeTrack()
	{
	}
}
