using UnityEngine;

// PlayerPrefs itself in local mode; the cloud store's key-values in cloud mode (useCloud, or cloud = true).
public static class MGPlayerPrefs
{
    public static bool useCloud;

    public static bool HasKey(string key, bool cloud = false)
    {
        return cloud || useCloud ? CloudStore.HasKey(key) : PlayerPrefs.HasKey(key);
    }

    public static int GetInt(string key, bool cloud = false)
    {
        return cloud || useCloud ? CloudStore.GetInt(key) : PlayerPrefs.GetInt(key);
    }

    public static float GetFloat(string key)
    {
        return useCloud ? CloudStore.GetFloat(key) : PlayerPrefs.GetFloat(key);
    }

    public static void SetInt(string key, int value)
    {
        if (useCloud) CloudStore.SetInt(key, value);
        else PlayerPrefs.SetInt(key, value);
    }

    public static void SetFloat(string key, float value)
    {
        if (useCloud) CloudStore.SetFloat(key, value);
        else PlayerPrefs.SetFloat(key, value);
    }

    public static void DeleteKey(string key)
    {
        if (useCloud) CloudStore.DeleteKey(key);
        else PlayerPrefs.DeleteKey(key);
    }

    // Flushes both stores: values set in cloud mode are sent even after switching back.
    public static void Save()
    {
        PlayerPrefs.Save();
        CloudStore.Synchronize();
    }
}
