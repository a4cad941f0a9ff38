/*
 * Offers the current store pack for credits in a slide-out panel and keeps its "get for free"
 * button and label in step with the credit balance. Child tweeners in group 12 open or close the
 * panel together. Each open, close or enable refreshes the button from the pack's credit cost, and
 * so does each credit balance that TapPointsManager reports. SetProductID must be given a known
 * pack id first, or the refresh changes nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using GameCore;

public class ShopMellatroCoinsPanel : MonoBehaviour {
	
	/// <summary>
	/// True while the panel is open; ToggleCoins flips it and plays every tweener forward or in
	/// reverse to match.
	/// </summary>
	private bool _opening = false;
	private List<UITweener> _transition = new List<UITweener>();
	
	private string _productID;
	
	/// <summary>
	/// Starts at 0, so the button stays inactive for any positive cost until the first credits
	/// event arrives.
	/// </summary>
	int _currentCreditsAmount = 0;
	
	public MenuButton GetForFreeButton;
	public UILabel GetForFreeLabel;
	
	private void Awake()
	{
		// Paired with the removal in OnDestroy, so the singleton's event never keeps calling a
		// destroyed panel.
		Singleton<TapPointsManager>.Instance.CreditsObtained += UpdateTapPoints;
		InitializeTweeners();
	}
	
	private void OnEnable()
	{
		_opening = false;
		
		for (int index = 0 ; index < _transition.Count ; ++index)
		{
			// Each enable snaps the tweeners back to their closed pose and clears _opening, so the
			// next toggle opens the panel.
			_transition[index].Sample(0.0f, false);
		}
		
		UpdateDisplay();
	}
	
	private void OnDestroy()
	{
		Singleton<TapPointsManager>.Instance.CreditsObtained -= UpdateTapPoints;
	}
	
	public void SetProductID(string NewProductID)
	{
		_productID = NewProductID;
	}
	
	private void InitializeTweeners()
	{
		_transition.Clear();
		
		UITweener[] tweeners = GetComponentsInChildren<UITweener>();
		for (int iCurrentTweener = 0; iCurrentTweener < tweeners.Length; iCurrentTweener++)
		{
			if (tweeners[iCurrentTweener].tweenGroup == 12)
			{
				// Sampled at 0 and disabled so they stay in the closed pose until ToggleCoins
				// plays them.
				tweeners[iCurrentTweener].Sample(0.0f, false);
				tweeners[iCurrentTweener].enabled = false;
				_transition.Add(tweeners[iCurrentTweener]);
			}
		}
	}
	
	public void ToggleCoins()
	{
		_opening = !_opening;
		
		for (int index = 0 ; index < _transition.Count ; ++index)
		{
			_transition[index].Play(_opening);
		}
		
		UpdateDisplay();
	}
	
	public void HideCoins()
	{
		// Closing an already closed panel does nothing, so callers can hide it without checking
		// its state.
		if (_opening)
		{
			ToggleCoins();
		}
	}
	
	private void UpdateDisplay()
	{
		// If the player already has the Package or Song, it will compare the amount anyway.
		if (_productID != null)
		{
			if (_productID.Length > 0)
			{
				if (Singleton<StoreManager>.Instance.Packages.ContainsKey(_productID))
				{
					Package currentPackage = Singleton<StoreManager>.Instance.Packages[_productID];
					if (currentPackage)
					{
						if (GetForFreeButton)
						{
							// The button is inactive when the balance is below the cost or the
							// album is owned; with 40 credits and a cost of 50 it is inactive.
							bool isInactive = _currentCreditsAmount < currentPackage.MellatroCoinsCost || Singleton<StoreManager>.Instance.IsAlbumOwned(currentPackage.StoreProductID) == true;
							GetForFreeButton.Inactive = isInactive;
							GetForFreeButton.CheckState();
						}
						
						if (GetForFreeLabel)
						{
							GetForFreeLabel.text = string.Format(Localization.instance.Get("MENU_SHOP_GET_WITH_CREDITS"), currentPackage.MellatroCoinsCost);
						}	
					}
				}
			}
		}
	}
	
	private void UpdateTapPoints(int TapPoints)
	{
		_currentCreditsAmount = TapPoints;
		
		UpdateDisplay();
	}
}
