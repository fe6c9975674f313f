using System.Collections.Generic;

/// <summary>
/// The store products sent in the Shop Data reply ("config"), read with JsonUtility by
/// NetworkManager.recShopData and used by StoreManager:
/// {"products":[{"bbm":"bbm.i.currency.900001.100","bbmenc":"...","android":"...","iOS":"...","type":0}, ...]}
/// bbm is the shop key (also the product id in the editor), android and iOS the store product
/// ids, bbmenc the key sent back to the server after a store purchase, type the ProductType
/// number (0 Consumable, 1 NonConsumable, 2 Subscription).
/// </summary>
[System.Serializable]
public class ConfigStore
{
	[System.Serializable]
	public class ProductKey
	{
		public string bbm = string.Empty;
		public string bbmenc = string.Empty;
		public string android = string.Empty;
		public string iOS = string.Empty;
		public UnityEngine.Purchasing.ProductType type = UnityEngine.Purchasing.ProductType.Consumable;
	}

	public List<ConfigStore.ProductKey> products = new List<ConfigStore.ProductKey>();
}
