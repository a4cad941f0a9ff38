using System.Globalization;
using UnityEngine;

namespace GameCore
{
	/// <summary>A store page button bound to one pack; a click opens the pack's preview (ShopPanel.SeePack).</summary>
	public class PackageButton : MonoBehaviour
	{
		public string ProductID; // set in the scene, or by SetProductID / SetPackIDFromCategory
		public UILabel TitleLabel;
		public UILabel PriceLabel; // the store's price, or MENU_SHOP_OWNED once the pack is owned
		public UISprite CoverSprite;
		public UISprite OwnedSprite; // shown once the pack is owned

		public void SetDisplayInfo()
		{
			Package package = GetPackage();
			if (!package)
				return;
			bool owned = PackageBought();
			if (TitleLabel)
				TitleLabel.text = Localization.instance.Get(package.ClassTitle);
			if (PriceLabel)
				PriceLabel.text = owned ? Localization.instance.Get("MENU_SHOP_OWNED") : package.Price;
			if (OwnedSprite)
				OwnedSprite.gameObject.SetActive(owned);
			if (CoverSprite)
			{
				// Same covers as the class pages (FullClassSelectionButton).
				string spriteName = "CompletePack";
				if (package.Style != Package.PackageStyle.COMPLETEPACK)
				{
					if (package.PreInstall)
						spriteName = "StarterClass";
					else if (package.Category == Package.PackageCategory.CORE)
						spriteName = "CoreCrunchPack";
					else if (package.Category == Package.PackageCategory.CARDIO)
						spriteName = "CardioPartyPack";
					else
						spriteName = "BangingBodyPack";
				}
				CoverSprite.spriteName = "Store_Cover_" + spriteName;
			}
		}

		/// <summary>The number in the store's price text ("$4.99", "4,99 €"); 0 when unknown.</summary>
		public float PackagePrice()
		{
			Package package = GetPackage();
			if (!package || string.IsNullOrEmpty(package.Price))
				return 0f;
			string number = string.Empty;
			foreach (char c in package.Price)
				if (char.IsDigit(c) || c == '.' || c == ',')
					number += c;
			// The last separator is the decimal one when at most two digits follow it.
			int separator = number.LastIndexOfAny(new char[] { '.', ',' });
			string fraction = string.Empty;
			if (separator >= 0 && number.Length - separator - 1 <= 2)
			{
				fraction = number.Substring(separator + 1);
				number = number.Substring(0, separator);
			}
			number = number.Replace(".", string.Empty).Replace(",", string.Empty);
			if (fraction.Length > 0)
				number += "." + fraction;
			float price;
			if (!float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out price))
				return 0f;
			return price;
		}

		/// <summary>Binds the button to the first pack that is not pre-installed, has the category and
		/// has more tracks than a short class (the rule of FullClassSelectionButton).</summary>
		public void SetPackIDFromCategory(Package.PackageCategory category)
		{
			ProductID = string.Empty;
			foreach (var item in Singleton<StoreManager>.Instance.Packages)
			{
				if (!item.Value.PreInstall && item.Value.Category == category && item.Value.Tracks.Count > Singleton<SessionState>.Instance.ClassSize)
				{
					SetProductID(item.Key);
					break;
				}
			}
		}

		public bool PackageBought()
		{
			return !string.IsNullOrEmpty(ProductID) && Singleton<StoreManager>.Instance.IsAlbumOwned(ProductID);
		}

		public void SetProductID(string productId)
		{
			ProductID = productId;
			SetDisplayInfo();
		}

		void OnClick()
		{
			if (!string.IsNullOrEmpty(ProductID))
				SendMessageUpwards("SeePack", ProductID, SendMessageOptions.DontRequireReceiver);
		}

		Package GetPackage()
		{
			Package package;
			if (string.IsNullOrEmpty(ProductID) || !Singleton<StoreManager>.Instance.Packages.TryGetValue(ProductID, out package))
				return null;
			return package;
		}
	}
}
