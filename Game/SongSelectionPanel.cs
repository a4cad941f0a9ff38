/*
 * Drives the song carousel used both to pick a single song to play and to fill a playlist,
 * depending on MenuRoot.CurrentMenuMode. OnEnable copies the profile's playlist, chooses the
 * starting card and starts the preview music. InitializeElementList builds the list of track IDs
 * sorted by title, and SetButton passes each visible card its ID so SongSelectionButton can draw
 * it. Card clicks come back as messages named SongSelected, LaunchTrackDownload or SongMissing,
 * which act only while the carousel is in its NORMAL state. Starting play or a playlist run sets
 * isGameLaunched, and ForwardTweenFinished then sends LaunchGame to MenuRoot; otherwise the end of
 * the tween may offer to download new songs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SongSelectionPanel : CarouselBase
{
    /// <summary>
    /// Set when play or a playlist run starts, read when the forward tween ends to send LaunchGame,
    /// and cleared in OnEnable.
    /// </summary>
    private bool isGameLaunched = false;

    public GameObject 
        SingleSongPanel,
        PlaylistPanel;

    // Element selected in the playlist panel

    private int currentlySelectedPlaylistTrackID = 0;
    
    /// <summary>
    /// Track ID of the slot chosen in the playlist panel, where 0 means none. It is passed to every
    /// card so the card can show add, replace or delete.
    /// </summary>
    public int CurrentlySelectedPlaylistTrackID
    {
        get { return this.currentlySelectedPlaylistTrackID; }
        set { this.currentlySelectedPlaylistTrackID = value; }
    }

    // Previous playlist configuration, retrieved from profile
    public int[] CurrentPlaylist;

    /// <summary>
    /// Track IDs in the order shown on the carousel, sorted by song title; SelectedButtonIndex and
    /// the other carousel indexes point into this list.
    /// </summary>
    private List<int> trackIDList = new List<int>();

    public GameObject[] Stars;
    public UILabel SongNumber;
    public UIButton iTunesButton, GooglePlayButton, AmazonButton;
    /// <summary>
    /// Store button that DisplayStars shows only when the selected track has a non-blank store
    /// link.
    /// </summary>
    UIButton stroreLinkButton;

    protected override void OnEnable()
    {
        // Reset on each opening, so no playlist slot is selected and, in playlist mode, the first
        // card is centred below.
        this.CurrentlySelectedPlaylistTrackID = 0;

        // See if we are in SINGLE mode
        if (this.SingleSongPanel)
        {
            // Only one of the two panels is active: the single-song panel in PLAY mode and the
            // playlist panel otherwise. The hidden one is also moved 300 units down.
            this.SingleSongPanel.gameObject.SetActive(MenuRoot.CurrentMenuMode == MenuRoot.MenuMode.PLAY);
            this.SingleSongPanel.transform.localPosition = new Vector3(0,
                (MenuRoot.CurrentMenuMode == MenuRoot.MenuMode.PLAY) ? 0 : -300,
                0
            );
        }

        // Retrieve current playlist from the profile
        GameCore.ChoreographyData user = GameCore.Singleton<GameCore.PlaylistProvider>.Instance.GetCurrentUser();
        if (user != null)
        {
            // A copy of the profile's IDs: changes to CurrentPlaylist reach the profile only when
            // StartPlaylist writes them back.
            this.CurrentPlaylist = new int[user.TrackIDs.Length];

            for (int i = 0; i < user.TrackIDs.Length; i++)
            {
                this.CurrentPlaylist[i] = user.TrackIDs[i];
            }
        }

        base.OnEnable();

        //See is we are in the playlist part
        if (this.PlaylistPanel)
        {
            this.PlaylistPanel.gameObject.SetActive(MenuRoot.CurrentMenuMode != MenuRoot.MenuMode.PLAY);
            this.PlaylistPanel.transform.localPosition = new Vector3(0,
                (MenuRoot.CurrentMenuMode == MenuRoot.MenuMode.PLAY) ? -300 : 0,
                0
            );

            // Update the playlist info
            if (MenuRoot.CurrentMenuMode != MenuRoot.MenuMode.PLAY)
            {
                // In playlist mode the panel is refreshed and its checkboxes are plugged; GoBack
                // and StartPlaylist unplug them.
                this.PlaylistPanel.SendMessage("UpdateChecking", 0);
                this.PlaylistPanel.SendMessage("UpdateInformation");
                this.PlaylistPanel.SendMessage("PlugCheckboxes", true);
            }
        }


        // Starts from the previous selection. In PLAY mode it is replaced by the last played track
        // when returning from a game, or by a random index when shuffle is on.
        int LastIndex = SelectedButtonIndex;

        if (MenuRoot.CurrentMenuMode == MenuRoot.MenuMode.PLAY)
        {
            if (GameCore.Singleton<GameCore.SessionState>.Instance.ReturnToLastTrack) // REVENIR A LA DERNIERE CHANSON
            {
                // GetIndexFromID gives -1 when the ID is not in the list.
                LastIndex = GetIndexFromID(GameCore.Singleton<GameCore.SessionState>.Instance.LastTrackId);
                // The flag is consumed so the next opening does not jump back again.
                GameCore.Singleton<GameCore.SessionState>.Instance.ReturnToLastTrack = false;
            }

            else if (GameCore.Singleton<GameCore.SessionState>.Instance.PlayShuffle) // JOUER DE LA MUSIQUE ALEATOIREMENT PARMI LES TRACKS DISPONIBLES
            {
                LastIndex = GameCore.RandomSource.Range(0, GetElementCount() - 1);
            }
        }
        else if (this.CurrentlySelectedPlaylistTrackID == 0) // the checked slot's song stays centred
            LastIndex = 0;



        // Shuffle applies to one opening only and is cleared in every mode.
        GameCore.Singleton<GameCore.SessionState>.Instance.PlayShuffle = false; // annule le play shuffle

        UpdateMenu(LastIndex);

        this.isGameLaunched = false;

        // Reads trackIDList at SelectedButtonIndex, so the list must hold the selected index here.
        this.MenuRoot.PlayMusic(this.trackIDList[this.SelectedButtonIndex], true);
        this.DisplayStars(true);
    }

    private void SongSelected()
    {
        // Clicks are ignored in any state other than NORMAL, such as LOCKED while the download
        // popup is open.
        if (carouselState != CarouselState.NORMAL)
            return;

        if (MenuRoot.CurrentMenuMode == MenuRoot.MenuMode.PLAY)
        {
            // Play the selected track
            GameCore.Singleton<GameCore.GameController>.Instance.CurrentTier = GameCore.Tier.SINGLE;
            // Stored so a later OnEnable with ReturnToLastTrack can centre this track again.
            GameCore.Singleton<GameCore.SessionState>.Instance.LastTrackId = this.trackIDList[this.SelectedButtonIndex];
            GameCore.Singleton<GameCore.GameController>.Instance.SetTrack(this.trackIDList[this.SelectedButtonIndex]);

            // Same venue rule as on the cards: EVenue.None falls back to the track's default
            // venue.
            if (MenuRoot.SelectedVenue == EVenue.None)
                GameCore.Singleton<GameCore.GameController>.Instance.Venue = GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrack(this.trackIDList[this.SelectedButtonIndex]).DefaultVenue;
            else
                GameCore.Singleton<GameCore.GameController>.Instance.Venue = MenuRoot.SelectedVenue;

            // Because of this flag, ForwardTweenFinished sends LaunchGame and IsSimpleTransition
            // returns false.
            this.isGameLaunched = true;

            if (MenuRoot != null)
                MenuRoot.LaunchGameJingle();

            ForwardTweener.Play(false);
        }
        else
        {
            // Change playlist
            if (this.PlaylistPanel)
            {
                // In playlist mode the chosen track goes to the playlist panel, then the cards are
                // redrawn so their icons match the new selection state.
                this.PlaylistPanel.SendMessage("UpdatePlaylistWithTrackID", this.trackIDList[this.SelectedButtonIndex]);
            }

            UpdateMenu(SelectedButtonIndex);

        }
    }

    private void BuySong(string ProductID)
    {
        if (carouselState != CarouselState.NORMAL)
            return;
        
        // Passes the product ID to the billing manager; nothing here waits for the result.
        GameCore.Singleton<GameCore.BillingManager>.Instance.TryToPurchaseProduct(ProductID);
    }

    private void SongMissing()
    {
        // Nothing is done for a pending or installing track beyond the state check.
        if (carouselState != CarouselState.NORMAL)
            return;
    }

    private void LaunchTrackDownload(string TrackID)
    {
        if (carouselState != CarouselState.NORMAL)
            return;

        // The ID arrives as the three-digit string built by SongSelectionButton, e.g. "007" parses
        // to 7; a non-numeric string makes int.Parse throw.
        int intTrackID = int.Parse(TrackID);
        // The download starts only for an existing track, and a false result from
        // CheckAndDownloadTrack shows the connection error popup.
        if (GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrack(intTrackID))
        {
            if (!(GameCore.Singleton<GameCore.DownloadManager>.Instance.CheckAndDownloadTrack(GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrack(intTrackID))))
                DisplayConnectionError();
        }
    }

    protected override void ForwardTweenFinished(UITweener tween)
    {
        base.ForwardTweenFinished(tween);

        // A launched game skips the new-song check and the playlist refresh.
        if (isGameLaunched)
        {
            if (MenuRoot)
                MenuRoot.SendMessage("LaunchGame");
        }
        else if (!this.firstReveal && !this.isNavigating) // not when the page fades out
        {
            // Check to see if there are some new songs 
            if (MenuRoot.CurrentMenuMode == MenuRoot.MenuMode.PLAY)
            {
                // Only in PLAY mode, and only when MenuRoot asks for a check, is the user offered
                // a download of every DOWNLOADABLE track.
                if (MenuRoot.NeedToCheckTracks)
                {
                    if (this.CheckNewSongs())
                    {
                        this.InitializeDownloadQuery();

                    }
                }
            }

            // Update the playlist info
            if (!this.firstReveal)
            {
                // In playlist mode the panel refreshes its information, including its lock status.
                if (MenuRoot.CurrentMenuMode != MenuRoot.MenuMode.PLAY) // mode playlist
                {
                    // This will update the panel lock status
                    if (this.PlaylistPanel)
                        this.PlaylistPanel.SendMessage("UpdateInformation");
                }
            }
        }
    }

    protected override void InitializeElementList()
    {
        // Both modes rebuild the list from the tracks with a non-zero ID. PLAY keeps all but
        // MISSING ones, so downloadable and installing tracks appear. Playlist mode keeps only
        // AVAILABLE or INSTALLED ones.
        if (MenuRoot.CurrentMenuMode == MenuRoot.MenuMode.PLAY)
        {
            this.trackIDList.Clear();

            // Produce track ID list
            int index = 0;
            int currentTrackID = -1;
            for (int i = 0; i < GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrackCount(); i++)
            {
                if (GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrackAt(i).ID != 0 && GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrackAt(i).Status != TrackData.DownloadStatus.MISSING)
                {
                    currentTrackID = GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrackAt(i).ID;
                    // Each ID is inserted at its title position, so the list ends up in title
                    // order whatever order the download manager holds the tracks in.
                    index = FindTrackIndex(currentTrackID);
                    if (index > -1)
                        this.trackIDList.Insert(index, currentTrackID);
                }
            }
        }
        else // mode playlist
        {
            this.trackIDList.Clear();

            // Produce track ID list
            int index = 0;
            int currentTrackID = -1;
            for (int i = 0; i < GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrackCount(); i++)
            {
                if (GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrackAt(i).ID != 0 && (GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrackAt(i).Status == TrackData.DownloadStatus.AVAILABLE || GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrackAt(i).Status == TrackData.DownloadStatus.INSTALLED))
                {
                    currentTrackID = GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrackAt(i).ID;
                    index = FindTrackIndex(currentTrackID);
                    if (index > -1)
                        this.trackIDList.Insert(index, currentTrackID);
                }
            }
        }
    }

    protected override int GetElementCount()
    {
        return this.trackIDList.Count;
    }

    protected override void SetButton(int ButtonIndex, int CurrentElement)
    {
        if (Buttons == null)
            return;

        if (Buttons.Length > ButtonIndex) //if button exists
        {
            if ((this.trackIDList != null)) // if there's an element
            {
                // A card whose index has no element in the list is left as it was rather than
                // cleared.
                if (trackIDList.Count > CurrentElement && CurrentElement >= 0) // if element is in the list
                    ((SongSelectionButton)Buttons[ButtonIndex]).SetTrackID(this.trackIDList[CurrentElement], MenuRoot.SelectedVenue, this.currentlySelectedPlaylistTrackID, MenuRoot.CurrentMenuMode);
            }
        }
    }

    // event qui correspond a la mice a jour de la base de doonees apres recuperation des donnees sur IOS ou ANDROID
    private void OnUpdateDataBase(TrackData trackdata)
    {
        // Database updates that arrive while the panel is hidden are ignored; OnEnable redraws the
        // cards when the panel opens again.
        if (!gameObject.activeSelf)
            return;

        UpdateMenu(SelectedButtonIndex);
    }

    protected override bool IsSimpleTransition()
    {
        // Only a game launch asks the base class for the non-simple transition.
        return !this.isGameLaunched;
    }

    /// <summary>
    /// True as soon as one track is DOWNLOADABLE; the loop stops at the first.
    /// </summary>
    bool CheckNewSongs()
    {
        bool NeedsDownload = false;

        for (int i = 0; i < GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrackCount(); i++)
        {
            if (GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrackAt(i).Status == TrackData.DownloadStatus.DOWNLOADABLE)
            {
                NeedsDownload = true;
                break;
            }
        }
        return NeedsDownload;
    }

    void InitializeDownloadQuery()
    {
        GameCore.MessageBoxData question = new GameCore.MessageBoxData();
        question.AssociatedMessage = "SONG_SELECTION_POPUP_DOWNLOAD_ALL";
        question.ButtonState = GameCore.Kind.CONFIRM;

        MessageBox.DisplayMessageBox(question);
        // The handler is added after the box is shown and removed again in OnMessageBoxClose, so
        // one answer is handled once.
        MessageBox.OnMessageBoxResult += OnMessageBoxClose;

        // Locking the carousel blocks SongSelected, BuySong and LaunchTrackDownload until the
        // answer arrives.
        this.carouselState = CarouselState.LOCKED;
    }

    void OnMessageBoxClose(GameCore.Status Result)
    {
        // Starts true, so NO and any answer other than YES close without an error. Only a YES
        // whose DownloadAllTracks returns false shows the connection error.
        bool CanDownload = true;
        // Unless the player clicked on "No"
        if (Result != GameCore.Status.NO)
        {
            if (Result == GameCore.Status.YES)
            {
                CanDownload = GameCore.Singleton<GameCore.DownloadManager>.Instance.DownloadAllTracks();
            }
        }

        // Unlocks the carousel whatever the answer was.
        this.carouselState = CarouselState.NORMAL;


        // Remove event
        MessageBox.OnMessageBoxResult -= OnMessageBoxClose;

        if (CanDownload == false)
            DisplayConnectionError();
    }

    /// <summary>
    /// Single OK popup with no result handler attached.
    /// </summary>
    void DisplayConnectionError()
    {
        GameCore.MessageBoxData question = new GameCore.MessageBoxData();
        question.AssociatedMessage = "SONG_SELECTION_POPUP_CONNEXION_ERROR";
        question.ButtonState = GameCore.Kind.OK;
        MessageBox.DisplayMessageBox(question);

        // pas de event ici desormais l'action est simple
    }

    protected override void UpdateMenu(int SelectedElement)
    {
        base.UpdateMenu(SelectedElement);

        // After the base update, MenuRoot's venue follows the centred track's default venue when
        // none is chosen, or the chosen venue otherwise. An out-of-range index leaves it as it
        // was.
        if (MenuRoot.SelectedVenue == EVenue.None)
        {
            if (this.trackIDList != null && SelectedButtonIndex >= 0)
            {
                if ((this.trackIDList.Count > SelectedButtonIndex))
                    this.MenuRoot.CurrentTrackVenue = GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrack(this.trackIDList[SelectedButtonIndex]).DefaultVenue;
            }
            return;
        }

        this.MenuRoot.CurrentTrackVenue = this.MenuRoot.SelectedVenue;
    }

    protected override void OnStateChanged()
    {
        base.OnStateChanged();

        // Preview music and stars run only in the NORMAL state and stop in every other state, such
        // as LOCKED.
        if (this.carouselState == CarouselState.NORMAL)
        {
            // Start playback of the selected track
            this.MenuRoot.PlayMusic(this.trackIDList[this.SelectedButtonIndex], true);
            this.DisplayStars(true);
        }
        else
        {
            // Stop playback
            this.MenuRoot.StopMusic();
            this.DisplayStars(false);
        }
    }

    void DisplayStars(bool Display)
    {
        if (Display)
        {
            // Display track note

            GameCore.ChoreographyData playlist = GameCore.Singleton<GameCore.PlaylistProvider>.Instance.GetCurrentUser();
            if (playlist != null)
            {
                float StarValue = 0.0f;
                // If the track appears more than once, the last entry's score wins; a track
                // without an entry shows 0 stars.
                foreach (GameCore.PlaylistEntry entry in playlist.Playlist)
                {
                    if (entry.TrackId == this.trackIDList[this.SelectedButtonIndex])
                        StarValue = entry.Score;
                }

                for (int index = 0; index < this.Stars.Length; index++)
                {
                    // Star i is full from a score of i+1, half from i+0.5 and empty below: a score
                    // of 2.5 gives two full stars and a half third star.
                    if (StarValue >= index + 1.0f)
                        this.Stars[index].GetComponent<UISprite>().spriteName = "Hud_StarsUp";
                    else if (StarValue >= index + 0.5f)
                        this.Stars[index].GetComponent<UISprite>().spriteName = "Hud_StarsHalf";
                    else
                        this.Stars[index].GetComponent<UISprite>().spriteName = "Hud_StarsDown";
                }
            }
            
            // The counter text changes only when showing; when hiding, the stars and counter only
            // get the message below.
            UpdateSongNumber();
        }

        // Every star and the counter get the same Play message with the show flag, whether showing
        // or hiding.
        for (int index = 0; index < this.Stars.Length; index++)
        {
            this.Stars[index].SendMessage("Play", Display);
        }

        if (this.SongNumber)
        {
            this.SongNumber.SendMessage("Play", Display);
        }
            
        if (stroreLinkButton)
        {
            string storeLink = GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrack(trackIDList[SelectedButtonIndex]).StoreLink;
            // A blank or whitespace-only link counts as no link.
            bool displayLinkButton = Display && storeLink != null && storeLink.Trim() != string.Empty;

            // The button changes only when its active or enabled state differs from the wanted
            // one. A disabled button that should stay hidden is deactivated; otherwise it is
            // activated and its enabled flag set. So a shown button that must hide first becomes
            // active but disabled, and the next call deactivates it.
            if (displayLinkButton != stroreLinkButton.gameObject.activeInHierarchy || displayLinkButton != stroreLinkButton.isEnabled)
            {
                if (!stroreLinkButton.isEnabled && !displayLinkButton)
                {
                    stroreLinkButton.gameObject.SetActive(false);
                }
                else
                {
                    stroreLinkButton.gameObject.SetActive(true);
                }

                stroreLinkButton.isEnabled = displayLinkButton;
            }
        }

    }

    void UpdateSongNumber()
    {
        if (SongNumber)
        {
            // Shown one-based: the first of 12 tracks reads "1/12".
            SongNumber.text = (this.SelectedButtonIndex + 1).ToString () + "/" + this.GetElementCount().ToString();
        }
    }

    protected override void GoBack()
    {
        base.GoBack();

        // Unplugs the playlist checkboxes that OnEnable plugged in playlist mode; preview music
        // stops in both modes.
        if (MenuRoot.CurrentMenuMode != MenuRoot.MenuMode.PLAY)
        {
            if (this.PlaylistPanel)
                this.PlaylistPanel.SendMessage("PlugCheckboxes", false);
        }

        this.MenuRoot.StopMusic();
    }

    void StartPlaylist()
    {
        // Nothing starts when the playlist holds no track ID above 0.
        if (!SetPlaylistStart())
            return;

        //Set parameters for module launch
        GameCore.Singleton<GameCore.GameController>.Instance.CurrentTier = GameCore.Tier.Class;
        GameCore.Singleton<GameCore.GameController>.Instance.SelectedMode = GameCore.Mode.FULL_CLASS;

        isGameLaunched = true;

        // Save current playlist to profile
        GameCore.ChoreographyData user = GameCore.Singleton<GameCore.PlaylistProvider>.Instance.GetCurrentUser();

        GameCore.Singleton<GameCore.GameController>.Instance.EndTime = GameCore.Clock.GetTime(-1);

        GameCore.Singleton<GameCore.GameController>.Instance.ElapsedTime = 0.0f; // time is not correctly managed
        GameCore.Singleton<GameCore.GameController>.Instance.StartTime = GameCore.Clock.GetTime();
        // StartTime is set 10 seconds before the current clock time.
        GameCore.Singleton<GameCore.GameController>.Instance.StartTime -= 10.0f;

        if (user != null)
        {
            // Writes the playlist back into the profile before UpdateUser is called. The loop
            // assumes CurrentPlaylist is at least as long as the profile's list, as it is when
            // OnEnable copied it.
            for (int i = 0; i < user.TrackIDs.Length; i++)
            {
                user.TrackIDs[i] = this.CurrentPlaylist[i];
            }
        }

        if (this.PlaylistPanel)
            this.PlaylistPanel.SendMessage("PlugCheckboxes", false);

        if (MenuRoot != null)
            MenuRoot.LaunchGameJingle();

        GameCore.Singleton<GameCore.PlaylistProvider>.Instance.UpdateUser();

        // When this tween ends, ForwardTweenFinished sends LaunchGame because isGameLaunched is
        // now set.
        ForwardTweener.Play(false);
    }

    /// <summary>
    /// Linear search returning the first matching position, or -1 when the ID is absent.
    /// </summary>
    public int GetIndexFromID(int TrackID)
    {
        int index = -1;
        for (int ii = 0; ii < this.trackIDList.Count; ii++)
        {
            if (this.trackIDList[ii] == TrackID)
            {
                index = ii;
                break;
            }
        }

        return index;
    }


    /// <summary>
    /// Stops any carousel motion before jumping, then refreshes the counter.
    /// </summary>
    public void GoToIndex(int Index)
    {
        this.StopCarousel();
        this.UpdateMenu(Index);
        UpdateSongNumber();
    }

    /// <summary>
    /// Set the properties for this game session
    /// </summary>
    bool SetPlaylistStart()
    {
        // The session starts on the first playlist entry above 0, using that track's default
        // venue; 0 or less marks an empty slot.
        int TestTrackID = GetFirstViableTrackID();
        if (TestTrackID > 0)
        {
            GameCore.Singleton<GameCore.GameController>.Instance.SetTrack(TestTrackID);
            GameCore.Singleton<GameCore.GameController>.Instance.Venue = GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrack(TestTrackID).DefaultVenue;
        }

        return (TestTrackID > 0);
    }

    /// <summary>
    /// Get the first viable track ID from the current playlist
    /// </summary>
    int GetFirstViableTrackID()
    {
        // 0 means no usable entry was found.
        int Result = 0;

        for (int i = 0; i < this.CurrentPlaylist.Length; i++)
        {
            if (this.CurrentPlaylist[i] > 0)
            {
                Result = this.CurrentPlaylist[i];
                break;
            }
        }

        return Result;
    }
    public void RefreshDisplay()
    {
        UpdateMenu(SelectedButtonIndex);
    }

    void GoToTrackStore()
    {
        // The link is opened with Application.OpenURL only when it is not blank.
        string storeLink = GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrack(trackIDList[SelectedButtonIndex]).StoreLink;
        if (storeLink != null && storeLink.Trim () != string.Empty)
        {
            Application.OpenURL(storeLink);
        }
    }

    /// <summary>
    /// Returns the index at which the track ID belongs in the trackIDList, following the alphabetical order of the track names
    /// </summary>
    /// <param name="TrackID">Track ID from which you want the index from</param>
    /// <returns>The location of the track ID in the trackIDList</returns>
    int FindTrackIndex(int TrackID)
    {
        // Defaults to the end, so a title greater than or equal to every listed one is appended,
        // and equal titles keep their arrival order.
        int result = this.trackIDList.Count;
        string currentTrackName = GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrack(TrackID).SongTitle;

        for (int i = 0; i < this.trackIDList.Count; i++)
        {
            // string.CompareTo compares with the current culture, e.g. "Bailando" goes before
            // "Cumbia".
            if (currentTrackName.CompareTo(GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrack(this.trackIDList[i]).SongTitle) < 0)
            {
                result = i;
                break;
            }
        }

        return result;
    }


}
