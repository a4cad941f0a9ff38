using UnityEngine;
using System;
using System.Collections.Generic;
using PlayHaven;
using GameCore;

public class ShopPanel : BasePanel
{
	private float _timeBasedSample;
	private float _panelTransitionDuration = 0.3f;
	private float _sampleValue;
	private enum PanelState
	{
		Idle,
		Showing,
		Hiding,
		Waiting,
		Previewing,
		Pending
	}
	private PanelState _currentState;
	
	private List<UITweener> _transitionTweeners = new List<UITweener>();
	private List<string> _packsIDByInterest = new List<string>();
	private int _secondsOnlineWhilePack = 0;

	public PackageButton FullPackButton; // The button for the Full pack.
	public PackageButton CorePackButton; // The button for the Core pack.
	public PackageButton BangingPackButton; // The button for the banging pack.
	public PackageButton CardioPackButton; // The button for the Cardio pack.
	
	public GameObject PreviewPanel; // The panel used to preview the pack.
	
	public GameObject OffSpriteGroup; // The group to enable/disable based if there is an offer and if the player already owns the full pack.
	public UILabel OffLabel; // The label used to display the amount of discount.
	
	private bool _seePackFromPlayHaven = false;
	
	protected override void Awake()
	{
		base.Awake();
		
		InitializeTweeners();
		
		Singleton<StoreManager>.Instance.DownloadCompleted += UpdateButtons;
		Singleton<BillingManager>.Instance.ProductCallback += ProductPurchaseSucceed;
		
		if (PreviewPanel != null)
			PreviewPanel.SetActive(false);
	}

	private void OnDestroy()
	{
		Singleton<StoreManager>.Instance.DownloadCompleted -= UpdateButtons;
		Singleton<BillingManager>.Instance.ProductCallback -= ProductPurchaseSucceed;
	}

	protected override void OnEnable()
	{
		InitializeTweeners();
		UpdateButtons();
		
		base.OnEnable();
	}
	
	protected void Update()
	{
		switch (_currentState)
		{
			case PanelState.Showing:
			case PanelState.Hiding:
				_timeBasedSample += Time.deltaTime;
				if (_timeBasedSample < 0.0f)
				{
					_timeBasedSample = 0.0f;
				}
				else if (_timeBasedSample >= _panelTransitionDuration)
				{
					_timeBasedSample = _panelTransitionDuration;
				}
			
				_sampleValue = _timeBasedSample / _panelTransitionDuration;
			
				if (_currentState == PanelState.Hiding)
				{
					_sampleValue = 1.0f - _sampleValue;
				}
			
				if (_sampleValue >= 1.0f && _currentState == PanelState.Showing)
				{
					UpdateButtons();
					_currentState = PanelState.Hiding;
					
					_timeBasedSample = 0.0f;
				}
			
				if (_sampleValue <= 0.0f && _currentState == PanelState.Hiding)
				{
					_currentState = PanelState.Idle;
					_timeBasedSample = 0.0f;
				}
			
				UpdateTweeners();
				break;
			case PanelState.Waiting:
				_secondsOnlineWhilePack++;
				if (_secondsOnlineWhilePack > 1)
				{
					_currentState = PanelState.Idle;
					_secondsOnlineWhilePack = 0;
				}
				break;
			default:
				if (Application.platform == RuntimePlatform.Android && _currentState == PanelState.Idle)
				{
					if (Input.GetKeyDown(KeyCode.Escape))
					{
						BackFromStore();
					}
				}
				break;
		}
	}
	
	private void InitializeTweeners()
	{
		if (_transitionTweeners.Count == 0)
		{
			UITweener[] tweeners = GetComponentsInChildren<UITweener>();
			for (int iCurrentTweener = 0; iCurrentTweener < tweeners.Length; iCurrentTweener++)
			{
				if (tweeners[iCurrentTweener].tweenGroup == 99)
				{
					_transitionTweeners.Add(tweeners[iCurrentTweener]);
				}
				tweeners[iCurrentTweener].enabled = false;
			}
		}
	}
	
	private void UpdateTweeners()
	{
		for (int iTweener = 0; iTweener < _transitionTweeners.Count; iTweener++)
		{
			_transitionTweeners[iTweener].Sample(_sampleValue, false);
		}
	}

	protected override void ForwardTweenFinished(UITweener tween)
	{
		base.ForwardTweenFinished(tween);
		
		_currentState = PanelState.Idle;
		
		if (!isNavigating)
		{
			_currentState = PanelState.Waiting;
		}
	}
	
