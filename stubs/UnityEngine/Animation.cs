// Stand-in for the Unity engine: Animator (remembers the state it was told to play) and ParticleSystem (play/stop flags).
using System;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_Name;

        public int shortNameHash { get { return m_Name == null ? 0 : Animator.StringToHash(m_Name); } }
        public bool IsName(string name) { return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name); }
    }

    /// <summary>No controller or clips: Play records the state (and traces it), the state info reports it back.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] string m_State;

        /// <summary>FNV-1a over the UTF-16 code units, as a signed int.</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
            return (int)h;
        }

        public void Play(string stateName, int layer = -1)
        {
            m_State = stateName;
            EngineHost.Emit("anim", name + ": " + stateName);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_Name = m_State }; }
    }

    /// <summary>Emits nothing; only whether it plays and its settings are kept.</summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        [NonSerialized] bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }
        public float gravityModifier { get; set; }

        /// <summary>Plays this system and the ones below it, as Unity does by default.</summary>
        public void Play() { foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) ps.m_Playing = true; }
        public void Stop() { foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) ps.m_Playing = false; }
    }

    public sealed class ParticleSystemRenderer : Renderer { }
}
