/*
 * Holds purchases whose delivery is postponed, saves them per save slot with BinaryFormatter, and
 * delivers each one once its due time passes. Add stamps an entry with a due time in Unix seconds
 * and calls Save. Load restores the list, and the first Load or Save starts the Check coroutine,
 * guarded by isCheckStarted. Check periodically credits each due entry's amount to the matching
 * building stock, drops those entries and saves the shorter list. Init restarts the loop by
 * coroutine name and Clear stops it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class DelayedBuy : MonoBehaviour
{
    /// <summary>
    /// Set the first time Load or Save starts Check, so later saves do not start a second loop;
    /// Init and Clear do not change it, so after Clear only Init restarts checking.
    /// </summary>
    private bool isCheckStarted;

    /// <summary>
    /// Pending deliveries; this whole list is what Save writes and what Load replaces.
    /// </summary>
    public List<DelayedBuyProduct> products = new List<DelayedBuyProduct>();

    [Serializable]
    public class DelayedBuyProduct
    {
        public string productName;
        public string buildingName;
        public int amount;
        public float price;
        /// <summary>
        /// Due time in seconds since the Unix epoch (UTC), compared against the current clock in
        /// Check.
        /// </summary>
        public double time;

        /// <summary>
        /// Not written to the save file, so these are null on every entry restored by Load; Check
        /// finds the building and product by name instead.
        /// </summary>
        [NonSerialized] public FarmProduct farmProduct;
        [NonSerialized] public FarmBuilding farmBuilding;
    }

    /// <summary>
    /// Limits deserialization to the list, entry and array types, matched by full type name only
    /// with the assembly name ignored; any other type throws SerializationException, which Load's
    /// catch reports.
    /// </summary>
    private sealed class DelayedBuyBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type[] allowedTypes = { typeof(List<DelayedBuyProduct>), typeof(DelayedBuyProduct), typeof(DelayedBuyProduct[]) };

            foreach (Type allowed in allowedTypes)
            {
                if (allowed.FullName == typeName)
                {
                    return allowed;
                }
            }

            throw new SerializationException("Unexpected type in delayed buy data: " + typeName);
        }
    }

    public void Init()
    {
        // Stopping by name first ends any running Check loop, so repeated Init calls restart the
        // loop instead of stacking copies.
        StopCoroutine("Check");
        StartCoroutine("Check");
    }

    public void Clear()
    {
        StopCoroutine("Check");
    }

    public void Load()
    {
        // One file per save slot, e.g. slot 2 reads delayedBuy_2.mg under the persistent data
        // path.
        if (File.Exists(Application.persistentDataPath + "/delayedBuy_" + GameController.getInstance().currentSlot + ".mg"))
        {
            FileStream file = null;

            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new DelayedBuyBinder();

                file = File.Open(Application.persistentDataPath + "/delayedBuy_" + GameController.getInstance().currentSlot + ".mg", FileMode.Open);
                // If this throws, products keeps its previous contents and the error is only
                // reported.
                products = (List<DelayedBuyProduct>)bf.Deserialize(file);

                if (!isCheckStarted)
                {
                    isCheckStarted = true;

                    StartCoroutine("Check");
                }

                file.Close();
            }
            catch (System.Exception ex)
            {
                ErrorEventsManager.GetInstance().GameException("Load delayed sell general error", ex.Message, ex.StackTrace);
            }
            finally
            {
                if (file != null)
                {
                    file.Close();
                }
            }
        }
        else
        {
            // No saved file for this slot means nothing is pending.
            products = new List<DelayedBuyProduct>();
        }
    }

    public IEnumerator Check()
    {
        while (true)
        {
            // Each pass waits 5 s before checking and 60 s after, so the first check runs 5 s
            // after start and later checks come every 65 s.
            yield return new WaitForSeconds(5);
            DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            double timestamp = (System.DateTime.UtcNow - epochStart).TotalSeconds;
            List<DelayedBuyProduct> tmpProducts = new List<DelayedBuyProduct>();

            foreach (DelayedBuyProduct dProduct in products)
            {
                // An entry is due once its stored epoch time is at or before now.
                if (dProduct.time <= timestamp)
                {
                    // Building and product are resolved by name; the entry is still removed below
                    // when either name matches nothing or the building has no stock entry for the
                    // product, so that delivery is dropped.
                    for (int i = 0; i < GameController.getInstance().buildingsList.buildings.Length; i++)
                    {
                        if (GameController.getInstance().buildingsList.buildings[i].name == dProduct.buildingName)
                        {
                            for (int j = 0; j < GameController.getInstance().store.inappsInternal.Length; j++)
                            {
                                if (GameController.getInstance().store.inappsInternal[j].name == dProduct.productName)
                                {
                                    // The matching store entry must be a FarmProduct, or the cast
                                    // throws.
                                    BuildingProduct prod = GameController.getInstance().buildingsList.buildings[i].GetProduct((FarmProduct)GameController.getInstance().store.inappsInternal[j]);

                                    if (prod != null)
                                    {
                                        prod.amount += dProduct.amount;
                                    }

                                    break;
                                }
                            }

                            break;
                        }
                    }

                    tmpProducts.Add(dProduct);
                }
            }

            // Removal happens after the loop because removing from products while enumerating it
            // would throw; the file is rewritten only when something was delivered.
            if (tmpProducts.Count > 0)
            {
                foreach (DelayedBuyProduct dProduct in tmpProducts)
                {
                    products.Remove(dProduct);
                }

                Save();
            }

            yield return new WaitForSeconds(60);
        }
    }

   public void Save()
    {
        FileStream file = null;
        try
        {
            BinaryFormatter bf = new BinaryFormatter();

            // File.Create truncates an existing slot file, so the full current list replaces what
            // was there.
            file = File.Create(Application.persistentDataPath + "/delayedBuy_" + GameController.getInstance().currentSlot + ".mg");
            bf.Serialize(file, products);
            file.Close();

            if (!isCheckStarted)
            {
                isCheckStarted = true;

                StartCoroutine("Check");
            }
        }
        catch (IOException ex)
        {
            ErrorEventsManager.GetInstance().GameException("Save delayed sell error", ex.Message, ex.StackTrace);
        }
        catch (Exception ex)
        {
            ErrorEventsManager.GetInstance().GameException("Save delayed sell general error", ex.Message, ex.StackTrace);
        }
        finally
        {
            if (file != null)
            {
                file.Close();
            }
        }
    }

    public void Add(FarmBuilding building, FarmProduct product, int amount, float price, float time)
    {
        DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        double timestamp = (System.DateTime.UtcNow - epochStart).TotalSeconds;

        // time is in minutes: time 2.5 puts the due time 150 s after now.
        timestamp += time * 60d;

        DelayedBuyProduct data = new DelayedBuyProduct();

        data.buildingName = building.name;
        data.productName = product.name;
        data.amount = amount;
        data.price = price;
        data.time = timestamp;

        products.Add(data);

        Save();
    }
}
