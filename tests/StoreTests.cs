/*
 * Drives StoreManager through a store backed by Unity IAP and through TestStoreInitializer,
 * checking the connect, list, purchase and restore results. The constructor clears the singleton's
 * static instance and resets Frames. It then subscribes to the four result events, keeping the
 * latest arguments in fields that the tests assert on. An initializer is added inactive,
 * configured, then activated; after that a store is registered and the initializer object is gone.
 * The Unity IAP tests run 60 frames after each call before asserting, while the test store and the
 * not-ready paths are asserted at once.
 */
using System.Linq;
using System.Reflection;
using Cyvatix.Core;
using Cyvatix.StoreCore;
using Cyvatix.UnityIAPWrapper;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Product = Cyvatix.StoreCore.Product;
using ProductType = Cyvatix.StoreCore.ProductType;

public class StoreTests
{
    /// <summary>
    /// Each field holds the arguments of the latest event and stays null until one fires. Tests
    /// null them again to prove that a later call raised a new one.
    /// </summary>
    private ResultEventArgs connected;
    private StoreResponceProductsEventArgs listed;
    private StorePurchaseResultArgs purchased;
    private ResultEventArgs restored;

    public StoreTests()
    {
        // The instance lives in a static field, so clearing it keeps the previous test's
        // registered store and handlers out of this one.
        typeof(Singleton<StoreManager>).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Frames.Reset();
        StoreManager.Instance.Connected += (s, e) => connected = e;
        StoreManager.Instance.ProductsResponsed += (s, e) => listed = e;
        StoreManager.Instance.Purchased += (s, e) => purchased = e;
        StoreManager.Instance.Restored += (s, e) => restored = e;
    }

    // Adds the component inactive, sets it and activates it, as a scene would.
    private static void AddInitializer<T>(System.Action<T> set) where T : Component
    {
        var go = new GameObject("Store");
        go.SetActive(false);
        set(go.AddComponent<T>());
        // Activating after configuration lets the initializer see the fields set by the callback.
        go.SetActive(true);
    }

    private static void AddUnityIAPStore(params string[] ids)
    {
        var settings = ScriptableObject.CreateInstance<UnityIAPSettings>();
        // StoreId is the ID with ".store" appended, so the listing test can tell the store id from
        // the product id.
        var products = ids.Select(id => new Product { ID = id, StoreId = id + ".store", ProductType = ProductType.NonConsumable }).ToArray();
        typeof(UnityIAPSettings).GetField("m_products", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, products);
        AddInitializer<UnityIAPInitializer>(c => c.Settings = settings);
    }

    private static void ConnectAndList()
    {
        StoreManager.Instance.Connect();
        // Connect is given 60 frames to finish before products are requested.
        Frames.Run(60);
        StoreManager.Instance.RequestProducts();
        Frames.Run(60);
    }

    [Fact]
    public void UnityIAPStore_ConnectsListsDeclinesPurchaseAndRestoresNothing()
    {
        AddUnityIAPStore("BuyFullGame", "BuyFullGameSecond");
        Assert.True(StoreManager.Instance.HasRegister);
        // After activation no initializer object remains, while HasRegister shows a store was
        // registered.
        Assert.Empty(Object.FindObjectsOfType<UnityIAPInitializer>());

        ConnectAndList();
        Assert.True(connected.Success);
        Assert.True(StoreManager.Instance.IsConnected);
        Assert.True(listed.IsSuccess);
        Assert.Equal(new[] { "BuyFullGame", "BuyFullGameSecond" }, listed.Products.Select(p => p.ID));
        Assert.Equal("BuyFullGame.store", listed.Products[0].StoreId);
        Assert.Equal(ProductType.NonConsumable, listed.Products[0].ProductType);
        Assert.False(listed.Products[0].IsBought);

        StoreManager.Instance.PurchaseProduct("BuyFullGame");
        Frames.Run(60);
        // Without test approval, a purchase reports Fail with no product.
        Assert.Equal(PurchaseResult.Fail, purchased.Result);
        Assert.Null(purchased.Product);

        // Restore runs with the platform set to iPhone; it reports success, yet no product becomes
        // bought.
        Application.platform = RuntimePlatform.IPhonePlayer;
        StoreManager.Instance.RestorePurchases();
        Frames.Run(60);
        Assert.True(restored.Success);
        Assert.All(StoreManager.Instance.Products, p => Assert.False(p.IsBought));
    }

