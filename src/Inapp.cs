using UnityEngine;

// A coin-priced item of the store: products, fields, vehicles and upgrades.
public class Inapp : ScriptableObject
{
    public string inappKey;
    public int coinPrice;
    public bool unlocked;

    public virtual void Buy()
    {
        Buy(1, -1, coinPrice, 1f);
    }

    public virtual void Buy(int quantity, int vehId = -1, float multiplier = 1f)
    {
        Buy(quantity, vehId, coinPrice, multiplier);
    }

    // At a given price per item instead of coinPrice.
    public void Buy(int quantity, int vehId, int price, float multiplier)
    {
        MGPaymentSystem.getInstance().buyItem(this, quantity, price, null, vehId, multiplier);
    }

    public virtual void PurchaseSuccessful(int quantity, int vehId)
    {
    }

    public virtual void PurchaseFailed(int quantity, int vehId)
    {
    }
}
