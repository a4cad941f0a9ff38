using System.Collections;
using UnityEngine;

namespace GameCore
{
	sealed class BundleLoader : Singleton<BundleLoader>
	{
		internal AssetBundle bundle;

		/// <summary>Fetches a remote bundle into <see cref="bundle"/> (null on error); the loading
		/// screen waits for the LoadEvent that ends it.</summary>
		internal IEnumerator GetBundle(string url, int trackId)
		{
			bundle = null;
			EventBus.Raise<LoadEvent>(LoadEvent.Id, new LoadEvent(false));
			WWW www = new WWW(url);
			yield return www;
			if (www.error == null)
				bundle = www.assetBundle;
			else
				Debug.Log("BundleLoader: track " + trackId + " bundle could not be loaded: " + www.error);
			EventBus.Raise<LoadEvent>(LoadEvent.Id, new LoadEvent(true));
		}
	}
}
