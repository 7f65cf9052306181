// Stand-in for the Google Play billing plugin: it answers unpaid; only a test's own call to testMakePaid lists a product and lets it be bought.
using System;
using System.Collections.Generic;
using System.Linq;

public class GooglePurchase
{
	public string productId;
}

public class GoogleSkuInfo
{
	public string productId;
	public string description;
	public string price;
}

public static class GoogleIABManager
{
#pragma warning disable 67 // raised by the real plugin in cases this stand-in never meets
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;
#pragma warning restore 67

	internal static void OnBillingSupported() { billingSupportedEvent?.Invoke(); }
	internal static void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
	internal static void OnPurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
	internal static void OnPurchaseFailed(string error) { purchaseFailedEvent?.Invoke(error); }
	internal static void OnConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
	internal static void OnConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
}

public static class GoogleIAB
{
	// Products a test has made paid, and the purchases bought and not yet consumed.
	static readonly List<GoogleSkuInfo> paidProducts = new List<GoogleSkuInfo>();
	static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

	/// <summary>
	/// Test hook only: lists the product (description starts with its coin amount, e.g. "20,000 coins")
	/// and lets its purchase succeed. Nothing in the game or its host calls this.
	/// </summary>
	public static void testMakePaid(string productId, string description, string price)
	{
		paidProducts.RemoveAll(p => p.productId == productId);
		paidProducts.Add(new GoogleSkuInfo { productId = productId, description = description, price = price });
	}

	public static void init(string publicKey)
	{
		GoogleIABManager.OnBillingSupported();
	}

	public static void queryInventory(string[] skus)
	{
		var found = paidProducts.Where(p => skus.Contains(p.productId)).ToList();
		GoogleIABManager.OnQueryInventorySucceeded(new List<GooglePurchase>(owned), found);
	}

	public static void purchaseProduct(string sku)
	{
		if (!paidProducts.Any(p => p.productId == sku))
		{
			GoogleIABManager.OnPurchaseFailed("Purchase of " + sku + " was not paid");
			return;
		}
		var purchase = new GooglePurchase { productId = sku };
		owned.Add(purchase);
		GoogleIABManager.OnPurchaseSucceeded(purchase);
	}

	public static void consumeProduct(string sku)
	{
		var purchase = owned.FirstOrDefault(p => p.productId == sku);
		if (purchase == null)
		{
			GoogleIABManager.OnConsumePurchaseFailed("Item not owned: " + sku);
			return;
		}
		owned.Remove(purchase);
		GoogleIABManager.OnConsumePurchaseSucceeded(purchase);
	}
}
