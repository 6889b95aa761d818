// Stand-in for Unity IAP (UnityEngine.Purchasing); billing is not rebuilt. The store answers unpaid:
// products have no receipt and a purchase fails. Only a test's own call to TestStore.SetOwned marks
// a product owned; then initialising finds its receipt and a purchase reaches ProcessPurchase.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum PurchaseProcessingResult { Complete, Pending }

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
	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
		void RegisterPurchaseDeferredListener(Action<Product> callback);
	}
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

	public class ProductDefinition { public string id { get; internal set; } public ProductType type { get; internal set; } }

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public bool availableToPurchase { get { return true; } }
		public string receipt { get { return TestStore.owned.Contains(definition.id) ? "{\"Store\":\"stand-in\",\"TransactionID\":\"" + definition.id + "\"}" : null; } }
		public bool hasReceipt { get { return receipt != null; } }
	}

	public class ProductCollection
	{
		internal readonly List<Product> all = new List<Product>();
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs { public Product purchasedProduct { get; internal set; } }

	public class StandardPurchasingModule { public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); } }

	public class ConfigurationBuilder
	{
		internal readonly ProductCollection products = new ProductCollection();
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.all.Add(new Product { definition = new ProductDefinition { id = id, type = type } });
			return this;
		}
	}

	/// <summary>Test-only: marks a product as bought on this store.</summary>
	public static class TestStore
	{
		internal static readonly HashSet<string> owned = new HashSet<string>();
		public static void SetOwned(string productId, bool value)
		{
			if (value) owned.Add(productId); else owned.Remove(productId);
		}
	}

	public static class UnityPurchasing
	{
		static void Later(Action action)
		{
			Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Current);
		}

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Later(() => listener.OnInitialized(new Store(listener, builder.products), new Extensions()));
		}

		class Store : IStoreController
		{
			readonly IStoreListener listener;
			public ProductCollection products { get; }
			public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

			public void InitiatePurchase(Product product)
			{
				Console.WriteLine("store: purchase " + product.definition.id);
				if (product.hasReceipt) Later(() => listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }));
				else Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
			}
		}

		class Extensions : IExtensionProvider, IAppleExtensions
		{
			public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
			public void RestoreTransactions(Action<bool> callback) { callback(true); }
			public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
		}
	}
}
