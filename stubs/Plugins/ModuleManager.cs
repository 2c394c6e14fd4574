// Plain stand-in for the ads and analytics module of the native SDK: EnterModule only records what was entered
// (no ad is shown here). Created on first use as a DontDestroyOnLoad object (fresh after EngineHost.Reset).
using System.Collections.Generic;
using UnityEngine;

public class ModuleManager : MonoBehaviour
{
    static ModuleManager s_instance;

    public static ModuleManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                var go = new GameObject("ModuleManager");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<ModuleManager>();
            }
            return s_instance;
        }
    }

    public string currentModule;
    /// <summary>Whether the last entry asked for ads.</summary>
    public bool showAds;
    public List<string> modulesEntered = new List<string>();

    public void EnterModule(string moduleId, bool showAds)
    {
        currentModule = moduleId;
        this.showAds = showAds;
        modulesEntered.Add(moduleId);
    }
}
