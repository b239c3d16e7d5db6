// Stand-in for the engine's in-app purchasing package (UnityEngine.Purchasing): a store that initialises with the
// products the game adds and refuses every purchase as unpaid unless a test sets UnityPurchasing.PurchasesPay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum AndroidStore { NotSpecified, GooglePlay }
	public enum InitializationFailureReason { PurchasingUnavailable, AppNotKnown }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { PaymentDeclined }

	public static class GooglePlay { public const string Name = "GooglePlay"; }
	public static class AppleAppStore { public const string Name = "AppleAppStore"; }

	/// <summary>Store-specific ids of one product: { storeId, storeName } pairs.</summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
		public void Add(string id, params string[] stores) { foreach (var s in stores) byStore[s] = id; }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => byStore.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class ProductDefinition
	{
		public string id { get; }
		public ProductDefinition(string id) { this.id = id; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; set; } = "";
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public bool availableToPurchase { get; set; } = true;
		public bool hasReceipt => receipt != null;
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
		public Product(ProductDefinition definition) { this.definition = definition; }
	}

	public class ProductCollection
	{
		public Product[] all { get; }
		public ProductCollection(Product[] all) { this.all = all; }
		public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		public PurchaseEventArgs(Product p) { purchasedProduct = p; }
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }
	public interface IStoreConfiguration { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RegisterPurchaseDeferredListener(Action<Product> callback);
	}

	public interface IAppleConfiguration : IStoreConfiguration
	{
		bool canMakePayments { get; }
	}

	public class StandardPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public AndroidStore androidStore => AndroidStore.NotSpecified;
		public static StandardPurchasingModule Instance() => instance;
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

		/// <summary>
		/// The product type and store ids are ignored in this stub, so each product keeps only its
		/// game id; the package keeps the store ids to map each product to its id in each store.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id));
			return this;
		}

		public T Configure<T>() where T : IStoreConfiguration => (T)(object)StandInStore.Config;
	}

	public static class UnityPurchasing
	{
		/// <summary>Set by a test to let purchases be paid; otherwise every purchase fails as declined.</summary>
		public static bool PurchasesPay;

		/// <summary>
		/// This stub calls OnInitialized at once and never calls OnInitializeFailed, whereas the
		/// package initialises asynchronously and reports back only after the store has answered.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new StandInStore(listener, builder.products.Select(d => new Product(d)).ToArray());
			listener.OnInitialized(store, store);
		}
	}

	class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions, IAppleConfiguration
	{
		internal static readonly StandInStore Config = new StandInStore(null, new Product[0]);
		readonly IStoreListener listener;
		int transactions;

		public StandInStore(IStoreListener listener, Product[] products)
		{
			this.listener = listener;
			this.products = new ProductCollection(products);
		}

		public ProductCollection products { get; }
		public bool canMakePayments => true;
		public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
		/// <summary>
		/// This stub ignores the callback, so no purchase is ever deferred; the package calls it
		/// when an Apple purchase is waiting for approval.
		/// </summary>
		public void RegisterPurchaseDeferredListener(Action<Product> callback) { }

		public void InitiatePurchase(Product product)
		{
			if (!UnityPurchasing.PurchasesPay)
			{
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			product.transactionID = "standin-" + ++transactions;
			product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\"}";
			listener.ProcessPurchase(new PurchaseEventArgs(product));
		}
	}
}
