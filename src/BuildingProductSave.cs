/*
 * Serializable snapshot of a building product's amount, filled by BuildingProduct.getSaveData.
 */
using System;

[Serializable]
public class BuildingProductSave
{
    public int amount;
}