	private void UpdateButtons()
	{
		// First update the current Full pack price.
		FullPackButton.SetDisplayInfo();
		float iNotRoundedFullPrice = FullPackButton.PackagePrice();
		
		// Second, compute the sum of all other packages.
		float iOppositePackagesSum = 0.0f;
		if (CorePackButton != null)
		{
			CorePackButton.SetPackIDFromCategory(Package.PackageCategory.CORE);
			iOppositePackagesSum += CorePackButton.PackagePrice();
		}
		if (BangingPackButton != null)
		{
			BangingPackButton.SetPackIDFromCategory(Package.PackageCategory.BANGING);
			iOppositePackagesSum += BangingPackButton.PackagePrice();
		}
		if (CardioPackButton != null)
		{
			CardioPackButton.SetPackIDFromCategory(Package.PackageCategory.CARDIO);
			iOppositePackagesSum += CardioPackButton.PackagePrice();
		}
		
		// Third, if there is an offer panel, display it!
		if (OffSpriteGroup != null)
		{
			// Display offer panel if the player does not own already the full pack.
			OffSpriteGroup.SetActive(!FullPackButton.PackageBought());
			if (!FullPackButton.PackageBought())
			{
				// Calculate the discount.
				if (iOppositePackagesSum > iNotRoundedFullPrice && iOppositePackagesSum > 0.0f)
				{
					// Get the opposite of the discount percentage (must be an int).
					int iDiscount = (int)(-((iNotRoundedFullPrice / iOppositePackagesSum) - 1.0) * 100.0 + 0.5);
					if (OffLabel != null)
					{
						OffLabel.text = iDiscount.ToString() + "%";
					}
				}
				else
				{
					OffSpriteGroup.SetActive(false);
				}
			}
		}
	}

	private void SeePack(string ProductID)
	{
		if (this.PreviewPanel != null)
		{
			PreviewPanel.GetComponent<ShopPreviewPanel>().SetProductID(ProductID);
			PreviewPanel.SetActive(true);
			menuRoot.MuteMusic(true);
			
			_currentState = PanelState.Previewing;
		}
	}

	private int FindIndexInList(string ProductID)
	{
		int iIndex = _packsIDByInterest.Count;
		
		for (int iPack = 0 ; iPack < _packsIDByInterest.Count ; ++iPack)
		{
			// If it's better than already in list, 
			if (IsFirstPackageBefore(ProductID, _packsIDByInterest[iPack]))
			{
				iIndex = iPack;
				break;
			}
		}
		
		return iIndex;
	}
	
	// First one is true if FirstProductID's pack is 'better' than SecondProductID's pack.
	// We compare according to the following criteria : Tracks number, Category and Name.
	private bool IsFirstPackageBefore(string FirstProductID, string SecondProductID)
	{
		bool bIsBefore = false;
		
		Package FirstPackage = Singleton<StoreManager>.Instance.Packages[FirstProductID];
		Package SecondPackae = Singleton<StoreManager>.Instance.Packages[SecondProductID];
		if (FirstPackage && SecondPackae)
		{
			// First, by tracks number.
			if (FirstPackage.Tracks.Count > SecondPackae.Tracks.Count)
			{
				bIsBefore = true;
			}
			else if (FirstPackage.Tracks.Count == SecondPackae.Tracks.Count)
			{
				// Second by category.
				if (FirstPackage.Category > SecondPackae.Category)
				{
					bIsBefore = true;
				}
				else if (FirstPackage.Category == SecondPackae.Category)
				{
					// Third and lastly by name.
					if (FirstPackage.Name.CompareTo(SecondPackae.Name) < 0)
					{
						bIsBefore = true;
					}
				}
			}
		}
		
		return bIsBefore;
	}
	
	public void PreviewFinished()
	{
		if (_currentState == PanelState.Previewing)
		{
			_currentState = PanelState.Idle;
			menuRoot.MuteMusic(false);
		}
	}
	
	private void BackFromStore()
	{
		if (menuRoot)
		{
			menuRoot.gameObject.SendMessage("GoBack");
		}
	}
	
	public void ProductPurchaseSucceed(string pProductID)
	{
		_seePackFromPlayHaven = true;
	}
	
	protected override void GoBack ()
	{
		if (!_seePackFromPlayHaven)
		{
			PlayHavenContentRequester requester = GetComponent<PlayHavenContentRequester>();
			requester.Request();
		}
		_seePackFromPlayHaven = false;
		
		base.GoBack();
	}
}
