// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service: it answers unpaid.
// Initialize answers OnInitialized one frame later with the products the builder was given,
// a purchase is declined one frame later, a restore succeeds with nothing restored.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum PurchaseProcessingResult { Complete }

	public enum PurchaseFailureReason { PaymentDeclined }

	public enum InitializationFailureReason { AppNotKnown, PurchasingUnavailable, NoProductsAvailable }

	public interface IGooglePlayConfiguration { void SetPublicKey(string key); }

	public interface IMicrosoftConfiguration { bool useMockBillingSystem { get; set; } }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider { T GetExtension<T>(); }

	public interface IAppleExtensions
	{
		void RestoreTransactions(Action<bool> callback);
		void RegisterPurchaseDeferredListener(Action<Product> callback);
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public string storeSpecificId { get; internal set; }
		public ProductType type { get; internal set; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
		public string localizedTitle { get; internal set; }
		public string localizedDescription { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		public bool hasReceipt { get; internal set; }
		public bool availableToPurchase { get; internal set; }
	}

	public class ProductCollection
	{
		internal readonly List<Product> m_products = new List<Product>();

		public Product WithID(string id) { return m_products.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	/// <summary>Store ids by store name, as given in a collection initializer.</summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		private readonly Dictionary<string, string> m_ids = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores)
			{
				m_ids[store] = id;
			}
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_ids.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class StandardPurchasingModule : IGooglePlayConfiguration, IMicrosoftConfiguration
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }

		/// <summary>
		/// The key is ignored here, whereas Unity IAP keeps it for Google Play receipt checks.
		/// </summary>
		void IGooglePlayConfiguration.SetPublicKey(string key) { }

		/// <summary>
		/// The flag is only stored and switches nothing, whereas Unity IAP uses it to swap in a
		/// mock Microsoft billing system.
		/// </summary>
		bool IMicrosoftConfiguration.useMockBillingSystem { get; set; }
	}

	public class ConfigurationBuilder
	{
		private StandardPurchasingModule m_module;

		internal readonly ProductCollection m_products = new ProductCollection();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder { m_module = module }; }

		public T Configure<T>() { return (T)(object)m_module; }

		/// <summary>The store-specific id is the first non-empty id given, else the product id.</summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			// Unity IAP picks the id given for the store in use, but this stub takes the first
			// non-empty id whatever store it names.
			string storeId = id;
			foreach (KeyValuePair<string, string> pair in storeIDs)
			{
				if (!string.IsNullOrEmpty(pair.Value))
				{
					storeId = pair.Value;
					break;
				}
			}

			// Title, description and price come from no store: the title is the product id and the
			// other two are empty.
			m_products.m_products.Add(new Product
			{
				definition = new ProductDefinition { id = id, storeSpecificId = storeId, type = type },
				metadata = new ProductMetadata { localizedTitle = id, localizedDescription = string.Empty, localizedPriceString = string.Empty },
				availableToPurchase = true
			});
			return this;
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Set only by a test, to approve purchases instead of declining them. Cleared by Frames.Reset().
		/// </summary>
		public static bool ApprovePurchasesInTest;

		static UnityPurchasing()
		{
			Frames.Resetting += () => ApprovePurchasesInTest = false;
		}

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store { m_listener = listener, products = builder.m_products };
			// OnInitializeFailed is never called, so initialization never fails.
			Frames.Later(() => listener.OnInitialized(store, store));
		}

		private class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			public IStoreListener m_listener;

			public ProductCollection products { get; set; }

			public void InitiatePurchase(Product product)
			{
				Frames.Later(() =>
				{
					if (!ApprovePurchasesInTest)
					{
						m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
						return;
					}

					product.hasReceipt = true;
					m_listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				});
			}

			public T GetExtension<T>() { return (T)(object)this; }

			public void RestoreTransactions(Action<bool> callback) { Frames.Later(() => callback(true)); }

			/// <summary>
			/// The callback is never kept or called, so deferred purchases never happen here as
			/// they can in Unity IAP.
			/// </summary>
			public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
		}
	}
}
