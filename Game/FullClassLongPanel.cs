/*
 * Shows up to three class-pack buttons (core, banging and cardio) for packs the player has bought,
 * plus a get-more button, and centres them in a grid. It also handles the messages those buttons
 * send. A chosen pack whose tracks are all installed or pending sets up the shared GameController
 * for a full-class session and moves to the class-starting page. Otherwise an OK/Cancel box offers
 * to download the pack, and LastPackageIDClicked lets the box's callback find the pack again. The
 * store opens only when billing reports that it is online.
 */
using UnityEngine;
using GameCore;

public class FullClassLongPanel : BasePanel
{
    public UIGrid ButtonGrid;
    public FullClassSelectionButton CoreButton;
    public FullClassSelectionButton BangingButton;
    public FullClassSelectionButton CardioButton;
    public FullClassSelectionButton GetMoreButton;

    /// <summary>
    /// Written by ClassSelected before the download box opens and read by
    /// OnMessageBoxDownloadResult when the box answers.
    /// </summary>
    private string LastPackageIDClicked;
    /// <summary>
    /// Grid cell width in pixels that SetGridDisplay uses to centre the visible buttons.
    /// </summary>
    private float ButtonSize = 300.0f;

    protected override void OnEnable()
    {
        base.OnEnable();
        // The grid is rebuilt on every enable, so packs bought in the store show up when the
        // player comes back to this page.
        SetGridDisplay();
    }

    void GoToStore()
    {
        if (Singleton<BillingManager>.Instance.IsOnline)
        {
            GameObject uiMenu = GameObject.FindGameObjectWithTag("MenuPanel");
            if (uiMenu)
            {
                uiMenu.SendMessage("GoToNextPage", "MenuShop");
            }
        }
        else
        {
            MessageBoxData msgData = new MessageBoxData();
            msgData.AssociatedMessage = "MENU_STORE_DISABLED";
            msgData.ButtonState = Kind.OK;
            MessageBox.DisplayMessageBox(msgData);
        }
    }

    /// <summary>
    /// Unknown package IDs are ignored. The session duration is the sum of the track lengths minus
    /// 10 seconds: tracks of 240 and 300 seconds give 530.
    /// </summary>
    void ClassSelected(string PackageID)
    {
        if (Singleton<StoreManager>.Instance.Packages.ContainsKey(PackageID))
        {
            Package package = Singleton<StoreManager>.Instance.Packages[PackageID];
            LastPackageIDClicked = PackageID;
            bool tracksInstalled = CheckTracksInstalled(package);
            if (tracksInstalled)
            {
                Singleton<GameController>.Instance.CurrentTier = Tier.Class;
                Singleton<GameController>.Instance.SelectedMode = Mode.FULL_CLASS;
                Singleton<GameController>.Instance.PackageID = PackageID;
                Singleton<GameController>.Instance.FirstTrackIndex = 0;
                Singleton<GameController>.Instance.SessionLength = 0.0f;
                foreach (TrackData track in package.Tracks)
                    Singleton<GameController>.Instance.SessionLength += track.LengthSec;
                Singleton<GameController>.Instance.SessionLength -= 10;
                GoToNextPage("MenuInstantClassStarting");
            }
            else
            {
                MessageBoxData msgData = new MessageBoxData();
                msgData.ButtonState = Kind.OKCANCEL;
                msgData.AssociatedMessage = "MENU_FULL_DOWNLOAD_QUERY";
                // Subscribed here and removed in OnMessageBoxDownloadResult for either answer, so
                // Cancel also detaches the handler.
                MessageBox.OnMessageBoxResult += OnMessageBoxDownloadResult;
                MessageBox.DisplayMessageBox(msgData);
            }
        }
    }

    /// <summary>
    /// Pending tracks count as installed, so a pack that is still downloading starts without a
    /// second query. A pack with no tracks returns true.
    /// </summary>
    bool CheckTracksInstalled(Package PackageToTest)
    {
        bool AllInstalled = true;
        foreach (TrackData track in PackageToTest.Tracks)
        {
            AllInstalled = AllInstalled && (track.Status == TrackData.DownloadStatus.INSTALLED || track.Status == TrackData.DownloadStatus.PENDING);
        }
        return AllInstalled;
    }

    void OnMessageBoxDownloadResult(Status Result)
    {
        if (Result == Status.OK)
        {
            Package correspondingPackage = Singleton<StoreManager>.Instance.Packages[LastPackageIDClicked];
            foreach (TrackData track in correspondingPackage.Tracks)
            {
                if (track.Status != TrackData.DownloadStatus.INSTALLED && track.Status != TrackData.DownloadStatus.PENDING)
                {
                    // Tracks that are already installed or pending are skipped.
                    Singleton<DownloadManager>.Instance.CheckAndDownloadTrack(track);
                }
            }
        }
        MessageBox.OnMessageBoxResult -= OnMessageBoxDownloadResult;
    }

    void SetGridDisplay()
    {
        // Counts the buttons that end up visible; the grid offset below depends on it.
        int BoughtPack = 0;
        if (CoreButton)
        {
            // Each category button first picks its pack, then is shown only if that pack is
            // bought.
            CoreButton.SetPackIDFromCategory(Package.PackageCategory.CORE);
            if (CoreButton.PackageBought())
            {
                CoreButton.gameObject.SetActive(true);
                BoughtPack++;
            }
            else CoreButton.gameObject.SetActive(false);
        }
        if (BangingButton)
        {
            BangingButton.SetPackIDFromCategory(Package.PackageCategory.BANGING);
            if (BangingButton.PackageBought())
            {
                BangingButton.gameObject.SetActive(true);
                BoughtPack++;
            }
            else BangingButton.gameObject.SetActive(false);
        }
        if (CardioButton)
        {
            CardioButton.SetPackIDFromCategory(Package.PackageCategory.CARDIO);
            if (CardioButton.PackageBought())
            {
                CardioButton.gameObject.SetActive(true);
                BoughtPack++;
            }
            else CardioButton.gameObject.SetActive(false);
        }
        if (GetMoreButton)
        {
            GetMoreButton.SetProductID("StoreButton");
            // The get-more button shows whenever fewer than three packs are bought, and it counts
            // as one more visible button.
            if (BoughtPack < 3)
            {
                GetMoreButton.gameObject.SetActive(true);
                BoughtPack++;
            }
            else GetMoreButton.gameObject.SetActive(false);
        }
        if (ButtonGrid)
        {
            // Shifts the grid left by half a cell for each extra button so the row is centred:
            // with 3 visible buttons, x = -150 * 2 = -300.
            float val = -ButtonSize / 2.0f;
            ButtonGrid.transform.localPosition = new Vector3(val * (BoughtPack - 1), 0, 0);
            ButtonGrid.Reposition();
        }
    }
}
