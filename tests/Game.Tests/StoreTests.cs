/*
 * Drives the store, billing, track downloads, shop and class menus and offer-wall coins through
 * in-process scenes, with a local HttpListener serving track bundles and coin balances. StoreTest
 * builds a catalogue of tracks and packages as inactive GameObjects, enables them so that they
 * register, initializes the store and waits for billing to come online with prices. The tests
 * click buttons, step the host's frames and poll with RunUntil until asynchronous work settles.
 * Dispose tears down the billing provider, the plug-in accounts, any open message box and the
 * server, so that static events and accounts do not carry over into the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GameCore;
using PlayHaven;
using UnityEngine;
using Xunit;
using DS = TrackData.DownloadStatus;
using PS = GameCore.StoreManager.PackageStatus;
using static GameCore.Package.PackageCategory;

namespace Game.Tests;

// The content and offer-wall servers: Reply maps path+query to a body (null: 404).
sealed class TestServer : IDisposable
{
	readonly HttpListener listener = new();
	readonly List<string> requests = new();
	/// <summary>
	/// A test can swap Reply at any time, and some tests wrap the previous one to add a special
	/// case.
	/// </summary>
	public Func<string, byte[]> Reply = q => null;
	// While reset, replies wait.
	public readonly ManualResetEventSlim Gate = new(true);

	public TestServer()
	{
		// Binding to port 0 lets the system choose a free loopback port; the probe is stopped at
		// once so HttpListener can take that port, and Host.Server names it.
		TcpListener probe = new(IPAddress.Loopback, 0);
		probe.Start();
		Host.Server = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		listener.Prefixes.Add("http://" + Host.Server + "/");
		listener.Start();
		// One background loop serves requests one at a time; each request is recorded before the
		// gate wait, so Requests lists it even while its reply is held.
		Task.Run(async () =>
		{
			while (listener.IsListening)
			{
				HttpListenerContext c;
				// GetContextAsync throws once the listener is closed, and that ends the loop.
				try { c = await listener.GetContextAsync(); } catch { return; }
				lock (requests) requests.Add(c.Request.Url.PathAndQuery);
				Gate.Wait();
				byte[] body = Reply(c.Request.Url.PathAndQuery);
				c.Response.StatusCode = body == null ? 404 : 200;
				body ??= new byte[0];
				c.Response.ContentLength64 = body.Length;
				c.Response.OutputStream.Write(body, 0, body.Length);
				c.Response.Close();
			}
		});
	}

	/// <summary>
	/// Returns a copy taken under the lock, so callers can enumerate it while the loop keeps
	/// adding.
	/// </summary>
	public string[] Requests { get { lock (requests) return requests.ToArray(); } }

	/// <summary>
	/// The gate is set first, so a reply waiting on it is released rather than left blocked when
	/// the listener closes.
	/// </summary>
	public void Dispose() { Gate.Set(); listener.Close(); }
}

/// <summary>
/// One account object serves both market interfaces, and Owned is the set of SKUs it holds.
/// </summary>
sealed class PaidAccount : IGooglePlayAccount, IAmazonAccount
{
	public HashSet<string> Owned = new();
	public bool Owns(string sku) => Owned.Contains(sku);
	/// <summary>
	/// Charge always returns true, whether or not the SKU was already owned, and records the SKU as
	/// owned.
	/// </summary>
	public bool Charge(string sku) => Owned.Add(sku) || true;
	/// <summary>
	/// Returns whether the SKU was owned before removing it.
	/// </summary>
	public bool Consume(string sku) => Owned.Remove(sku);
	public IEnumerable<string> OwnedSkus() => Owned.ToArray();
}

public abstract class StoreTest : EngineTest
{
	internal TestServer Server;
	internal GameObject Db;
	internal Dictionary<int, TrackData> Tracks = new();
	internal Dictionary<string, Package> Packs = new();
	internal MenuRoot Root;
	const BindingFlags Hidden = BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic;

	protected StoreTest()
	{
		// Two private static flags on the offer-wall integration are reset, and the ad requester's
		// recorded requests cleared, so that nothing from an earlier test carries over.
		foreach (string f in new[] { "_pendingReq", "_initDone" })
			typeof(TrialpayIntegration).GetField(f, Hidden).SetValue(null, false);
		PlayHavenContentRequester.Requests.Clear();
		// Settings are loaded first; the two ids set next are the values ServeBalances expects in
		// its query.
		Singleton<AppSettings>.Instance.Load();
		Setting("TrialpayVic", "v1");
		Setting("TrialpaySid", "s1");
	}

	public override void Dispose()
	{
		// The providers hear the plug-ins' static events: the next test must not hear this one's.
		((BillingProvider)typeof(BillingManager).GetField("provider", Hidden).GetValue(Billing))?.Dispose();
		// Clearing both accounts starts the next test with no account, which the billing tests
		// rely on for failing purchases.
		GoogleIAB.Account = null;
		AmazonIAP.Account = null;
		MessageBox.CloseMessageBox();
		// Server stays null in tests that never serve anything.
		Server?.Dispose();
		base.Dispose();
	}

	internal static StoreManager Store => Singleton<StoreManager>.Instance;
	internal static BillingManager Billing => Singleton<BillingManager>.Instance;
	internal static DownloadManager Downloads => Singleton<DownloadManager>.Instance;
	internal static bool Owned(string id) => Store.IsAlbumOwned(id);
	internal static void Click(Component button) => button.SendMessage("OnClick");
	// Long enough for the network beside the frames.
	internal static bool Net(Func<bool> condition) => Host.RunUntil(condition, 100000);

	/// <summary>
	/// Writes straight into the private values dictionary of AppSettings, adding or replacing the
	/// key.
	/// </summary>
	internal static void Setting(string key, string value) =>
		((Dictionary<string, string>)typeof(AppSettings).GetField("values", Hidden).GetValue(Singleton<AppSettings>.Instance))[key] = value;

	// The next run: the service starts afresh from its save file.
	internal static void Fresh<T>() where T : class => typeof(Singleton<T>).GetField("instanceField", Hidden).SetValue(null, null);

	/// <summary>
	/// A null parent leaves the object at the scene root.
	/// </summary>
	internal static T Add<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Tracks go under Db, created on first use, so a test that sets Db to null gets a new root for
	/// rebuilt tracks. LengthSec is 100 + id, so track 11 lasts 111 s, and the class pages add
	/// these lengths into session lengths.
	/// </summary>
	internal TrackData Track(int id, bool preInstall = false)
	{
		Db ??= new GameObject("Trackdatabase");
		GameObject go = new("Track_" + id);
		go.transform.parent = Db.transform;
		// The object is inactive while the fields are set, so TrackData sees them when it is
		// enabled.
		go.SetActive(false);
		TrackData t = Tracks[id] = go.AddComponent<TrackData>();
		t.ID = id;
		t.PreInstall = preInstall;
		t.LengthSec = 100 + id;
		t.SongTitle = "Song" + id;
		t.DanceType = "Salsa";
		go.SetActive(true);
		return t;
	}

	Package Pack(string id, Package.PackageCategory category, int coins, Package parent, params int[] trackIds)
	{
		GameObject go = new(id);
		go.SetActive(false);
		// Product id and name are both the given id; tracks already built are reused from Tracks,
		// and the others are created.
		Package p = Packs[id] = go.AddComponent<Package>();
		p.StoreProductID = p.Name = id;
		p.ClassTitle = "TITLE_" + id;
		p.Description = "About " + id;
		p.Category = category;
		p.Style = Package.PackageStyle.CLASS;
		p.MellatroCoinsCost = coins;
		p.Parent = parent;
		p.Tracks = trackIds.Select(i => Tracks.ContainsKey(i) ? Tracks[i] : Track(i)).ToList();
		go.SetActive(trackIds.Length > 0); // the full pack is enabled last, as the scene lists it after its parts
		return p;
	}

	// A pre-installed starter class, three long class packs in the full pack, a short class in two of them.
	internal void Catalogue(bool refresh = true)
	{
		// Layout: starter holds 1 to 3, pre-installed and free; core holds 11 to 16, banging 21 to
		// 26 and cardio 31 to 36, at 3 coins each; full costs 10 coins; core.short holds 11 to 13
		// and cardio.short 31 to 33, at 1 coin each.
		Track(1, true); Track(2, true); Track(3, true);
		Pack("pack.starter", CORE, 0, null, 1, 2, 3).PreInstall = true;
		Package full = Pack("pack.full", CARDIO, 10, null);
		full.Style = Package.PackageStyle.COMPLETEPACK;
		Package core = Pack("pack.core", CORE, 3, full, 11, 12, 13, 14, 15, 16);
		Package banging = Pack("pack.banging", BANGING, 3, full, 21, 22, 23, 24, 25, 26);
		Package cardio = Pack("pack.cardio", CARDIO, 3, full, 31, 32, 33, 34, 35, 36);
		Pack("pack.core.short", CORE, 1, core, 11, 12, 13);
		Pack("pack.cardio.short", CARDIO, 1, cardio, 31, 32, 33);
		// The full pack's track list is core, banging and cardio concatenated in that order, 18
		// tracks in all.
		full.Tracks = core.Tracks.Concat(banging.Tracks).Concat(cardio.Tracks).ToList();
		full.gameObject.SetActive(true);
		Store.Initialize();
		if (!refresh) return;
		// Billing is asked for every product id, and the wait, limited to 20, lasts until it is
		// online and the core pack is priced at $0.99; with refresh false, no prices are fetched.
		Billing.RefreshPurchases(Store.GetProductIds());
		Assert.True(Host.RunUntil(() => Billing.IsOnline && Packs["pack.core"].Price == "$0.99", 20));
	}

	internal void ServeTracks(params int[] missing)
	{
		Server = new TestServer();
		Setting("TrackContentUrl", "http://content.example/tracks/");
		// A Track_ path under /tracks/ gets a three-byte body unless its id is listed as missing,
		// which gets a 404; checking the id followed by "." keeps id 1 from matching Track_11.
		Server.Reply = q => q.StartsWith("/tracks/Track_") && !missing.Any(i => q.StartsWith("/tracks/Track_" + i + ".")) ? new byte[] { 1, 2, 3 } : null;
	}

	// Each balance query answers the next balance (then 0; -1 fails).
	internal void ServeBalances(params int[] balances)
	{
		Server = new TestServer();
		Queue<int> queue = new(balances);
		// Only queries on the balance path with these two ids are answered; a query carrying
		// &balance= is a withdrawal and gets an empty 200, and any other gets the next queued
		// balance as JSON with the transaction id "t" plus that balance.
		Server.Reply = q =>
		{
			if (!q.StartsWith("/api/balance/?vic=v1&sid=s1")) return null;
			if (q.Contains("&balance=")) return new byte[0];
			int b = queue.Count > 0 ? queue.Dequeue() : 0;
			return b < 0 ? null : System.Text.Encoding.UTF8.GetBytes("{\"balance\": " + b + ", \"last_transaction_id\": \"t" + b + "\"}");
		};
	}

	internal void Menu(string firstPage)
	{
		// The root gets its back button, info panel, localized title and a 60-second menu music
		// clip; pages are added separately with Page.
		GameObject go = new("MenuRoot");
		Root = go.AddComponent<MenuRoot>();
		Root.FirstPage = firstPage;
		Root.BackButton = Add<BackButton>(go, "BackButton");
		Root.CommonInfo = Add<CommonInfoPanel>(go, "CommonInfo");
		Root.Title = Add<UILabel>(go, "Title").gameObject.AddComponent<UILocalize>();
		Root.MenuMusic = Host.CreateAudioClip("MenuMusic", 60f);
	}

	// Built inactive, filled, then enabled so that it registers.
	internal T Page<T>(string name, Action<GameObject> children = null, Action<T> fields = null) where T : BasePanel
	{
		GameObject go = new(name);
		go.SetActive(false);
		// Children are created before the page component, so the page finds them when it is
		// enabled.
		children?.Invoke(go);
		T page = go.AddComponent<T>();
		page.NeedBackgroundMusic = BasePanel.MusicOption.Menu;
		fields?.Invoke(page);
		go.SetActive(true);
		return page;
	}

	/// <summary>
	/// A page counts as shown once navigation is allowed again and an active object of that name
	/// exists, since GameObject.Find skips inactive objects.
	/// </summary>
	internal void Shown(string page) => Assert.True(Host.RunUntil(() => Root.CanNavigate && GameObject.Find(page) != null, 100));
}

public class BillingTests : StoreTest
{
	/// <summary>
	/// Runs once for each market setting; the log must show no use of the other market's plug-in.
	/// </summary>
	[Theory, InlineData("Google"), InlineData("Amazon")]
	public void MarketBillingRestoresAndSellsOnlyWhenPaid(string market)
	{
		Setting("Market", market);
		Catalogue();
		Assert.DoesNotContain(Host.Log, l => l.StartsWith(market == "Google" ? "AmazonIAP" : "GoogleIAB"));
		Assert.Null(Packs["pack.starter"].Price); // not sold
		int failed = 0, completed = 0;
		List<string> bought = new();
		Billing.PurchaseFailed += () => failed++;
		Billing.PurchaseCompleted += () => completed++;
		Billing.ProductCallback += id => bought.Add(id);
		// With no account set, both the real product and an unknown id fail, and nothing becomes
		// owned.
		Billing.TryToPurchaseProduct("pack.core");
		Billing.TryToPurchaseProduct("pack.unknown");
		Host.Step(2);
		Assert.Equal(2, failed);
		Assert.False(Owned("pack.core"));

		// One account that owns the banging pack serves both plug-ins, and QueryInventory restores
		// it.
		PaidAccount account = new();
		account.Owned.Add("pack.banging");
		GoogleIAB.Account = account;
		AmazonIAP.Account = account;
		Billing.QueryInventory(); // restore
		Host.Step(2);
		Assert.True(Owned("pack.banging"));
		account.Owned.Add("pack.cardio"); // bought elsewhere: learnt at the next refresh
		Billing.RefreshPurchases(Store.GetProductIds());
		Host.Step(2);
		Assert.True(Owned("pack.cardio") && !Owned("pack.core"));
		// completed holds the count after the restores; buying the full pack must add exactly one
		// more.
		int restored = completed;
		Billing.TryToPurchaseProduct("pack.full");
		Host.Step(2);
		// ProductCallback can report an id more than once, hence Distinct; the order is restore,
		// then refresh, then purchase.
		Assert.Equal(new[] { "pack.banging", "pack.cardio", "pack.full" }, bought.Distinct());
		Assert.Equal(new[] { 2, restored + 1 }, new[] { failed, completed });
		// Owning the full pack also makes its part, core, owned.
		Assert.True(Owned("pack.full") && Owned("pack.core"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WithoutStoreOrNetworkPurchasesFail()
	{
		// On the iPhone platform, with no price refresh done in Catalogue, billing reports online
		// until the host network goes away, and purchases fail in both cases.
		Host.Platform = RuntimePlatform.IPhonePlayer;
		Catalogue(false);
		int failed = 0;
		Billing.PurchaseFailed += () => failed++;
		Billing.RefreshPurchases(Store.GetProductIds());
		Assert.True(Billing.IsOnline);
		Billing.TryToPurchaseProduct("pack.core");
		Host.InternetReachability = NetworkReachability.NotReachable;
		Assert.False(Billing.IsOnline);
		Billing.TryToPurchaseProduct("pack.core");
		Host.Step(2);
		Assert.Equal(2, failed);
		Assert.False(Owned("pack.core"));
		Assert.DoesNotContain(Host.Log, l => l.Contains("(stand-in)"));
		// With no gift page in this store, the call only logs a line.
		Billing.ShowGiftPanel();
		Assert.Contains("BillingManager: no gift page in this store", Host.Log);
		Assert.Empty(Host.Errors);
	}
}

public class CatalogueTests : StoreTest
{
	/// <summary>
	/// Maps each package id to its state, so several can be checked in one assert.
	/// </summary>
	static PS[] States(params string[] ids) => ids.Select(Store.GetPackageState).ToArray();
	DS[] Statuses(params int[] ids) => ids.Select(i => Tracks[i].Status).ToArray();

	[Fact]
	public void PackStatesPartsTracksAndDebugUninstall()
	{
		ServeTracks();
		Catalogue();
		Assert.Equal(new[] { "pack.core", "pack.banging", "pack.cardio", "pack.core.short", "pack.cardio.short", "pack.full" }, Store.GetProductIds());
		// The pre-installed starter is AVAILABLE, while the unowned core and the unknown id are
		// UNAVAILABLE.
		Assert.Equal(new[] { PS.AVAILABLE, PS.UNAVAILABLE, PS.UNAVAILABLE }, States("pack.starter", "pack.core", "pack.unknown"));
		// Pre-installed track 1 is AVAILABLE, and track 11 is MISSING because core is not owned.
		Assert.Equal(new[] { DS.AVAILABLE, DS.MISSING }, Statuses(1, 11));
		// Owning core also owns core.short, a part of it, but not cardio.short; core's tracks
		// become DOWNLOADABLE while cardio's stay MISSING.
		Store.EnableFreeProduct("pack.core");
		Assert.Equal(new[] { PS.OWNED, PS.OWNED, PS.UNAVAILABLE }, States("pack.core", "pack.core.short", "pack.cardio.short"));
		Assert.Equal(new[] { DS.DOWNLOADABLE, DS.MISSING }, Statuses(11, 31));

		PaidAccount account = new();
		account.Owned.Add("pack.cardio");
		GoogleIAB.Account = account;
		Billing.QueryInventory();
		Host.Step(2);
		Assert.Equal(PS.OWNED, Store.GetPackageState("pack.cardio"));
		// After it is used up, cardio reads CONSUMED, yet its short part stays OWNED and its
		// tracks stay downloadable.
		GoogleIAB.consumeProduct("pack.cardio"); // the store reports the purchase used up
		Host.Step(2);
		Assert.Equal(new[] { PS.CONSUMED, PS.OWNED }, States("pack.cardio", "pack.cardio.short"));
		Assert.Equal(DS.DOWNLOADABLE, Tracks[31].Status);
		Downloads.DownloadAllTracks();
		Assert.True(Net(() => Tracks[36].Status == DS.INSTALLED));
		// Outside a debug build the uninstall button is gone after a step, so the component
		// reference tests false.
		UninstallButton button = Add<UninstallButton>(null, "Uninstall");
		Host.Step();
		Assert.False(button); // not a debug build
		Host.DebugBuild = true;
		// In a debug build, uninstall puts pre-installed track 1 back to AVAILABLE and downloaded
		// tracks to DOWNLOADABLE, and it removes every .unity3d file.
		Click(Add<UninstallButton>(null, "Uninstall"));
		Assert.Equal(new[] { DS.AVAILABLE, DS.DOWNLOADABLE, DS.DOWNLOADABLE }, Statuses(1, 11, 36));
		Assert.Empty(Directory.GetFiles(DataPath, "*.unity3d"));

		// The fresh store keeps core owned and cardio consumed, while banging stays unavailable.
		Fresh<StoreManager>(); // coins and consumed purchases were saved
		Assert.Equal(new[] { PS.OWNED, PS.CONSUMED, PS.UNAVAILABLE }, States("pack.core", "pack.cardio", "pack.banging"));
		Assert.Empty(Host.Errors);
	}
}

public class DownloadTests : StoreTest
{
	[Fact]
	public void OwnedTracksDownloadOneAtATimeAndSaveStatuses()
	{
		// Track 16 is served as a 404.
		ServeTracks(16);
		Catalogue();
		Store.EnableFreeProduct("pack.core");
		List<string> events = new();
		DownloadManager.StartedDownloadHandler started = t => events.Add("start " + t.ID + " " + t.Status + " " + t.InstallProgress);
		DownloadManager.FinishedDownloadHandler finished = t => events.Add("end " + t.ID + " " + t.Status + " " + t.InstallProgress);
		DownloadManager.OnStartedDownloadAsset += started;
		DownloadManager.OnFinishedDownloadAsset += finished;
		// With the gate reset, track 11 starts installing and waits for its reply, so track 12
		// queues behind it as PENDING.
		Server.Gate.Reset();
		Assert.True(Downloads.CheckAndDownloadTrack(Tracks[11]));
		Assert.True(Downloads.CheckAndDownloadTrack(Tracks[12]));
		Assert.Equal(DS.PENDING, Tracks[12].Status);
		Assert.Equal(11, DownloadManager.CurrentInstallingTrack);
		Server.Gate.Set();
		Assert.True(Net(() => Tracks[12].Status == DS.INSTALLED));
		// Each download reports start while INSTALLING at progress 1 and end once INSTALLED at
		// 100, one after the other.
		Assert.Equal(new[] { "start 11 INSTALLING 1", "end 11 INSTALLED 100", "start 12 INSTALLING 1", "end 12 INSTALLED 100" }, events);
		string local = Path.Combine(DataPath, "Track_11.unity3d");
		Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(local));
		// The local path for installed track 11, an empty string for track 13, which is not
		// downloaded, and for pre-installed track 1 the content URL setting with its bundle name.
		Assert.Equal(new[] { local, "", "http://content.example/tracks/Track_1.unity3d" }, new[] { 11, 13, 1 }.Select(Downloads.GetLocalBundlePath));

		Assert.True(Downloads.DownloadAllTracks());
		// Twelve events: the four from 11 and 12, then a start and an end for each of 13 to 16,
		// with 16 ending without being installed.
		Assert.True(Net(() => events.Count == 12));
		DownloadManager.OnStartedDownloadAsset -= started;
		DownloadManager.OnFinishedDownloadAsset -= finished;
		Assert.Equal(new[] { 13, 14, 15 }, Tracks.Values.Where(t => t.ID > 12 && t.Status == DS.INSTALLED).Select(t => t.ID));
		Assert.Equal(DS.DOWNLOADABLE, Tracks[16].Status);
		Assert.Contains("DownloadManager: track 16 could not be downloaded: 404 Not Found", Host.Log);
		Assert.False(File.Exists(Path.Combine(DataPath, "Track_16.unity3d")));
		Assert.False(Downloads.CheckAndDownloadTrack(Tracks[21])); // not owned
		Assert.False(Downloads.CheckAndDownloadTrack(Tracks[1])); // pre-installed
		// Offline, the download is refused and the status stays as it was.
		Host.InternetReachability = NetworkReachability.NotReachable;
		Assert.False(Downloads.CheckAndDownloadTrack(Tracks[16]));
		Assert.Equal(DS.DOWNLOADABLE, Tracks[16].Status);

		File.Delete(Path.Combine(DataPath, "Track_12.unity3d"));
		Fresh<DownloadManager>(); // saved statuses come back, installed only if the bundle is still there
		// Db is cleared so the rebuilt tracks get a new root: 11 still has its file and is
		// INSTALLED, 12 lost its file and is DOWNLOADABLE, and the unowned 21 is MISSING.
		Db = null;
		Assert.Equal(new[] { DS.INSTALLED, DS.DOWNLOADABLE, DS.MISSING }, new[] { Track(11).Status, Track(12).Status, Track(21).Status });
		Assert.Empty(Host.Errors);
	}

	static byte[] Zip(string name, byte[] data)
	{
		// leaveOpen is true, so ms stays usable after the archive is disposed; disposing writes
		// the zip's directory, so ToArray has to come after the using blocks.
		MemoryStream ms = new();
		using (ZipArchive zip = new(ms, ZipArchiveMode.Create, true))
		using (Stream s = zip.CreateEntry(name).Open())
			s.Write(data, 0, data.Length);
		return ms.ToArray();
	}

	[Fact]
	public void BundlesLoadAndABadOneIsRemoved()
	{
		ServeTracks(3);
		// Track 2's bundle is a zip whose entry holds the encrypted bytes of an inner zip; only
		// that path is overridden, and every other path falls through to the earlier Reply, so
		// track 3 still gets a 404.
		byte[] inner = Zip("Track_Single_2.txt", new byte[] { 65 });
		byte[] bundle2 = Zip("Track_2.bytes", KeyStore.Encrypt(inner));
		Func<string, byte[]> tracks = Server.Reply;
		Server.Reply = q => q == "/tracks/Track_2.unity3d" ? bundle2 : tracks(q);
		Catalogue();
		List<bool> loading = new();
		// Each load posts a LoadEvent when it starts and one when it finishes, so each bundle adds
		// two entries.
		Action<LoadEvent> listener = e => loading.Add(e.IsFinished());
		EventBus.AddListener(LoadEvent.Id, listener);
		BundleLoader loader = Singleton<BundleLoader>.Instance;
		CoroutineScheduler host = Add<CoroutineScheduler>(null, "Loader"); // as the game scene runs it
		host.StartCoroutine(loader.GetBundle(Downloads.GetLocalBundlePath(2), 2));
		Assert.True(Net(() => loading.Count == 2));
		// The TextAsset loaded from the bundle decrypts back to the inner zip bytes.
		Assert.Equal(inner, KeyStore.Decrypt(((TextAsset)loader.bundle.Load("Track_2", typeof(TextAsset))).bytes));
		host.StartCoroutine(loader.GetBundle(Downloads.GetLocalBundlePath(3), 3));
		Assert.True(Net(() => loading.Count == 4));
		EventBus.RemoveListener(LoadEvent.Id, listener);
		// After the failed load of track 3, the loader holds no bundle.
		Assert.Null(loader.bundle);
		Assert.Equal(new[] { false, true, false, true }, loading);
		Assert.Contains("BundleLoader: track 3 bundle could not be loaded: 404 Not Found", Host.Log);

		// A downloaded bundle that is no bundle: the game scene removes it and tells the player.
		Store.EnableFreeProduct("pack.core");
		// Track 11 is served as three plain bytes, which is no bundle, so starting the game mode
		// on it shows the failure box, resets the track to DOWNLOADABLE and clears its local path.
		Downloads.CheckAndDownloadTrack(Tracks[11]);
		Assert.True(Net(() => Tracks[11].Status == DS.INSTALLED));
		Singleton<GameController>.Instance.SetTrack(11);
		Add<SingleSongMode>(null, "GameMode");
		Assert.True(Host.RunUntil(() => MessageBox.Current != null, 100));
		Assert.Equal("BUNDLE_LOADING_FAILED", MessageBox.Current.AssociatedMessage);
		Assert.Equal(DS.DOWNLOADABLE, Tracks[11].Status);
		Assert.Equal("", Downloads.GetLocalBundlePath(11));
		// Answering OK leads to the LoadingScreen level.
		MessageBox.Answer(Status.OK);
		Host.Step(2);
		Assert.Equal("LoadingScreen", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
	}
}

public class ShopTests : StoreTest
{
	BasePanel main;
	ShopPreviewPanel preview;
	ShopSoundPreview sound;
	PackageButton full, core, banging, cardio, cover;
	MenuButton buy, getFree, close, get, addPoints;
	GameObject off, warning;
	UILabel title, text, balance, getLabel;
	TweenScale drawer;

	static PackageButton PackButton(GameObject parent, string name, string id = null)
	{
		// Only the full pack's button gets an id here; opening cardio later shows pack.cardio, so
		// the page fills in the ids of the other three.
		PackageButton b = Add<PackageButton>(parent, name);
		b.ProductID = id;
		b.TitleLabel = Add<UILabel>(b.gameObject, "Title");
		b.PriceLabel = Add<UILabel>(b.gameObject, "Price");
		b.CoverSprite = Add<UISprite>(b.gameObject, "Cover");
		b.OwnedSprite = Add<UISprite>(b.gameObject, "Owned");
		return b;
	}

	static MenuButton Button(GameObject parent, string message)
	{
		// A null message names the object Buy and leaves MessageToSend null; the collider is what
		// AssertBuyButton checks for clickability.
		MenuButton b = Add<MenuButton>(parent, message ?? "Buy");
		b.MessageToSend = message;
		b.gameObject.AddComponent<BoxCollider>();
		Add<UILabel>(b.gameObject, "Label");
		Add<UISprite>(b.gameObject, "Sprite");
		return b;
	}

	// The store page, its pack preview (coins drawer, audio preview) inside, opened from the main page.
	void Shop()
	{
		Catalogue();
		Menu("MenuMain");
		main = Page<BasePanel>("MenuMain");
		Page<ShopPanel>("MenuShop", go =>
		{
			go.AddComponent<PlayHavenContentRequester>().placement = "store_exit";
			full = PackButton(go, "Full", "pack.full");
			core = PackButton(go, "Core");
			banging = PackButton(go, "Banging");
			cardio = PackButton(go, "Cardio");
			off = Add<UILabel>(go, "Off").gameObject;
			GameObject p = Add<UIPanel>(go, "Preview").gameObject;
			cover = PackButton(p, "Cover");
			title = Add<UILabel>(p, "DescTitle");
			text = Add<UILabel>(p, "DescText");
			buy = Button(p, null);
			getFree = Button(p, "ToggleMellatroCoins");
			close = Button(p, "ClosePreview");
			balance = Add<UILabel>(p, "Balance");
			warning = Add<UISprite>(p, "Warning").gameObject;
			ShopMellatroCoinsPanel coins = Add<ShopMellatroCoinsPanel>(p, "Coins");
			drawer = Add<TweenScale>(coins.gameObject, "Drawer");
			drawer.tweenGroup = 12;
			// A from value with y 0 lets the coins drawer open by scaling y from 0 to 1, which the
			// coin test waits for.
			drawer.from = new Vector3(1, 0, 1);
			coins.GetForFreeButton = get = Button(drawer.gameObject, "GetPackForFree");
			coins.GetForFreeLabel = getLabel = Add<UILabel>(drawer.gameObject, "GetLabel");
			addPoints = Button(drawer.gameObject, "AddPoints");
			sound = Add<ShopSoundPreview>(p, "Sound");
			sound.PreviousSong = Add<UILabel>(sound.gameObject, "Prev");
			sound.CurrentSong = Add<UILabel>(sound.gameObject, "Song");
			sound.NextSong = Add<UILabel>(sound.gameObject, "Next");
			preview = p.AddComponent<ShopPreviewPanel>();
			preview.ShopPanel = go;
			preview.PackageCover = cover;
			preview.DescriptionTitle = title;
			preview.DescriptionText = text;
			preview.BuyButton = buy;
			preview.GetFreeButton = getFree;
			preview.BalanceLabel = balance.gameObject.AddComponent<UILocalize>();
			preview.SoundPreview = sound;
			preview.MellatroCoinsPanel = coins;
			preview.OwnedWarningObject = warning;
		}, page =>
		{
			page.FullPackButton = full;
			page.CorePackButton = core;
			page.BangingPackButton = banging;
			page.CardioPackButton = cardio;
			page.PreviewPanel = preview.gameObject;
			page.OffSpriteGroup = off;
			page.OffLabel = off.GetComponent<UILabel>();
		});
		// The shop is opened from the main page, as a player would, and three more steps let it
		// finish setting up.
		Shown("MenuMain");
		main.GoToNextPage("MenuShop");
		Shown("MenuShop");
		Host.Step(3);
	}

	/// <summary>
	/// The first AudioSource on the root is taken as the menu music.
	/// </summary>
	AudioSource Music => Root.GetComponents<AudioSource>()[0];

	void Open(PackageButton pack)
	{
		Click(pack);
		// The preview counts as open once its panel alpha reaches 1.
		Assert.True(Host.RunUntil(() => preview.GetComponent<UIPanel>().alpha == 1f, 100));
	}

	void ClosePreview()
	{
		Click(close);
		Assert.True(Host.RunUntil(() => !preview.gameObject.activeSelf, 100));
	}

	void LeaveStore()
	{
		Host.PressKey(KeyCode.Escape);
		Shown("MenuMain");
	}

	void AssertBuyButton(string label, string message, bool active)
	{
		// An active buy button uses the normal popup sprite and an inactive one the pressed
		// sprite, and the label and message are checked with it.
		string sprite = active ? "Menu_Button_Popup" : "Menu_Button_Popup_Pressed";
		Assert.Equal(new[] { label, sprite, message }, new[] { buy.GetComponentInChildren<UILabel>().text, buy.GetComponentInChildren<UISprite>().spriteName, buy.MessageToSend });
		Assert.Equal(active, !buy.Inactive && buy.GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void StorePageShowsPacksMutesMusicAndAsksForAnAdOnLeaving()
	{
		Shop();
		PackageButton[] parts = { core, banging, cardio };
		Assert.Equal(new[] { "TITLE_pack.full", "$0.99", "Store_Cover_CompletePack" }, new[] { full.TitleLabel.text, full.PriceLabel.text, full.CoverSprite.spriteName });
		Assert.Equal(new[] { "Store_Cover_CoreCrunchPack", "Store_Cover_BangingBodyPack", "Store_Cover_CardioPartyPack" }, parts.Select(b => b.CoverSprite.spriteName));
		// With the full pack and each part at $0.99, the discount is 1 − 0.99 / (3 × 0.99) ≈
		// 0.667, shown as 67%.
		Assert.Equal("67%", off.GetComponent<UILabel>().text);
		Assert.True(off.activeSelf && Music.isPlaying && !Music.mute);
		// Opening a preview mutes the menu music, and closing it unmutes the music.
		Open(cardio);
		Assert.True(Music.mute);
		ClosePreview();
		Assert.False(Music.mute);

		Store.EnableFreeProduct("pack.cardio");
		Assert.Equal("MENU_SHOP_OWNED", cardio.PriceLabel.text);
		Assert.True(cardio.OwnedSprite.gameObject.activeSelf && !core.OwnedSprite.gameObject.activeSelf && off.activeSelf);
		// Once the full pack is owned, the discount badge hides.
		Store.EnableFreeProduct("pack.full");
		Assert.False(off.activeSelf);
		LeaveStore();
		// Leaving the shop without a purchase requests the store_exit placement once.
		Assert.Equal(new[] { "store_exit" }, PlayHavenContentRequester.Requests);
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// Each badge is one minus the full price over three part prices: 9.99 / 14.97 gives 33%, 8.99
	/// / 11.97 gives 25%, 1299 / 1497 gives 13% with a comma decimal and a dot thousands separator,
	/// and $20.00 costs more than 14.97, so the badge hides.
	/// </summary>
	[Theory]
	[InlineData("$9.99", "$4.99", "33%")]
	[InlineData("8,99 €", "3,99 €", "25%")]
	[InlineData("1.299,00 kr", "499,00 kr", "13%")]
	[InlineData("$20.00", "$4.99", null)]
	public void FullPackBadgeShowsTheDiscount(string fullPrice, string partPrice, string badge)
	{
		Shop();
		Store.SetProductsInfo(Packs.Keys.Select(id => new ProductData(id, id, id == "pack.full" ? fullPrice : partPrice, "")).ToList());
		Assert.Equal(badge != null, off.activeSelf);
		if (badge != null) Assert.Equal(badge, off.GetComponent<UILabel>().text);
	}

	[Fact]
	public void PreviewBuysWhenPaidThenDownloads()
	{
		ServeTracks();
		Shop();
		Open(full);
		Assert.False(warning.activeSelf); // nothing in it is owned (the starter class is no part of it)
		ClosePreview();
		Open(cardio);
		Assert.Equal(new[] { "TITLE_pack.cardio", "About pack.cardio", "TITLE_pack.cardio", "Store_Cover_CardioPartyPack" }, new[] { title.text, text.text, cover.TitleLabel.text, cover.CoverSprite.spriteName });
		AssertBuyButton("MENU_SHOP_BUY ($0.99)", "BuyPack", true);
		Assert.True(getFree.gameObject.activeSelf && !warning.activeSelf);
		Click(buy);
		// With no account, buying shows a wait box with no buttons, which closes when the purchase
		// fails.
		Assert.Equal(new object[] { "MENU_SHOP_WAIT", Kind.None }, new object[] { MessageBox.Current.AssociatedMessage, MessageBox.Current.ButtonState });
		Host.Step(2);
		Assert.Null(MessageBox.Current);
		Assert.False(Owned("pack.cardio"));

		GoogleIAB.Account = new PaidAccount();
		Click(buy);
		Host.Step(2);
		Assert.True(Owned("pack.cardio"));
		Host.ApplicationFocus(false); // the store's own page was on top
		Host.ApplicationFocus(true);
		Assert.Null(MessageBox.Current);
		AssertBuyButton("MENU_SHOP_DOWNLOAD", "DownloadPack", true);
		Assert.False(getFree.gameObject.activeSelf);
		// While replies are held, the first track shows INSTALLING and the rest PENDING, and the
		// button reads downloading and is disabled.
		Server.Gate.Reset();
		Click(buy);
		Assert.Equal(DS.INSTALLING, Tracks[31].Status);
		Assert.True(Tracks.Values.Where(t => t.ID > 31 && t.ID < 37).All(t => t.Status == DS.PENDING));
		AssertBuyButton("MENU_SONG_DOWNLOADING", "DownloadPack", false);
		Server.Gate.Set();
		Assert.True(Net(() => Tracks[36].Status == DS.INSTALLED));
		AssertBuyButton("MENU_PACKAGE_DOWNLOADED", "DownloadPack", false);

		ClosePreview();
		Open(full);
		Assert.Equal("TITLE_pack.full", title.text);
		AssertBuyButton("MENU_SHOP_BUY ($0.99)", "BuyPack", true);
		// The warning shows because cardio, a part of the full pack, is already owned.
		Assert.True(warning.activeSelf);
		Click(buy);
		Host.Step(2);
		Host.ApplicationFocus(true);
		AssertBuyButton("MENU_SHOP_DOWNLOAD", "DownloadPack", true); // its other tracks are still to download
		ClosePreview();
		LeaveStore();
		Assert.Empty(PlayHavenContentRequester.Requests); // after a purchase
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CoinsGetAPackWhenTheBalanceCoversIt()
	{
		// The first query answers 5 and the second 1; the shown balance adds them up, 5 and then
		// 6, and getting core for 3 leaves 3.
		ServeBalances(5, 1);
		Shop();
		Open(full);
		Assert.True(Net(() => balance.text == "5 coins"));
		Assert.Equal("Get it for 10 coins", getLabel.text);
		// The full pack costs 10 coins, more than 5, so its get button is inactive and clicking it
		// buys nothing.
		Assert.True(get.Inactive);
		Click(getFree);
		Assert.True(Host.RunUntil(() => drawer.transform.localScale.y == 1f, 100));
		Click(get);
		Host.Step();
		Assert.False(Owned("pack.full"));
		Click(getFree);
		Assert.True(Host.RunUntil(() => drawer.transform.localScale.y == 0f, 100));
		ClosePreview();

		Open(core);
		Assert.True(Net(() => balance.text == "6 coins"));
		Assert.False(get.Inactive);
		Click(getFree);
		Click(get);
		Assert.True(Owned("pack.core") && Owned("pack.core.short"));
		Assert.Equal("3 coins", balance.text);
		Assert.True(Net(() => get.Inactive));
		Assert.Equal("MENU_SHOP_DOWNLOAD", buy.GetComponentInChildren<UILabel>().text);
		// The first balance of 5 is withdrawn afterwards, with its transaction id t5.
		Assert.True(Net(() => Server.Requests.Contains("/api/balance/?vic=v1&sid=s1&balance=5&last_transaction_id=t5")));
		Click(addPoints);
		// Adding points opens the offer wall through an Android call that carries the two
		// configured ids.
		Assert.Equal(new[] { "com.trialpay.android.OfferwallActivity.openOfferwall(v1, s1)" }, Host.AndroidCalls);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AudioPreviewCyclesThroughTracks()
	{
		Shop();
		foreach (int id in new[] { 31, 32, 33 })
			Host.AddResource(Tracks[id].Preview = "Preview_" + id, Host.CreateAudioClip("clip" + id, 0.5f));
		Open(cardio);
		AudioSource player = sound.GetComponent<AudioSource>();
		// Cardio holds 31 to 36, so the previous title wraps round to 36, the current one is 31
		// and the next is 32.
		Assert.Equal(new[] { "Song36 - Salsa", "Song31 - Salsa", "Song32 - Salsa" }, new[] { sound.PreviousSong.text, sound.CurrentSong.text, sound.NextSong.text });
		Assert.True(player.isPlaying && player.clip.name == "clip31");
		foreach (int id in new[] { 32, 33, 31 }) // the tracks without a preview are passed
		{
			// Each 0.5 s clip ends and the next track with a preview plays, wrapping from 33 back
			// to 31.
			Assert.True(Host.RunUntil(() => player.isPlaying && player.clip.name == "clip" + id, 30));
			Assert.Equal("Song" + id + " - Salsa", sound.CurrentSong.text);
		}
		ClosePreview();
		Assert.False(player.isPlaying);
		Assert.Empty(Host.Errors);
	}
}

public class ClassPageTests : StoreTest
{
	static FullClassSelectionButton ClassButton(GameObject parent, string name)
	{
		GameObject go = Add<UISprite>(parent, name).gameObject;
		Add<UISprite>(go, "Background");
		Add<UILabel>(go, "TitleLabel");
		return go.AddComponent<FullClassSelectionButton>();
	}

	static string[] Covers(params FullClassSelectionButton[] buttons) =>
		buttons.Select(b => b.gameObject.activeSelf ? b.GetComponentInChildren<UILabel>().text + "|" + b.transform.Find("Background").GetComponent<UISprite>().spriteName : "-").ToArray();

	static void AssertSession(string pack, float length)
	{
		GameController game = Singleton<GameController>.Instance;
		Assert.Equal(new object[] { Tier.Class, Mode.FULL_CLASS, pack, 0, length }, new object[] { game.CurrentTier, game.SelectedMode, game.PackageID, game.FirstTrackIndex, game.SessionLength });
	}

	[Fact]
	public void LongClassPageDownloadsAndStartsOwnedPacks()
	{
		ServeTracks();
		Catalogue();
		Store.EnableFreeProduct("pack.core");
		Store.EnableFreeProduct("pack.cardio");
		Packs["pack.banging"].Category = CORE; // no banging class: its button hides
		Menu("MenuFullClassLong");
		FullClassSelectionButton[] b = new FullClassSelectionButton[4];
		UIGrid grid = null;
		Page<FullClassLongPanel>("MenuFullClassLong", go =>
		{
			grid = Add<UIGrid>(go, "Grid");
			for (int i = 0; i < 4; i++) b[i] = ClassButton(grid.gameObject, "Button" + i);
		}, page =>
		{
			page.ButtonGrid = grid;
			page.CoreButton = b[0];
			page.BangingButton = b[1];
			page.CardioButton = b[2];
			page.GetMoreButton = b[3];
		});
		Page<BasePanel>("MenuInstantClassStarting");
		Shown("MenuFullClassLong");
		Assert.Equal(new[] { "TITLE_pack.core|Store_Cover_CoreCrunchPack", "-", "TITLE_pack.cardio|Store_Cover_CardioPartyPack", "MENU_FULL_GET_MORE|Store_Cover_GetMorePack" }, Covers(b));
		Assert.Equal(-300f, grid.transform.localPosition.x);

		// Offline, Get More shows the store-disabled box instead of opening the store.
		Host.InternetReachability = NetworkReachability.NotReachable;
		Click(b[3]);
		Assert.Equal("MENU_STORE_DISABLED", MessageBox.Current.AssociatedMessage);
		MessageBox.Answer(Status.OK);
		Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// Cardio is owned but not downloaded, so clicking it asks first; Cancel leaves it alone,
		// while OK on core downloads the six core tracks and nothing of cardio.
		Click(b[2]);
		Assert.Equal("MENU_FULL_DOWNLOAD_QUERY", MessageBox.Current.AssociatedMessage);
		MessageBox.Answer(Status.CANCEL);
		Click(b[0]);
		Assert.Equal(Kind.OKCANCEL, MessageBox.Current.ButtonState);
		MessageBox.Answer(Status.OK);
		Assert.True(Net(() => Packs["pack.core"].Tracks.All(t => t.Status == DS.INSTALLED)));
		Assert.Equal(DS.DOWNLOADABLE, Tracks[31].Status);

		Click(b[0]);
		Assert.Null(MessageBox.Current);
		// 111 + 112 + 113 + 114 + 115 + 116 = 681, minus 10, gives 671.
		AssertSession("pack.core", 111 + 112 + 113 + 114 + 115 + 116 - 10);
		Shown("MenuInstantClassStarting");
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ShortClassCarouselSortsAndStartsPacks()
	{
		ServeTracks();
		Catalogue();
		Store.EnableFreeProduct("pack.core");
		Store.EnableFreeProduct("pack.cardio.short");
		Menu("MenuFullClassSelection");
		FullClassSelectionButton[] slots = null;
		FullClassSelectionPanel page = Page<FullClassSelectionPanel>("MenuFullClassSelection", go =>
			slots = new[] { ClassButton(go, "Left"), ClassButton(go, "Centre"), ClassButton(go, "Right") });
		Page<BasePanel>("MenuInstantClassStarting");
		Page<BasePanel>("MenuShop");
		Shown("MenuFullClassSelection");
		Assert.Equal("MENU_FULL_SHORT", Root.Title.key);
		// The slots read left, centre and right as Get More, starter and cardio.short, with the
		// owned core.short next in line.
		Assert.Equal(new[] { "MENU_FULL_GET_MORE|Store_Cover_GetMorePack", "TITLE_pack.starter|Store_Cover_StarterClass", "TITLE_pack.cardio.short|Store_Cover_CardioPartyPack" }, Covers(slots));

		Click(slots[1]); // the pre-installed starter class is ready
		// 101 + 102 + 103 − 10 = 296.
		AssertSession("pack.starter", 101 + 102 + 103 - 10);
		Shown("MenuInstantClassStarting");
		Root.SendMessage("GoBack");
		Shown("MenuFullClassSelection");
		page.SendMessage("NextElement");
		Host.RunFor(0.5f);
		// After NextElement and half a second, every slot has shifted one step: starter,
		// cardio.short and core.short.
		Assert.Equal(new[] { "TITLE_pack.starter", "TITLE_pack.cardio.short", "TITLE_pack.core.short" }, Covers(slots).Select(t => t.Split('|')[0]));
		Click(slots[1]);
		Assert.Equal("MENU_FULL_DOWNLOAD_QUERY", MessageBox.Current.AssociatedMessage);
		MessageBox.Answer(Status.OK);
		Assert.True(Net(() => Packs["pack.cardio.short"].Tracks.All(t => t.Status == DS.INSTALLED)));
		Click(slots[1]);
		// 131 + 132 + 133 − 10 = 386.
		AssertSession("pack.cardio.short", 131 + 132 + 133 - 10);
		Shown("MenuInstantClassStarting");
		Root.SendMessage("GoBack");
		Shown("MenuFullClassSelection");

		Click(slots[0]); // turns to the store entry
		Host.RunFor(0.5f);
		Click(slots[1]);
		Shown("MenuShop");
		Assert.Empty(Host.Errors);
	}
}

public class CoinTests : StoreTest
{
	[Fact]
	public void OfferWallBalanceIsAskedAddedAndWithdrawn()
	{
		TrialpayIntegration.SetCallbackHandler(null);
		TrialpayIntegration.query("v1", "s1"); // no handler reads it: later queries still go
		// Queries answer 5, then a 404, then 2, then 0, and then 0 again once the queue is empty.
		ServeBalances(5, -1, 2, 0);
		TapPointsManager coins = Singleton<TapPointsManager>.Instance;
		List<int> reported = new();
		coins.CreditsObtained += c => reported.Add(c);
		Func<string, bool> withdraw = q => q.Contains("&balance=");
		Func<string, int> logged = l => Host.Log.Count(x => x == "TapPointsHandler: offer wall " + l);

		coins.AskForCredits();
		coins.AskForCredits(); // a request is out: not asked again
		// The first answer of 5 is reported and then withdrawn with balance=5 and transaction t5.
		Assert.True(Net(() => Server.Requests.Contains("/api/balance/?vic=v1&sid=s1&balance=5&last_transaction_id=t5")));
		Assert.Equal(new[] { 5 }, reported);
		// The two asks sent only one balance query.
		Assert.Single(Server.Requests, q => !withdraw(q));
		Assert.Equal(1, logged("connected"));
		coins.AskForCredits(); // the offer wall fails
		Assert.True(Net(() => logged("not reachable") == 1));
		coins.AskForCredits(); // connected again, 2 more points
		Assert.True(Net(() => reported.Count == 2));
		coins.AskForCredits(); // no more: nothing to withdraw
		Assert.True(Net(() => reported.Count == 3));
		Host.Step(10);
		// Reports add up: 5, then 5 + 2 = 7, then 7 again when 0 arrives; connected is logged
		// twice, and withdrawals go out for 5 and for 2 but not for 0.
		Assert.Equal(new[] { 5, 7, 7 }, reported);
		Assert.Equal(2, logged("connected"));
		Assert.True(Net(() => Server.Requests.Count(withdraw) == 2));

		Fresh<TapPointsManager>();
		Singleton<TapPointsManager>.Instance.CreditsObtained += c => reported.Add(c);
		Singleton<TapPointsManager>.Instance.RetireScorePoint(3);
		// A fresh manager reports 7 − 3 = 4, so the earlier total of 7 was kept across the
		// restart.
		Assert.Equal(4, reported.Last());

		AdXTracking.SendAdXEvent("client", "Purchase", "0.99", "USD");
		AdXTracking.SendAdXEvent("client", "Sale", "2.99", "EUR");
		string adx = "com.AdX.Override.AdXOverride.OverrideInstance";
		// Each tracking event makes one call for the override instance and one sendEvent call with
		// the event, amount and currency.
		Assert.Equal(new[] { adx + "()", adx + ".sendEvent(Purchase, 0.99, USD)", adx + "()", adx + ".sendEvent(Sale, 2.99, EUR)" }, Host.AndroidCalls);
		Assert.Empty(Host.Errors);
	}
}
