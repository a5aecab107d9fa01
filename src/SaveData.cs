/*
 * Moves a farm save slot between local storage and cloud storage, sets up or restores a slot when
 * a game starts, and autosaves while playing. The two transfer methods mirror each other. Each
 * turns on the cloud flags of MGFile and MGPlayerPrefs, then copies vehicles, fields, bales,
 * player, coins, day time, upgrade levels and building stock under matching key names, then turns
 * the flags off and saves. Load picks first-run setup or restore from the startGame_ key. InitSave
 * starts a two-minute loop that calls SaveGame; RemoveSave and Clear stop it.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

using System.IO;

using System;


public class SaveData : MonoBehaviour {
    public Player.PlayerData player;
    [SerializeField]
    FarmEquipment.VehicleData[] defaultVehicles;
    [SerializeField]
    DefaultProductData[] resources;
    [SerializeField]
    int startCoins = 10000;

    #region load and save
    [Serializable]
    public class DefaultProductData {
        public FarmProduct product;
        public FarmBuilding building;
        public int amount;
    }

    /// <summary>
    /// Copies local slot fromSlotNum to cloud slot toSlotNum. Each cloud name is the local name
    /// without the persistentDataPath folder and with "_cloud" added to it. Items that do not exist
    /// locally are skipped. The key strings here must match TransferSlotFromCloud character for
    /// character, because that method reads back exactly these names.
    /// </summary>
    public void TransferSlotToCloud(int fromSlotNum, int toSlotNum)
    {
        

        // Both cloud flags are set before any Save or SetInt so those writes go to cloud storage.
        // They are cleared again at the end of the method.
        MGFile.useCloud = true;
        MGPlayerPrefs.useCloud = true;
        
        string filePath = Application.persistentDataPath + "/vehicles_" + fromSlotNum.ToString() + ".mg";
        string cloudPath = "vehicles_" + toSlotNum.ToString() + "_cloud.mg";
        if (MGFile.ExistsOnDisc(filePath))
        {
            List<FarmEquipment.VehicleData> vehicles;
            vehicles = MGFile.LoadFromDisc<List<FarmEquipment.VehicleData>>(filePath);
            MGFile.Save(vehicles, cloudPath);
        }
        // Field indices 0 to 14 are tried. Each index may have a plant file and a separate
        // raw-byte image file, and each is copied only if it exists.
        for (int i = 0; i < 15; i++) {
            filePath = Application.persistentDataPath + "/field_ " + i.ToString() + "_" + fromSlotNum.ToString() + ".mg";
            cloudPath = "field_ " + i.ToString() + "_" + toSlotNum.ToString() + "_cloud.mg";
            if (MGFile.ExistsOnDisc(filePath))
            {
                Field.PlantData[] plants;
                plants = MGFile.LoadFromDisc<Field.PlantData[]>(filePath);
                MGFile.Save(plants, cloudPath);
            }
            filePath = Application.persistentDataPath + "/field_image_" + i.ToString() + "_" + fromSlotNum.ToString() + ".mg";
            cloudPath = "field_image_" + i.ToString() + "_" + toSlotNum.ToString() + "_cloud.mg";
            if (MGFile.ExistsOnDisc(filePath))
            {
                byte[] image;
                // The image is copied as raw bytes and is not deserialized.
                image = MGFile.LoadBytesFromDisc(filePath);
                MGFile.SaveBytes(image, cloudPath);
            }
        }
        filePath = Application.persistentDataPath + "/field_bales" + fromSlotNum.ToString() + ".mg";
        cloudPath = "field_bales" + toSlotNum.ToString() + "_cloud.mg";
        if (MGFile.ExistsOnDisc(filePath))
        {
            List<Bale.BaleData> balesData;
            balesData = MGFile.LoadFromDisc<List<Bale.BaleData>>(filePath);
            MGFile.Save(balesData, cloudPath);
        }

        // Coins are read with Unity's own PlayerPrefs and written through MGPlayerPrefs under the
        // cloud key. For example, slot 2 copied to cloud slot 5 reads <coinKey>_2 and writes
        // <coinKey>_5_cloud.
        int coins = 0;
        if (PlayerPrefs.HasKey(MGPaymentSystem.getInstance().internalCoinKey + "_" + fromSlotNum))
        {
            coins = PlayerPrefs.GetInt(MGPaymentSystem.getInstance().internalCoinKey + "_" + fromSlotNum);
            MGPlayerPrefs.SetInt(MGPaymentSystem.getInstance().internalCoinKey + "_" + toSlotNum.ToString() + "_cloud", coins);
            MGPlayerPrefs.Save();
        }

        filePath = Application.persistentDataPath + "/player" + fromSlotNum.ToString() + ".mg";
        cloudPath = "player" + toSlotNum.ToString() + "_cloud.mg";
        
        if (MGFile.ExistsOnDisc(filePath))
        {
            Player.PlayerData player;
            player = MGFile.LoadFromDisc<Player.PlayerData>(filePath);
            MGFile.Save(player, cloudPath);
        }

        if (PlayerPrefs.HasKey("DayTime_" + fromSlotNum.ToString()))
        {
            float time = PlayerPrefs.GetFloat("DayTime_" + fromSlotNum.ToString());
            MGPlayerPrefs.SetFloat("DayTime_" + toSlotNum.ToString()+"_cloud", time);
        }
        
        // Upgrade states are copied per in-app item. When the local key is missing, any existing
        // cloud key of the same name is deleted, so the cloud copy does not keep an upgrade the
        // local slot lacks.
        foreach (Inapp s in MGPaymentSystem.getInstance().store.inappsInternal)
        {
            if (s is FarmBuildingUpgrade)
            {
                FarmBuildingUpgrade inp = (FarmBuildingUpgrade)s;
                // Levelled building upgrades use one key per level, ending in _<level>. Unlevelled
                // ones use a single key ending in _1.
                if (inp.hasLevels) {
                    for (int i = 0; i < inp.upgradeLevels.Length; i++) {
                        if (PlayerPrefs.HasKey(s.inappKey + "_" + fromSlotNum.ToString() + "_" + inp.upgradeLevels[i].level.ToString()))
                        {
                            int v = PlayerPrefs.GetInt(s.inappKey + "_" + fromSlotNum.ToString() + "_" + inp.upgradeLevels[i].level.ToString());
                            MGPlayerPrefs.SetInt(s.inappKey + "_" + toSlotNum.ToString() + "_" + inp.upgradeLevels[i].level.ToString() + "_cloud", v);
                        } else
                        {
                            if (MGPlayerPrefs.HasKey(s.inappKey + "_" + toSlotNum.ToString() + "_" + inp.upgradeLevels[i].level.ToString() + "_cloud", false))
                            {
                                MGPlayerPrefs.DeleteKey(s.inappKey + "_" + toSlotNum.ToString() + "_" + inp.upgradeLevels[i].level.ToString() + "_cloud");
                            }
                        }
                    }
                } else
                {
                    if (PlayerPrefs.HasKey(s.inappKey + "_" + fromSlotNum.ToString() + "_1"))
                        MGPlayerPrefs.SetInt(s.inappKey + "_" + toSlotNum.ToString() + "_1_cloud", PlayerPrefs.GetInt(s.inappKey + "_" + fromSlotNum.ToString() + "_1"));
                    else
                    {
                        if (MGPlayerPrefs.HasKey(s.inappKey + "_" + toSlotNum.ToString() + "_1_cloud", false))
                        {
                            MGPlayerPrefs.DeleteKey(s.inappKey + "_" + toSlotNum.ToString() + "_1_cloud");
                        }
                    }
                }
            }

            // Product upgrades write their cloud key with "_1cloud" and no underscore before
            // cloud. TransferSlotFromCloud reads the same form.
            if (s is FarmProductUpgrade)
            {
                if (PlayerPrefs.HasKey(s.inappKey + "_" + fromSlotNum.ToString() + "_1"))
                {
                    int v = PlayerPrefs.GetInt(s.inappKey + "_" + fromSlotNum.ToString() + "_1");
                    MGPlayerPrefs.SetInt(s.inappKey + "_" + toSlotNum.ToString() + "_1cloud", v);
                } else
                {
                    if (MGPlayerPrefs.HasKey(s.inappKey + "_" + toSlotNum.ToString() + "_1cloud", false))
                    {
                        MGPlayerPrefs.DeleteKey(s.inappKey + "_" + toSlotNum.ToString() + "_1cloud");
                    }
                }
            }
        }
        // Stock amounts are copied for every product of every building known to the network
        // manager. A missing local key here leaves any old cloud value in place.
        MgNetworkManager net = NetworkManager.singleton.GetComponent<MgNetworkManager>();
        foreach (FarmBuilding b in net.buildings)
        {
            

            for (int i = 0; i < b.buildingProducts.Count; i++)
            {
                if (PlayerPrefs.HasKey("buiding_product_amount_" + fromSlotNum.ToString() + "_" + b.buildingProducts[i].buildingProductName)) {
                    int amount = PlayerPrefs.GetInt("buiding_product_amount_" + fromSlotNum.ToString() + "_" + b.buildingProducts[i].buildingProductName);
                    MGPlayerPrefs.SetInt("buiding_product_amount_" + toSlotNum.ToString() + "_" + b.buildingProducts[i].buildingProductName + "_cloud", amount);
                }
            }

            
        }
        
        // Updates the cloud slot list. If toSlotNum is already listed, its save time is refreshed
        // and the list is saved; otherwise a cloud slot with that number is created. When the
        // number appears more than once, the last match is the one updated.
        bool slotIsPresent = false;
        GameSlots.GameSlot newSlot = null;

        GameSlots slots = new GameSlots();
        List<GameSlots.GameSlot> cloudSlots = slots.GetCloudSlots();
        foreach (GameSlots.GameSlot slt in cloudSlots)
        {
            if (slt.slotNumber == toSlotNum)
            {
                slotIsPresent = true;
                newSlot = slt;
            }
        }
        if (!slotIsPresent)
        {
            slots.CreateCloudSlot(toSlotNum);
        } else
        {
            if (newSlot != null)
            {
                newSlot.saveTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                slots.SaveSlots(true);
            }
        }

        // The flags are reset before the final Save, so later reads and writes in the game go back
        // to local storage.
        MGFile.useCloud = false;
        MGPlayerPrefs.useCloud = false;
        MGPlayerPrefs.Save();
    }

    /// <summary>
    /// Copies cloud slot fromSlotNum into local slot toSlotNum, reading the same names
    /// TransferSlotToCloud writes. A negative toSlotNum means a new local slot is created and its
    /// number is used instead.
    /// </summary>
    public void TransferSlotFromCloud(int fromSlotNum, int toSlotNum)
    {

        if (toSlotNum < 0) {
            GameSlots slots = new GameSlots();
            GameSlots.GameSlot slot = slots.CreateSlot();
            if (slot != null)
            {
                toSlotNum = slot.slotNumber;
                // The new slot gets the startGame_ key that Load tests, and it is added to the
                // menu's current slot list.
                PlayerPrefs.SetInt("startGame_" + slot.slotNumber, 1);
                UIMenu.GetInstance().slots.currentSlots.Add(slot);
            } else
            {
                // If no slot can be created, the method throws before any cloud flag is set.
                throw new System.Exception("Unable to create slot");
            }
        }

        MGFile.useCloud = true;
        MGPlayerPrefs.useCloud = true;

        string filePath = "vehicles_" + fromSlotNum.ToString() + "_cloud.mg";
        string localPath = Application.persistentDataPath + "/vehicles_" + toSlotNum.ToString() + ".mg";

        // Each item is restored only if its cloud name exists. Local files that have no cloud
        // counterpart are left as they are.
        if (MGFile.ExistsInCloud(filePath))
        {
            List<FarmEquipment.VehicleData> vehicles;
            vehicles = MGFile.Load<List<FarmEquipment.VehicleData>>(filePath, false);
            MGFile.SaveToDisc(vehicles, localPath);
        }

        for (int i = 0; i < 15; i++)
        {
            filePath = "field_ " + i.ToString() + "_" + fromSlotNum.ToString() + "_cloud.mg";
            localPath = Application.persistentDataPath + "/field_ " + i.ToString() + "_" + toSlotNum.ToString() + ".mg";
            if (MGFile.ExistsInCloud(filePath))
            {
                Field.PlantData[] plants;
                plants = MGFile.Load<Field.PlantData[]>(filePath, false);
                MGFile.SaveToDisc(plants, localPath);
            }
            filePath = "field_image_" + i.ToString() + "_" + fromSlotNum.ToString() + "_cloud.mg";
            localPath = Application.persistentDataPath + "/field_image_" + i.ToString() + "_" + toSlotNum.ToString() + ".mg";
            if (MGFile.ExistsInCloud(filePath))
            {
                byte[] image = MGFile.LoadBytes(filePath);
                MGFile.SaveBytesToDisc(image, localPath);
            }
        }

        filePath = "field_bales" + fromSlotNum.ToString() + "_cloud.mg";
        localPath = Application.persistentDataPath + "/field_bales" + toSlotNum.ToString() + ".mg";
        if (MGFile.ExistsInCloud(filePath))
        {
            List<Bale.BaleData> balesData;
            balesData = MGFile.Load<List<Bale.BaleData>>(filePath, false);
            MGFile.SaveToDisc(balesData, localPath);
        }

        filePath = "player" + fromSlotNum.ToString() + "_cloud.mg";
        localPath = Application.persistentDataPath + "/player" + toSlotNum.ToString() + ".mg";

        if (MGFile.ExistsInCloud(filePath))
        {
            Player.PlayerData player;
            player = MGFile.Load<Player.PlayerData>(filePath, false);
            MGFile.SaveToDisc(player, localPath);
        }

        // Coins go the other way from TransferSlotToCloud: read through MGPlayerPrefs under the
        // cloud key, written with Unity's PlayerPrefs under the plain slot key.
        int coins = 0;
        if (MGPlayerPrefs.HasKey(MGPaymentSystem.getInstance().internalCoinKey + "_" + fromSlotNum.ToString() + "_cloud", false))
        {
            coins = MGPlayerPrefs.GetInt(MGPaymentSystem.getInstance().internalCoinKey + "_" + fromSlotNum.ToString() + "_cloud", false);
            PlayerPrefs.SetInt(MGPaymentSystem.getInstance().internalCoinKey + "_" + toSlotNum.ToString(), coins);
        }

        if (MGPlayerPrefs.HasKey("DayTime_" + fromSlotNum.ToString() + "_cloud", false))
        {
            float time = MGPlayerPrefs.GetFloat("DayTime_" + fromSlotNum.ToString() + "_cloud");
            PlayerPrefs.SetFloat("DayTime_" + toSlotNum.ToString(), time);
        }
        
        // Upgrade keys are only ever set here. A key that is absent in the cloud does not remove
        // the matching local key.
        foreach (Inapp s in MGPaymentSystem.getInstance().store.inappsInternal)
        {
            if (s is FarmBuildingUpgrade)
            {
                FarmBuildingUpgrade inp = (FarmBuildingUpgrade)s;
                if (inp.hasLevels)
                {
                    for (int i =0;  i < inp.upgradeLevels.Length; i ++) {
                        if (MGPlayerPrefs.HasKey(s.inappKey + "_" + fromSlotNum.ToString() + "_" + inp.upgradeLevels[i].level.ToString() + "_cloud", false))
                        {
                            int v = MGPlayerPrefs.GetInt(s.inappKey + "_" + fromSlotNum.ToString() + "_" + inp.upgradeLevels[i].level.ToString() + "_cloud", false);
                            PlayerPrefs.SetInt(s.inappKey + "_" + toSlotNum.ToString() + "_" + inp.upgradeLevels[i].level.ToString(), v);
                        }
                    }
                } else
                {
                    if (MGPlayerPrefs.HasKey(s.inappKey + "_" + fromSlotNum.ToString() + "_1_cloud", false))
                        PlayerPrefs.SetInt(s.inappKey + "_" + toSlotNum.ToString() + "_1", MGPlayerPrefs.GetInt(s.inappKey + "_" + fromSlotNum.ToString() + "_1_cloud", false));
                }
            }

            if (s is FarmProductUpgrade)
            {
                if (MGPlayerPrefs.HasKey(s.inappKey + "_" + fromSlotNum.ToString() + "_1"+"cloud", false))
                {
                    int v = MGPlayerPrefs.GetInt(s.inappKey + "_" + fromSlotNum.ToString() + "_1cloud", false);
                    PlayerPrefs.SetInt(s.inappKey + "_" + toSlotNum.ToString() + "_1", v);
                }
            }
        }

        // Building stock is restored by the same product names used on upload. Products missing
        // from the cloud keep their local amount.
        MgNetworkManager net = NetworkManager.singleton.GetComponent<MgNetworkManager>();
        foreach (FarmBuilding b in net.buildings)
        {


            for (int i = 0; i < b.buildingProducts.Count; i++)
            {
                if (MGPlayerPrefs.HasKey("buiding_product_amount_" + fromSlotNum.ToString() + "_" + b.buildingProducts[i].buildingProductName + "_cloud", false))
                {
                    int amount = MGPlayerPrefs.GetInt("buiding_product_amount_" + fromSlotNum.ToString() + "_" + b.buildingProducts[i].buildingProductName + "_cloud", false);
                    PlayerPrefs.SetInt("buiding_product_amount_" + toSlotNum.ToString() + "_" + b.buildingProducts[i].buildingProductName, amount);
                }
            }
        }

        // Flags are turned off before the final MGPlayerPrefs.Save, as in the upload.
        MGFile.useCloud = false;
        MGPlayerPrefs.useCloud = false;
        MGPlayerPrefs.Save();
    }


    /// <summary>
    /// Sets up the current slot. Every key is built from GameController's current slot number. A
    /// slot without the startGame_ key is treated as a new game: the key is written and saved
    /// first, then coins, stock and vehicles are created. Any other slot restores its cash,
    /// assistants and vehicles. Fields, day cycle, pool and player are loaded in both cases.
    /// </summary>
    public void Load(int slotNum) {        
        
        if (!MGPlayerPrefs.HasKey("startGame_" + GameController.getInstance().currentSlot, false)) {
            MGPlayerPrefs.SetInt("startGame_" + GameController.getInstance().currentSlot, 1);
            MGPlayerPrefs.Save();
            MGPaymentSystem.getInstance().addCoins(startCoins);

            //create start products//
            foreach (DefaultProductData resource in resources)
            {
                BuildingProduct product = resource.building.GetProduct(resource.product);
                product.amount = resource.amount;
            }
            //create start vehicles
            foreach (FarmEquipment.VehicleData veh in defaultVehicles) {
                VehiclesManager.GetInstance().CreateVehicle(veh);
                              
            }
            // Save errors for the starting vehicles are reported and not rethrown, so Load goes on
            // to fields and player.
            try
            {
                VehiclesManager.GetInstance().Save(GameController.getInstance().currentSlot);
            }
            catch (IOException ex)
            {
                ErrorEventsManager.GetInstance().GameException("Vehicle manager IO save error", ex.Message + " in SaveData", ex.StackTrace);
            }
            catch (Exception ex)
            {
                ErrorEventsManager.GetInstance().GameException("Vehicle manager general save error", ex.Message + " in SaveData", ex.StackTrace);
            }
            

        }
        else
            {
            MGPaymentSystem.getInstance().InitCashValue();
            FarmAssistants.GetInstance().Load();
            VehiclesManager.GetInstance().Load(GameController.getInstance().currentSlot);
        }

        int fieldsAmount = Fields.GetInstance().fields.Length;
        // First pass: hide each field's plants and load its data. Textures are loaded in a second
        // pass, only after every field's data has been loaded.
        for (int i = 0; i < fieldsAmount; i++) {
            Field field = Fields.GetInstance().fields[i];
            Plants.GetInstance().Hide(field);
            Fields.GetInstance().Load(field);
        }        
        for (int i =0; i < fieldsAmount; i++)
        {
            Fields.GetInstance().fields[i].LoadTexure();
        }

        DayCycle.GetInstance().Load();

        // The pool manager may be absent, and is notified only when an instance exists.
        if (PoolManager.GetInstance() != null) {
            PoolManager.GetInstance().LoadedScene();
        }

        // The player is loaded last, after vehicles, fields and day cycle.
        Player.GetInstance().Load(GameController.getInstance().currentSlot);
    }
    /// <summary>
    /// Restarts the autosave loop by its name. Stopping first means repeated calls leave only one
    /// loop running instead of stacking saves.
    /// </summary>
    public void InitSave() {
        StopCoroutine("Save");
        StartCoroutine("Save");
        Fields.GetInstance().Init();

        if (GameController.getInstance().delayedBuy != null) {
            GameController.getInstance().delayedBuy.Init();
        }
    }
    /// <summary>
    /// Stops autosaving and clears any pending delayed purchase. Nothing is saved here.
    /// </summary>
    public void RemoveSave() {
        StopCoroutine("Save");

        if (GameController.getInstance().delayedBuy != null) {
            GameController.getInstance().delayedBuy.Clear();
        }
    }
    /// <summary>
    /// Runs until stopped by name. Each pass first waits 120 seconds, so the first save comes two
    /// minutes after start. Nothing is saved while the game is inactive.
    /// </summary>
    IEnumerator Save() {
        while (true) {

            yield return new WaitForSeconds(120);
            
            if (GameController.getInstance().isGameActive)
            {
                EventsManager.GetInstance().SaveGameStarted();
                
                // Every exception is caught and reported, so SaveGameFinished always follows
                // SaveGameStarted and the loop keeps running.
                try
                {
                    SaveGame();
                }
                catch(IOException ex)
                {
                    ErrorEventsManager.GetInstance().GameException("IO SaveData error", ex.Message, ex.StackTrace);
                }
                catch (Exception ex)
                {
                    ErrorEventsManager.GetInstance().GameException("General SaveData error", ex.Message, ex.StackTrace);
                }

                EventsManager.GetInstance().SaveGameFinished();
            }
        }
    }
    /// <summary>
    /// Writes the current slot. The slot's coin count is updated before the slot list is saved, so
    /// the list holds the latest balance. MGFile.Apply(false) runs once, after all the writes
    /// above.
    /// </summary>
    public void SaveGame() {
        VehiclesManager.GetInstance().Save(GameController.getInstance().currentSlot);
        Player.GetInstance().Save(GameController.getInstance().currentSlot);

        GameController.getInstance().currentSlotObject.coins = MGPaymentSystem.getInstance().getCoins();

        GameController.getInstance().gameSlots.SaveSlots(false);
        
        int farmValue = GameController.getInstance().GetFarmValue();

        SocialManager.GetInstance().ReportScore(farmValue);

        // Clears the needUpdate flag on all equipment after the vehicles have been saved.
        foreach (FarmEquipment veh in VehiclesManager.GetInstance().allEquipment)
        {
            if (veh.needUpdate)
            {
                veh.needUpdate = false;
            }
        }

        DayCycle.GetInstance().Save();

        MGFile.Apply(false);

        
    }
    /// <summary>
    /// Stops the autosave loop and resets the day cycle when one exists. Nothing is saved here.
    /// </summary>
    public void Clear() {
        StopCoroutine("Save");
        if (DayCycle.GetInstance() != null) {
            DayCycle.GetInstance().Clear();
        }
    }

    #endregion
}
