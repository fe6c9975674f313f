// Stand-in for the Unity IAP SDK: the test hook, the only way the store opens or a purchase
// succeeds. Nothing in the game calls it. Once a test opens the store, a purchase the game starts
// is still declined; only CompletePurchase pays.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public static class TestStore
	{
		private static StoreController controller;
		private static readonly Dictionary<string, Security.IPurchaseReceipt> receipts = new Dictionary<string, Security.IPurchaseReceipt>();

		// Opens the store for the listener and products of the last UnityPurchasing.Initialize:
		// every product is available at localizedPrice in isoCurrencyCode, titled with its id.
		public static void Initialize(decimal localizedPrice, string isoCurrencyCode)
		{
			List<Product> products = new List<Product>();
			foreach (ProductDefinition definition in UnityPurchasing.builder.products)
			{
				products.Add(new Product(definition, new ProductMetadata(localizedPrice, isoCurrencyCode, definition.id), null));
			}
			TestStore.controller = new StoreController(new ProductCollection(products));
			UnityPurchasing.listener.OnInitialized(TestStore.controller, TestStore.controller);
		}

		// Completes a purchase of the product with this id through the listener, with a receipt
		// that CrossPlatformValidator accepts; returns the listener's answer.
		public static PurchaseProcessingResult CompletePurchase(string productId)
		{
			Product product = TestStore.controller.products.WithID(productId);
			string transactionId = Guid.NewGuid().ToString("N");
			string receipt = "{\"Store\":\"TestStore\",\"TransactionID\":\"" + transactionId + "\"}";
			TestStore.receipts.Add(receipt, new Receipt(productId, DateTime.UtcNow, transactionId));
			return UnityPurchasing.listener.ProcessPurchase(new PurchaseEventArgs(new Product(product.definition, product.metadata, receipt)));
		}

		// The receipt CompletePurchase issued for this text, or null.
		internal static Security.IPurchaseReceipt Issued(string receipt)
		{
			Security.IPurchaseReceipt issued;
			TestStore.receipts.TryGetValue(receipt ?? string.Empty, out issued);
			return issued;
		}

		private sealed class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
		{
			public StoreController(ProductCollection products)
			{
				this.products = products;
			}

			public ProductCollection products { get; private set; }

			public void InitiatePurchase(Product product)
			{
				UnityPurchasing.listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				return this is T extension ? extension : default(T);
			}

			// Nothing was ever bought, so nothing is restored.
			public void RestoreTransactions(Action<bool> callback)
			{
				callback(false);
			}
		}

		private sealed class Receipt : Security.IPurchaseReceipt
		{
			public Receipt(string productID, DateTime purchaseDate, string transactionID)
			{
				this.productID = productID;
				this.purchaseDate = purchaseDate;
				this.transactionID = transactionID;
			}

			public string productID { get; private set; }

			public DateTime purchaseDate { get; private set; }

			public string transactionID { get; private set; }
		}
	}
}
