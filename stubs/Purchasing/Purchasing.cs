// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing stand-in that knows the products the builder adds,
// gives them no receipt and no store price, and answers every purchase unpaid unless a test's own call says otherwise.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { ProductUnavailable, UserCancelled }
	public enum InitializationFailureReason { NoProductsAvailable }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider { }
	public interface IStoreConfiguration { }
	public interface IAppleConfiguration : IStoreConfiguration { }

	public static class AppleAppStore { public const string Name = "AppleAppStore"; }
	public static class GooglePlay { public const string Name = "GooglePlay"; }
	public static class AmazonApps { public const string Name = "AmazonApps"; }

	public class StandardPurchasingModule
	{
		static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return _instance; }
		// The store this device talks to (the build is the Android one).
		internal string StoreName { get { return GooglePlay.Name; } }
	}

	public class IDs
	{
		internal readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores)
				byStore[store] = id;
		}
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
		internal ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
	}

	public class ProductMetadata
	{
		// No store price: null, so the game keeps its own price.
		public string localizedPriceString { get; internal set; }
		public decimal localizedPrice { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; internal set; }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
		internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata(); availableToPurchase = true; }
	}

	public class ProductCollection
	{
		readonly Product[] _all;
		internal ProductCollection(Product[] all) { _all = all; }
		public Product[] all { get { return _all; } }
		public Product WithID(string id) { return _all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public class ConfigurationBuilder
	{
		internal readonly StandardPurchasingModule module;
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		ConfigurationBuilder(StandardPurchasingModule module) { this.module = module; }
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(module); }
		/// <summary>
		/// Every store configuration type is served by one shared object that has no members; real
		/// Unity IAP returns the configuration of the store in use.
		/// </summary>
		public T Configure<T>() where T : IStoreConfiguration { return (T)(object)StoreStandIn.Configuration; }
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs = null)
		{
			string storeId = id;
			if (storeIDs != null && storeIDs.byStore.TryGetValue(module.StoreName, out string specific) && !string.IsNullOrEmpty(specific))
				storeId = specific;
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id, storeId, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var defs = builder.products.ToArray();
			StoreStandIn.Later(() =>
			{
				if (defs.Length == 0)
				{
					listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
					return;
				}
				var store = new StoreStandIn(listener, new ProductCollection(defs.Select(d => new Product(d)).ToArray()));
				Debug.Log("[UnityPurchasing] Store ready with " + defs.Length + " products: " + string.Join(", ", defs.Select(d => d.id)));
				listener.OnInitialized(store, store);
			});
		}
	}

	// The stand-in store: controller and extension provider of one Initialize.
	public class StoreStandIn : IStoreController, IExtensionProvider
	{
		class AppleConfig : IAppleConfiguration { }
		internal static readonly IAppleConfiguration Configuration = new AppleConfig();
		static bool _succeedNext;
		static readonly Queue<Action> _pending = new Queue<Action>();
		static StoreRunner _runner;

		readonly IStoreListener _listener;
		readonly ProductCollection _products;
		static StoreStandIn() { Host.OnReset += () => { _succeedNext = false; _pending.Clear(); _runner = null; }; }
		internal StoreStandIn(IStoreListener listener, ProductCollection products) { _listener = listener; _products = products; }

		// Only tests call this: the next purchase is paid and delivered through ProcessPurchase.
		public static void SucceedNextPurchase() { _succeedNext = true; }

		public ProductCollection products { get { return _products; } }

		/// <summary>
		/// No store dialog opens: unless SucceedNextPurchase was called, the purchase fails with
		/// UserCancelled on a later frame, whereas real Unity IAP runs the store's own purchase
		/// flow.
		/// </summary>
		public void InitiatePurchase(Product product)
		{
			Product own = product == null ? null : _products.WithID(product.definition.id);
			bool paid = _succeedNext && own != null && own.availableToPurchase;
			_succeedNext = false;
			Debug.Log("[UnityPurchasing] Purchase of " + (product == null ? "null" : product.definition.id) + (paid ? ": paid" : ": not paid"));
			Later(() =>
			{
				if (!paid)
				{
					_listener.OnPurchaseFailed(product, own == null || !own.availableToPurchase ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.UserCancelled);
					return;
				}
				own.transactionID = Guid.NewGuid().ToString("N");
				own.receipt = "{\"Store\":\"" + StandardPurchasingModule.Instance().StoreName + "\",\"TransactionID\":\"" + own.transactionID + "\",\"Payload\":\"" + own.definition.storeSpecificId + "\"}";
				_listener.ProcessPurchase(new PurchaseEventArgs(own));
			});
		}

		internal static void Later(Action action)
		{
			if (_runner == null)
			{
				_pending.Clear();
				var go = new GameObject("[UnityPurchasing]") { hideFlags = HideFlags.HideAndDontSave };
				Object.DontDestroyOnLoad(go);
				_runner = go.AddComponent<StoreRunner>();
			}
			_pending.Enqueue(action);
		}

		internal class StoreRunner : MonoBehaviour
		{
			void Update()
			{
				for (int n = _pending.Count; n > 0; n--)
					_pending.Dequeue()();
			}
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	// Parsed Apple receipt; this Android store stand-in never issues one.
	public class AppleReceipt { }
}
