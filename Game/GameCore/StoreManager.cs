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

		const string SaveFileName = "store.sav";

		List<Package> registered = new List<Package>();
		HashSet<string> purchased = new HashSet<string>(); // reported by the store, asked again at each start
		HashSet<string> freeProducts = new HashSet<string>(); // bought with coins, saved
		HashSet<string> consumed = new HashSet<string>(); // consumed by the store after the purchase, saved
		bool loaded;

		StoreManager()
		{
			DownloadManager.OnStartedDownloadAsset += OnDownloadChanged;
			DownloadManager.OnFinishedDownloadAsset += OnDownloadChanged;
		}

		/// <summary>Called by each Package of the scene when it is enabled.</summary>
		internal void Register(Package package)
		{
			if (!registered.Contains(package))
				registered.Add(package);
			if (!string.IsNullOrEmpty(package.StoreProductID))
				Packages[package.StoreProductID] = package;
		}

		internal void Initialize()
		{
			Packages.Clear();
			registered.RemoveAll(p => !p);
			foreach (Package package in registered)
				if (!string.IsNullOrEmpty(package.StoreProductID))
					Packages[package.StoreProductID] = package;
			Load();
			RefreshTracks();
		}

		/// <summary>The billing ids: the packs that are sold.</summary>
		internal string[] GetProductIds()
		{
			List<string> ids = new List<string>();
			foreach (KeyValuePair<string, Package> item in Packages)
				if (!item.Value.PreInstall)
					ids.Add(item.Key);
			return ids.ToArray();
		}

		internal bool IsAlbumOwned(string productId)
		{
			Load();
			if (purchased.Contains(productId) || freeProducts.Contains(productId) || consumed.Contains(productId))
				return true;
			Package package;
			if (!Packages.TryGetValue(productId, out package) || !package)
				return false;
			// A pack inside an owned pack (Parent) comes with it; a pre-installed pack is not bought.
			return package.Parent && IsAlbumOwned(package.Parent.StoreProductID);
		}

		/// <summary>OWNED: bought (store, coins or parent pack); AVAILABLE: pre-installed;
		/// CONSUMED: bought then consumed by the store; UNAVAILABLE: not the player's.</summary>
		internal PackageStatus GetPackageState(string productId)
		{
			Load();
			if (consumed.Contains(productId))
				return PackageStatus.CONSUMED;
			Package package;
			if (Packages.TryGetValue(productId, out package) && package && package.PreInstall)
				return PackageStatus.AVAILABLE;
			if (IsAlbumOwned(productId))
				return PackageStatus.OWNED;
			return PackageStatus.UNAVAILABLE;
		}

		/// <summary>A pack bought with coins.</summary>
		internal void EnableFreeProduct(string productId)
		{
			Load();
			freeProducts.Add(productId);
			Save();
			OwnershipChanged();
		}

		/// <summary>Debug: deletes the downloaded bundles.</summary>
		internal void Uninstall()
		{
			DownloadManager downloads = Singleton<DownloadManager>.Instance;
			for (int i = 0; i < downloads.GetTrackCount(); i++)
			{
				TrackData track = downloads.GetTrackAt(i);
				if (track && track.Status == TrackData.DownloadStatus.INSTALLED)
					downloads.RemoveInLocalBundle(track.ID);
			}
			OwnershipChanged();
		}

		internal void SetProductsInfo(List<ProductData> products)
		{
			foreach (ProductData product in products)
			{
				Package package;
				if (Packages.TryGetValue(product.ProductId, out package) && package)
					package.Price = product.Price;
			}
			if (DownloadCompleted != null)
				DownloadCompleted();
		}

		internal void SetProductPurchased(string productId)
		{
			purchased.Add(productId);
			OwnershipChanged();
		}

		internal void SetProductConsumed(string productId)
		{
			Load();
			consumed.Add(productId);
			Save();
			OwnershipChanged();
		}

		void OwnershipChanged()
		{
			RefreshTracks();
			if (DownloadCompleted != null)
				DownloadCompleted();
		}

		void OnDownloadChanged(TrackData track)
		{
			if (DownloadCompleted != null)
				DownloadCompleted();
		}

		/// <summary>The tracks of an owned or pre-installed pack can be downloaded (or are installed); the others are
		/// MISSING. Pre-installed tracks stay AVAILABLE and running downloads are left alone.</summary>
		void RefreshTracks()
		{
			HashSet<TrackData> owned = new HashSet<TrackData>();
			foreach (Package package in Packages.Values)
				if (package && (package.PreInstall || IsAlbumOwned(package.StoreProductID)))
					owned.UnionWith(package.Tracks);
			foreach (Package package in Packages.Values)
			{
				if (!package)
					continue;
				foreach (TrackData track in package.Tracks)
				{
					if (!track || track.PreInstall)
						continue;
					if (owned.Contains(track))
					{
						if (track.Status == TrackData.DownloadStatus.MISSING)
							track.Status = Singleton<DownloadManager>.Instance.GetLocalBundlePath(track.ID) != string.Empty ? TrackData.DownloadStatus.INSTALLED : TrackData.DownloadStatus.DOWNLOADABLE;
					}
					else if (track.Status == TrackData.DownloadStatus.DOWNLOADABLE || track.Status == TrackData.DownloadStatus.INSTALLED)
						track.Status = TrackData.DownloadStatus.MISSING;
				}
			}
		}

		// Read once.
		void Load()
		{
			if (loaded)
				return;
			loaded = true;
			ConfigFileReader reader = ConfigFileReader.Open(SaveFileName);
			if (reader == null)
				return;
			for (int i = reader.ReadInt(); i > 0; i--)
				freeProducts.Add(reader.ReadString());
			for (int i = reader.ReadInt(); i > 0; i--)
				consumed.Add(reader.ReadString());
		}

		void Save()
		{
			TextFileWriter writer = new TextFileWriter(ConfigFileReader.SavePath(SaveFileName));
			writer.Write(freeProducts.Count);
			foreach (string id in freeProducts)
				writer.Write(id);
			writer.Write(consumed.Count);
			foreach (string id in consumed)
				writer.Write(id);
			writer.Close();
		}
	}
}
