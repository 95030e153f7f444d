// Stand-in for Google in-app billing (the store plugin): billing is supported, the inventory is
// the store listing below, and a purchase is answered unpaid. Only a test's own call can make the
// store pay for the next purchase.
using System;
using System.Collections.Generic;
using System.Linq;

public sealed class GooglePurchase
{
    public string productId;

    public override string ToString() { return "GooglePurchase " + productId; }
}

public sealed class GoogleSkuInfo
{
    public string productId;
    public string price;
}

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    /// <summary>Never raised: this store always supports billing.</summary>
    public static event Action<string> billingNotSupportedEvent { add { } remove { } }
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;

    internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
    internal static void InventoryQueried(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
    internal static void PurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
}

public static class GoogleIAB
{
    private static readonly Dictionary<string, string> listing = new Dictionary<string, string>
    {
        { "coin10000", "$0.99" },
        { "coin25000", "$1.99" },
        { "coin50000", "$3.49" },
        { "coin100000", "$5.99" },
        { "coin250000", "$11.99" },
    };

    private static readonly HashSet<string> owned = new HashSet<string>();
    private static bool paysNextPurchase;

    public static void init(string publicKey) { GoogleIABManager.BillingSupported(); }

    public static void queryInventory(string[] skus)
    {
        GoogleIABManager.InventoryQueried(
            owned.Where(skus.Contains).Select(id => new GooglePurchase { productId = id }).ToList(),
            skus.Where(listing.ContainsKey).Select(id => new GoogleSkuInfo { productId = id, price = listing[id] }).ToList());
    }

    public static void purchaseProduct(string sku)
    {
        if (!paysNextPurchase || !listing.ContainsKey(sku))
        {
            UnityEngine.Debug.Log("GoogleIAB: purchase of " + sku + " not paid");
            return;
        }
        paysNextPurchase = false;
        owned.Add(sku);
        GoogleIABManager.PurchaseSucceeded(new GooglePurchase { productId = sku });
    }

    public static void consumeProduct(string sku) { owned.Remove(sku); }

    public static void consumeProducts(string[] skus) { foreach (string sku in skus) owned.Remove(sku); }

    /// <summary>For a test only: the store pays for the next purchase.</summary>
    internal static void PayNextPurchaseForTest() { paysNextPurchase = true; }

    internal static bool Owns(string sku) { return owned.Contains(sku); }

    internal static void Reset()
    {
        owned.Clear();
        paysNextPurchase = false;
    }
}
