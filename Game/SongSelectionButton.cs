/*
 * Fills one song card in the selection carousel from the track data that the download manager
 * returns for an ID, and decides which message a click on the card sends. Awake finds the child
 * labels and sprites by their object names. SetTrackID must run before a click, since
 * CenterButtonClicked reads the track data it stores. SetTrackID picks the localization keys,
 * cover sprite, action icon and progress fill from the track's status and the menu mode. While a
 * track is pending or installing in play mode, Update turns the action icon in 45-degree steps.
 */
using UnityEngine;

public class SongSelectionButton : CarouselButton
{
    /// <summary>
    /// Tint given to the cover for playable tracks in play mode; other statuses leave the cover
    /// colour as it was.
    /// </summary>
    public Color AvailableColor = new Color(1, 1, 1, 1);

    /// <summary>
    /// Stays -1 until SetTrackID runs; it is the value formatted into the download request.
    /// </summary>
    private int TrackID = -1;

    private UILocalize title, MusicType, intensity, venue;

    private UIButton translucentButton;
    private UISprite background, buyButton;
    private TrackData trackData;
    private UIFilledSprite progressSprite;

    /// <summary>
    /// Set to false at the start of each SetTrackID display pass and turned on only for pending or
    /// installing tracks in play mode.
    /// </summary>
    private bool ShowConnecting = false;
    private float rotation = 0;
    /// <summary>
    /// Seconds between two 45-degree steps of the spinning icon.
    /// </summary>
    private float rotationInterval = 0.4f;
    private float CurrentIntervalTime = 0;

    protected override void Awake()
    {
        base.Awake();

        //get components
        translucentButton = GetComponent<UIButton>();

        // Children are matched by exact object name and any other name is ignored. A missing one
        // leaves its field null, and for the four labels that makes SetTrackID return before
        // updating the display.
        UILocalize[] localizeArray = gameObject.GetComponentsInChildren<UILocalize>();
        for (int i = 0; i < localizeArray.Length; i++)
        {
            if (localizeArray[i].gameObject.name == "00_Title")
                title = localizeArray[i];
            else if (localizeArray[i].gameObject.name == "01_MusicType")
                MusicType = localizeArray[i];
            else if (localizeArray[i].gameObject.name == "02_Intensity")
                intensity = localizeArray[i];
            else if (localizeArray[i].gameObject.name == "03_Venue")
                venue = localizeArray[i];
        }

        UISprite[] SpriteArray = GetComponentsInChildren<UISprite>();
        for (int i = 0; i < SpriteArray.Length; i++)
        {
            if (SpriteArray[i].gameObject.name == "Background")
                background = SpriteArray[i];
            else if (SpriteArray[i].gameObject.name == "BuySprite")
                buyButton = SpriteArray[i];
            else if (SpriteArray[i].gameObject.name == "ProgressMask")
                progressSprite = (UIFilledSprite)SpriteArray[i];
        }
    }

    void Update()
    {
        if (ShowConnecting)
        {
            CurrentIntervalTime += Time.deltaTime;
            // The icon turns in steps rather than smoothly: with the 0.4 s interval it moves 45
            // degrees about 2.5 times a second, and the timer is reset to zero, so leftover time
            // is dropped.
            if (CurrentIntervalTime > rotationInterval)
            {
                rotation -= 45.0f;
                // Keeps the angle bounded: after -360 the next step, -405, becomes -45.
                if (rotation < -360.0f)
                    rotation += 360;

                if (buyButton)
                {
                    // Sets the world rotation about the Z axis, while the non-download statuses in
                    // SetTrackID reset localRotation.
                    Quaternion NewRotation = Quaternion.AngleAxis(rotation, new Vector3(0.0f, 0.0f, 1.0f));
                    buyButton.transform.rotation = NewRotation;
                }
                CurrentIntervalTime = 0;
            }
        }
    }

    protected override void CenterButtonClicked()
    {
        // Cleared first so only the download case carries an argument. A MISSING track matches no
        // case, so MessageToSend keeps whatever value it held before.
        VariableToSend = string.Empty;
        switch (trackData.Status)
        {
            case TrackData.DownloadStatus.AVAILABLE:
            case TrackData.DownloadStatus.INSTALLED:
                MessageToSend = "SongSelected";
                break;
            case TrackData.DownloadStatus.DOWNLOADABLE:
                MessageToSend = "LaunchTrackDownload";
                // The ID is padded to three digits, so track 7 is sent as "007"; the panel parses
                // it back with int.Parse.
                VariableToSend = string.Format("{0:000}", TrackID);
                break;
            case TrackData.DownloadStatus.PENDING:
            case TrackData.DownloadStatus.INSTALLING:
                MessageToSend = "SongMissing";
                break;
        }
    }

