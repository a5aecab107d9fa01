/*
 * A purchasable building upgrade asset. It counts as active when the server preference key
 * inappKey + "_currentSlot_1" exists, and AddLevel sets that key through a server command.
 * GetUpgrade loads a FarmBuildingUpgrade asset by name from the BuildingUpgrades resources folder
 * and returns null if none is found.
 */
using UnityEngine;

public class FarmProductUpgrade : Inapp
{
    public FarmBuildingUpgradeTypes upgradeType;

    public string upgradeName;

    public string upgradeDescrpition;

    public float value;

    public string icon;

    public static FarmBuildingUpgrade GetUpgrade(string upgradeName)
    {
        FarmBuildingUpgrade up = (FarmBuildingUpgrade)Resources.Load("BuildingUpgrades/" + upgradeName, typeof(FarmBuildingUpgrade));

        if (up != null)
        {
            return up;
        }

        return null;
    }

    public bool IsActive()
    {
        bool has = false;
        // The checked key always carries the suffix "_currentSlot_1", whatever slot is current.
        MgNetworkPlayer.GetServerPlayerInstance().PrefHasKey(inappKey + "_currentSlot_1",out has);
        if (has)
        {
            return true;
        }


        return false;
    }

    public int GetPrice()
    {
        return coinPrice;
    }

    public float GetValue()
    {
        return value;
    }

    public void AddLevel() {
        // Writes the key through a server command, not into the local store.
        MgNetworkPlayer.GetInstance().CmdSetServerPrefInt( inappKey+"_currentSlot_1" ,1);
    }

    public override void Buy()
    {
        base.Buy();
    }


    /// <summary>
    /// Purchase callbacks do nothing for this type.
    /// </summary>
    public override void PurchaseSuccessful(int i, int j)
    {
    }

    public override void PurchaseFailed(int i, int j)
    {

    }

    public enum FarmBuildingUpgradeTypes
    {
       PRODUCTION,
       CAPACITY,
       ANIMAL,
       AI
    }
}
