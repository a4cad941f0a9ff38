using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using GameCore;
using PlayHaven;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The content and offer-wall servers, on 127.0.0.1: Reply maps path+query to a body (null: 404).</summary>
    sealed class TestServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly List<string> requests = new List<string>();
        public Func<string, byte[]> Reply = q => null;
        /// <summary>Replies wait while it is reset (a download then stays in progress).</summary>
        public readonly System.Threading.ManualResetEventSlim Gate = new System.Threading.ManualResetEventSlim(true);

        public TestServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Host.Server = "127.0.0.1:" + port;
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext c;
                    try { c = await listener.GetContextAsync(); } catch { return; }
                    string q = c.Request.Url.PathAndQuery;
                    lock (requests) requests.Add(q);
                    Gate.Wait();
                    byte[] body = Reply(q);
                    c.Response.StatusCode = body == null ? 404 : 200;
                    c.Response.ContentLength64 = body == null ? 0 : body.Length;
                    if (body != null) c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
            });
        }

        public string[] Requests { get { lock (requests) return requests.ToArray(); } }

        public void Dispose() { Gate.Set(); listener.Close(); }
    }

    public abstract class StoreTest : EngineTest
    {
        internal TestServer Server;
        internal GameObject Db;
        internal Dictionary<int, TrackData> Tracks = new Dictionary<int, TrackData>();
        internal Dictionary<string, Package> Packs = new Dictionary<string, Package>();

        protected StoreTest()
        {
            foreach (string f in new[] { "_pendingReq", "_initDone" })
                typeof(TrialpayIntegration).GetField(f, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            PlayHavenContentRequester.Requests.Clear();
            Singleton<AppSettings>.Instance.Load();
            Setting("TrialpayVic", "v1");
            Setting("TrialpaySid", "s1");
        }

        public override void Dispose()
        {
            // The providers listen to the plug-ins' static events: a test's provider must not hear the next test.
            object provider = typeof(BillingManager).GetField("provider", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Singleton<BillingManager>.Instance);
            if (provider != null) ((BillingProvider)provider).Dispose();
            GoogleIAB.Account = null;
            AmazonIAP.Account = null;
            MessageBox.CloseMessageBox();
            if (Server != null) Server.Dispose();
            base.Dispose();
        }

        internal static void Setting(string key, string value)
        {
            var values = (Dictionary<string, string>)typeof(AppSettings).GetField("values", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Singleton<AppSettings>.Instance);
            values[key] = value;
        }

        internal static T Add<T>(GameObject parent, string name) where T : Component
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.parent = parent.transform;
            return go.AddComponent<T>();
        }

        internal TrackData Track(int id, bool preInstall = false)
        {
            if (Db == null) Db = new GameObject("Trackdatabase");
            GameObject go = new GameObject("Track_" + id);
            go.transform.parent = Db.transform;
            go.SetActive(false);
            TrackData t = go.AddComponent<TrackData>();
            t.ID = id;
            t.PreInstall = preInstall;
            t.LengthSec = 100 + id;
            t.SongTitle = "Song" + id;
            t.DanceType = "Salsa";
            go.SetActive(true);
            return Tracks[id] = t;
        }

        internal Package Pack(string id, Package.PackageCategory category, int coins, Package parent, params int[] trackIds)
        {
            GameObject go = new GameObject(id);
            go.SetActive(false);
            Package p = go.AddComponent<Package>();
            p.StoreProductID = id;
            p.Name = id;
            p.ClassTitle = "TITLE_" + id;
            p.Description = "About " + id;
            p.Category = category;
            p.Style = Package.PackageStyle.CLASS;
            p.MellatroCoinsCost = coins;
            p.Parent = parent;
            p.Tracks = trackIds.Select(i => Tracks.ContainsKey(i) ? Tracks[i] : Track(i)).ToList();
            go.SetActive(parent != null || trackIds.Length > 0);
            return Packs[id] = p;
        }

        /// <summary>The scene's catalogue: a pre-installed starter class, three long class packs in the
        /// full pack, two short classes inside them; the store initialised and billing refreshed.</summary>
        internal void Catalogue(bool refresh = true)
        {
            foreach (int i in new[] { 1, 2, 3 }) Track(i, true);
            Pack("pack.starter", Package.PackageCategory.CORE, 0, null, 1, 2, 3).PreInstall = true;
            Package full = Pack("pack.full", Package.PackageCategory.CARDIO, 10, null); // enabled last, as the scene lists it after its parts
            full.Style = Package.PackageStyle.COMPLETEPACK;
            Package core = Pack("pack.core", Package.PackageCategory.CORE, 3, full, 11, 12, 13, 14, 15, 16);
            Package banging = Pack("pack.banging", Package.PackageCategory.BANGING, 3, full, 21, 22, 23, 24, 25, 26);
            Package cardio = Pack("pack.cardio", Package.PackageCategory.CARDIO, 3, full, 31, 32, 33, 34, 35, 36);
            Pack("pack.core.short", Package.PackageCategory.CORE, 1, core, 11, 12, 13);
            Pack("pack.cardio.short", Package.PackageCategory.CARDIO, 1, cardio, 31, 32, 33);
            full.Tracks = core.Tracks.Concat(banging.Tracks).Concat(cardio.Tracks).ToList();
            full.gameObject.SetActive(true);
            Singleton<StoreManager>.Instance.Initialize();
            if (!refresh) return;
            Singleton<BillingManager>.Instance.RefreshPurchases(Singleton<StoreManager>.Instance.GetProductIds());
            Assert.True(Host.RunUntil(() => Singleton<BillingManager>.Instance.IsOnline && Packs["pack.core"].Price == "$0.99", 20));
        }

        /// <summary>Frames until the condition holds, long enough for the network (it runs beside the frames).</summary>
        internal static bool Net(Func<bool> condition) { return Host.RunUntil(condition, 100000); }

        internal static void Fresh<T>() where T : class
        {
            typeof(Singleton<T>).GetField("instanceField", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        internal static bool Owned(string id) { return Singleton<StoreManager>.Instance.IsAlbumOwned(id); }

        /// <summary>The offer wall's balance API: each query answers the next balance (then 0); a withdraw answers nothing.</summary>
        internal void ServeBalances(params int[] balances)
        {
            if (Server == null) Server = new TestServer();
            Queue<int> queue = new Queue<int>(balances);
            Func<string, byte[]> other = Server.Reply;
            Server.Reply = q =>
            {
                if (!q.StartsWith("/api/balance/?vic=v1&sid=s1")) return other(q);
                if (q.Contains("&balance=")) return new byte[0];
                int b = queue.Count > 0 ? queue.Dequeue() : 0;
                return b < 0 ? null : System.Text.Encoding.UTF8.GetBytes("{\"balance\": " + b + ", \"last_transaction_id\": \"t" + b + "\"}");
            };
        }

        internal void ServeTracks()
        {
            Server = new TestServer();
            Setting("TrackContentUrl", "http://content.example/tracks/");
            Server.Reply = q => q.StartsWith("/tracks/Track_") ? new byte[] { 1, 2, 3 } : null;
        }

        internal MenuRoot Menu(string firstPage)
        {
            GameObject go = new GameObject("MenuRoot");
            MenuRoot root = go.AddComponent<MenuRoot>();
            root.FirstPage = firstPage;
            root.BackButton = Add<BackButton>(go, "BackButton");
            root.CommonInfo = Add<CommonInfoPanel>(go, "CommonInfo");
            Add<UILabel>(go, "Title");
            root.Title = go.transform.Find("Title").gameObject.AddComponent<UILocalize>();
            root.MenuMusic = Host.CreateAudioClip("MenuMusic", 60f);
            return root;
        }

        /// <summary>A page as the scene holds it: built inactive, filled, then enabled so that it registers.</summary>
        internal T Page<T>(string name, Action<GameObject> children = null, Action<T> fields = null) where T : BasePanel
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            if (children != null) children(go);
            T page = go.AddComponent<T>();
            page.NeedBackgroundMusic = BasePanel.MusicOption.Menu;
            if (fields != null) fields(page);
            go.SetActive(true);
            return page;
        }

        internal static void Click(Component button) { button.SendMessage("OnClick"); }
    }

    public class BillingTests : StoreTest
    {
        internal sealed class PaidAccount : IGooglePlayAccount, IAmazonAccount
        {
            public HashSet<string> Owned = new HashSet<string>();
            public bool Owns(string sku) { return Owned.Contains(sku); }
            public bool Charge(string sku) { return Owned.Add(sku) || true; }
            public bool Consume(string sku) { return Owned.Remove(sku); }
            public IEnumerable<string> OwnedSkus() { return Owned.ToArray(); }
        }

        [Theory, InlineData("Google"), InlineData("Amazon")]
        public void MarketBillingRefreshesRestoresAndSellsOnlyWhenPaid(string market)
        {
            Setting("Market", market);
            Catalogue();
            BillingManager billing = Singleton<BillingManager>.Instance;
            Assert.DoesNotContain(Host.Log, l => l.StartsWith(market == "Google" ? "AmazonIAP" : "GoogleIAB"));
            Assert.Null(Packs["pack.starter"].Price);
            int failed = 0, completed = 0;
            List<string> bought = new List<string>();
            billing.PurchaseFailed += () => failed++;
            billing.PurchaseCompleted += () => completed++;
            billing.ProductCallback += id => bought.Add(id);

            billing.TryToPurchaseProduct("pack.core");
            billing.TryToPurchaseProduct("pack.unknown");
            Host.Step(2);
            Assert.Equal(2, failed);
            Assert.False(Owned("pack.core"));
            Assert.Equal(TrackData.DownloadStatus.MISSING, Tracks[11].Status);

            PaidAccount account = new PaidAccount();
            account.Owned.Add("pack.banging");
            GoogleIAB.Account = account;
            AmazonIAP.Account = account;
            billing.QueryInventory(); // restore
            Host.Step(2);
            Assert.True(Owned("pack.banging"));
            account.Owned.Add("pack.cardio"); // bought elsewhere: learnt at the next refresh
            billing.RefreshPurchases(Singleton<StoreManager>.Instance.GetProductIds());
            Host.Step(2);
            Assert.True(Owned("pack.cardio") && !Owned("pack.core"));
            int restored = completed;
            billing.TryToPurchaseProduct("pack.full");
            Host.Step(2);
            Assert.Equal(new[] { "pack.banging", "pack.cardio", "pack.full" }, bought.Distinct());
            Assert.Equal(restored + 1, completed);
            Assert.Equal(2, failed);
            Assert.True(Owned("pack.full") && Owned("pack.core") && Owned("pack.core.short"));
            Assert.Equal(TrackData.DownloadStatus.DOWNLOADABLE, Tracks[11].Status);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void WithoutAStoreOrANetworkPurchasesFail()
        {
            Host.Platform = RuntimePlatform.IPhonePlayer;
            Catalogue(false);
            BillingManager billing = Singleton<BillingManager>.Instance;
            int failed = 0;
            billing.PurchaseFailed += () => failed++;
            billing.RefreshPurchases(Singleton<StoreManager>.Instance.GetProductIds());
            Assert.True(billing.IsOnline);
            billing.TryToPurchaseProduct("pack.core");
            Assert.Equal(1, failed);
            Host.InternetReachability = NetworkReachability.NotReachable;
            Assert.False(billing.IsOnline);
            billing.TryToPurchaseProduct("pack.core");
            Host.Step(2);
            Assert.Equal(2, failed);
            Assert.False(Owned("pack.core"));
            Assert.DoesNotContain(Host.Log, l => l.Contains("(stand-in)"));
            billing.ShowGiftPanel();
            Assert.Contains("BillingManager: no gift page in this store", Host.Log);
            Assert.Empty(Host.Errors);
        }
    }

    public class DownloadTests : StoreTest
    {
        [Fact]
        public void OwnedTracksDownloadOneAtATimeWithEventsAndSavedStatuses()
        {
            ServeTracks();
            Server.Reply = q => q == "/tracks/Track_16.unity3d" ? null : new byte[] { 1, 2, 3 };
            Catalogue();
            Singleton<StoreManager>.Instance.EnableFreeProduct("pack.core");
            DownloadManager downloads = Singleton<DownloadManager>.Instance;
            List<string> events = new List<string>();
            DownloadManager.StartedDownloadHandler started = t => events.Add("start " + t.ID + " " + t.Status + " " + t.InstallProgress);
            DownloadManager.FinishedDownloadHandler finished = t => events.Add("end " + t.ID + " " + t.Status + " " + t.InstallProgress);
            DownloadManager.OnStartedDownloadAsset += started;
            DownloadManager.OnFinishedDownloadAsset += finished;
            try
            {
                Server.Gate.Reset();
                Assert.True(downloads.CheckAndDownloadTrack(Tracks[11]));
                Assert.True(downloads.CheckAndDownloadTrack(Tracks[12]));
                Assert.Equal(TrackData.DownloadStatus.PENDING, Tracks[12].Status);
                Assert.Equal(11, DownloadManager.CurrentInstallingTrack);
                Server.Gate.Set();
                Assert.True(Net(() => Tracks[12].Status == TrackData.DownloadStatus.INSTALLED));
                Assert.Equal(new[] { "start 11 INSTALLING 1", "end 11 INSTALLED 100", "start 12 INSTALLING 1", "end 12 INSTALLED 100" }, events);
                string local = Path.Combine(DataPath, "Track_11.unity3d");
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(local));
                Assert.Equal(local, downloads.GetLocalBundlePath(11));
                Assert.Equal("", downloads.GetLocalBundlePath(13));
                Assert.Equal("http://content.example/tracks/Track_1.unity3d", downloads.GetLocalBundlePath(1));

                Assert.True(downloads.DownloadAllTracks());
                Assert.True(Net(() => events.Count == 12));
                Assert.Equal(new[] { 13, 14, 15 }, Tracks.Values.Where(t => t.ID > 12 && t.Status == TrackData.DownloadStatus.INSTALLED).Select(t => t.ID));
                Assert.Equal(TrackData.DownloadStatus.DOWNLOADABLE, Tracks[16].Status); // 404
                Assert.Contains(Host.Log, l => l.StartsWith("DownloadManager: track 16 could not be downloaded: 404"));
                Assert.False(File.Exists(Path.Combine(DataPath, "Track_16.unity3d")));
            }
            finally
            {
                DownloadManager.OnStartedDownloadAsset -= started;
                DownloadManager.OnFinishedDownloadAsset -= finished;
            }
            Assert.False(downloads.CheckAndDownloadTrack(Tracks[21])); // not owned
            Assert.False(downloads.CheckAndDownloadTrack(Tracks[1])); // pre-installed
            Host.InternetReachability = NetworkReachability.NotReachable;
            Assert.False(downloads.CheckAndDownloadTrack(Tracks[16]));
            Assert.Equal(TrackData.DownloadStatus.DOWNLOADABLE, Tracks[16].Status);

            // Next run: the saved statuses come back, an installed bundle only if it is still there.
            File.Delete(Path.Combine(DataPath, "Track_12.unity3d"));
            Fresh<DownloadManager>();
            Db = null;
            Assert.Equal(TrackData.DownloadStatus.INSTALLED, Track(11).Status);
            Assert.Equal(TrackData.DownloadStatus.DOWNLOADABLE, Track(12).Status);
            Assert.Equal(TrackData.DownloadStatus.MISSING, Track(21).Status);
            Assert.Empty(Host.Errors);
        }
    
        static byte[] Zip(params KeyValuePair<string, byte[]>[] entries)
        {
            MemoryStream ms = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                foreach (var e in entries)
                    using (Stream s = zip.CreateEntry(e.Key).Open()) s.Write(e.Value, 0, e.Value.Length);
            return ms.ToArray();
        }

        [Fact]
        public void BundlesLoadFromTheContentServerAndABadOneIsRemoved()
        {
            ServeTracks();
            byte[] inner = Zip(new KeyValuePair<string, byte[]>("Track_Single_2.txt", new byte[] { 65 }));
            byte[] bundle2 = Zip(new KeyValuePair<string, byte[]>("Track_2.bytes", KeyStore.Encrypt(inner)));
            Server.Reply = q => q == "/tracks/Track_2.unity3d" ? bundle2 : q == "/tracks/Track_11.unity3d" ? new byte[] { 1, 2, 3 } : null;
            Catalogue();
            List<bool> loading = new List<bool>();
            Action<LoadEvent> listener = e => loading.Add(e.IsFinished());
            EventBus.AddListener(LoadEvent.Id, listener);
            BundleLoader loader = Singleton<BundleLoader>.Instance;
            CoroutineScheduler host = Add<CoroutineScheduler>(null, "Loader");
            try
            {
                host.StartCoroutine(loader.GetBundle(Singleton<DownloadManager>.Instance.GetLocalBundlePath(2), 2));
                Assert.True(Net(() => loading.Count == 2));
                TextAsset track = (TextAsset)loader.bundle.Load("Track_2", typeof(TextAsset));
                Assert.Equal(inner, KeyStore.Decrypt(track.bytes));
                host.StartCoroutine(loader.GetBundle(Singleton<DownloadManager>.Instance.GetLocalBundlePath(3), 3));
                Assert.True(Net(() => loading.Count == 4));
                Assert.Null(loader.bundle);
                Assert.Equal(new[] { false, true, false, true }, loading);
                Assert.Contains("BundleLoader: track 3 bundle could not be loaded: 404 Not Found", Host.Log);
            }
            finally
            {
                EventBus.RemoveListener(LoadEvent.Id, listener);
            }

            // A downloaded bundle that is no bundle: the game scene gives up, removes it and tells the player.
            Singleton<StoreManager>.Instance.EnableFreeProduct("pack.core");
            Singleton<DownloadManager>.Instance.CheckAndDownloadTrack(Tracks[11]);
            Assert.True(Net(() => Tracks[11].Status == TrackData.DownloadStatus.INSTALLED));
            Singleton<GameController>.Instance.SetTrack(11);
            Add<SingleSongMode>(null, "GameMode");
            Assert.True(Host.RunUntil(() => MessageBox.Current != null, 100));
            Assert.Equal("BUNDLE_LOADING_FAILED", MessageBox.Current.AssociatedMessage);
            Assert.Equal(TrackData.DownloadStatus.DOWNLOADABLE, Tracks[11].Status);
            Assert.Equal("", Singleton<DownloadManager>.Instance.GetLocalBundlePath(11));
            MessageBox.Answer(Status.OK);
            Host.Step(2);
            Assert.Equal("LoadingScreen", Application.loadedLevelName);
            Assert.Empty(Host.Errors);
        }
    }

    public class ShopTests : StoreTest
    {
        MenuRoot root;
        BasePanel main;
        ShopPanel shop;
        ShopPreviewPanel preview;
        ShopMellatroCoinsPanel coins;
        ShopSoundPreview sound;
        PackageButton full, core, banging, cardio, cover;
        MenuButton buy, getFree, close, get, addPoints;
        GameObject off, warning;
        UILabel offLabel, title, text, balance, getLabel, song, prevSong, nextSong;
        TweenScale drawer;

        PackageButton PackButton(GameObject parent, string name, string id)
        {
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
            MenuButton b = Add<MenuButton>(parent, message);
            b.MessageToSend = message;
            b.gameObject.AddComponent<BoxCollider>();
            Add<UILabel>(b.gameObject, "Label");
            Add<UISprite>(b.gameObject, "Sprite");
            return b;
        }

        /// <summary>The store page as the menu scene holds it, opened from the main page.</summary>
        void Shop()
        {
            Catalogue();
            root = Menu("MenuMain");
            main = Page<BasePanel>("MenuMain");
            shop = Page<ShopPanel>("MenuShop", go =>
            {
                go.AddComponent<PlayHavenContentRequester>().placement = "store_exit";
                full = PackButton(go, "Full", "pack.full");
                core = PackButton(go, "Core", null);
                banging = PackButton(go, "Banging", null);
                cardio = PackButton(go, "Cardio", null);
                off = new GameObject("Off");
                off.transform.parent = go.transform;
                offLabel = Add<UILabel>(off, "OffLabel");
                GameObject p = Add<UIPanel>(go, "Preview").gameObject;
                cover = PackButton(p, "Cover", null);
                title = Add<UILabel>(p, "DescTitle");
                text = Add<UILabel>(p, "DescText");
                buy = Button(p, null);
                getFree = Button(p, "ToggleMellatroCoins");
                close = Button(p, "ClosePreview");
                balance = Add<UILabel>(p, "Balance");
                warning = new GameObject("Warning");
                warning.transform.parent = p.transform;
                coins = Add<ShopMellatroCoinsPanel>(p, "Coins");
                drawer = Add<TweenScale>(coins.gameObject, "Drawer");
                drawer.tweenGroup = 12;
                drawer.from = new Vector3(1, 0, 1);
                drawer.duration = 0.2f;
                coins.GetForFreeButton = get = Button(drawer.gameObject, "GetPackForFree");
                coins.GetForFreeLabel = getLabel = Add<UILabel>(drawer.gameObject, "GetLabel");
                addPoints = Button(drawer.gameObject, "AddPoints");
                sound = Add<ShopSoundPreview>(p, "Sound");
                sound.CurrentSong = song = Add<UILabel>(sound.gameObject, "Song");
                sound.PreviousSong = prevSong = Add<UILabel>(sound.gameObject, "Prev");
                sound.NextSong = nextSong = Add<UILabel>(sound.gameObject, "Next");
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
                page.OffLabel = offLabel;
            });
            Assert.True(Host.RunUntil(() => root.CanNavigate, 100));
            main.GoToNextPage("MenuShop");
            Assert.True(Host.RunUntil(() => root.CanNavigate, 100));
            Host.Step(3);
        }

        AudioSource Music { get { return root.GetComponents<AudioSource>()[0]; } }

        void Open(PackageButton pack)
        {
            Click(pack);
            Assert.True(Host.RunUntil(() => preview.GetComponent<UIPanel>().alpha == 1f, 100));
        }

        void ClosePreview()
        {
            Click(close);
            Assert.True(Host.RunUntil(() => !preview.gameObject.activeSelf, 100));
        }

        [Fact]
        public void StorePageShowsPacksBadgeAndPreviewAndAsksForAnAdOnLeavingWithoutPurchase()
        {
            Shop();
            Assert.Equal(new[] { "pack.core", "pack.banging", "pack.cardio" }, new[] { core, banging, cardio }.Select(b => b.ProductID));
            Assert.Equal(new[] { "TITLE_pack.full", "$0.99", "Store_Cover_CompletePack" }, new[] { full.TitleLabel.text, full.PriceLabel.text, full.CoverSprite.spriteName });
            Assert.Equal(new[] { "Store_Cover_CoreCrunchPack", "Store_Cover_BangingBodyPack", "Store_Cover_CardioPartyPack" }, new[] { core, banging, cardio }.Select(b => b.CoverSprite.spriteName));
            Assert.True(off.activeSelf);
            Assert.Equal("67%", offLabel.text);
            Assert.True(Music.isPlaying && !Music.mute);

            Open(cardio);
            Assert.True(Music.mute);
            ClosePreview();
            Assert.False(Music.mute);

            Singleton<StoreManager>.Instance.EnableFreeProduct("pack.cardio");
            Assert.Equal("MENU_SHOP_OWNED", cardio.PriceLabel.text);
            Assert.True(cardio.OwnedSprite.gameObject.activeSelf && !core.OwnedSprite.gameObject.activeSelf);
            Assert.True(off.activeSelf);
            Singleton<StoreManager>.Instance.EnableFreeProduct("pack.full");
            Assert.False(off.activeSelf);

            Host.PressKey(KeyCode.Escape);
            Assert.True(Host.RunUntil(() => main.gameObject.activeSelf && root.CanNavigate, 100));
            Assert.Equal(new[] { "store_exit" }, PlayHavenContentRequester.Requests);
            Assert.Empty(Host.Errors);
        }
    
        void AssertBuyButton(string label, string sprite, string message, bool active)
        {
            Assert.Equal(new[] { label, sprite, message }, new[] { buy.GetComponentInChildren<UILabel>().text, buy.GetComponentInChildren<UISprite>().spriteName, buy.MessageToSend });
            Assert.Equal(active, !buy.Inactive && buy.GetComponent<BoxCollider>().enabled);
        }

        [Fact]
        public void PreviewBuysOnlyWhenPaidThenDownloadsThePack()
        {
            ServeTracks();
            Shop();
            Open(full);
            Assert.False(warning.activeSelf); // nothing of the full pack is owned (the starter class is no part of it)
            ClosePreview();
            Open(cardio);
            Assert.Equal(new[] { "TITLE_pack.cardio", "About pack.cardio", "TITLE_pack.cardio", "Store_Cover_CardioPartyPack" }, new[] { title.text, text.text, cover.TitleLabel.text, cover.CoverSprite.spriteName });
            AssertBuyButton("MENU_SHOP_BUY ($0.99)", "Menu_Button_Popup", "BuyPack", true);
            Assert.True(getFree.gameObject.activeSelf);
            Assert.False(warning.activeSelf);

            Click(buy);
            Assert.Equal("MENU_SHOP_WAIT", MessageBox.Current.AssociatedMessage);
            Assert.Equal(Kind.None, MessageBox.Current.ButtonState);
            Host.Step(2);
            Assert.Null(MessageBox.Current);
            Assert.False(Owned("pack.cardio"));

            GoogleIAB.Account = new BillingTests.PaidAccount();
            Click(buy);
            Host.Step(2);
            Assert.True(Owned("pack.cardio"));
            Host.ApplicationFocus(false); // the store's own page was on top
            Host.ApplicationFocus(true);
            Assert.Null(MessageBox.Current);
            AssertBuyButton("MENU_SHOP_DOWNLOAD", "Menu_Button_Popup", "DownloadPack", true);
            Assert.False(getFree.gameObject.activeSelf);

            Server.Gate.Reset();
            Click(buy);
            Assert.Equal(TrackData.DownloadStatus.INSTALLING, Tracks[31].Status);
            Assert.True(Tracks.Values.Where(t => t.ID > 31 && t.ID < 37).All(t => t.Status == TrackData.DownloadStatus.PENDING));
            AssertBuyButton("MENU_SONG_DOWNLOADING", "Menu_Button_Popup_Pressed", "DownloadPack", false);
            Server.Gate.Set();
            Assert.True(Net(() => Tracks[36].Status == TrackData.DownloadStatus.INSTALLED));
            AssertBuyButton("MENU_PACKAGE_DOWNLOADED", "Menu_Button_Popup_Pressed", "DownloadPack", false);

            ClosePreview();
            Open(full); // opened again, it shows that the player owns a part of it
            Assert.Equal("TITLE_pack.full", title.text);
            AssertBuyButton("MENU_SHOP_BUY ($0.99)", "Menu_Button_Popup", "BuyPack", true);
            Assert.True(warning.activeSelf);
            Click(buy);
            Host.Step(2);
            Host.ApplicationFocus(true);
            AssertBuyButton("MENU_SHOP_DOWNLOAD", "Menu_Button_Popup", "DownloadPack", true); // its other tracks are still to download
            Assert.Empty(Host.Errors);
        }
    
        [Fact]
        public void CoinsGetAPackOnlyWhenTheBalanceCoversItsCost()
        {
            ServeBalances(5, 1);
            Shop();
            Open(full);
            Assert.True(Net(() => balance.text == "5 coins"));
            Assert.Equal("Get it for 10 coins", getLabel.text);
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
            Assert.Contains("/api/balance/?vic=v1&sid=s1&balance=5&last_transaction_id=t5", Server.Requests);

            Click(addPoints);
            Assert.Equal(new[] { "com.trialpay.android.OfferwallActivity.openOfferwall(v1, s1)" }, Host.AndroidCalls);
            Assert.Empty(Host.Errors);
        }
    
        [Fact]
        public void AudioPreviewCyclesThroughThePacksTracks()
        {
            Shop();
            foreach (int id in new[] { 31, 32, 33 })
            {
                Tracks[id].Preview = "Preview_" + id;
                Host.AddResource(Tracks[id].Preview, Host.CreateAudioClip("clip" + id, 0.5f));
            }
            shop.SendMessage("SeePack", "pack.cardio.short");
            Host.Step(2);
            AudioSource player = sound.GetComponent<AudioSource>();
            Assert.Equal(new[] { "Song33 - Salsa", "Song31 - Salsa", "Song32 - Salsa" }, new[] { prevSong.text, song.text, nextSong.text });
            Assert.True(player.isPlaying && player.clip.name == "clip31");
            foreach (int id in new[] { 32, 33, 31 })
            {
                Assert.True(Host.RunUntil(() => player.isPlaying && player.clip.name == "clip" + id, 30));
                Assert.Equal("Song" + id + " - Salsa", song.text);
            }
            ClosePreview();
            Assert.False(player.isPlaying);
            Assert.Empty(Host.Errors);
        }
    }
}