    [Fact]
    public void UnityIAPStore_PurchaseApprovedByTest_SucceedsWithReceipt()
    {
        AddUnityIAPStore("BuyFullGame");
        ConnectAndList();
        // Approval is turned on only after connecting and listing, so it affects just the
        // purchase.
        UnityPurchasing.ApprovePurchasesInTest = true;

        StoreManager.Instance.PurchaseProduct("BuyFullGame");
        Frames.Run(60);
        Assert.Equal(PurchaseResult.Success, purchased.Result);
        Assert.Equal("BuyFullGame", purchased.Product.ID);
        Assert.True(purchased.Product.IsBought);

        // Once bought it answers Success at once, and the product list shows it bought.
        UnityPurchasing.ApprovePurchasesInTest = false;
        purchased = null;
        StoreManager.Instance.PurchaseProduct("BuyFullGame");
        Frames.Run(60);
        Assert.Equal(PurchaseResult.Success, purchased.Result);
        // Products shows the bought state only after a fresh request.
        StoreManager.Instance.RequestProducts();
        Frames.Run(60);
        Assert.True(StoreManager.Instance.Products[0].IsBought);
    }

    [Fact]
    public void UnityIAPStore_UnknownProduct_Fails()
    {
        AddUnityIAPStore("BuyFullGame");
        ConnectAndList();

        StoreManager.Instance.PurchaseProduct("Missing");
        Frames.Run(60);
        Assert.Equal(PurchaseResult.Fail, purchased.Result);
    }

    /// <summary>
    /// Covers two states: no store at all, then a store registered but never connected. In both,
    /// every call answers Fail or false without running frames, and Products stays null.
    /// </summary>
    [Fact]
    public void NotReady_AnswersFailAtOnce()
    {
        // No store registered.
        StoreManager.Instance.Connect();
        StoreManager.Instance.RequestProducts();
        StoreManager.Instance.PurchaseProduct("BuyFullGame");
        StoreManager.Instance.RestorePurchases();
        Assert.False(connected.Success);
        Assert.False(listed.IsSuccess);
        Assert.Null(listed.Products);
        Assert.Equal(PurchaseResult.Fail, purchased.Result);
        Assert.False(restored.Success);
        Assert.Null(StoreManager.Instance.Products);

        // Registered but not connected.
        listed = null; purchased = null; restored = null;
        // The store is registered here, but Connect is never called.
        AddUnityIAPStore("BuyFullGame");
        StoreManager.Instance.RequestProducts();
        StoreManager.Instance.PurchaseProduct("BuyFullGame");
        StoreManager.Instance.RestorePurchases();
        Assert.False(listed.IsSuccess);
        Assert.Equal(PurchaseResult.Fail, purchased.Result);
        Assert.False(restored.Success);
        Assert.Null(StoreManager.Instance.Products);
    }

    [Fact]
    public void TestStoreInitializer_RegistersTestStoreWithConfiguredOutcomes()
    {
        AddInitializer<TestStoreInitializer>(c =>
        {
            c.FakeProducts = new[] { "A", "B" };
            // The configured CanPurchase value comes back as the purchase result, with the product
            // that was asked for.
            c.CanPurchase = PurchaseResult.Deferred;
            c.CanRestore = false;
        });
        Assert.Empty(Object.FindObjectsOfType<TestStoreInitializer>());

        ConnectAndList();
        Assert.True(connected.Success);
        Assert.Equal(new[] { "A", "B" }, listed.Products.Select(p => p.ID));
        StoreManager.Instance.PurchaseProduct("B");
        Assert.Equal(PurchaseResult.Deferred, purchased.Result);
        Assert.Equal("B", purchased.Product.ID);
        StoreManager.Instance.RestorePurchases();
        Assert.False(restored.Success);
    }

    [Fact]
    public void TestStoreInitializer_KeepsAStoreAlreadyRegistered_AndFailedConnectLeavesItNotReady()
    {
        // This first initializer registers a store that fails to connect. The second, with product
        // "B", leaves that registration in place.
        AddInitializer<TestStoreInitializer>(c => { c.FakeProducts = new[] { "A" }; c.CanConnect = false; });
        AddInitializer<TestStoreInitializer>(c => c.FakeProducts = new[] { "B" });

        StoreManager.Instance.Connect();
        Assert.False(connected.Success);
        Assert.False(StoreManager.Instance.IsConnected);
        // Since the connection failed, buying "A" answers Fail with no product.
        StoreManager.Instance.PurchaseProduct("A");
        Assert.Equal(PurchaseResult.Fail, purchased.Result);
        Assert.Null(purchased.Product);
    }
}
