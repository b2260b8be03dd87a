// Stands in for Android Native's AndroidInventory: the products the store listed and what the player owns (nothing is ever paid here).
using System.Collections.Generic;

public class AndroidInventory
{
    public List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();

    public bool IsProductPurchased(string SKU)
    {
        return false;
    }
}
