/*
 * Sets up in-app purchasing through Unity IAP and grants in-game rewards when a purchase
 * completes. Start registers one consumable and nine non-consumable product ids and calls
 * UnityPurchasing.Initialize, which answers through OnInitialized or OnInitializeFailed. The
 * controller and extensions stored by OnInitialized gate every later purchase and restore. The
 * public Buy methods all route through OnPurchaseClicked. The store then calls ProcessPurchase,
 * which matches the product id, adds money or unlocks skin indices through GameManager and
 * BlobManager, and may save the game.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class StoreManager : MonoBehaviour, IStoreListener
{
    public GameObject RestorePurchases;
    private IStoreController controller;
    private IExtensionProvider extensions;

    /// <summary>
    /// These ids are registered in Start and compared in ProcessPurchase with ordinal,
    /// case-sensitive matching, so each must equal the store-side id exactly.
    /// </summary>
    private string buyCoins_id = "money150000";
	private string color_dragons_bundle = "color_dragons_bundle";
	private string Crystal_dragon_id = "crystaldragon";
    private string Robo_dragon_id = "dragonrob";
    private string Watermelon_id = "dragonwatermelon";
    private string Animal_id = "dragonsbrutal";
    private string Fruit_bundle_id = "bundlefruit";
    private string Sweet_bundle_id = "sweatbundle";
    private string Holiday_pack_id = "dragonsexclusive";
    private string Starter_pack_id = "starter_dragon_pack";
	
	
	private string buyCoins_IOS = "coins_50000";
	private string color_dragons_IOS = "flaky.color_bundle";
	private string Crystal_dragon_IOS = "flaky.crystal_bundle";
    private string Robo_dragon_IOS = "flaky.robo";
    private string Watermelon_IOS = "flaky.watermelon";
    private string Animal_IOS = "flaky.animal_bundle";
    private string Fruit_bundle_IOS = "flaky.fruit_bundle";
    private string Sweet_bundle_IOS = "flaky.sweet_bundle";
    private string Holiday_pack_IOS = "flaky.holiday_bundle";
    private string Starter_pack_IOS = "flaky.starter";
	
    private void Start()
    {
        // The restore control is shown only on iPhone and hidden on every other platform.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            RestorePurchases.SetActive(true);
        }
        else
        {
            RestorePurchases.SetActive(false);
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        bool canMakePayments = builder.Configure<IAppleConfiguration>().canMakePayments;

        // Only the coin product is consumable and can be bought repeatedly; the rest are one-time
        // ownership.
        builder.AddProduct(buyCoins_id, ProductType.Consumable);
		builder.AddProduct(color_dragons_bundle, ProductType.NonConsumable);
		builder.AddProduct(Crystal_dragon_id, ProductType.NonConsumable);
        builder.AddProduct(Robo_dragon_id, ProductType.NonConsumable);
        builder.AddProduct(Watermelon_id, ProductType.NonConsumable);
        builder.AddProduct(Animal_id, ProductType.NonConsumable);
        builder.AddProduct(Fruit_bundle_id, ProductType.NonConsumable);
        builder.AddProduct(Sweet_bundle_id, ProductType.NonConsumable);
        builder.AddProduct(Holiday_pack_id, ProductType.NonConsumable);
        builder.AddProduct(Starter_pack_id, ProductType.NonConsumable);

        // Initialization is asynchronous. Until OnInitialized runs, controller stays null and
        // purchase clicks are ignored.
        UnityPurchasing.Initialize(this, builder);
    }
    
    //--------------- Methods called when buying--------------//
    
    public void BuyCoins()
    {
        OnPurchaseClicked(buyCoins_id);
    }
	
	public void BuyColorBundle()
	{
		OnPurchaseClicked(color_dragons_bundle);
	}

    public void BuyAnimalPack()
    {
        OnPurchaseClicked(Animal_id);
    }

    public void BuyFruitBundle()
    {
        OnPurchaseClicked(Fruit_bundle_id);
    }

    public void BuySweetBundle()
    {
        OnPurchaseClicked(Sweet_bundle_id);
    }

    public void BuyHolidayBundle()
    {
        OnPurchaseClicked(Holiday_pack_id);
    }
    public void BuyStarterPack()
    {
        OnPurchaseClicked(Starter_pack_id);
    }
	
	  public void BuyCrystalDragon()
    {
        OnPurchaseClicked(Crystal_dragon_id);
    }
    public void BuyRoboDragon()
    {
        OnPurchaseClicked(Robo_dragon_id);
    }
    public void BuyWatermeloDragon()
    {
        OnPurchaseClicked(Watermelon_id);
    }
    
    //--------------- IAP module--------------//
    void OnPurchaseClicked(string productId)
    {
        GetComponent<MainInterfaceManager>().PlayButtonSound(); //playing the default button click sound at the moment of purchase
        // Clicks before initialization finishes play the sound and do nothing more. A started
        // purchase reports back later through ProcessPurchase or OnPurchaseFailed.
        if (IsInitialized())
        {
            controller.InitiatePurchase(productId);
        }
    }

    
    
    /// <summary>
    /// Stores the controller and extensions that IsInitialized checks. It then asks for the app
    /// receipt to be refreshed, logging the receipt on success and ignoring failure.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;

        this.extensions.GetExtension<IAppleExtensions>().RefreshAppReceipt( delegate(string receipt) {
            Debug.Log(receipt);
        }, delegate() {
        });
    }

    /// <summary>
    /// Only usable after OnInitialized, since extensions is null before then. Restored
    /// non-consumables are delivered again through ProcessPurchase, which unlocks their skins; this
    /// callback only logs whether the restore succeeded.
    /// </summary>
    public void RestorePurchasesIOS()
    {
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions(delegate(bool result) {
            if (result)
            {
                Debug.Log("Restoring transactions was successful");
            }
            else
            {
                Debug.Log("For some reason restoration failed.");
            }
        });
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Purchasing instance failed to initialize, reason : "+error.ToString());
    }

    /// <summary>
    /// Grants 50000 money for the consumable and skin indices for each non-consumable. The starter
    /// pack gives skins plus 25000 money. Every match sets PurchasedSomething. An id that matches
    /// nothing grants nothing but is still completed.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {

        if (e.purchasedProduct.definition.type == ProductType.Consumable)
        {
            if (string.Equals(e.purchasedProduct.definition.id, buyCoins_id, System.StringComparison.Ordinal))
            {
                GameManager.Instance.AddMoney(50000);                
                GameManager.Instance.PurchasedSomething = true;
            }
        }
        else if (e.purchasedProduct.definition.type == ProductType.NonConsumable)

        {
            if (string.Equals(e.purchasedProduct.definition.id, color_dragons_bundle, System.StringComparison.Ordinal))
            {                
                BlobManager.Instance.UnlockBundleSkins(new int[] { 0, 1, 2, 3, 4, 5, 6 });
                GameManager.Instance.PurchasedSomething = true;
            }
            else if (string.Equals(e.purchasedProduct.definition.id, Animal_id, System.StringComparison.Ordinal))
            {      
              BlobManager.Instance.UnlockBundleSkins(new int[] { 29, 27, 28, 23, 7}); 
              GameManager.Instance.PurchasedSomething = true;
            }
            else if (string.Equals(e.purchasedProduct.definition.id, Fruit_bundle_id, System.StringComparison.Ordinal))
            {                
				BlobManager.Instance.UnlockBundleSkins(new int[] { 14, 18, 17, 16, 19, 15 }); 
                GameManager.Instance.PurchasedSomething = true;
            }
            else if (string.Equals(e.purchasedProduct.definition.id, Sweet_bundle_id, System.StringComparison.Ordinal))
            {     
                BlobManager.Instance.UnlockBundleSkins(new int[] { 25, 11, 24}); 
                GameManager.Instance.PurchasedSomething = true;
            }
            else if (string.Equals(e.purchasedProduct.definition.id, Holiday_pack_id, System.StringComparison.Ordinal))
            {     
                BlobManager.Instance.UnlockBundleSkins(new int[] { 25, 14, 26, 30, 22}); 
                GameManager.Instance.PurchasedSomething = true;
            }
            else if (string.Equals(e.purchasedProduct.definition.id, Starter_pack_id, System.StringComparison.Ordinal))
            {     
                BlobManager.Instance.UnlockBundleSkins(new int[] { 2, 1, 17, 16, 32, 23 }); 
                GameManager.Instance.AddMoney(25000);
                GameManager.Instance.PurchasedSomething = true;
            }
            else if (string.Equals(e.purchasedProduct.definition.id, Crystal_dragon_id, System.StringComparison.Ordinal))
            {                
                BlobManager.Instance.UnlockBundleSkins(new int[] { 35 }); 
                GameManager.Instance.PurchasedSomething = true;
            }
            else if (string.Equals(e.purchasedProduct.definition.id, Robo_dragon_id, System.StringComparison.Ordinal))
            {                
                BlobManager.Instance.UnlockBundleSkins(new int[] { 33 });
                GameManager.Instance.PurchasedSomething = true;
            }
            else if (string.Equals(e.purchasedProduct.definition.id, Watermelon_id, System.StringComparison.Ordinal))
            {      
                BlobManager.Instance.UnlockBundleSkins(new int[] { 16 }); 
                GameManager.Instance.PurchasedSomething = true;
            }
        }
        // Time.time counts seconds since the game started. A purchase processed in the first 30
        // seconds grants its reward in memory without calling SaveGame here.
        if (Time.time > 30f)
        {
            GameManager.Instance.SaveGame();
        }

        // Complete tells Unity IAP the purchase is finished, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Only the unavailable case is logged; every other failure reason, including a user cancel,
    /// returns silently.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        if (p == PurchaseFailureReason.PurchasingUnavailable)
        {
            Debug.Log("IAP is unavailable");
        }
    }

    /// <summary>
    /// Both fields are set together in OnInitialized, so this is true only after initialization
    /// succeeded.
    /// </summary>
    private bool IsInitialized()
    {
        return controller != null && extensions != null;
    }
}
