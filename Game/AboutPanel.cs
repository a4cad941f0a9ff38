/*
 * Shows the about page, with a social-sharing toggle, terms and privacy web views, a FAQ link and
 * a purchase-restore action. On enable it copies the current user's sharing flag into a local
 * field and refreshes the label. Toggling changes only that local copy. Save writes it back to the
 * profile, persists it through UpdateUser and then asks the menu root to go back. Opening either
 * web view clears CanGoBack, and both back paths hide the web views after the base handling.
 */
using UnityEngine;

public class AboutPanel : BasePanel 
{
#region public fields
    public MenuButton SharingButton;
    public MellatroWebView TOSWebviewObject;
    public MellatroWebView PPWebviewObject;
    public GameObject RestoreButton;
#endregion
#region private fields
    /// <summary>
    /// Defaults to on when there is no current user; otherwise OnEnable overwrites it from the
    /// profile.
    /// </summary>
    private bool _IsSocialSharingActivated = true;
#endregion
#region public methods
    public AboutPanel()
    {

    }
#endregion
#region MonoBehaviour methods
    protected override void OnEnable()
    {
        base.OnEnable();
        var profile = GameCore.Singleton<GameCore.PlaylistProvider>.Instance.GetCurrentUser();
        if (profile != null)
        {
            _IsSocialSharingActivated = profile.SocialSharingActivated;
        }
        UpdateDisplay();
    }
#endregion

#region Local methods
    private static string kTOSUrl;
    private static string kPPUrl;
    private void ToggleSharing()
    {
        // Changes only the local copy; nothing reaches the profile until Save runs.
        _IsSocialSharingActivated = !_IsSocialSharingActivated;
        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        if (this.SharingButton != null)
        {
            string newLoc;
            if (this._IsSocialSharingActivated)
                newLoc = "MENU_SETTINGS_CUES_ON";
            else
                newLoc = "MENU_SETTINGS_CUES_OFF";
            // The label text is fetched from Localization on every refresh, using the ON key when
            // sharing is active and the OFF key otherwise.
            SharingButton.SetLabel(Localization.instance.Get(newLoc));
        }

        if (RestoreButton != null)
        {
            // Puts the restore button back at the same fixed local position on every refresh,
            // whatever position it had before.
            RestoreButton.transform.localPosition = new Vector3(0f, -768f, 0f);
        }
    }

    private void Save()
    {

        var profile = GameCore.Singleton<GameCore.PlaylistProvider>.Instance.GetCurrentUser();
        // With no current user the local flag is dropped, and the panel still goes back.
        if (profile != null)
        {
            profile.SocialSharingActivated = _IsSocialSharingActivated;
            GameCore.Singleton<GameCore.PlaylistProvider>.Instance.UpdateUser();

        }

        menuRoot.SendMessage("GoBack");

    }

    private void ShowTOS()
    {
        if (this.TOSWebviewObject != null)
        {
            TOSWebviewObject.Url = "http://www.publisher.example/mobile_app_tos.htm";
            TOSWebviewObject.gameObject.SetActive(true);
            // Stays false while a web view is open; ClickedBack sets it back to true.
            CanGoBack = false;
        }
    }

    private void ShowPP()
    {
        if (this.PPWebviewObject != null)
        {
            PPWebviewObject.Url = "http://publisher.example/mobile-privacy-policy.html";
            PPWebviewObject.gameObject.SetActive(true);
            CanGoBack = false;
        }
    }
    protected override void GoBack()
    {
        // Base GoBack marks the panel as navigating and plays its tween backward; the web views
        // are then hidden so neither stays shown.
        base.GoBack();
        if (this.TOSWebviewObject != null)
        {
            TOSWebviewObject.gameObject.SetActive(false);
        }

        if (this.PPWebviewObject != null)
        {
            PPWebviewObject.gameObject.SetActive(false);
        }
    }

    public override void ClickedBack()
    {
        base.ClickedBack();
        if (this.TOSWebviewObject != null)
        {
            TOSWebviewObject.gameObject.SetActive(false);
        }

        if (this.PPWebviewObject != null)
        {
            PPWebviewObject.gameObject.SetActive(false);
        }
    }

    private void GoToFAQ()
    {
        Application.OpenURL(@"http://publisher.example/faqs");
    }

    private void RestorePurchases()
    {

        // Restoring is handled only by asking the billing manager singleton to query the
        // inventory.
        GameCore.Singleton<GameCore.BillingManager>.Instance.QueryInventory();

    }
#endregion

}
