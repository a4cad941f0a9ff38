/*
 * Runs the preview dialog for one store pack. SetProductID must run before the panel is activated.
 * It caches the pack and whether it is owned. OnEnable then fades the panel in with an alpha tween
 * and fills the cover, sound preview, coins panel, texts and buy button. ClosePreview reverses the
 * fade. When that tween ends, the panel deactivates and tells ShopPanel the preview is over. Store
 * download, billing failure and credits events refresh the display. The buy button's message
 * switches between BuyPack and DownloadPack depending on ownership.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GameCore;

public class ShopPreviewPanel : MonoBehaviour {

	private UITweener _transition = null;
	public GameObject ShopPanel;
	private string _productID;
	private bool _closing = false;
	
	public PackageButton PackageCover = null;
	public UILabel DescriptionTitle = null;
	public UILabel DescriptionText = null;
	public MenuButton BuyButton = null;
	public MenuButton GetFreeButton = null;
	public UILocalize BalanceLabel = null;
	
	private Package _currentAlbum;
	
	public ShopSoundPreview SoundPreview = null;
	
	private bool _lastIsConnectedValue = true;
	private int _tapPointsBalance = 0;

	public ShopMellatroCoinsPanel MellatroCoinsPanel;
	
	private bool _packageOrSongIsOwned = false;
	public GameObject OwnedWarningObject;
	
	// Use this for initialization
	private void Awake ()
	{
		// _transition starts null, so Awake builds the fade itself. Alpha is set to 0 first so the
		// panel is not visible before the tween starts.
		if (_transition == null)
		{
			gameObject.GetComponent<UIPanel>().alpha = 0.0f;
			gameObject.AddComponent<TweenAlpha>();
		
			_transition = GetComponent<TweenAlpha>();
			((TweenAlpha)_transition).from = 0.0f;
			_transition.duration = Singleton<SessionState>.Instance.ShopPanelDuration;
		}
		
		if (_transition)
		{
			// onFinished fires at the end of both the fade-in and the fade-out;
			// ForwardTweenFinished tells them apart through _closing.
			_transition.onFinished += this.ForwardTweenFinished;
		}
		
		Singleton<TapPointsManager>.Instance.CreditsObtained += UpdateTapPoints;
		Singleton<StoreManager>.Instance.DownloadCompleted += SetInformation;
		Singleton<BillingManager>.Instance.PurchaseFailed += OnPurchaseResumed;
	}
	
	// Each opening fades in again and shows the pack given by SetProductID.
	private void OnEnable()
	{
		_closing = false;
		_transition.Play(true);
		SetInformation();
	}
	
	void OnDestroy()
	{
		if (_transition)
		{
			_transition.onFinished -= this.ForwardTweenFinished;
		}
		
		Singleton<TapPointsManager>.Instance.CreditsObtained -= UpdateTapPoints;
		Singleton<StoreManager>.Instance.DownloadCompleted -= SetInformation;
		Singleton<BillingManager>.Instance.PurchaseFailed -= OnPurchaseResumed;
	}
	
	// Called when a tween finished.
	private void ForwardTweenFinished(UITweener tween)
	{
		// _closing is set only by ClosePreview, so deactivation happens only after the fade-out,
		// never after a fade-in.
		if(_closing)
		{
			gameObject.SetActive(false);
			
			if (ShopPanel)
			{
				ShopPanel.GetComponent<ShopPanel>().PreviewFinished();
			}
		}
		else if (BuyButton != null && GetFreeButton != null)
		{
			// After a fade-in the button states are re-checked, because their Inactive flags may
			// have changed while the panel was hidden.
			BuyButton.CheckState();
			GetFreeButton.CheckState();
		}
	}

	public void SetProductID(string NewProductID)
	{
		_productID = NewProductID;
		// The id must be a key of StoreManager.Packages; there is no ContainsKey check here.
		// Ownership is cached now and read again in SetInformation.
		_currentAlbum = Singleton<StoreManager>.Instance.Packages[_productID];
		
		_packageOrSongIsOwned = Singleton<StoreManager>.Instance.IsAlbumOwned(_currentAlbum.StoreProductID);
	}
	
	// Start the Buying process.
	private void BuyPack()
	{
		// An empty id skips the purchase. The wait box stays up until OnPurchaseResumed closes it
		// on a billing failure or when the app regains focus.
		if(_productID.Length > 0)
		{
			DisplayWatingMessageBox();
			Singleton<BillingManager>.Instance.TryToPurchaseProduct(_productID);
			if (MellatroCoinsPanel)
			{
				MellatroCoinsPanel.HideCoins();
			}
		}
	}
	
	// Start the downloading process.
	private void DownloadPack()
	{
		if(_productID.Length > 0)
		{
			if (_currentAlbum)
			{
				foreach (TrackData oneTrack in _currentAlbum.Tracks)
				{
					Singleton<DownloadManager>.Instance.CheckAndDownloadTrack(oneTrack);
				}
			}
		}
	}
	
	// Start the 'Get for free' process.
	private void GetPackForFree()
	{
		// This is true only after a credits event has arrived since the last SetInformation, so
		// the cost is not deducted against a stale balance.
		if (_lastIsConnectedValue)
		{
			if (_currentAlbum != null)
			{
				// The credit cost is deducted first, then the product is enabled as owned.
				Singleton<TapPointsManager>.Instance.RetireScorePoint(_currentAlbum.MellatroCoinsCost);
				Singleton<StoreManager>.Instance.EnableFreeProduct(_currentAlbum.StoreProductID);
			}
		}
	}
	
	private void ToggleMellatroCoins()
	{
		if (MellatroCoinsPanel)
		{
			MellatroCoinsPanel.ToggleCoins();
		}
	}
	
    private void AddPoints()
    {
		Singleton<TapPointsManager>.Instance.AddScorePoint();
    }
	
	private void ClosePreview()
	{
		_closing = true;
		// Only the reverse fade is started here; deactivation waits for ForwardTweenFinished.
		_transition.Play(false);
		
		if (SoundPreview)
		{
			SoundPreview.StopPreview();
		}
	}
	
	private void SetInformation()
	{
		if (PackageCover)
		{
			PackageCover.SetProductID(_productID);
		}

		if (SoundPreview)
		{
			SoundPreview.SetProductID(_productID);
		}
		
		if (MellatroCoinsPanel)
		{
			MellatroCoinsPanel.SetProductID(_productID);
		}
		
		if (_currentAlbum)
		{
			_packageOrSongIsOwned = Singleton<StoreManager>.Instance.IsAlbumOwned(_currentAlbum.StoreProductID);
			
			if (DescriptionTitle)
			{
				DescriptionTitle.text = Localization.instance.Get(_currentAlbum.ClassTitle);
			}
			
			if (DescriptionText)
			{
				DescriptionText.text = _currentAlbum.Description;
			}
			
			SetBuyButtonInformation();
			
			if (GetFreeButton)
			{
				GetFreeButton.gameObject.SetActive(!_packageOrSongIsOwned);
			}

			if (OwnedWarningObject)
			{
				bool activate = false;
				if (_currentAlbum)
				{
					// The warning shows only for a pack with no Parent that is not owned, when at
					// least one other pack is owned. For example, viewing an unowned top-level
					// pack while owning one of its children shows it.
					if (_currentAlbum.Parent == null && !Singleton<StoreManager>.Instance.IsAlbumOwned(_currentAlbum.StoreProductID))
					{
						// If the package is the world pack, it potentially has a child, so we check if one is owned.
						// If at least one is, then we display the warning.
						foreach (KeyValuePair<string, Package> item in Singleton<StoreManager>.Instance.Packages)
						{
							Package otherPackage = item.Value;
							// This is a reference comparison, so only the pack being shown is
							// skipped.
							if (otherPackage != _currentAlbum)
							{
								if (Singleton<StoreManager>.Instance.IsAlbumOwned(otherPackage.StoreProductID))
								{
									activate = true;
									break;
								}
							}
						}
					}
				}
				OwnedWarningObject.SetActive(activate);
			}
		}
		
		UpdateCreditsInformations();
	}
	
	private void UpdateCreditsInformations()
	{
		Singleton<TapPointsManager>.Instance.AskForCredits();
		// Until the credits event answers, the cached balance is displayed and free purchase stays
		// blocked.
		_lastIsConnectedValue = false;
		DisplayTapPoints(_tapPointsBalance);
	}
	
	// Update the amount of free product.
	private void UpdateTapPoints(int TapPoints)
	{
		_lastIsConnectedValue = true;
		DisplayTapPoints(TapPoints);
	}
	
	private void DisplayTapPoints(int TapPoints)
	{
		_tapPointsBalance = TapPoints;
		if (BalanceLabel)
		{
			// The formatted balance text itself is used as the localisation key before Localize
			// runs.
			BalanceLabel.key = String.Format (Localization.instance.Get("MENU_SHOP_CURRENCY"), TapPoints);
			BalanceLabel.Localize();
		}
	}
	
	// Watting screen closing
	private void OnPurchaseResumed ()
	{
		MessageBox.CloseMessageBox();
		SetInformation();
	}
	
	private void OnApplicationFocus(bool Focus)
	{
		if(Focus)
		{
			// Regaining focus is treated like a finished or failed purchase: the wait box closes
			// and ownership and buttons are reread.
			OnPurchaseResumed();
		}
	}
	
	// Launch the wait screen when buying a product
	private void DisplayWatingMessageBox ()
	{
		MessageBoxData MessageInfos = new MessageBoxData();
		MessageInfos.AssociatedMessage = "MENU_SHOP_WAIT";
		MessageInfos.ButtonState = Kind.None;
		MessageBox.DisplayMessageBox(MessageInfos);
	}

	private void PlaySound(string Sound)
	{
		// The menu root is looked up by name on each call.
		GameObject menuRoot =  GameObject.Find("MenuRoot");

        if (menuRoot)
        {
            menuRoot.SendMessage("PlaySound", Sound);
        }
	}
	
	private void Update()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				ClosePreview();
			}
		}
	}
	
	private void TrackDataUpdated(TrackData Data)
	{
		SetBuyButtonInformation();
	}
	
	// Downloading if a track is, else to download if a track still is, else the tracks' status.
	private TrackData.DownloadStatus CheckPackageDownloadingStatus()
	{
		// An album with no tracks reports DOWNLOADABLE.
		TrackData.DownloadStatus packageDownloadingStatus = TrackData.DownloadStatus.DOWNLOADABLE;
		if (_currentAlbum != null)
		{
			for (int counterTrack = 0; counterTrack < _currentAlbum.Tracks.Count; counterTrack++)
			{
				// The first track is always taken. After that, a later track overwrites the result
				// only while the result is not DOWNLOADABLE, or when that track is INSTALLING.
				// INSTALLING stops the loop. For statuses INSTALLED, DOWNLOADABLE, INSTALLED the
				// result becomes INSTALLED, then DOWNLOADABLE, and stays DOWNLOADABLE.
				if(counterTrack == 0 || packageDownloadingStatus != TrackData.DownloadStatus.DOWNLOADABLE || _currentAlbum.Tracks[counterTrack].Status == TrackData.DownloadStatus.INSTALLING)
				{
					packageDownloadingStatus = _currentAlbum.Tracks[counterTrack].Status;
					if (packageDownloadingStatus == TrackData.DownloadStatus.INSTALLING)
						break;
				}
			}
		}
		
		return packageDownloadingStatus;
	}

	private void SetBuyButtonInformation()
	{
		if (BuyButton)
		{
			string buttonLabel = String.Empty;
			string buttonSprite = "Menu_Button_Popup";
			bool buttonIsActive = true;
			if (_packageOrSongIsOwned)
			{
				TrackData.DownloadStatus packageDownloadingStatus = CheckPackageDownloadingStatus();
				// Any other status leaves the label empty and the button active.
				switch (packageDownloadingStatus)
				{
				case TrackData.DownloadStatus.DOWNLOADABLE:
					buttonLabel = Localization.instance.Get("MENU_SHOP_DOWNLOAD");
					break;
				case TrackData.DownloadStatus.INSTALLING:
					buttonLabel = Localization.instance.Get("MENU_SONG_DOWNLOADING");
					buttonSprite = "Menu_Button_Popup_Pressed";
					buttonIsActive = false;
					break;
				case TrackData.DownloadStatus.INSTALLED:
					buttonLabel = Localization.instance.Get("MENU_PACKAGE_DOWNLOADED");
					buttonSprite = "Menu_Button_Popup_Pressed";
					buttonIsActive = false;
					break;
				}
				
				// Owned and unowned packs place the button at different heights. MessageToSend
				// names the method of this class that a click calls.
				BuyButton.transform.localPosition = new Vector3(0f, 25f, 0f);
				BuyButton.MessageToSend = "DownloadPack";
			}
			else
			{
				buttonLabel = Localization.instance.Get("MENU_SHOP_BUY") + " (" + _currentAlbum.Price + ")";
				BuyButton.transform.localPosition = new Vector3(0f, 45f, 0f);
				BuyButton.MessageToSend = "BuyPack";
			}
			
			// Inactive is set before CheckState so the button's visual state reflects it.
			BuyButton.Inactive = !buttonIsActive;
			BuyButton.CheckState();
			BuyButton.SetSprite(buttonSprite);
			BuyButton.SetLabel(buttonLabel);
		}
	}
}
