/*
 * A scene component that describes one store pack: its product id, texts, price, category, style,
 * coin cost, parent pack and tracks. It survives scene loads and registers itself with the
 * StoreManager each time it is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
	public class Package : MonoBehaviour
	{
		public enum PackageCategory
		{
			CORE,
			BANGING,
			CARDIO
		}

		public enum PackageStyle
		{
			COMPLETEPACK,
			CLASS
		}

		public string StoreProductID;
		public string Name;
		public string ClassTitle;
		public string Description;
		public string Price;
		public PackageCategory Category;
		public PackageStyle Style;
		public bool PreInstall;
		public int MellatroCoinsCost;
		public Package Parent;
		public List<TrackData> Tracks = new List<TrackData>();

		// The catalogue lives across scenes, like the tracks.
		void Awake()
		{
			DontDestroyOnLoad(this.gameObject);
		}

		void OnEnable()
		{
			Singleton<StoreManager>.Instance.Register(this);
		}
	}
}
