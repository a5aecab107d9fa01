/*
 * Keeps coin payouts for postponed sales, saved per save slot with BinaryFormatter, and pays each
 * one once its due time passes. Add stamps an entry with a due time in Unix seconds and saves.
 * Load restores the list, and the first Load or Save starts the Check coroutine, guarded by
 * isCheckStarted. Check credits due entries as coins through the payment system, removes them and
 * saves the rest.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class DelayedSell : MonoBehaviour
{
    /// <summary>
    /// Makes sure Load and Save start the Check loop only once.
    /// </summary>
    private bool isCheckStarted;

    public List<DelayedProduct> products = new List<DelayedProduct>();

    [Serializable]
    public class DelayedProduct
    {
        public int amount;
        public float price;
        /// <summary>
        /// Due time in seconds since the Unix epoch (UTC).
        /// </summary>
        public double time;
    }

    /// <summary>
    /// Accepts only the list, entry and array types by full name, ignoring the assembly name;
    /// anything else throws SerializationException, which is caught and reported in Load.
    /// </summary>
    private sealed class DelayedSellBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type[] allowedTypes = { typeof(List<DelayedProduct>), typeof(DelayedProduct), typeof(DelayedProduct[]) };

            foreach (Type allowed in allowedTypes)
            {
                if (allowed.FullName == typeName)
                {
                    return allowed;
                }
            }

            throw new SerializationException("Unexpected type in delayed sell data: " + typeName);
        }
    }

    public void Load()
    {
        // Per-slot file, e.g. delayed_3.mg for slot 3; with no file the list is reset to empty.
        if (File.Exists(Application.persistentDataPath + "/delayed_" + GameController.getInstance().currentSlot + ".mg"))
        {
            FileStream file = null;

            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new DelayedSellBinder();

                file = File.Open(Application.persistentDataPath + "/delayed_" + GameController.getInstance().currentSlot + ".mg", FileMode.Open);
                // On failure products keeps its earlier contents.
                products = (List<DelayedProduct>)bf.Deserialize(file);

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
            products = new List<DelayedProduct>();
        }
    }

    public IEnumerator Check()
    {
        while (true)
        {
            // Waits 5 s before and 60 s after each pass, so after the first pass at 5 s the passes
            // run 65 s apart.
            yield return new WaitForSeconds(5);
            DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            double timestamp = (System.DateTime.UtcNow - epochStart).TotalSeconds;
            List<DelayedProduct> tmpProducts = new List<DelayedProduct>();

            foreach (DelayedProduct dProduct in products)
            {
                if (dProduct.time <= timestamp)
                {
                    // The payout is price rounded up to whole coins, e.g. 12.2 pays 13 and 12.0
                    // pays 12.
                    MGPaymentSystem.getInstance().addCoins(Mathf.CeilToInt(dProduct.price));
                    tmpProducts.Add(dProduct);
                }
            }

            // Entries are removed after enumeration, since changing products inside the foreach
            // would throw; the file is saved only when a payout happened.
            if (tmpProducts.Count > 0)
            {
                foreach (DelayedProduct dProduct in tmpProducts)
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

            file = File.Create(Application.persistentDataPath + "/delayed_" + GameController.getInstance().currentSlot + ".mg");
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

    public void Add(FarmProduct product, int amount, float price, float time)
    {
        DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        double timestamp = (System.DateTime.UtcNow - epochStart).TotalSeconds;

        // time is minutes converted to seconds: time 10 makes the entry due 600 s from now.
        timestamp += time * 60d;

        DelayedProduct data = new DelayedProduct();

        data.amount = amount;
        data.price = price;
        data.time = timestamp;

        products.Add(data);

        Save();
    }
}
