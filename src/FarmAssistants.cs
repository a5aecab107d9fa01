/*
 * Keeps one shared list of named assistants with active flags, created on the first GetInstance
 * call. It loads and saves the list as a single file under the persistent data path, shared by all
 * save slots.
 */
using UnityEngine;
using System.Collections.Generic;

public class FarmAssistants
{
    private static FarmAssistants _instance;

    [System.Serializable]
    public class FarmAssistant
    {
        public string name = string.Empty;
        public bool isActive;
    }

    public List<FarmAssistant> assistances = new List<FarmAssistant>();

    public static FarmAssistants GetInstance()
    {
        if (_instance == null)
        {
            _instance = new FarmAssistants();
        }

        return _instance;
    }

    public int GetAssistantsNumber()
    {
        int number = 0;

        // Counts only entries whose isActive is set; an empty list gives 0.
        foreach(FarmAssistant asissant in assistances)
        {
            if(asissant.isActive)
            {
                number++;
            }
        }

        return number;
    }

    public void Load()
    {
        string fileName = Application.persistentDataPath + "/assistances.mg";

        if (MGFile.Exists(fileName))
        {
            try
            {
                // On a load error the previous list stays and the error is only reported; Save has
                // no catch, so its exceptions reach the caller.
                assistances = MGFile.Load<List<FarmAssistant>>(fileName);
            }
            catch (System.Exception ex)
            {
                ErrorEventsManager.GetInstance().GameException("Load farm assistants general error", ex.Message, ex.StackTrace);
            }
        }
    }

    public void Save()
    {
        string fileName = Application.persistentDataPath + "/assistances.mg";

        MGFile.Save<List<FarmAssistant>>(assistances, fileName);
    }
}
