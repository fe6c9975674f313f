using System.Collections.Generic;
using UnityEngine;

// The premium shop catalogue, filled from the Shop Data reply (/ShopManager, mode=getData). Each
// reply key holds a JSON object *encoded as a string* (NetworkManager.recShopData passes
// jsonDecode[key].ToString()), read with JsonUtility:
//   "item"   -> initAllItem:    {"data":[{"key":"bbm.i.currency.900001.100","label":0,"val":[0,900001,100,99,0,0],"sale":[0,0,0]}, ...]}
//   "bundle" -> initAllBundle:  {"data":[{"key":"<bundle key>","label":2,"desc":["Name","Description"],"list":["<item key>", ...],"price":[0,50,0],"sale":[0,40,0]}, ...]}
//   "store0" -> initStoreCurrency, "store1" -> initStoreAvatar, "store2" -> initStoreItem,
//   "store3" -> initStoreBooster:  {"products":[{"Type":1,"key":"<item or bundle key>"}, ...]}
//   "label"  -> updateProductLabel: {"data":[{"key":"<item or bundle key>","label":1}, ...]}
//   "sale"   -> updateProductSale:  {"data":[{"key":"<item or bundle key>","sale":[0,80,0]}, ...]}
// Enums are numbers: product Type 0 = Bundle, 1 = Item; label 0 = None, 1 = New, 2 = Hot.
// item.val: [0] category (0 currency package, 1 equipment, 2 usable or value item), [1] item id,
// [2] quantity, then the prices by checkout method: [3] real money in hundredths (499 = 4.99,
// method 0 platform store), [4] tokens (method 1), [5] beru (method 2). item.sale, bundle.price
// and bundle.sale hold the same three prices as [0] hundredths, [1] tokens, [2] beru. A price of
// 0 means that method is not offered; a sale of 0 means no discount.
public static class PremiumShop
{
	public static bool initialized = false;

	public static PremiumShop.ProductGroup Currency = new PremiumShop.ProductGroup();
	public static PremiumShop.ProductGroup Avatar = new PremiumShop.ProductGroup();
	public static PremiumShop.ProductGroup Booster = new PremiumShop.ProductGroup();
	public static PremiumShop.ProductGroup Items = new PremiumShop.ProductGroup();

	public static PremiumShop.DataList<PremiumShop.item> allItem = new PremiumShop.DataList<PremiumShop.item>();
	public static PremiumShop.DataList<PremiumShop.bundle> allBundle = new PremiumShop.DataList<PremiumShop.bundle>();

	public static void initStoreCurrency(string json)
	{
		PremiumShop.Currency = JsonUtility.FromJson<PremiumShop.ProductGroup>(json);
	}

	public static void initStoreAvatar(string json)
	{
		PremiumShop.Avatar = JsonUtility.FromJson<PremiumShop.ProductGroup>(json);
	}

	public static void initStoreBooster(string json)
	{
		PremiumShop.Booster = JsonUtility.FromJson<PremiumShop.ProductGroup>(json);
	}

	public static void initStoreItem(string json)
	{
		PremiumShop.Items = JsonUtility.FromJson<PremiumShop.ProductGroup>(json);
	}

	public static void initAllItem(string json)
	{
		PremiumShop.allItem = JsonUtility.FromJson<PremiumShop.DataList<PremiumShop.item>>(json);
	}

	public static void initAllBundle(string json)
	{
		PremiumShop.allBundle = JsonUtility.FromJson<PremiumShop.DataList<PremiumShop.bundle>>(json);
	}

	/// <summary>
	/// Sets the label of every item and bundle whose key is listed; other products keep theirs.
	/// </summary>
	public static void updateProductLabel(string json)
	{
		List<PremiumShop.productLabel> labels = JsonUtility.FromJson<PremiumShop.DataList<PremiumShop.productLabel>>(json).data;
		for (int i = 0; i < labels.Count; i++)
		{
			PremiumShop.productLabel.labelType label = labels[i].label;
			PremiumShop.forEachProduct(labels[i].key, delegate(PremiumShop.item it)
			{
				it.label = label;
			}, delegate(PremiumShop.bundle b)
			{
				b.label = label;
			});
		}
	}

	/// <summary>
	/// Replaces the sale prices of every item and bundle whose key is listed.
	/// </summary>
	public static void updateProductSale(string json)
	{
		List<PremiumShop.productSale> sales = JsonUtility.FromJson<PremiumShop.DataList<PremiumShop.productSale>>(json).data;
		for (int i = 0; i < sales.Count; i++)
		{
			int[] sale = sales[i].sale;
			PremiumShop.forEachProduct(sales[i].key, delegate(PremiumShop.item it)
			{
				it.sale = sale;
			}, delegate(PremiumShop.bundle b)
			{
				b.sale = sale;
			});
		}
	}

	/// <summary>
	/// Visits every item, then every bundle, whose key matches.
	/// </summary>
	private static void forEachProduct(string key, System.Action<PremiumShop.item> onItem, System.Action<PremiumShop.bundle> onBundle)
	{
		for (int j = 0; j < PremiumShop.allItem.data.Count; j++)
		{
			if (PremiumShop.allItem.data[j].key == key)
			{
				onItem(PremiumShop.allItem.data[j]);
			}
		}
		for (int j = 0; j < PremiumShop.allBundle.data.Count; j++)
		{
			if (PremiumShop.allBundle.data[j].key == key)
			{
				onBundle(PremiumShop.allBundle.data[j]);
			}
		}
	}

	/// <summary>
	/// The products listed on one shop tab, in display order.
	/// </summary>
	[System.Serializable]
	public class ProductGroup
	{
		public List<PremiumShop.product> products = new List<PremiumShop.product>();
	}

	[System.Serializable]
	public class DataList<T>
	{
		public List<T> data = new List<T>();
	}

	/// <summary>
	/// A shop row: the key of an item (allItem) or of a bundle (allBundle). The Item value is 1,
	/// the product type StoreManager sends for store purchases.
	/// </summary>
	[System.Serializable]
	public class product
	{
		public enum type
		{
			Bundle,
			Item
		}

		public PremiumShop.product.type Type = PremiumShop.product.type.Item;
		public string key = string.Empty;
	}

	/// <summary>
	/// A label update for the product with this key.
	/// </summary>
	[System.Serializable]
	public class productLabel
	{
		public enum labelType
		{
			None,
			New,
			Hot
		}

		public string key = string.Empty;
		public PremiumShop.productLabel.labelType label = PremiumShop.productLabel.labelType.None;
	}

	/// <summary>
	/// A sale update for the product with this key.
	/// </summary>
	[System.Serializable]
	public class productSale
	{
		public string key = string.Empty;
		public int[] sale = new int[3];
	}

	[System.Serializable]
	public class item
	{
		public string key = string.Empty;
		public PremiumShop.productLabel.labelType label = PremiumShop.productLabel.labelType.None;
		public int[] val = new int[6];
		public int[] sale = new int[3];
	}

	/// <summary>
	/// desc: [0] name, [1] description. list: the keys of the items it holds (in allItem).
	/// </summary>
	[System.Serializable]
	public class bundle
	{
		public string key = string.Empty;
		public PremiumShop.productLabel.labelType label = PremiumShop.productLabel.labelType.None;
		public string[] desc = new string[2];
		public string[] list = new string[0];
		public int[] price = new int[3];
		public int[] sale = new int[3];
	}
}
