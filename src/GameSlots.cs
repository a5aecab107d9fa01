/*
 * Keeps a list of local save slots and a separate list of cloud slots. The constructor loads both
 * through MGFile, and each change writes them back. A counter in MGPlayerPrefs hands out
 * increasing slot numbers, while the keys gameslots_num_1 and gameslots_num_2 mark which visible
 * positions are taken. Creating or removing a slot changes the in-memory list first, then saves,
 * and undoes the list change if saving throws. Load failures go to ErrorEventsManager and leave
 * that list empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class GameSlots
{
    public List<GameSlot> currentSlots = new List<GameSlot>();
    public List<GameSlot> currentCloudSlots = new List<GameSlot>();
    public GameSlots()
    {
        // Local slots live in the persistent data folder, and a missing file leaves the list
        // empty.
        String path = Application.persistentDataPath + "/" + "gameslots.mg";

        if (MGFile.Exists(path))
        {
            try
            {
                currentSlots = MGFile.Load<List<GameSlot>>(path);
            }
            catch (Exception e)
            {
                ErrorEventsManager.GetInstance().GameException(
                    "Load slots general error",
                    e.Message,
                    e.StackTrace
                    );
				
            }
        }

        String cloudPath = "gameslots_icloud.mg";
        // Every cloud-slot MGFile call passes true as its extra argument, paired with this bare
        // file name instead of a full path.
        if (MGFile.Exists(cloudPath, true))
        {
            try
            {
                currentCloudSlots = MGFile.Load<List<GameSlot>>(cloudPath, true);
            }
            catch (Exception e)
            {
                ErrorEventsManager.GetInstance().GameException(
                    "Load slots general error",
                    e.Message,
                    e.StackTrace
                    );
            }
        }
    }

    /// <summary>
    /// Serializable so the list can go through MGFile. slotNumber is the counter-based id compared
    /// with GameController's currentSlot, and visibleSlotNumber is a display position from 1 to 3.
    /// </summary>
    [Serializable]
    public class GameSlot
    {
        public int slotNumber;
        public int visibleSlotNumber;
        public float modifyTime;
        public float playTime;
        public int coins = 0;
        public String createTime = String.Empty;
        public String saveTime = String.Empty;
    }

    public List<GameSlot> GetSlots()
    {
        return currentSlots;
    }

    public List<GameSlot> GetCloudSlots()
    {
        return currentCloudSlots;
    }

    /// <summary>
    /// Returns the last issued slot number. On first use it creates the key at 0, so the first slot
    /// gets number 1.
    /// </summary>
    public int GetSlotsCounter()
    {
        if (MGPlayerPrefs.HasKey("gameslots_counter"))
        {
            return MGPlayerPrefs.GetInt("gameslots_counter");
        }
        else
        {
            MGPlayerPrefs.SetInt("gameslots_counter", 0);
            return 0;
        }
    }

    public GameSlot CreateSlot()
    {
        DateTime time = DateTime.Now;

        GameSlot slot = new GameSlot();
        slot.createTime = time.ToString("yyyy-MM-dd HH:mm");
        slot.saveTime = slot.createTime;
        // With the counter at 4 this slot gets number 5, and the counter is written as 5 before
        // the slot file is saved.
        slot.slotNumber = GetSlotsCounter() + 1;
        slot.coins = 10000;

        // Picks the lowest free visible position. When both marker keys exist the slot takes 3,
        // since no key tracks position 3.
        if (!MGPlayerPrefs.HasKey("gameslots_num_1"))
            slot.visibleSlotNumber = 1;
        else if (!MGPlayerPrefs.HasKey("gameslots_num_2"))
            slot.visibleSlotNumber = 2;
        else
            slot.visibleSlotNumber = 3;


        MGPlayerPrefs.SetInt("gameslots_counter", slot.slotNumber);
        MGPlayerPrefs.Save();
        currentSlots.Add(slot);

        try
        {
            SaveSlots();
            // The position marker is written only after SaveSlots returns, so a save that throws
            // leaves the position free.
            if (!MGPlayerPrefs.HasKey("gameslots_num_1"))
                MGPlayerPrefs.SetInt("gameslots_num_1", 1);
            else if (!MGPlayerPrefs.HasKey("gameslots_num_2"))
                MGPlayerPrefs.SetInt("gameslots_num_2", 1);
            return slot;
        }
        catch (System.IO.IOException e)
        {
            ErrorEventsManager.GetInstance().GameException(
                "Create slot IO error",
                e.Message,
                e.StackTrace
                );
			

            // Undoes the in-memory add so the list matches the file, and null tells the caller
            // that creation failed.
            currentSlots.Remove(slot);
            return null;
        }
        catch (Exception e)
        {
            ErrorEventsManager.GetInstance().GameException(
                "Create slot general error",
                e.Message,
                e.StackTrace
                );
			

            currentSlots.Remove(slot);
            return null;
        }
    }

    /// <summary>
    /// Cloud slots take the caller's number instead of the counter and set no visible position or
    /// coins, so coins keep the default 0.
    /// </summary>
    public GameSlot CreateCloudSlot(int slotNum)
    {
        DateTime time = DateTime.Now;

        GameSlot slot = new GameSlot();
        slot.createTime = time.ToString("yyyy-MM-dd HH:mm");
        slot.saveTime = slot.createTime;
        slot.slotNumber = slotNum;

        currentCloudSlots.Add(slot);

        try
        {
            SaveSlots(true);
            return slot;
        }
        catch (System.IO.IOException e)
        {
            ErrorEventsManager.GetInstance().GameException(
                "Create cloud slot IO error",
                e.Message,
                e.StackTrace
                );
			

            currentCloudSlots.Remove(slot);
            return null;
        }
        catch (Exception e)
        {
            ErrorEventsManager.GetInstance().GameException(
                "Create cloud slot general error",
                e.Message,
                e.StackTrace
                );
			

            currentCloudSlots.Remove(slot);
            return null;
        }
    }

    /// <summary>
    /// Before a local save, stamps the current time on the slot whose number equals
    /// GameController's currentSlot; cloud saves write currentCloudSlots unchanged. MGFile.Apply
    /// then gets the same cloud flag after the write.
    /// </summary>
    public void SaveSlots(bool cloudSave = false)
    {
        if (cloudSave == false)
        {
            for (int i = 0; i < currentSlots.Count; i++)
            {
                if (currentSlots[i].slotNumber == GameController.getInstance().currentSlot)
                {
                    currentSlots[i].saveTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                }
            }
        }

        String path = String.Empty;

        if (cloudSave == true)
        {
            path = "gameslots_icloud.mg";
            MGFile.Save<List<GameSlot>>(currentCloudSlots, path, true);
        }
        else
        {
            path = Application.persistentDataPath + "/" + "gameslots.mg";
            MGFile.Save<List<GameSlot>>(currentSlots, path);
        }

        MGFile.Apply(cloudSave);
    }

    /// <summary>
    /// Removes the slot, saves, and then frees its visible-position key. If saving throws, the slot
    /// is appended back at the end of the list rather than at its old index, and the exception is
    /// rethrown to the caller.
    /// </summary>
    public void RemoveSlot(GameSlot slot)
    {
        currentSlots.Remove(slot);

        try
        {
            SaveSlots();
            // A slot with visibleSlotNumber 2 deletes gameslots_num_2, so CreateSlot can hand out
            // position 2 again.
            MGPlayerPrefs.DeleteKey("gameslots_num_" + slot.visibleSlotNumber);
        }
        catch (System.IO.IOException e)
        {
            ErrorEventsManager.GetInstance().GameException(
                "Remove slot IO error",
                e.Message,
                e.StackTrace
                );
			

            currentSlots.Add(slot);
            throw e;
        }
        catch (Exception e)
        {
            ErrorEventsManager.GetInstance().GameException(
                "Remove slot general error",
                e.Message,
                e.StackTrace
                );
			

            currentSlots.Add(slot);
            throw e;
        }
    }
}
