// Plain stand-in for the ads and analytics module of the native SDK: EnterModule only records the module (no ads).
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

    public void EnterModule(string moduleId, bool showAds)
    {
        currentModule = moduleId;
    }
}
