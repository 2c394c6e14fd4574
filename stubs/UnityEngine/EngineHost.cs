// Stand-in for the Unity engine: EngineHost, the frame driver used by host/ and tests/ (not part of Unity).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Drives the stand-in: builds scenes, registers prefabs/resources, runs frames, feeds input.</summary>
    public static class EngineHost
    {
        const float DefaultDelta = 1f / 30f;
        static string s_tempDir;

        public static float deltaTime { get; set; } = DefaultDelta;
        /// <summary>What game code threw inside messages, coroutines, Invoke and SendMessage.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();
        /// <summary>(category, text): "anim", "audio", "prefs", "scene", "instantiate", "resource", "log", "message".</summary>
        public static event Action<string, string> Trace;

        internal static void Emit(string category, string text) => Trace?.Invoke(category, text);

        /// <summary>Back to a blank engine (the scene's scripts first get OnDisable/OnDestroy): no objects, scenes, resources, prefs (not read from disk), time 0, no input.</summary>
        public static void Reset()
        {
            foreach (var g in Lifecycle.s_objects.ToArray())
                if (!g.m_destroyed && !g.IsAsset && g.transform.parent == null) g.DestroyNow();
            foreach (var g in Lifecycle.s_objects)
            {
                g.m_destroyed = true;
                foreach (var c in g.m_components) c.m_destroyed = true;
            }
            Lifecycle.s_objects.Clear(); Lifecycle.s_behaviours.Clear(); Lifecycle.s_heldList.Clear();
            Lifecycle.s_pendingDestroy.Clear(); Lifecycle.s_hold = 0;
            Coroutines.Clear();
            SceneManager.s_scenes.Clear(); SceneManager.s_pending = null;
            Resources.s_assets.Clear();
            Time.s_time = 0; Time.s_frame = 0; deltaTime = DefaultDelta;
            Input.Clear();
            SetScreen(1024, 768); AudioListener.volume = 1f;
            Physics2DSim.Reset();
            if (s_tempDir != null && Directory.Exists(s_tempDir)) Directory.Delete(s_tempDir, true);
            Application.persistentDataPath = s_tempDir = Path.Combine(Path.GetTempPath(), "babycare-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(s_tempDir);
            PlayerPrefs.ResetForHost();
            exceptions.Clear();
        }

        /// <summary>Runs build with messages held, then sends Awake/OnEnable to what it created, in creation order.</summary>
        public static void BuildScene(Action build)
        {
            Lifecycle.s_hold++;
            try { build(); }
            finally { Lifecycle.Release(); }
        }

        public static void RegisterScene(string name, Action build) => SceneManager.s_scenes[name] = build;

        /// <summary>An asset root: it and what is parented under it get no messages and are not part of the scene.</summary>
        public static GameObject CreatePrefab(string name) => new GameObject(name) { m_assetRoot = true };

        public static void RegisterResource(string path, Object asset) => Resources.s_assets[path] = asset;

        /// <summary>One frame: time, input edges, Start, Update, Invokes and coroutines, LateUpdate, 2D triggers,
        /// WaitForEndOfFrame, deferred Destroy, pending scene load.</summary>
        public static void Step()
        {
            Time.s_frame++;
            Time.s_time += deltaTime;
            Input.Edges();
            Lifecycle.RunStarts();
            Lifecycle.Broadcast("Update");
            Coroutines.RunDue();
            Lifecycle.Broadcast("LateUpdate");
            Physics2DSim.Step();
            Coroutines.RunEndOfFrame();
            Lifecycle.FlushDestroy();
            if (SceneManager.s_pending != null) SceneManager.LoadPending();
            Lifecycle.Compact();
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Step(); }

        public static void RunSeconds(float seconds) => RunFrames((int)Math.Ceiling(seconds / deltaTime - 1e-4));

        /// <summary>Steps until cond() holds or maxSeconds of game time pass; returns cond().</summary>
        public static bool RunUntil(Func<bool> cond, float maxSeconds = 30f)
        {
            double end = Time.s_time + maxSeconds - 1e-6;
            while (!cond() && Time.s_time < end) Step();
            return cond();
        }

        /// <summary>Mouse position (screen pixels) and whether button 0 is held; Down/Up edges appear on the next frame.</summary>
        public static void SetMouse(Vector3 screenPos, bool held) { Input.s_mouse = screenPos; Input.s_held = held; }

        public static void SetTouches(params Vector2[] screenPositions) => Input.s_touches = Array.ConvertAll(screenPositions, p => new Touch { position = p });

        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
    }
}
