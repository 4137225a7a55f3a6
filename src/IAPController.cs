/*
 * Sells in-app products through Unity IAP and keeps a premium-unlocked flag for the rest of the
 * game. Awake registers the single persistent instance, seeds a Dialogue System price variable for
 * each product and restores the saved premium flag. OnEnable then starts store initialization.
 * Once the store calls OnInitialized, real prices replace the seeded ones and existing receipts
 * can restore premium. Purchases go through PurchaseProduct, and the store answers through
 * ProcessPurchase or OnPurchaseFailed. Both answers reach the per-product handler set with
 * SetPurchaseTransactionEndDelegate, and both clear the blocker and show a dialog for the product
 * in flight.
 */
using Facebook.Unity;
using I2.Loc;
using PixelCrushers.DialogueSystem;
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class IAPController : MonoBehaviour, IStoreListener
{
	#region Singleton
	/// <summary>
	/// Set by the first Awake and never cleared, so it stays valid across scene loads because the
	/// object is kept with DontDestroyOnLoad.
	/// </summary>
	private static IAPController _s_instance = null;
	public static IAPController Instance
	{
			get
			{
					return _s_instance;
			}
	}

	#endregion


	#region Exposed Fields

	/// <summary>
	/// One sellable product; a store id left as an empty string is not registered for that store,
	/// and price is the fallback text shown until the store supplies a localized price.
	/// </summary>
	[Serializable]
	public struct IAPProduct
	{
		public string id;

		public string appStoreId;
		public string playStoreId;
		public string amazonStoreId;
		public string price;
	}

	[SerializeField] private IAPProduct[] _products;
	/// <summary>
	/// Must equal the id of one entry in _products: that product is registered as non-consumable,
	/// gets the premium handler in Awake, and several methods index _products with its index.
	/// </summary>
	[SerializeField] private string fullGameProductID;

	#endregion

	#region Public Fields
	public string FullGameProductID
	{
			get
			{
					return fullGameProductID;
			}
	}
	public GameObject purchaseScreenBlocker;
	public GameObject uiChooser;
	#endregion

	#region Private Fields
	public delegate void OnPurchaseTransactionEndDelegate(string productId, bool purchaseSuccess);
	/// <summary>
	/// Parallel to _products by index, so a handler for _products[i] lives at slot i; created in
	/// Awake with the same length.
	/// </summary>
	private OnPurchaseTransactionEndDelegate[] _productPurchaseEndDelegates;

	/// <summary>
	/// Id of the purchase started by PurchaseProduct and not yet answered; null when none, and it
	/// gates the blocker and dialogs in the store callbacks.
	/// </summary>
	private string _currentTransactionProductId;

	// IMPORTANT: MAIN IAP VARIABLES!!! 
	private IStoreController _storeController; // The Unity Purchasing system.
	private IExtensionProvider _storeExtensionProvider; // The store-specific Purchasing subsystems.

	private bool performReceiptVersionCheck;

	private IAppleConfiguration appleConfig;

	private const string gamePurchaseCheckKey = "PurchaseReceiptChecked";
	private const string premiumIsUnlockedKey = "PremiumUnlocked";
	private const string premiumUnlockedViaAppBuy = "PremiumBoughtBeforeFreeApp";
	#endregion

	// PRIVATE
	private bool IsInitialized
	{
			// Both references are set together only in OnInitialized, so this stays false from
			// Initialize until the store answers successfully.
			get
			{
					// Only say we are initialized if both the Purchasing references are set.
					return _storeController != null && _storeExtensionProvider != null;
			}
	}

	#region Public Methods

	/// <summary>
	/// Holds one handler per product, so a second call for the same id replaces the first; an id
	/// not in _products is only logged.
	/// </summary>
	public void SetPurchaseTransactionEndDelegate(string productId, OnPurchaseTransactionEndDelegate purchaseEndHandler)
	{
		int productIndex = GetProductIndex(productId);
		if (productIndex >= 0)
		{
			_productPurchaseEndDelegates[productIndex] = purchaseEndHandler;
		}
		else
		{
			Debug.LogError("[IAPController] Purchase handler being set for an invalid product: " + productId);
		}
	}

	/// <summary>
	/// Builds the product catalogue from _products and hands it to Unity IAP; the call returns at
	/// once and the result arrives later in OnInitialized or OnInitializeFailed, so calling again
	/// before then starts another initialization.
	/// </summary>
	public void Initialize()
	{
			// If we have already called Initiailize then do not continue
			if (IsInitialized)
			{
					return;
			}


			// Create a builder, first passing in a suite of Unity provided stores.
			var module = StandardPurchasingModule.Instance();
			var builder = ConfigurationBuilder.Instance(module);
			appleConfig = builder.Configure<IAppleConfiguration>();
			// Add a product to sell / restore by way of its identifier, 
			// associating the general identifier with its store-specific identifiers.
			foreach (IAPProduct product in _products)
			{
				// Create your products and provide the suplied storeSpecificId.
				IDs storeIds = new IDs();
				if (product.appStoreId != string.Empty)
					storeIds.Add(product.appStoreId, AppleAppStore.Name);
				if (product.playStoreId != string.Empty)
					storeIds.Add(product.playStoreId, GooglePlay.Name);
				if (product.amazonStoreId != string.Empty)
					storeIds.Add(product.amazonStoreId, AmazonApps.Name);

				// Only the full-game product is non-consumable, which lets its receipt be found
				// again later in CheckIfUserBoughtFullGameUnlock; every other product is
				// consumable.
				builder.AddProduct(product.id, product.id == FullGameProductID ? ProductType.NonConsumable : ProductType.Consumable, storeIds);
			}

			UnityPurchasing.Initialize(this, builder);
	}

	/// <summary>
	/// Overwrites each "&lt;id&gt;Price" Dialogue System variable with the store's localized price
	/// string, e.g. product "coins" sets "coinsPrice"; does nothing before initialization, so the
	/// Awake defaults remain.
	/// </summary>
	public void LoadPrices()
	{
			if (!IsInitialized)
			{
					return;
			}

			foreach (Product product in _storeController.products.all)
			{
				DialogueLua.SetVariable(product.definition.id + "Price",
						product.metadata.localizedPriceString
				);
			}
	}

	/// <summary>
	/// Returns the localized price of the spécific product Id.
	/// </summary>
	/// <returns>The product localized price.</returns>
	public string GetProductLocalizedPrice(string productId)
	{
			// Reads the value written by Awake or LoadPrices; a variable that reads back as the
			// string "nil" falls back to the serialized price of _products[0].
			var locPrice = DialogueLua.GetVariable(productId + "Price").AsString;
			if (locPrice == "nil")
			{
					return _products[0].price;
			}
			else
			{
					return locPrice;
			}
	}

	/// <summary>
	/// Returns true only when a store purchase was actually started; the answer arrives later
	/// through ProcessPurchase or OnPurchaseFailed. For the full-game product before
	/// initialization, it shows a dialog and retries Initialize instead.
	/// </summary>
	public bool PurchaseProduct(string productId)
	{
		if (productId == FullGameProductID && !IsInitialized)
		{
			Debug.Log("[IAPController] Purchase product called on non initialized IAPController.");
			NativeDialog.Instance.ShowMessage(ScriptLocalization.NotAvailablePurchaseTitle, ScriptLocalization.NotAvailablePurchaseText);
			Initialize();
			return false;
		}

		// Only a repeat request for the product already in flight is refused; a different product
		// may start while another is pending.
		if (productId == _currentTransactionProductId)
		{
			Debug.LogError("[IAPController] Purchase transaction requested for " + productId + "in middle of the transaction: " + _currentTransactionProductId);
			return false;
		}

		int productIndex = GetProductIndex(productId);
		if (productIndex < 0 || _productPurchaseEndDelegates[productIndex] == null)
		{
			Debug.LogError("[IAPController] PurchaseProduct called for invalid or non handled product: " + productId);
			return false;
		}

		// If we wont to make the purchase, check if the IAP process is initialized and if the product is available.
		Product product = _storeController.products.WithID(productId);
		// A product needs a registered handler and a store entry that is available to purchase;
		// either missing returns false before the blocker is shown.
		if (product == null || !product.availableToPurchase)
		{
			Debug.LogError("[IAPController] PurchaseProduct called for not found or available product: " + productId);
			return false;
		}

		Debug.Log("[IAPController] Purchase transaction started for product: " + productId);
		ActivatePurchaseScreenBlocker();
		// Set before InitiatePurchase so that even an immediate store callback finds the id and
		// clears the blocker.
		_currentTransactionProductId = productId;
		_storeController.InitiatePurchase(product);
		return true;
	}

	public void ActivatePurchaseScreenBlocker()
	{
			purchaseScreenBlocker.gameObject.SetActive(true);
	}
	public void DeactivatePurchaseScreenBlocker()
	{
			purchaseScreenBlocker.gameObject.SetActive(false);
	}

	public bool IsPremiumUnlocked { get; private set; }
	#endregion

	#region Private Methods
	/// <summary>
	/// Handler for the full-game product: persists the outcome and mirrors it in IsPremiumUnlocked,
	/// so a failed purchase also writes false.
	/// </summary>
	private void OnPremiumPurchaseEnd(string productId, bool purchaseSuccess)
	{
			EpicPrefs.SetBool(premiumIsUnlockedKey, purchaseSuccess, true);
			IsPremiumUnlocked = purchaseSuccess;
	}

	/// <summary>
	/// Linear search returning the first entry with a matching id, or -1 when none matches.
	/// </summary>
	private int GetProductIndex(string productId)
	{
		for (int i = 0; i < _products.Length; i++)
		{
			if (_products[i].id == productId)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns false without touching state when the product has no handler, which ProcessPurchase
	/// turns into a pending transaction.
	/// </summary>
	private bool OnProductPurchaseSuccess(string productId)
	{
		int productIndex = GetProductIndex(productId);
		if (productIndex < 0 || _productPurchaseEndDelegates[productIndex] == null)
		{
			Debug.LogError("[IAPController] ERROR!!! PurchaseProduct Success for invalid or non handled product: " + productId);
			return false;
		}
		// The handler runs for every successful purchase, including restored or delayed ones that
		// this session did not start.
		_productPurchaseEndDelegates[productIndex](productId, true);

		// Blocker and thank-you dialog apply only to the purchase this session started; other
		// deliveries only run the handler, save and report analytics.
		if (productId == _currentTransactionProductId)
		{
			_currentTransactionProductId = null;
			DeactivatePurchaseScreenBlocker();

			// Assumes FullGameProductID is in _products; a -1 index would make _products[-1]
			// throw.
			int fullGameProductIndex = GetProductIndex(FullGameProductID);
			if (productId == _products[fullGameProductIndex].id)
			{
				// Show thanks for purchase message.
				NativeDialog.Instance.ShowMessage(ScriptLocalization.PurchaseSuccessTitle, ScriptLocalization.fullGame_purchaseSuccess, ScriptLocalization.popupClose);
				if (GameController.Instance != null && GameController.Instance.contentGateIsOpen)
				{
						GameController.Instance.OnDialogReturn(ScriptLocalization.popupClose);
				}

				// Show full version UI.
				StartScreen.Instance.OnPremiumUnlocked();
			}
			else
			{
				// Show thanks for purchase message.
				NativeDialog.Instance.ShowMessage(ScriptLocalization.PurchaseSuccessTitle, ScriptLocalization.PurchaseSuccessText);
			}
		}

		if (GameController.Instance != null)
		{
				GameController.Instance.Save();
		}

		// Analytics
		Product product = _storeController.products.WithID(productId);

		// Reports the purchase to Unity Analytics with the store's localized price and ISO
		// currency code.
		Analytics.Transaction(productId, product.metadata.localizedPrice, product.metadata.isoCurrencyCode, null, null);
    return true;
	}
	#endregion

	/// <summary>
	/// Runs before OnEnable, so the handler array and premium handler exist before Initialize can
	/// start a store session.
	/// </summary>
	private void Awake()
	{
			if (_s_instance != null && _s_instance != this)
			{
					Destroy(this.gameObject);
					// The duplicate destroys its own GameObject and throws, which also stops the
					// rest of its Awake, leaving the first instance untouched.
					throw new Exception("[IAPController] More than one instance being created!!");
			}
			else
			{
					_s_instance = this;
			}

			DontDestroyOnLoad(gameObject);

			// Add DialogueSystem Variables.
			_productPurchaseEndDelegates = new OnPurchaseTransactionEndDelegate[_products.Length];
			// Seeds a price variable only when none exists yet, so a price already loaded from the
			// store is not replaced by the serialized default.
			foreach (IAPProduct product in _products)
			{
					if (!DialogueLua.DoesVariableExist(product.id + "Price"))
							DialogueLua.SetVariable(product.id + "Price", product.price);
			}

			SetPurchaseTransactionEndDelegate(FullGameProductID, OnPremiumPurchaseEnd);

			// check saved data
			if (!EpicPrefs.GetBool(gamePurchaseCheckKey, false, true))
			{
					performReceiptVersionCheck = true;
			}

			if (EpicPrefs.GetBool(premiumIsUnlockedKey, false, true))
			{
					HandlePremiumVersionUnlock();
			}

			uiChooser.SetActive(true);
	}

	private void HandlePremiumVersionUnlock()
	{
			IsPremiumUnlocked = true;
	}

	/// <summary>
	/// Starts initialization each time the object is enabled until the store has answered
	/// successfully once.
	/// </summary>
	private void OnEnable()
	{
			if (!IsInitialized)
			{
					Initialize();
			}
	}


	#region IStoreListener Members

	// Called when Unity IAP is ready to make purchases.
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
			Debug.Log("[IAPController] Initialized with SUCCESS!");
			// Purchasing has succeeded initializing. Collect our Purchasing references.
			_storeController = controller;
			_storeExtensionProvider = extensions;

			foreach (Product product in _storeController.products.all)
				Debug.Log("[IAPController] Received info for product " + product.definition.id + " with storeId " + product.definition.storeSpecificId + " and price " + product.metadata.localizedPriceString + ". Is product purchased: " + product.hasReceipt);

			// Load prices from store after init.
			LoadPrices();
		
			// Restores premium from a full-game receipt the store already holds, before the start
			// screen refreshes its buttons.
			CheckIfUserHasBoughtPremium(performReceiptVersionCheck);

			StartScreen.Instance.RefreshButtons();
	}

	private void CheckIfUserHasBoughtPremium(bool allowRefreshReceipt = false)
	{
		AppleReceipt appleReceipt = null;

		CheckIfUserBoughtFullGameUnlock(appleReceipt);
	}

	private void CheckIfUserBoughtGameBeforeFreemium(AppleReceipt receipt)
	{
			EpicPrefs.SetBool(gamePurchaseCheckKey, true, true);
	}

		/// <summary>
		/// Sets premium when the store reports a receipt for the full-game product; it only ever
		/// unlocks and never clears a saved unlock.
		/// </summary>
		private void CheckIfUserBoughtFullGameUnlock(AppleReceipt appleReceipt = null)
	{
			bool unlocked = false;

			// Check each product and see if the user has bought the full version from premium dlc.
		int productIndex = GetProductIndex(FullGameProductID);
		foreach (Product product in _storeController.products.all)
			{
					if (product.definition.id.Equals(_products[productIndex].id) && product.hasReceipt)
					{
							unlocked = true;
							break;
					}
			}

			if (unlocked)
			{
					HandlePremiumVersionUnlock();
			}
	}

	//Called when Unity IAP encounters an unrecoverable initialization error.
	//Note that this will not be called if Internet is unavailable; Unity IAP will attempt initialization until it becomes available.
	public void OnInitializeFailed(InitializationFailureReason error)
	{
			Debug.Log("[IAPController] Fail to initialize. ERROR: " + error);
	}

	//Called when a purchase completes.
	//May be called at any time after OnInitialized().
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
			string productId = args.purchasedProduct.definition.id;
			// Pending leaves the transaction unfinished in Unity IAP instead of finalizing it when
			// no handler accepted the product.
			if (OnProductPurchaseSuccess(productId))
			{
					return PurchaseProcessingResult.Complete;
			}
			else
					return PurchaseProcessingResult.Pending;
	}

	//Called when a purchase fails.
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// Clears the blocker and shows a dialog only for the purchase in flight; the product's
		// handler is called with false in every case.
		string productId = product.definition.id;
		if (productId == _currentTransactionProductId)
		{
			_currentTransactionProductId = null;
			DeactivatePurchaseScreenBlocker();

			int fullGameProductIndex = GetProductIndex(FullGameProductID);
			if (productId == _products[fullGameProductIndex].id)
			{
				string gameControllerName = string.Empty;
				if (GameController.Instance != null && GameController.Instance.contentGateIsOpen)
					gameControllerName = GameController.Instance.gameObject.name;

				// For the full-game product the retry button is labeled with its price, and the
				// game controller's name is passed only while its content gate is open; otherwise
				// an empty string is passed.
				NativeDialog.Instance.Show(new NativeDialog.Content()
				{
					title = ScriptLocalization.ErrorWord,
					message = ScriptLocalization.fullGame_purchaseFailure,
					buttonTitle = GetProductLocalizedPrice(FullGameProductID),
					cancelButtonTitle = ScriptLocalization.popupClose
				},
				gameControllerName);
			}
			else
			{
				NativeDialog.Instance.ShowMessage(ScriptLocalization.UnknownErrorTitle, ScriptLocalization.UnknownErrorText);
			}
		}

		int productIndex = GetProductIndex(productId);
		if (productIndex < 0 || _productPurchaseEndDelegates[productIndex] == null)
		{
			Debug.LogError("[IAPController] ERROR!!! PurchaseProduct failed for invalid or non handled product: " + productId);
		}
		else
		{
			_productPurchaseEndDelegates[productIndex](productId, false);
		}

		Debug.Log(string.Format("[IAPController] OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
				product.definition.storeSpecificId, failureReason));
	}
	#endregion
}
