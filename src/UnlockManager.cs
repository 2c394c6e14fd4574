/*
 * Keeps unlock and rating flags as PlayerPrefs ints, where only the value 1 counts as set, behind
 * one lazily made instance that lives across scene loads. Content and scene ids each get a key
 * made of a fixed prefix plus the id, and the full-version flag turns every such check true.
 */
using UnityEngine;

/// <summary>
/// Unlock and rating flags kept in PlayerPrefs. A content or scene id counts as unlocked once it
/// was saved, or once the full version is bought.
/// </summary>
public class UnlockManager : MonoBehaviour
{
    const string FULL_VERSION = "unlock_full_version";
    const string RATE_USED = "unlock_rate_used";
    static UnlockManager s_instance;

    public static UnlockManager instance
    {
        get
        {
            if (s_instance == null)
            {
                var go = new GameObject("UnlockManager");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<UnlockManager>();
            }
            return s_instance;
        }
    }

    public bool IsFullVersion()
    {
        return PlayerPrefs.GetInt(FULL_VERSION, 0) == 1;
    }

    public void SaveFullVersion()
    {
        Save(FULL_VERSION);
    }

    public bool GetFoodContentUnlockStatus(string id)
    {
        // For id "a" the key is "unlock_content_a"; when the full version is set, that key is
        // never read.
        return IsFullVersion() || PlayerPrefs.GetInt("unlock_content_" + id, 0) == 1;
    }

    public void SaveFoodContentUnlock(string id)
    {
        Save("unlock_content_" + id);
    }

    public bool GetMapSceneUnlocked(string id)
    {
        return IsFullVersion() || PlayerPrefs.GetInt("unlock_scene_" + id, 0) == 1;
    }

    public void SaveMapSceneUnlocked(string id)
    {
        Save("unlock_scene_" + id);
    }

    public bool GetRateused()
    {
        return PlayerPrefs.GetInt(RATE_USED, 0) == 1;
    }

    public void SaveRateused()
    {
        Save(RATE_USED);
    }

    void Save(string key)
    {
        // Flags are only ever set to 1; no method here clears one.
        PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.Save();
    }
}
