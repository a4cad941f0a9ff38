/*
 * Runs the game's boot from an EntryPoint object and checks that ten engine steps reach the
 * LogosRoot level without errors. By then the entry object must still exist, settings and a
 * current user must be in place, the store must know the one package, billing must be online with
 * the price fetched, and the package must not be owned.
 */
using GameCore;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BootTests : EngineTest
    {
        [Fact]
        public void EntryPointBootsTheServicesAndRefreshesPurchasesUnpaid()
        {
            GameObject catalogue = new GameObject("Packages");
            // The object stays inactive while its product ID is set, so the package's startup code
            // sees the ID.
            catalogue.SetActive(false);
            Package pack = catalogue.AddComponent<Package>();
            pack.StoreProductID = "pack.core";
            catalogue.SetActive(true);

            new GameObject("EntryPoint").AddComponent<EntryPoint>();
            Host.Step(10);

            Assert.Equal("LogosRoot", Application.loadedLevelName);
            Assert.NotNull(GameObject.Find("EntryPoint"));
            Assert.NotEmpty(Singleton<AppSettings>.Instance.TrackContentUrl);
            Assert.NotNull(Singleton<PlaylistProvider>.Instance.GetCurrentUser());
            Assert.Equal(new[] { "pack.core" }, Singleton<StoreManager>.Instance.GetProductIds());
            Assert.True(Singleton<BillingManager>.Instance.IsOnline);
            Assert.Equal("$0.99", pack.Price);
            Assert.False(Singleton<StoreManager>.Instance.IsAlbumOwned("pack.core"));
            Assert.Empty(Host.Errors);
        }
    }
}
