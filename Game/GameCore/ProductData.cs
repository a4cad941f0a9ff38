using System;

namespace GameCore
{
	/// <summary>
	/// Simple structure used to hold store data about a product.
	/// </summary>
	public sealed class ProductData
	{
		string id;
		string name;
		string price;
		string description;
		bool isInPromo;
		
		public string ProductId {
			get {
				return id;
			}
		}

		public string ProductName {
			get {
				return name;
			}
		}

		public string Price {
			get {
				return price;
			}
		}

		public string Description {
			get {
				return description;
			}
		}

		public bool IsInPromo {
			get {
				return isInPromo;
			}
		}
		
		public ProductData (string pId, string pName, string pPrice, string pDesc)
		{
			id = pId;
			name = pName;
			price = pPrice;
			description = pDesc;
			
			// Product description used to check if the item is in promo (contains a promo price)
			isInPromo = description.StartsWith ("#");
		}

		public override string ToString ()
		{
			return string.Format ("[InAppProductData: ProductID={0}, Name={1}, Price={2}, Description={3}, IsInPromo={4}]", ProductId, ProductName, Price, Description, IsInPromo);
		}
	}
}
