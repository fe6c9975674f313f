/*
 * Keeps two catalogs keyed by name, purchasable products and token entries. The two addStoreItem
 * overloads fill them, and they are read back as arrays or checked by name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing;

public class StoreList
{
    private Dictionary<string, StoreItem> items;
    private Dictionary<string, StoreToken> tokens;

    public StoreList()
    {
        this.items = new Dictionary<string, StoreItem>();
        this.tokens = new Dictionary<string, StoreToken>();
    }

    public void addStoreItem(string name,
        ProductType type,
        string googleId,
        string appleId,
        string price)
    {
        var item = new StoreItem();
        item.name = name;
        item.type = type;
        item.googleProductId = googleId;
        item.appleProductId = appleId;
        item.price = price;

        // Indexer assignment replaces an earlier item of the same name instead of throwing; a null
        // name throws.
        this.items[name] = item;
    }

    public void addStoreItem(string name,
        int token)
    {
        var item = new StoreToken();
        item.name = name;
        item.token = token;

        // Tokens live in a separate dictionary, so one name may exist both as an item and as a
        // token.
        this.tokens[name] = item;
    }

    public StoreItem[] getStoreItems()
    {
        // Returns a fresh array snapshot that later additions do not change.
        return this.items.Values.ToArray();
    }

    public StoreToken[] getStoreTokens()
    {
        return this.tokens.Values.ToArray();
    }

    public bool checkStoreItem(string name)
    {
        return this.items.ContainsKey(name);
    }

    public bool checkStoreToken(string name)
    {
        return this.tokens.ContainsKey(name);
    }
}
