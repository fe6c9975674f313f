// Stand-in for the Unity IAP SDK: the store answers unpaid. Initialising it reports
// PurchasingUnavailable and no purchase ever succeeds on its own; only TestStore, called by a test,
// opens the store or completes a purchase.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public enum PurchaseFailureReason
	{
		PaymentDeclined
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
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

	public interface IStoreExtension
	{
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance()
		{
			return StandardPurchasingModule.instance;
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			// The modules are ignored; in Unity IAP they choose the store that the builder
			// configures.
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string store = string.Empty;
			if (Application.platform == RuntimePlatform.Android)
			{
				store = GooglePlay.Name;
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
			{
				store = AppleAppStore.Name;
			}
			string storeSpecificId = id;
			foreach (KeyValuePair<string, string> pair in storeIDs)
			{
				if (pair.Key == store)
				{
					storeSpecificId = pair.Value;
				}
			}
			// The ProductType is dropped, unlike Unity IAP's definition, which keeps it; the store
			// id is the entry for the platform's store, or the plain id when none matches.
			this.products.Add(new ProductDefinition(id, storeSpecificId));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		// What the last Initialize was given, for TestStore.
		internal static IStoreListener listener;
		internal static ConfigurationBuilder builder;

		// Answers at once, on the caller's thread.
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			UnityPurchasing.listener = listener;
			UnityPurchasing.builder = builder;
			Debug.Log("Billing stand-in: purchasing unavailable");
			listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
		}
	}
}