    public void SetTrackID(int TrackID, EVenue SelectedVenue, int CurrentPlaylistTrackID, MenuRoot.MenuMode MenuMode)
    {
        this.TrackID = TrackID;
        // The track is looked up again on each call, so the card shows the download manager's
        // current status and progress.
        trackData = GameCore.Singleton<GameCore.DownloadManager>.Instance.GetTrack(TrackID);
        //update display
        if (!trackData)
            return;
        // Stops before any change if one of these children was not found in Awake. progressSprite
        // and translucentButton are checked later instead, so the card still draws without them.
        if (intensity == null || venue == null || background == null || title == null || MusicType == null || buyButton == null)
            return;
        switch (trackData.Intensity)
        {
            case GameCore.TrackIntensity.Low:
                intensity.key = "MENU_SONG_INTENSITY_LOW";
                break;

            case GameCore.TrackIntensity.Medium:
                intensity.key = "MENU_SONG_INTENSITY_MEDIUM";
                break;

            case GameCore.TrackIntensity.High:
                intensity.key = "MENU_SONG_INTENSITY_HIGH";
                break;
        }

        EVenue venueToUse;
        // EVenue.None means no venue was chosen in the menu, so the track's own default venue is
        // shown.
        if (SelectedVenue == EVenue.None)
            venueToUse = trackData.DefaultVenue;
        else
            venueToUse = SelectedVenue;

        switch (venueToUse)
        {
            case EVenue.LAR:
                venue.key = "MENU_SONG_VENUE_LAR";
                break;

            case EVenue.MYP:
                venue.key = "MENU_SONG_VENUE_MYP";
                break;

            case EVenue.NYN:
                venue.key = "MENU_SONG_VENUE_NYN";
                break;

            case EVenue.VIP:
                venue.key = "MENU_SONG_VENUE_VIP";
                break;
        }

        // The default case gives any other dancer the placeholder cover.
        switch (trackData.Dancer)
        {
            default:
                background.spriteName = "Extra_Cover_PlaceHolder";
                break;

            case EDancer.BetoC3:
                background.spriteName = "Menu_Cover_beto";
                break;

            case EDancer.GinaC3:
                background.spriteName = "Menu_Cover_Gina";
                break;

            case EDancer.KassC1:
                background.spriteName = "Menu_Cover_Kass";
                break;
        }
        
        // Title and dance type are used as localization keys, so the Localize calls at the end
        // turn them into text once every key is set.
        title.key = trackData.SongTitle;
        MusicType.key = trackData.DanceType;


        // -1 means no progress to show; only the downloadable, pending and installing cases set a
        // value from 0 to 1.
        float ProgressValue = -1;
        ShowConnecting = false;
        switch(MenuMode)
        {
            case MenuRoot.MenuMode.PLAY: 
                    switch (trackData.Status)
                    {
                        case TrackData.DownloadStatus.AVAILABLE:
                        case TrackData.DownloadStatus.INSTALLED:
                            background.color = AvailableColor;
                            buyButton.spriteName = "Menu_Button_Play";
                            buyButton.transform.localRotation = Quaternion.identity;
                            break;

                        case TrackData.DownloadStatus.DOWNLOADABLE:
                            // InstallProgress is a percentage, so 40 becomes 0.4 here.
                            ProgressValue = (float)trackData.InstallProgress / 100;
                            buyButton.spriteName = "Menu_Button_Download";
                            buyButton.transform.localRotation = Quaternion.identity;

                            break;

                        case TrackData.DownloadStatus.PENDING:
                        case TrackData.DownloadStatus.INSTALLING:
                            ProgressValue = (float)trackData.InstallProgress / 100;
                            buyButton.spriteName = "Menu_Button_Download_LoadingEffect";
                            // During a download the venue label shows the percentage instead, e.g.
                            // 7 gives "07%". The intensity label shows the queued text at exactly
                            // 0 and the downloading text above it.
                            venue.key = string.Format("{0:00}%", trackData.InstallProgress);

                            if (trackData.InstallProgress == 0)
                                intensity.key = "MENU_SONG_QUEUED_DOWNLOAD";
                            else
                                intensity.key = "MENU_SONG_DOWNLOADING";

                            // Starts the spinner in Update; the icon rotation is not reset here,
                            // so it continues from its last angle.
                            ShowConnecting = true;
                            CurrentIntervalTime = 0;
                            break;

                        case TrackData.DownloadStatus.MISSING:
                            buyButton.spriteName = "Menu_Button_Buy";
                            buyButton.transform.localRotation = Quaternion.identity;

                            break;
                    }
                    break;

            // Any mode other than PLAY is the playlist editor. The icon offers replace when
            // another slot's track is selected and delete when the card is that same track. When
            // no slot track is selected (ID 0 or below), it offers add.
            default:
                if (CurrentPlaylistTrackID > 0)
                {
                    buyButton.spriteName = (TrackID != CurrentPlaylistTrackID ? "FullClass_Button_PlaylistToReplace" : "FullClass_Button_PlaylistToDelete");
                }
                else
                {
                    buyButton.spriteName = "FullClass_Button_PlaylistToAdd";
                }                
                    
                break;
        }


        //make perfect pixel buyButton
        buyButton.MakePixelPerfect();

        //catch up translucmeter
        if (translucentButton)
        {
            // Copies the cover colour into all three button states so hovering or pressing does
            // not change the tint.
            translucentButton.hover = background.color;
            translucentButton.pressed = background.color;
            translucentButton.defaultColor = background.color;
        }

        //update progress bar
        if (ProgressValue >= 0)
        {
            // The mask covers the part not yet installed: at 40% progress fillAmount is 0.6, and
            // with no progress to show the mask is emptied.
            if (progressSprite)
                progressSprite.fillAmount = 1 - ProgressValue;
        }
        else
        {
            if (progressSprite)
                progressSprite.fillAmount = 0;
        }

        //Localize
        intensity.Localize();
        venue.Localize();
        title.Localize();
        MusicType.Localize();
    }
}
