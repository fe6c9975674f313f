/*
 * Plain purchasable-product record: name, product type, per-store product IDs and a price string.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class StoreItem
{
    public string name;
    public ProductType type;
    public string googleProductId;
    public string appleProductId;
    public string price;
}
