using UnityEngine;
using System.Collections;
using System.Collections.Generic;
#if UNITY_WEBGL
#else
#if UNITY_IAP && UNITY_ANALYTICS
using System;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;


public class ServerOffer
{
	public int offer;
	public string offerID;
	public string startTime;
	public string endTime;
}

public class IAPManager : MonoBehaviour, IStoreListener
{
	private IStoreController controller;
	private IExtensionProvider extensions;
	private IAppleExtensions m_AppleExtensions;
	private string m_LastTransationID;
	private string m_LastReceipt;
	private bool m_PurchaseInProgress;
	private bool isGooglePlayStoreSelected;
	private CrossPlatformValidator validator;
	private bool isValid;
	private bool iOSRestoring;
	private bool playerReady;
	
	public bool isInited {get; set;}
	public bool hasInitError {get; set;}
	public bool canMakePayments {get; set;}
	public bool hasNetwork {get; set;}
	public bool IsValid {get {return isValid;} }
	public static bool HasReceipts;

	public ServerOffer serverOffer {get; set;}

	public static IAPManager I;

	private ConfigurationBuilder builder;
	
	void Awake()
	{
		if (I == null) {
			I=this;
		} else {
			Debug.LogError("Nope, IAPManager is already in "+I.gameObject.name);
			return;
		}
		isInited=false;
		hasInitError=false;
		canMakePayments=true;
		Delegator.onPlayerDataLoaded += onPlayerDataLoaded;
	}

	public void Init()
	{
		validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
		                                       AppleTangle.Data(), Application.identifier);
		
		if (isInited) {
			return;
		}
		hasInitError=false;
		var module = StandardPurchasingModule.Instance();
		
		// The Unity Purchasing system.
		builder = ConfigurationBuilder.Instance(module);
		
		CheckShoppingStatus();
		
		if (ShopManager.I == null) {
			return;
		}
		
		isGooglePlayStoreSelected = Application.platform == RuntimePlatform.Android &&
			module.androidStore == AndroidStore.GooglePlay;
		
		string IDBase = Application.identifier.ToLower() + ".";
		int i=0;
		if (ShopManager.I.coins != null) {
			for (i=0; i<ShopManager.I.coins.Length; i++) {
				if (ShopManager.I.coins[i].productID != null && ShopManager.I.coins[i].value > 0) {
					builder.AddProduct(ShopManager.I.coins[i].productID, ProductType.Consumable, new IDs(){
						{IDBase + ShopManager.I.coins[i].productID + "_google", GooglePlay.Name},
						{IDBase + ShopManager.I.coins[i].productID + "_apple", AppleAppStore.Name},
					});
				}
			}
		}
		if (ShopManager.I.SpecialOffers != null) {
			for (i=0; i<ShopManager.I.SpecialOffers.Length; i++) {
				if (ShopManager.I.SpecialOffers[i].productID != null && ShopManager.I.SpecialOffers[i].Items != null && ShopManager.I.SpecialOffers[i].Items.Length > 0) {
					if (ShopManager.I.SpecialOffers[i].NonConsumable == true) {
						builder.AddProduct(ShopManager.I.SpecialOffers[i].productID, ProductType.NonConsumable, new IDs(){
							{IDBase + ShopManager.I.SpecialOffers[i].productID + "_google", GooglePlay.Name},
							{IDBase + ShopManager.I.SpecialOffers[i].productID + "_apple", AppleAppStore.Name},
						});
					} else {
						builder.AddProduct(ShopManager.I.SpecialOffers[i].productID, ProductType.Consumable, new IDs(){
							{IDBase + ShopManager.I.SpecialOffers[i].productID + "_google", GooglePlay.Name},
							{IDBase + ShopManager.I.SpecialOffers[i].productID + "_apple", AppleAppStore.Name},
						});
					}
				}
			}
		}
		
