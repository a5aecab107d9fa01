using UnityEngine;

// The coin wallet of the slot being played, and coin purchases of store items. Coins are not sold for money here.
public class MGPaymentSystem : MonoBehaviour
{
    public delegate void CoinChange();
    public static event CoinChange OnCoinChange;

    // The catalogue of coin-priced items (also GameController.store).
    [System.Serializable]
    public class MGStore
    {
        public Inapp[] inappsInternal;
    }

    static MGPaymentSystem _instance;

    public string internalCoinKey = "coins";
    public MGStore store;
    public int slotNum;

    public static MGPaymentSystem getInstance()
    {
        if (_instance == null)
        {
            GameObject go = GameObject.Find("MGPaymentSystem");
            if (go != null)
            {
                _instance = go.GetComponent<MGPaymentSystem>();
            }
        }
        return _instance;
    }

    string CoinKey
    {
        get { return internalCoinKey + "_" + slotNum; }
    }

    public int getCoins()
    {
        return PlayerPrefs.GetInt(CoinKey, 0);
    }

    public void addCoins(int coins)
    {
        PlayerPrefs.SetInt(CoinKey, getCoins() + coins);
        CoinsChanged();
    }

    // The balance is read from PlayerPrefs each time: a loaded slot only needs its listeners told.
    public void InitCashValue()
    {
        CoinsChanged();
    }

    void CoinsChanged()
    {
        if (OnCoinChange != null)
        {
            OnCoinChange();
        }
    }

    // Where the coin shop would open: coins can't be bought, so the purchase stays unpaid.
    public void SendCoinFailed()
    {
        Debug.Log("Not enough coins: " + getCoins());
    }

    public void buyItem(Inapp item, int quantity, GameObject caller, int vehId = -1, float multiplier = 1f)
    {
        buyItem(item, quantity, item.coinPrice, caller, vehId, multiplier);
    }

    // A negative quantity sells: its cost is a credit.
    public void buyItem(Inapp item, int quantity, int price, GameObject caller, int vehId, float multiplier)
    {
        int cost = (int)(quantity * price * multiplier);
        if (cost <= getCoins())
        {
            addCoins(-cost);
            item.PurchaseSuccessful(quantity, vehId);
            if (caller != null)
            {
                caller.SendMessage("purchaseSuccessful", SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            item.PurchaseFailed(quantity, vehId);
            if (caller != null)
            {
                caller.SendMessage("purchaseFailed", SendMessageOptions.DontRequireReceiver);
            }
            SendCoinFailed();
        }
    }
}
