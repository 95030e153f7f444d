/*
 * Handles Google Play billing for five coin packs. An initialising instance starts billing with
 * the public key; the billing-supported callback queries the inventory; the inventory callback
 * writes prices to the labels and a static cache; the purchase callback credits coins and consumes
 * the product. Handlers are attached in OnEnable and detached in OnDisable, so only an enabled
 * instance gets callbacks. Because skuPrices is static, an instance with isInitialize off can show
 * prices fetched earlier without querying again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

internal sealed class IABManager : MonoBehaviour
{
	private static IABManager instance;
	
	[SerializeField]
	internal bool isInitialize;
	[SerializeField]
	internal string publicKey;
	[SerializeField]
	internal UILabel[] priceLabels;
	[SerializeField]
	internal UILabel[] priceLabelsItems;

	internal bool isBillingSupported;

	[SerializeField]
	internal GameObject purchasingPopup;
	[SerializeField]
	internal GameObject purchaseSuccessPopup;
	[SerializeField]
	internal GameObject purchaseFailedPopup;
	[SerializeField]
	internal GameObject moreCoinsMenuItems;
	[SerializeField]
	internal GameObject moreCoinsReapirCar;
	[SerializeField]
	internal GameObject itemsMenu;
	[SerializeField]
	internal GameObject gameOverMenu;
	
	private string[] productIDs;
	/// <summary>
	/// Slots follow the pack order, 0 for coin10000 up to 4 for coin250000, and stay null until a
	/// query returns that SKU.
	/// </summary>
	private static string[] skuPrices = new string[5];

	internal static IABManager Instance
	{
		get
		{
			if (instance != null)
				return instance;
			
			instance = FindObjectOfType(typeof(IABManager)) as IABManager;
			
			if (instance != null)
				return instance;
			
			GameObject singletonObject = new GameObject("IABManager");
			instance = singletonObject.AddComponent<IABManager>();
			
			return instance;
		}
	}

	private void OnEnable()
	{
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
	}

	
	private void OnDisable()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
	}

	private void Start()
	{
		// isInitialize splits the roles: an initialising instance starts billing unless billing is
		// already flagged as supported, and any other instance only copies the cached prices.
		if(isInitialize && !isBillingSupported)
			Initialize();
		
		if(!isInitialize)
			RefreshCoinPrices();
	}

	private void Initialize()
	{
		GoogleIAB.init(publicKey);
	}

	private void GetInventory()
	{
		// These IDs are also matched by name in both switches below, so a new pack needs an entry
		// here, a case in each switch and a label slot.
		productIDs = new string[]{"coin10000", "coin25000", "coin50000", "coin100000", "coin250000"};
		GoogleIAB.queryInventory(productIDs);
	}
	
	private void billingSupportedEvent()
	{
		Debug.Log( "billingSupportedEvent" );
		isBillingSupported = true;
		GetInventory();
	}
	
	
	private void billingNotSupportedEvent(string error)
	{
		Debug.Log( "billingNotSupportedEvent: " + error );
		isBillingSupported = false;
	}
	
	
	private void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		Debug.Log( string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ) );
		Prime31.Utils.logObject( purchases );
		Prime31.Utils.logObject( skus );
		
		GoogleIAB.consumeProducts( productIDs );

		// SKUs with other IDs match no case and are ignored; priceLabels needs all five slots.
		foreach (GoogleSkuInfo skuInfo in skus)
		{
			switch(skuInfo.productId)
			{
			case "coin10000":
				priceLabels[0].text = skuInfo.price;
				skuPrices[0] = skuInfo.price;
				break;
			case "coin25000":
				priceLabels[1].text = skuInfo.price;
				skuPrices[1] = skuInfo.price;
				break;
			case "coin50000":
				priceLabels[2].text = skuInfo.price;
				skuPrices[2] = skuInfo.price;
				break;
			case "coin100000":
				priceLabels[3].text = skuInfo.price;
				skuPrices[3] = skuInfo.price;
				break;
			case "coin250000":
				priceLabels[4].text = skuInfo.price;
				skuPrices[4] = skuInfo.price;
				break;
			}
		}
	}

	/// <summary>
	/// Fills both the coin-shop and item-menu labels from the cache; each label array needs at
	/// least five entries.
	/// </summary>
	private void RefreshCoinPrices()
	{
		if(skuPrices == null)
			return;
		
		if(skuPrices.Length < 1)
			return;
		//coins shop
		priceLabels[0].text = skuPrices[0];
		priceLabels[1].text = skuPrices[1];
		priceLabels[2].text = skuPrices[2];
		priceLabels[3].text = skuPrices[3];
		priceLabels[4].text = skuPrices[4];

		//item menu
		priceLabelsItems[0].text = skuPrices[0];
		priceLabelsItems[1].text = skuPrices[1];
		priceLabelsItems[2].text = skuPrices[2];
		priceLabelsItems[3].text = skuPrices[3];
		priceLabelsItems[4].text = skuPrices[4];
	}

	private void purchaseSucceededEvent(GooglePurchase purchase)
	{
		Debug.Log("purchaseSucceededEvent: " + purchase);
		
		// The coins credited equal the number in the product ID, so coin25000 adds 25000, and the
		// product is then consumed; unknown IDs do nothing.
		switch(purchase.productId)
		{
		case "coin10000":
			PurchaseControls.Instance.AddCoins(10000);
			GoogleIAB.consumeProduct("coin10000");
			break;
		case "coin25000":
			PurchaseControls.Instance.AddCoins(25000);
			GoogleIAB.consumeProduct("coin25000");
			break;
		case "coin50000":
			PurchaseControls.Instance.AddCoins(50000);
			GoogleIAB.consumeProduct("coin50000");
			break;
		case "coin100000":
			PurchaseControls.Instance.AddCoins(100000);
			GoogleIAB.consumeProduct("coin100000");
			break;
		case "coin250000":
			PurchaseControls.Instance.AddCoins(250000);
			GoogleIAB.consumeProduct("coin250000");
			break;
		} 
	}
}
