/*
 * Carries an amount of a FarmProduct as a value type identified by its resource path, so it can
 * travel over the network and be saved. SyncListCargoProduct writes and reads only the amount,
 * path and isNull. The farmProduct property turns the path back into the asset through
 * Resources.Load on first use. Loaded assets are cached in a static dictionary that all instances
 * share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class CargoProductSave
{
    public int amount;
    public string path = string.Empty;
}

public class SyncListCargoProduct : SyncListStruct<CargoProduct>
{
    public override void SerializeItem(NetworkWriter writer, CargoProduct item)
    {
        // Field order must match DeserializeItem: amount, path, then isNull.
        writer.WritePackedUInt32((uint)item.amount);
        writer.Write(item.farmProductPath);
        writer.Write(item.isNull);
    }


    public override CargoProduct DeserializeItem(NetworkReader reader)
    {
        // The asset reference itself is not sent; the receiver loads it lazily from
        // farmProductPath.
        CargoProduct item = new CargoProduct();
        item.amount = (int)reader.ReadPackedUInt32();
        item.farmProductPath = reader.ReadString();
        item.isNull = reader.ReadBoolean();

        return item;
    }

}
[Serializable]
public struct CargoProduct
{

    public static Dictionary<string, FarmProduct> resourcesHelper;

    public int amount;
    public string farmProductPath;

    /// <summary>
    /// CargoProduct is a struct, so this cached reference lives only in the copy whose property was
    /// read.
    /// </summary>
    FarmProduct _farmProduct;
    public bool isNull;

    public FarmProduct farmProduct
    {
        get
        {
            if (_farmProduct == null)
            {
                // The first lookup ever creates the shared dictionary; later paths load once and
                // are then served from it.
                if (resourcesHelper == null)
                {
                    resourcesHelper = new Dictionary<string, FarmProduct>();
                    _farmProduct = Resources.Load<FarmProduct>(farmProductPath);
                    // The result is stored even when Load returns null, so a bad path keeps
                    // returning null from the cache.
                    resourcesHelper.Add(farmProductPath, _farmProduct);
                }
                else
                if (!resourcesHelper.ContainsKey(farmProductPath))
                {
                    _farmProduct = Resources.Load<FarmProduct>(farmProductPath);
                    resourcesHelper.Add(farmProductPath, _farmProduct);
                }
                else
                {
                    _farmProduct = resourcesHelper[farmProductPath];
                }
            }
            return _farmProduct;
        }
        set
        {
            _farmProduct = value;
            if (_farmProduct != null)
            {
                // Keeps the path in step with the asset, so serializing sends the right path; a
                // null asset clears it.
                farmProductPath = _farmProduct.path;
            }
            else
            {
                farmProductPath = string.Empty;
            }

        }
    }

}
