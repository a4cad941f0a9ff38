using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
	sealed class StoreManager : Singleton<StoreManager>
	{
		internal enum PackageStatus
		{
			OWNED,
			AVAILABLE,
			CONSUMED,
			UNAVAILABLE
		}

		internal Dictionary<string, Package> Packages = new Dictionary<string, Package>();
		internal Action DownloadCompleted;

		internal void Initialize() { throw new System.NotImplementedException(); }
		internal string[] GetProductIds() { throw new System.NotImplementedException(); }
		internal bool IsAlbumOwned(string productId) { throw new System.NotImplementedException(); }
		internal PackageStatus GetPackageState(string productId) { throw new System.NotImplementedException(); }
		internal void EnableFreeProduct(string productId) { throw new System.NotImplementedException(); }
		internal void Uninstall() { throw new System.NotImplementedException(); }
	}
}
