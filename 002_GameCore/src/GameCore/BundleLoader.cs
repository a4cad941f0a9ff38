using System.Collections;
using UnityEngine;

namespace GameCore
{
	sealed class BundleLoader : Singleton<BundleLoader>
	{
		internal AssetBundle bundle;

		internal IEnumerator GetBundle(string url, int trackId) { throw new System.NotImplementedException(); }
	}
}
