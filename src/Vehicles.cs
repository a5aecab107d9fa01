/*
 * Registry of vehicles keyed by string id, holding save data in one dictionary and live Vehicle
 * components in another. Save writes only the data dictionary to vehicles.mg under the persistent
 * data path. Load reads that file back and spawns, for each saved id not already present as a live
 * object, the Resources prefab "Vehicles/<id>" at the stored position and rotation. The ids
 * therefore double as prefab names. Save and Load errors are reported to ErrorEventsManager, not
 * thrown.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using static FarmEquipment;


    public class Vehicles
    {
        public Dictionary<string , VehicleData> vehiclesData = new Dictionary<string , VehicleData>();
        public Dictionary<string , Vehicle> vehiclesObjects = new Dictionary<string , Vehicle>();
        private static Vehicles _instance = null;
        /// <summary>
        /// Lazily created on first call; every caller then shares the same two dictionaries.
        /// </summary>
        public static Vehicles getInstance()
        {
            if (_instance == null)
            {
                _instance = new Vehicles();
            }
            return _instance;
        }
        public void AddData(string id , VehicleData vehicle)
        {
            // A duplicate id is ignored, so the first data stored for an id is kept.
            if (!vehiclesData.ContainsKey(id))
            {
                vehiclesData.Add(id , vehicle);
            }

        }
        public void AddObject(string id , Vehicle vehicle)
        {
            // As with AddData, the first Vehicle registered under an id wins.
            if (!vehiclesObjects.ContainsKey(id))
            {
                vehiclesObjects.Add(id , vehicle);
            }
        }
        public void Save()
        {
            string savePath = Application.persistentDataPath + "/vehicles.mg";
            try
            {
                MGFile.Save(vehiclesData , savePath);
            }
            catch (IOException exc)
            {
                // I/O failures get their own message; any other exception is reported under the
                // general message.
                ErrorEventsManager.GetInstance().GameException("Save vehicles error" , exc.Message , exc.StackTrace);
            }
            catch (System.Exception exc)
            {
                ErrorEventsManager.GetInstance().GameException("Save vehicles general error" , exc.Message , exc.StackTrace);
            }
            finally
            {
            }
        }


        public void Load()
        {
            string savePath = Application.persistentDataPath + "/vehicles.mg";
            if (MGFile.Exists(savePath))
            {
                try
                {
                    // Loaded entries are only used to spawn vehicles here and are not copied into
                    // vehiclesData.
                    Dictionary<string , VehicleData> data = MGFile.Load<Dictionary<string , VehicleData>>(savePath);
                    foreach (KeyValuePair<string , VehicleData> pair in data)
                    {
                        // Ids that already have a live Vehicle are skipped, so a vehicle already
                        // in the scene is not spawned twice.
                        if (!vehiclesObjects.ContainsKey(pair.Key))
                        {
                            // If no prefab exists at "Vehicles/<id>", Resources.Load returns null
                            // and Instantiate throws. The single try around the loop then skips
                            // the remaining entries.
                            GameObject vehicle = Resources.Load("Vehicles/" + pair.Key , typeof(GameObject)) as GameObject;
                            Object.Instantiate(vehicle , pair.Value.getPosition() , pair.Value.getRotation());
                        }
                    }
                }
                catch (System.Exception exc)
                {
                    ErrorEventsManager.GetInstance().GameException("Load vehicles data general error" , exc.Message , exc.StackTrace);
                }
                finally
                {
                }
            }
            else
            {
                // Without a save file nothing is spawned; only GameController's default save data
                // is fetched.
                SaveData tempSave = GameController.getInstance().GetDefault();
            }

        }
    }
