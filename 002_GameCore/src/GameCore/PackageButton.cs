using UnityEngine;

namespace GameCore
{
	public class PackageButton : MonoBehaviour
	{
		public void SetDisplayInfo() { throw new System.NotImplementedException(); }
		public float PackagePrice() { throw new System.NotImplementedException(); }
		public void SetPackIDFromCategory(Package.PackageCategory category) { throw new System.NotImplementedException(); }
		public bool PackageBought() { throw new System.NotImplementedException(); }
		public void SetProductID(string productId) { throw new System.NotImplementedException(); }
	}
}