		UnityPurchasing.Initialize(this, builder);
		isInited=true;
	}
	
	public void RestorePurchases()
	{
	}

	void OnTransactionsRestored(bool success)
	{
	}
	
	void OnDeferred(Product item)
	{
	}
	
	public bool IsInitialized()
	{
		return (controller != null && extensions != null);
	}
	
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		this.controller = controller;
		this.extensions = extensions;

		m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
		m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
		
		HasReceipts=true;
		int i=0;
		for (int p=0; p<controller.products.all.Length; ++p) {
			for (i=0; i<ShopManager.I.coins.Length; i++) {
				if (controller.products.all[p].definition.id == ShopManager.I.coins[i].productID) {
					ShopManager.I.coins[i].priceText = controller.products.all[p].metadata.localizedPriceString;
					ShopManager.I.coins[i].isAvailable=true;
					break;
				}
			}
			
			if (ShopManager.I.SpecialOffers != null) {
				for (i=0; i<ShopManager.I.SpecialOffers.Length; i++) {
					if (controller.products.all[p].definition.id == ShopManager.I.SpecialOffers[i].productID) {
						ShopManager.I.SpecialOffers[i].hasReceipt = controller.products.all[p].hasReceipt;
						ShopManager.I.SpecialOffers[i].priceText = controller.products.all[p].metadata.localizedPriceString;
						ShopManager.I.SpecialOffers[i].isAvailableInStore=true;
						if (i == 0 && controller.products.all[p].hasReceipt) {
							if (playerReady) {
								repurchaseStarter();
							} else {
								Delegator.onPlayerDataLoaded += onPlayerDataLoadedRepurchaseStarter;
							}
						}
						break;
					}
				}
			}
		}
		
		ShopManager.I.SetIAPAvailability();
	}
	
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		HasReceipts=false;
		isInited=false;
		switch (error) {
		    case InitializationFailureReason.AppNotKnown: {
			    Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
			    break;
			}
		    case InitializationFailureReason.PurchasingUnavailable: {
				break;
			}
		}
		ShopManager.I.SetIAPAvailability();
	}
	
	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e)
	{
		m_LastTransationID = e.purchasedProduct.transactionID;
		m_LastReceipt = e.purchasedProduct.receipt;
		m_PurchaseInProgress = false;
		if (isGooglePlayStoreSelected || Application.platform == RuntimePlatform.IPhonePlayer ) {
			try {
				var result = validator.Validate(e.purchasedProduct.receipt);
				foreach (IPurchaseReceipt productReceipt in result) {
					GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
					if (null != google) {
						if (google.purchaseState == GooglePurchaseState.Purchased) {
							isValid = true;
							if (!iOSRestoring) {
								giveReward (e.purchasedProduct.definition.id);
							}
						}
					}
					
					AppleInAppPurchaseReceipt apple = productReceipt as AppleInAppPurchaseReceipt;
					if (null != apple) {
						string IDBase = Application.identifier.ToLower() + ".";
						if (string.Equals(apple.productID,IDBase + e.purchasedProduct.definition.id + "_apple" )) {
							isValid = true;
							giveReward (e.purchasedProduct.definition.id);
						}
					}
				}
			} catch (IAPSecurityException) {
				isValid = false;
				ShopManager.I.IAPShoppingProcessed(false);
				return PurchaseProcessingResult.Complete;
			}
		}
		ShopManager.I.IAPShoppingProcessed(true);
		return PurchaseProcessingResult.Complete;
	}
	
	public void OnPurchaseFailed(Product item, PurchaseFailureReason r) {
		isValid=false;
		m_PurchaseInProgress = false;
		ShopManager.I.IAPShoppingProcessed(false);
	}
	
	void AddCoins(int value)
	{
		if (Delegator.I != null) {
			Delegator.I.SetCoins(value, true);
		}
	}

	public void TryShopSpecialOffer(SpecialOffer offer)
	{
		TryShopCoins(offer.productID);
	}

	public void TryShopCoins(string id)
	{
		isValid=false;
		if (IsInitialized()) {
			Product p = controller.products.WithID (id);
			if (p != null && p.availableToPurchase) {
				controller.InitiatePurchase (p);
			} else {
				ShopManager.I.IAPShoppingProcessed(false);
			}
		}
	}
	
	public void CheckShoppingStatus()
	{
		if (builder != null) {
			canMakePayments=builder.Configure<IAppleConfiguration>().canMakePayments;
		}
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			hasNetwork=false;
			StartCoroutine(pollNetwork());
		} else {
			hasNetwork=true;
		}

		
	}
	
	IEnumerator pollNetwork()
	{
		while(!hasNetwork) {
			yield return new WaitForSeconds(2.0f);
			hasNetwork = (Application.internetReachability != NetworkReachability.NotReachable);
		}
		Init();
	}
	
	void giveReward(string id)
	{
		int i=0;
		for (i=0; i < ShopManager.I.coins.Length; i++) {
			if (ShopManager.I.coins[i].productID == id) {
				break;
			}
		}
		
		if (i<ShopManager.I.coins.Length) {
			if (ShopManager.I.coins[i].duration <= 1) {
				AnalyticsHandler.I.TrySendToGameAnalytics("Shop:BoughtCoins"+ShopManager.I.coins[i].value, IsValid ? 1.0f : 0.0f);
				ShopManager.I.ShowCoins(i);
				return;
			}
		} else {
			for (i=0; i < ShopManager.I.SpecialOffers.Length; i++) {
				if (ShopManager.I.SpecialOffers[i].productID == id) {
					break;
				}
			}
			
			if (i < ShopManager.I.SpecialOffers.Length) {
				if (iOSRestoring) {
					if (i == 0) {
						repurchaseStarter();
					}
				} else {
					AnalyticsHandler.I.TrySendToGameAnalytics("Shop:Boughtspecial:"+id, IsValid ? 1.0f : 0.0f);
					ShopManager.I.ShowOffer(ShopManager.I.SpecialOffers[i]);
				}
				return;
			}
		}
		return;
	}

	
	
	void onPlayerDataLoaded()
	{
		Delegator.onPlayerDataLoaded -= onPlayerDataLoaded;
		playerReady=true;
	}

	void onPlayerDataLoadedRepurchaseStarter()
	{
		Delegator.onPlayerDataLoaded -= onPlayerDataLoadedRepurchaseStarter;
		repurchaseStarter();
	}

	void repurchaseStarter()
	{
		if (DataMaster.I != null) {
			if (DataMaster.I.CurrentPlayer.MaxFuel.MaxFuel < 40) {
				DataMaster.I.CurrentPlayer.MaxFuel.MaxFuel=40;
				if (DataMaster.I.CurrentPlayer.Fuel < 40) {
					DataMaster.I.CurrentPlayer.Fuel=40;
				}
				GameUIInformationDisplay.I.setFuelText(DataMaster.I.CurrentPlayer.Fuel);
			}
			if (DataMaster.I.CurrentPlayer.MaxFuel.UpgradeStep < 15) {
				DataMaster.I.CurrentPlayer.MaxFuel.UpgradeStep=15;
			}
		}
	}
}
#endif
#endif
