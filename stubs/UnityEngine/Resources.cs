// Stand-in for the Unity engine: Resources.Load answers what EngineHost.RegisterResource registered.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        /// <summary>The asset registered under path (a GameObject asset also answers for its components), else null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            s_assets.TryGetValue(path, out var o);
            T r = null;
            if (o != null)
            {
                r = o as T;
                var go = o as GameObject ?? (o as Component)?.gameObject;
                if (r == null && go != null) r = typeof(T) == typeof(GameObject) ? go as T : go.GetComponent(typeof(T)) as T;
            }
            EngineHost.Emit("resource", r != null ? path : path + " (missing)");
            return r;
        }
    }
}
