// Stand-in for the Unity engine: SceneManager loads the scenes registered with EngineHost.RegisterScene.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        internal static string s_pending;

        /// <summary>At the end of the frame: destroys what is not DontDestroyOnLoad and builds the registered scene.</summary>
        public static void LoadScene(string sceneName)
        {
            if (sceneName == null || !s_scenes.ContainsKey(sceneName))
            {
                string text = "Scene '" + sceneName + "' is not available here";
                EngineHost.Emit("scene", text);
                Debug.LogError(text);
                return;
            }
            EngineHost.Emit("scene", "load " + sceneName);
            s_pending = sceneName;
        }

        internal static void LoadPending()
        {
            string name = s_pending;
            s_pending = null;
            foreach (var g in Lifecycle.s_objects.ToArray())
                if (!g.m_destroyed && g.m_transform.m_parent == null && !g.m_assetRoot && !g.m_dontDestroy) Object.DestroyImmediate(g);
            EngineHost.BuildScene(s_scenes[name]);
            EngineHost.Emit("scene", "loaded " + name);
        }
    }
}
