/*
 * Boots the game and stays loaded across scene changes. Awake passes each service singleton to
 * Initializer.Ensure and then loads the settings. Start loads the start scene, initializes the
 * store and refreshes purchases. AppRoot.Current is passed to Initializer.Ensure again on Start
 * and on every frame. Purchases are refreshed again whenever the app regains focus.
 */
using UnityEngine;
using GameCore;

public class EntryPoint : MonoBehaviour
{
	bool started;
	[HideInInspector]
	public string StartScene = "LogosRoot";
	
	void Awake()
	{
		// Release builds always start at "LogosRoot"; only debug builds keep whatever StartScene
		// holds.
		if( ! Debug.isDebugBuild )
			StartScene = "LogosRoot";
		DontDestroyOnLoad(this);
		this.EnsureServices();
	}
	
	internal void EnsureServices()
	{
		Initializer.Ensure<AppRoot>(AppRoot.Current, delegate(AppRoot m)
		{
		});
		Initializer.Ensure<PlaylistProvider>(Singleton<PlaylistProvider>.Instance, delegate(PlaylistProvider m)
		{
		});
		Initializer.Ensure<BillingManager>(Singleton<BillingManager>.Instance, delegate(BillingManager m)
		{
		});
		Initializer.Ensure<DownloadManager>(Singleton<DownloadManager>.Instance, delegate(DownloadManager m)
		{
		});
		Initializer.Ensure<StoreManager>(Singleton<StoreManager>.Instance, delegate(StoreManager m)
		{
		});
		Initializer.Ensure<GameController>(Singleton<GameController>.Instance, delegate(GameController m)
		{
		});
		Initializer.Ensure<SessionState>(Singleton<SessionState>.Instance, delegate(SessionState m)
		{
		});
		Initializer.Ensure<Analytics>(Singleton<Analytics>.Instance, delegate(Analytics m)
		{
		});
		Singleton<AppSettings>.Instance.Load();
	}
	
	internal void LaunchStartScene()
	{
		Application.LoadLevel(this.StartScene);
		// The store is initialized before its product ids are handed to the purchase refresh.
		Singleton<StoreManager>.Instance.Initialize();
		Singleton<BillingManager>.Instance.RefreshPurchases(Singleton<StoreManager>.Instance.GetProductIds());
	}
	
	internal void RefreshStore()
	{
		Singleton<BillingManager>.Instance.RefreshPurchases(Singleton<StoreManager>.Instance.GetProductIds());
	}
	
	void Start()
	{
		this.started = true;
		Initializer.Ensure<AppRoot>(AppRoot.Current, delegate(AppRoot m)
		{
		});
		this.LaunchStartScene();
	}
	
	void OnApplicationFocus(bool Focus)
	{
		// Refreshing waits until Start has run, so LaunchStartScene has already initialized
		// StoreManager.
		if (Focus && this.started)
		{
			this.RefreshStore();
		}
	}
	
	void Update()
	{
		Initializer.Ensure<AppRoot>(AppRoot.Current, delegate(AppRoot m)
		{
		});
	}
}
